/*
 * Integration tests for the client's upload path. They create random temporary files, build
 * plug-in orders, and either push those orders over the local socket as length-prefixed JSON or
 * drive the HTTP uploader and upload-thread utilities directly. Each test then checks the outcome
 * on the portal (order status and the result file listing path, size and hash), in the client's
 * cache records and in the main form's alert list and order list view. The tests share one temp
 * folder and the client's static state, such as the upload thread queue and the portal URI.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Client.model;
using Client.model.queryTask;
using Client.util;
using Client.util.HTTP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Client.Tests
{
    public class UploadTests : Harness
    {
        private const int MiB = 1024 * 1024;
        /// <summary>
        /// Every file made by NewFile goes here; a GUID prefix keeps names unique across tests, so
        /// files are never overwritten.
        /// </summary>
        private static readonly string folder = Path.Combine(Path.GetTempPath(), "client-tests-scene-folder-with-a-long-name");

        private static string NewFile(string name, int size)
        {
            Directory.CreateDirectory(folder);
            byte[] bytes = new byte[size];
            // Random content gives each file its own hash, so a file from another test is not
            // already on the portal and only registered.
            new Random().NextBytes(bytes);
            string path = Path.Combine(folder, Guid.NewGuid().ToString("N") + name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>The plug-in's order: renderfiles and externalfiles in commitpath.</summary>
        private static JObject Commitpath(string scene, params string[] externals)
        {
            // Each external entry carries the full local path as "file" and only the file name as
            // "path", e.g. {"file": ".../<guid>a.png", "path": "<guid>a.png"}.
            return new JObject(new JProperty("renderfiles", scene),
                new JProperty("externalfiles", new JArray(externals.Select(f => new JObject(new JProperty("file", f), new JProperty("path", Path.GetFileName(f)))))));
        }

        private static byte[] Message(string body)
        {
            byte[] json = Encoding.UTF8.GetBytes(body);
            // A 4-byte length prefix; Array.Reverse turns BitConverter's little-endian bytes into
            // big-endian on a little-endian host, e.g. 300 bytes of JSON become 00 00 01 2C.
            byte[] length = BitConverter.GetBytes(json.Length);
            Array.Reverse(length);
            return length.Concat(json).ToArray();
        }

        /// <summary>
        /// Writes the message in two parts with pauses, so the client's socket server must join
        /// reads to get the whole message; firstPart 4 sends the length prefix alone, 2 splits the
        /// prefix itself.
        /// </summary>
        private static void Send(byte[] message, int firstPart)
        {
            using (TcpClient plugin = new TcpClient(ConnectionInfo.LOCALHOST_IP, ConnectionInfo.SOCKET_SERVER_PORT))
            {
                plugin.GetStream().Write(message, 0, firstPart);
                Thread.Sleep(300);
                plugin.GetStream().Write(message, firstPart, message.Length - firstPart);
                // The pause before disposing lets the client read the second part before the
                // connection closes.
                Thread.Sleep(300);
            }
        }

        private static string Status(string order)
        {
            // Looks only at the first 100 tasks, so the order must be among them.
            return HttpSender.queryTask(new QueryTaskRequestBody { page = 1, rows = 100 }).rows.First(m => m.trans_id == order).status;
        }

        private static string Result(string order)
        {
            return Resources.Client.GetStringAsync("portal/result/file/" + order).Result;
        }

        private static string[] Alerts(MainForm main)
        {
            return Ui(() => Field<ListBox>(main, "alertList").Items.Cast<string>().ToArray());
        }

        [Fact]
        public void A_plugin_order_split_across_two_sends_is_created_and_all_its_files_uploaded()
        {
            MainForm main = Start();
            string scene = NewFile("scene.max", 12 * MiB + 1234), texture = NewFile("a.png", 3000), light = NewFile("b.hdr", 5000);
            byte[] message = Message(new JObject(new JProperty("commitpath", Commitpath(scene, texture, light))).ToString(Formatting.None));
            // A body of more than 256 bytes makes the length prefix use more than its last byte,
            // and the split at 100 falls inside the JSON.
            Assert.True(message.Length > 256);

            Send(message, 100);

            Assert.True(Eventually(() => Alerts(main).Any(a => a.Contains("的文件上传完成"))));
            // The order number is taken from the "任务…创建成功" alert, as the plug-in never receives it
            // directly.
            string order = Regex.Match(string.Join("\n", Alerts(main)), "任务(\\w+)创建成功").Groups[1].Value;
            string result = Result(order);
            foreach (string file in new[] { scene, texture, light })
            {
                // The portal's result lists each file as path, size and hash separated by tabs.
                Assert.Contains(file + "\t" + new FileInfo(file).Length + "\t" + Common.getHashCode(file), result);
            }
            // Once every file is up, the order's cache record is deleted.
            Assert.False(File.Exists(UploadCacheFileUtil.getFileBasePath() + order));
            // The list view's third column should read done/total, both equal to 12 MiB + 1234 +
            // 3000 + 5000.
            string size = Formatter.sizeFormat(new FileInfo(scene).Length + 8000);
            Assert.True(Eventually(() => main.Controls.OfType<ListView>().Single().Items[order].SubItems[2].Text == size + "/" + size));
        }

        [Fact]
        public void An_upload_resumes_from_the_portal_offset_and_a_file_it_holds_is_only_registered()
        {
            Login("demo", "demo123");
            string scene = NewFile("scene.max", 11 * MiB);
            string hash = Common.getHashCode(scene);
            string first = HttpSender.commitOrder(new JObject(new JProperty("commitpath", Commitpath(scene))).ToString());
            OrderInfo order = new OrderInfo { OrderNumber = first, TotalSize = 11 * MiB, Did = HttpSender.getUploadPath(first, scene).Did };
            HttpUploader uploader = new HttpUploader(ConnectionInfo.UPLOAD, order);
            // The first chunk, as a client closed mid-upload left it.
            uploader.upload(0, 10 * MiB, new FileInfo(scene), 11 * MiB, hash, scene, "");
            Assert.Equal((10 * MiB).ToString(), HttpSender.checkHashCode(hash).seek);

            // uploadAllPart is expected to start at the portal's 10 MiB offset and send only the
            // last MiB.
            Assert.True(uploader.uploadAllPart(new FileInfo(scene), ""));

            // CompletedSize counts the whole file, the resumed part included.
            Assert.Equal(11 * MiB, order.CompletedSize);
            Assert.True(HttpSender.checkHashCode(hash).exist);

            string second = HttpSender.commitOrder(new JObject(new JProperty("commitpath", Commitpath(scene))).ToString());
            OrderInfo again = new OrderInfo { OrderNumber = second, TotalSize = 11 * MiB, Did = HttpSender.getUploadPath(second, scene).Did };
            // The portal already holds this hash, so the second order only registers the file
            // rather than sending it again.
            Assert.True(new HttpUploader(ConnectionInfo.UPLOAD, again).uploadAllPart(new FileInfo(scene), ""));
            HttpSender.ensureOrderFilesComplete(second);
            Assert.True(Eventually(() => Status(second) == "渲染完成"));
            Assert.Contains(scene + "\t" + 11 * MiB + "\t" + hash, Result(second));

            // A chunk or a registration that the portal refuses fails the file.
            OrderInfo refused = new OrderInfo { OrderNumber = second, Did = "unknown" };
            Assert.False(new HttpUploader(ConnectionInfo.UPLOAD, refused).uploadAllPart(new FileInfo(NewFile("new.max", 100)), ""));
            Assert.False(new HttpUploader(ConnectionInfo.UPLOAD, refused).uploadAllPart(new FileInfo(scene), ""));
        }

        [Fact]
        public void A_sixth_order_waits_in_the_queue_and_starts_when_one_finishes()
        {
            Start();
            var orders = Enumerable.Range(0, 6).Select(i =>
            {
                JObject commitpath = Commitpath(NewFile("scene" + i + ".max", 2 * MiB));
                string number = HttpSender.commitOrder(new JObject(new JProperty("commitpath", commitpath)).ToString());
                return new { info = new OrderInfo { OrderNumber = number, TotalSize = 2 * MiB }, commitpath };
            }).ToList();

            foreach (var order in orders)
            {
                UploadThreadUtil.uploadOrderFiles(order.info, order.commitpath);
            }

            // Of six orders, exactly one is expected to wait in the queue while the rest upload.
            Assert.Single(UploadThreadUtil.threadQueue);
            Assert.True(Eventually(() => orders.All(o => Status(o.info.OrderNumber) == "渲染完成")));
            // The queue empties once a finished order frees a slot for the waiting one.
            Assert.Empty(UploadThreadUtil.threadQueue);
        }

        [Fact]
        public void What_a_closed_client_left_is_uploaded_at_the_next_login()
        {
            Login("demo", "demo123");
            string scene = NewFile("scene.max", 3000), texture = NewFile("a.png", 4000);
            JObject commitpath = Commitpath(scene, texture);
            string order = HttpSender.commitOrder(new JObject(new JProperty("commitpath", commitpath)).ToString());
            // The cache record holds totalSize, here 3000 + 4000.
            commitpath["totalSize"] = 7000;
            UploadCacheFileUtil.addOrderFiles(order, commitpath.ToString());
            // The scene went up before the client was closed.
            UploadCacheFileUtil.deleteRenderFile(order, commitpath);
            // After the scene is removed, only the texture's line is left in the record.
            Assert.Single(File.ReadAllLines(UploadCacheFileUtil.getFileBasePath() + order));
            // Stops the socket listener and marks the user logged out so the next Start acts as a
            // fresh login.
            Ui(() => { socket.SocketServerFactory.stopListenThread(); Client.model.Status.isLogin = false; });
            // A record left empty, as by a client closed while writing it, is dropped.
            File.WriteAllText(UploadCacheFileUtil.getFileBasePath() + "DD0", "");

            Start();

            Assert.False(File.Exists(UploadCacheFileUtil.getFileBasePath() + "DD0"));

            Assert.True(Eventually(() => !File.Exists(UploadCacheFileUtil.getFileBasePath() + order)));
            Assert.True(Eventually(() => Status(order) == "渲染完成"));
            string result = Result(order);
            Assert.Contains(texture + "\t4000\t", result);
            // The scene was marked as already uploaded, so the resumed order sends only the
            // texture.
            Assert.DoesNotContain(scene, result);
        }

        [Fact]
        public void A_missing_scene_fails_the_order_and_keeps_its_record_though_its_texture_went_up()
        {
            Start();
            // The scene path is never created, so the scene upload fails while the texture exists.
            JObject commitpath = Commitpath(Path.Combine(folder, "moved.max"), NewFile("a.png", 4000));
            string order = HttpSender.commitOrder(new JObject(new JProperty("commitpath", commitpath)).ToString());
            // totalSize counts only the texture's 4000 bytes.
            commitpath["totalSize"] = 4000;
            UploadCacheFileUtil.addOrderFiles(order, commitpath.ToString());

            UploadThreadUtil.uploadOrderFiles(new OrderInfo { OrderNumber = order, TotalSize = 4000 }, commitpath);

            Assert.True(Eventually(() => !UploadThreadUtil.UploadThreads.ContainsKey(order)));
            Assert.True(File.Exists(UploadCacheFileUtil.getFileBasePath() + order));
            // The portal status stays "上传中" since the order is never completed.
            Assert.Equal("上传中", Status(order));
        }

        [Fact]
        public void Orders_that_fail_for_want_of_the_portal_keep_their_records_and_free_their_slots_for_the_queue()
        {
            MainForm main = Start();
            JObject scene = Commitpath(NewFile("scene.max", 100)), empty = Commitpath("");
            string first = HttpSender.commitOrder(new JObject(new JProperty("commitpath", scene)).ToString());
            string queued = HttpSender.commitOrder(new JObject(new JProperty("commitpath", empty)).ToString());
            UploadCacheFileUtil.addOrderFiles(queued, empty.ToString());
            // Points the client at port 9 on the local host, so the following portal calls are
            // expected to fail.
            Resources.uri = new Uri("http://127.0.0.1:9/");
            Resources.reset();

            // The first fails at its upload path, the queued one at its completion receipt.
            UploadThreadUtil.threadQueue.Enqueue(new Client.model.upload.UploadInfo(new OrderInfo { OrderNumber = queued }, empty));
            UploadThreadUtil.execUpload(new OrderInfo { OrderNumber = first, TotalSize = 100 }, scene);

            Assert.True(Eventually(() => UploadThreadUtil.threadQueue.Count == 0));
            // The queued order's thread is registered just after it leaves the queue.
            Thread.Sleep(1000);
            Assert.True(Eventually(() => UploadThreadUtil.UploadThreads.Count == 0));
            // A failed order keeps its cache record so it can be retried later.
            Assert.True(File.Exists(UploadCacheFileUtil.getFileBasePath() + queued));
            Assert.DoesNotContain(Alerts(main), a => a.Contains("上传完成"));
        }

        [Fact]
        public void An_order_the_client_cannot_read_is_reported()
        {
            Start();
            var notice = AnswerMessageBox(DialogResult.OK);

            // externalfiles holds plain strings rather than file/path objects, which the client
            // cannot read as an order.
            Send(Message("{\"commitpath\":{\"renderfiles\":\"\",\"externalfiles\":[\"a.png\"]}}"), 4);

            Assert.StartsWith("处理插件消息失败", notice.Result);
        }

        [Fact]
        public void An_order_without_balance_or_in_another_form_asks_and_creates_nothing()
        {
            // This account is expected to lack balance; Cancel declines the recharge prompt.
            Start("poor", "poor123");
            var recharge = AnswerMessageBox(DialogResult.Cancel);
            Send(Message(new JObject(new JProperty("commitpath", Commitpath(NewFile("scene.max", 100)))).ToString()), 10);
            Assert.Equal("余额不足,去充值？", recharge.Result);

            var wrongFormat = AnswerMessageBox(DialogResult.OK);
            // A message without a commitpath field is reported as a format error.
            Send(Message("{\"scene\":\"no commitpath\"}"), 2);
            Assert.StartsWith("插件消息格式错误", wrongFormat.Result);

            // Neither message created an order for this account.
            Assert.Equal(0, HttpSender.queryTask(new QueryTaskRequestBody { page = 1, rows = 10 }).total);
        }
    }
}
