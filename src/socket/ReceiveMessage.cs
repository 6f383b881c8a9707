/*
 * Reads length-prefixed messages from one connected socket on its own thread and turns each
 * message into an order request. start appends every received chunk to the bytes carried over in
 * received. separatePackages then peels off each 4-byte length header with its complete body,
 * keeps any unfinished tail for the next chunk, and hands each body to createTask. createTask
 * parses the body with parseBytetoJson, submits it through HttpSender.commitOrder and acts on the
 * reply code.
 */
using System;
using System.Text;
using System.Threading;
using System.Net.Sockets;
using Client.util;
using Client.util.HTTP;
using System.Diagnostics;
using Client.model;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Client.socket
{
    class ReceiveMessage
    {
        /// <summary>
        /// Bytes carried between receives: an unfinished message with its header, or empty once all
        /// buffered messages have been handled.
        /// </summary>
        private byte[] received = new byte[0];
        
        public void start(Socket client)
        {
            Thread t = new Thread(delegate()
            {
                try
                {
                    while (true)
                    {
                        byte[] b = new byte[1024];
                        // A return of 0 means the peer closed the connection, so the loop ends.
                        int size = client.Receive(b);
                        if (size == 0)
                            break;

                        // Only the first size bytes of the 1024-byte buffer hold new data.
                        byte[] buffered = new byte[size];
                        Array.Copy(b, 0, buffered, 0, size);
                        separatePackages(Combine(received, buffered));
                    }
                }
                catch (SocketException ex)
                {
                    // A socket error closes the connection and ends the thread without showing a
                    // message.
                    client.Close();
                }
                catch (Exception e)
                {
                    // Any other failure, such as one thrown while handling a message, also closes
                    // the connection and is reported to the user.
                    client.Close();
                    MessageBox.Show("处理插件消息失败：" + e.Message);
                }
            });
            t.Start();
        }
        /// <summary>
        /// Body length from the latest header, or -1 when fewer than 4 bytes were buffered;
        /// createTask shows it when a body cannot be parsed.
        /// </summary>
        private int curMessageLength;
        /// <summary>
        /// Returns b1 followed by b2 in a new array; if either one is null, the other array itself
        /// is returned.
        /// </summary>
        private byte[] Combine(byte[] b1, byte[] b2)
        {
            if (b1 == null)
                return b2;

            if (b2 == null)
                return b1;

            byte[] all = new byte[b1.Length + b2.Length];
            Buffer.BlockCopy(b1, 0, all, 0, b1.Length);
            Buffer.BlockCopy(b2, 0, all, b1.Length, b2.Length);
            return all;

        }
        /// <summary>
        /// Splits buffered bytes into messages, each a 4-byte big-endian length followed by that
        /// many body bytes. Returns true when the input ends exactly on a message boundary and
        /// false when a remainder is kept in received.
        /// </summary>
        private bool separatePackages(byte[] packages)
        {
            if (packages.Length >= 4)
            {
                // For example, header bytes 00 00 01 02 give 256 + 2 = 258.
                curMessageLength = (packages[0] << 24) + (packages[1] << 16) + (packages[2] << 8) + packages[3];
                byte[] body = new byte[packages.Length - 4];
                Buffer.BlockCopy(packages, 4, body, 0, packages.Length - 4);
                // Example: a length of 5 with 7 body bytes handles one 5-byte message and recurses
                // on the 2 bytes left over, which are under 4 bytes and so are kept in received.
                if (curMessageLength < body.Length)
                {
                    byte[] realBody = new byte[curMessageLength];
                    byte[] others = new byte[body.Length - curMessageLength];
                    Buffer.BlockCopy(body, 0, realBody, 0, curMessageLength);
                    Buffer.BlockCopy(body, curMessageLength, others, 0, body.Length - curMessageLength);
                    createTask(realBody);
                    received = new byte[0];
                    return separatePackages(others);
                }
                else if (curMessageLength == body.Length)
                {
                    byte[] realBody = new byte[curMessageLength];
                    Buffer.BlockCopy(body, 0, realBody, 0, curMessageLength);
                    createTask(realBody);
                    received = new byte[0];
                    return true;
                }
                else
                {
                    // The body is still incomplete, so the whole buffer, header included, is kept
                    // and the header is read again when more bytes arrive.
                    received = packages;
                    return false;
                }
            }
            else
            {
                // Too short for a header, so wait for more bytes.
                received = packages;
                curMessageLength = -1;
                return false;
            }
        }

        /// <summary>
        /// Submits one message as an order and reacts to the reply. "01" offers a top-up page, and
        /// "02" stops silently. "03", which is also used when the request throws, starts connection
        /// recovery. Any other non-null reply is taken as the new order number, whose files are
        /// sized, saved and uploaded.
        /// </summary>
        private void createTask(byte[] b) 
        {
            //字节转换为文本
            string body;
            dynamic json = parseBytetoJson(b, out body);
            
            if (json != null) {
                Console.WriteLine(body);//显示消息正文

                //提交订单
                string r = null;
                try
                {
                    r = HttpSender.commitOrder(body);
                }
                catch {
                    r = "03";
                }
                
                if (r != null)
                {
                    if (r == "01")
                    {
                        DialogResult dr = MessageBox.Show("余额不足,去充值？", "渲云提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                        if (dr == DialogResult.OK)
                        {
                            Process.Start(ConnectionInfo.WEB_BASE_URI + "clientloginToDeposit.htm?u=" + UserInfo.currentUser.nickname + "&c=" + UserInfo.currentUser.client_version + "&t=" + Common.pwdEncoding());
                        }
                        else 
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (r == "02") {
                            return;
                        }
                        if (r == "03")
                        {
                            Common.afterConnectionProblem();
                            return;
                        }
                        else
                        {

                            JObject commitpath = json.commitpath;

                            // When the files total zero bytes or less, nothing is saved or
                            // uploaded and no message is shown.
                            long totalSize = UploadCacheFileUtil.getOrderNumberFilesSize(r, commitpath);
                            if (totalSize > 0)
                            {
                                // The total is written into the commitpath JSON before that JSON
                                // is saved as the order's file list.
                                commitpath["totalSize"] = totalSize;
                                //把订单路径保存起来
                                UploadCacheFileUtil.addOrderFiles(r, commitpath.ToString());

                                OrderInfo order = new OrderInfo()
                                {
                                    OrderNumber = r,
                                    CompletedSize = 0,
                                    TotalSize = totalSize,
                                };
                                Common.Alert("提示", "任务" + r + "创建成功，开始上传。");
                                Common.RefreshOrder();
                                //开始上传
                                UploadThreadUtil.uploadOrderFiles(order, json.commitpath);
                            }
                        }
                    }
                }
                else
                {
                    MessageBox.Show("创建订单失败");
                    return;
                }

            }
            else {
                MessageBox.Show("插件消息格式错误,协议长度："+curMessageLength);
            }
        }

        /// <summary>
        /// Decodes the bytes as UTF-8 and parses them as JSON. Reading commitpath.externalfiles and
        /// renderfiles serves as a shape check: if the body is not valid JSON or these reads throw,
        /// the catch returns null.
        /// </summary>
        private dynamic parseBytetoJson(byte[] b,out string body) {
            body = Encoding.UTF8.GetString(b, 0, b.Length);
            Console.WriteLine(body);
            dynamic json;
            try
            {
                json = JsonConvert.DeserializeObject(body);
                JArray externalfiles = json.commitpath.externalfiles;

                Console.WriteLine(json.commitpath.renderfiles + "@");
            }
            catch
            {
                Console.WriteLine("Json Convert failed!");
                json = null;
            }
            return json;
        }
    }
}
