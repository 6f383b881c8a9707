/*
 * Downloads each render result on its own thread and registers the thread by trans_id while it
 * runs. Each thread fetches the bytes, saves them under a temporary name, renames the file, asks
 * the server to delete the result and posts an alert. Connection failures go to
 * Common.afterConnectionProblem and disk failures to an alert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Client.model;
using Client.util.HTTP;

namespace Client.util
{
    class DownloadThreadUtil
    {
        // 下载结果的线程列表
        public static Dictionary<string, Thread> DownloadThreads = new Dictionary<string, Thread>();

        /// <summary>
        /// 把渲染结果下载到设置的下载目录：先写临时文件，完成后改名，再通知服务器删除结果
        /// </summary>
        public static void downloadFile(DownloadFile file)
        {
            Thread t = new Thread(() =>
            {
                try
                {
                    // 设置的路径以 \ 结尾，换成本系统的分隔符
                    string path = Common.getRegSettings("DownloadPath").Replace('\\', Path.DirectorySeparatorChar) + file.name;
                    // .Result blocks this thread and wraps a failed request in AggregateException,
                    // which the first catch treats as a connection problem.
                    File.WriteAllBytes(path + ".download", Resources.Client.GetByteArrayAsync(file.url).Result);
                    // The final name appears only after all bytes are written, so a failed write
                    // never leaves a file under the result's real name.
                    Common.rename(path + ".download", path);
                    // The server copy is deleted only after the rename succeeds, so a failed save
                    // keeps the result on the server.
                    HttpSender.deleteResult(file.trans_id);
                    Common.Alert("提示", "订单" + file.trans_id + "的渲染结果已下载到" + path);
                }
                catch (AggregateException)
                {
                    Common.afterConnectionProblem();
                }
                catch (IOException e)
                {
                    Common.Alert("提示", "订单" + file.trans_id + "的渲染结果保存失败：" + e.Message);
                }
                finally
                {
                    lock (DownloadThreads)
                    {
                        DownloadThreads.Remove(file.trans_id);
                    }
                }
            });
            lock (DownloadThreads)
            {
                // The thread is registered before Start, so the finally block's Remove can never
                // run before this Add. A second call for a trans_id still downloading throws
                // ArgumentException here, and that thread never starts.
                DownloadThreads.Add(file.trans_id, t);
            }
            t.Start();
        }
    }
}
