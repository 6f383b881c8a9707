/*
 * Runs each order's file uploads on its own background thread, registered in UploadThreads under
 * the order number, and queues orders that arrive while five or more threads are registered. A
 * worker asks the server for an upload path and stores its Did on the order. It then uploads the
 * render file and any external files through HttpUploader, deleting each local copy once its
 * upload succeeds, and confirms completion with the server. It finishes in endUploadThread, which
 * removes the order's entry and starts at most one queued order, so queued work waits for a
 * running upload to end.
 */
using Client.model;
using Client.model.upload;
using Client.util.HTTP;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Client.util {
    class UploadThreadUtil {

        // 上传订单的线程列表
        public static Dictionary<string, Thread> UploadThreads = new Dictionary<string, Thread>();

        /// <summary>
        /// Holds UploadInfo items for deferred orders; endUploadThread dequeues them one per
        /// finished upload, locking on the queue itself.
        /// </summary>
        public static Queue threadQueue = new Queue();

        /// <summary>
        /// If the order number is already registered, the dictionary keeps the earlier thread but
        /// the new one still starts; the result is always true.
        /// </summary>
        private static bool addUploadThread(string threadName, Thread t) {
            if (!UploadThreads.ContainsKey(threadName))
            {
                UploadThreads.Add(threadName, t);
            }
            t.Start();
            return true;
        }

        /// <summary>
        /// Aborts the registered thread if there is one, then drops the entry; returns false for an
        /// unknown order number, otherwise whether Remove succeeded.
        /// </summary>
        public static bool removeUploadThread(string threadName) {
            Thread t = null;
            bool found = UploadThreads.TryGetValue(threadName, out t);
            if (t != null)
            {
                t.Abort();
            }
           bool removed = UploadThreads.Remove(threadName);

           if (found)
           {
               return removed;
           }
           else
           {
               return false;
           }
        }

        /// <summary>
        /// The caller returns at once, and the bool from removeAllUploadThread is discarded.
        /// </summary>
        public static void removeAllUploadThreadWithNew() {
            Thread thread = new Thread(()=>{
                removeAllUploadThread();
            });
            thread.Start();
        }

        /// <summary>
        /// Any exception while looping skips Clear and returns false, so threads already aborted
        /// stay aborted while every entry stays in the dictionary.
        /// </summary>
        private static bool removeAllUploadThread() {
            try
            {
                foreach (KeyValuePair<string, Thread> item in UploadThreads)
                {
                    Thread t = item.Value;
                    if (t != null)
                    {
                        t.Abort();
                    }
                }
                UploadThreads.Clear();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Example: with five threads registered, a sixth order is enqueued and starts only when
        /// one of the five reaches endUploadThread.
        /// </summary>
        public static void uploadOrderFiles(OrderInfo orderInfo, dynamic commitpath) {

            if (UploadThreads.Count >= 5)
            {
                threadQueue.Enqueue(new UploadInfo(orderInfo,commitpath));
            }
            else
            {
                execUpload(orderInfo, commitpath);
            }
        }

        /// <summary>
        /// commitpath is dynamic: "renderfiles" gives the render file path, and externalfiles holds
        /// JObjects whose "file" is a local path and whose "path" becomes uploadAllPart's second
        /// argument.
        /// </summary>
        public static void execUpload(OrderInfo orderInfo, dynamic commitpath) {
            Thread t = new Thread(() =>
            {
                bool result = false;

                HttpUploader uploader = new HttpUploader(ConnectionInfo.UPLOAD, orderInfo);

                string renderpath = commitpath["renderfiles"];
                dynamic files = commitpath.externalfiles;
                bool hasExternalFiles;

                // hasExternalFiles is true only for a non-null collection with at least one item.
                if (files == null)
                {
                    hasExternalFiles = false;
                }
                else
                {
                    if (files.Count > 0)
                    {
                        hasExternalFiles = true;
                    }
                    else
                    {
                        hasExternalFiles = false;
                    }
                }

                UploadPath uploadpath = null;

                // && binds tighter than ||, so a path is requested when the render path is
                // non-empty or external files exist.
                if (renderpath != null && renderpath != "" || hasExternalFiles == true)
                {
                    // 获得上传路径
                    try
                    {
                        uploadpath = HttpSender.getUploadPath(orderInfo.OrderNumber, renderpath);
                    }
                    catch (ThreadAbortException)
                    {
                        
                    }
                    catch (Exception)
                    {
                        // Other failures report a connection problem and leave uploadpath null for
                        // the check below.
                        Common.afterConnectionProblem();
                    }

                    // A null path means the request failed; the slot is freed for a queued order.
                    if (uploadpath == null)
                    {
                        endUploadThread(orderInfo.OrderNumber);
                        return;
                    }

                    // 获取上传路径成功把did存下
                    orderInfo.Did = uploadpath.Did;
                }

                if (renderpath != null && renderpath != "")
                {
                    // 上传渲染文件
                    FileInfo fileInfo = new FileInfo(renderpath);
                    // The render file passes an empty second argument, while external files pass
                    // their own "path" value.
                    result = uploader.uploadAllPart(fileInfo, "");

                    if (result)
                    {
                        // 返回上传成功，删除本地下载的文件
                        UploadCacheFileUtil.deleteRenderFile(orderInfo.OrderNumber, commitpath);
                    }

                }

                if (hasExternalFiles)
                {
                    // The loop stops at the first failed file, so later files are neither uploaded
                    // nor deleted.
                    foreach (JObject file in files)
                    {

                        if (!uploader.uploadAllPart(new FileInfo(file["file"].ToString()), file["path"].ToString()))
                        {
                            result = false;
                            break;
                        }
                        else
                        {
                            // Stays false after a failed render upload; with no render file, true
                            // once every external file is up.
                            result = result || renderpath == null || renderpath == "";

                            //返回上传成功，删除本地下载的文件
                            UploadCacheFileUtil.deleteExternalFile(orderInfo.OrderNumber, commitpath, file["file"].ToString());
                        }
                    }
                }

                // An order with nothing to upload counts as a success and goes straight to the
                // completion call.
                if ((renderpath == null || renderpath == "") && !hasExternalFiles)
                {
                    result = true;
                }

                // On failure the server is never told the order is complete, and any file that did
                // not upload stays on disk.
                if (result == false)
                {
                    // 返回上传失败
                    Common.afterConnectionProblem();
                }
                else
                {
                    // 成功，回执完成
                    try
                    {
                        HttpSender.ensureOrderFilesComplete(orderInfo.OrderNumber);
                    }
                    catch (AggregateException)
                    {
                        Common.afterConnectionProblem();
                        endUploadThread(orderInfo.OrderNumber);
                        return;
                    }
                    //返回上传成功，删除本地下载的文件
                    UploadCacheFileUtil.deleteOrderFiles(orderInfo.OrderNumber);
                    // 订单任务窗体设置上传进度为上传完成
                    if (Common.mainForm != null)
                    {
                        // This code runs on a worker thread, so the form update is marshalled
                        // through Invoke when required; speed is shown as "0B/S" because the
                        // upload is finished.
                        if (Common.mainForm.InvokeRequired)
                        {
                            MainForm.SetUploadProgressAndSpeed d = Common.mainForm.setUploadProgressAndSpeed;
                            Common.mainForm.Invoke(d, new object[] { orderInfo.OrderNumber, Formatter.sizeFormat(orderInfo.CompletedSize) + "/" + Formatter.sizeFormat(orderInfo.TotalSize), "0B/S" });
                        }
                        else
                        {
                            Common.mainForm.setUploadProgressAndSpeed(orderInfo.OrderNumber, Formatter.sizeFormat(orderInfo.CompletedSize) + "/" + Formatter.sizeFormat(orderInfo.TotalSize), "0B/S");
                        }
                    }
                    // 弹出提示
                    Common.Alert("提示", "订单" + orderInfo.OrderNumber + "的文件上传完成");
                    // 刷新订单列表
                    Common.RefreshOrder();
                }
                // Reached after both success and failure, so the slot is freed either way.
                endUploadThread(orderInfo.OrderNumber);
            });

            // addUploadThread also starts the thread.
            addUploadThread(orderInfo.OrderNumber, t);
        }

        // Each finishing thread frees its slot and starts at most one queued order, which keeps the
        // running count at the cap of five once the queue has work.
        private static void endUploadThread(string orderNumber)
        {
            // Removal happens outside the lock, which only serialises dequeuing; the next queued
            // order gets its own thread through execUpload.
            UploadThreads.Remove(orderNumber);
            lock (threadQueue)
            {
                if (threadQueue.Count > 0)
                {
                    UploadInfo uploadInfo=(UploadInfo) threadQueue.Dequeue();
                    execUpload(uploadInfo.OrderInfo, uploadInfo.Commitpath);
                }
            }
        }

    }
}
