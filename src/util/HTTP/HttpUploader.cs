/*
 * Uploads one file of an order to the server over its own HttpClient, resuming from the offset the
 * server reports and sending the rest in 10 MiB multipart chunks. uploadAllPart hashes the file
 * and asks HttpSender.checkHashCode whether the server already holds it. It then either registers
 * the file with a zero-length request or calls upload once per chunk, starting at the reported
 * seek position. upload builds one multipart request carrying the byte range, total size, hash,
 * order pid, path and option. It attaches a progress handler for that send and reports progress
 * and speed to the main form.
 */
using Client.model;
using Client.model.upload;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Handlers;
using System.Net.Http.Headers;
using System.Threading;
using System.Windows.Forms;

namespace Client.util.HTTP
{
    class HttpUploader
    {
        /// <summary>
        /// Kept so that upload can add the session cookie to its container before each request.
        /// </summary>
        private HttpClientHandler handler;
        /// <summary>
        /// Wraps the handler and raises HttpSendProgress as request bytes go out; upload subscribes
        /// once per request.
        /// </summary>
        private ProgressMessageHandler progressMessageHandler;
        private Uri uri;
        /// <summary>
        /// 10 * 1024 * 1024 = 10,485,760 bytes per chunk.
        /// </summary>
        long partSize                = 10* 1024 * 1024;
        private HttpClient httpClient;
        private OrderInfo orderInfo;

        /// <summary>
        /// Progress-report state, reset at the start of every upload call. lastTicks holds DateTime
        /// ticks (100 ns each), and lastBytesTransferred holds the byte count of the previous
        /// report.
        /// </summary>
        private long lastTicks              = 0;
        private long lastBytesTransferred   = 0;
        private int progressEvents          = 0;

        /// <summary>
        /// Bytes this uploader has counted as done: the resume offset plus each chunk that
        /// succeeded. A file the server already holds adds only to orderInfo.CompletedSize, not to
        /// this.
        /// </summary>
        public long completeSize { get; set; }

        public HttpUploader(Uri uri,OrderInfo orderInfo) {
            handler                     = new HttpClientHandler();
            progressMessageHandler      = new ProgressMessageHandler(handler);
            httpClient                  = new HttpClient(progressMessageHandler);
            // Disables Expect: 100-continue, so the body is sent without waiting for an interim
            // response.
            httpClient.DefaultRequestHeaders.ExpectContinue = false;
            this.uri                    = uri;
            // TimeSpan(10, 1, 1, 1) is 10 days, 1 hour, 1 minute and 1 second.
            httpClient.Timeout          = new TimeSpan(10, 1, 1, 1); //设置100天将忽略超时，防止上传大任务时出现超时问题
            this.orderInfo              = orderInfo;
        }

        public HttpUploader(string uriString,OrderInfo orderInfo):this(new Uri(uriString), orderInfo)
        {

        }

        public bool upload(long start, long length, FileInfo fileInfo, long size,string hashCode,string filePath,string option)
        {
             // Each call takes the current Resources.jSessionId, so a session renewed after
             // construction is picked up on the next chunk.
             handler.CookieContainer.Add(uri, new Cookie("JSESSIONID", Resources.jSessionId));
            HttpRequestMessage request   = new HttpRequestMessage();
            MultipartFormDataContent content = new MultipartFormDataContent();
            // finish is start + length; for example start 20,971,520 with length 10,485,760 sends
            // finish 31,457,280.
            StringContent startContent      = new StringContent(start.ToString()),
                finishContent               = new StringContent( (start+length).ToString()),
                sizeContent                 = new StringContent(size.ToString()),
                sha1Content                 = new StringContent(hashCode),
                absolutePathContent         = new StringContent(filePath),
                optionContent               = new StringContent(option);
            // A null fileInfo sends the metadata fields only, which uploadAllPart uses to register
            // a file the server already holds.
            if (fileInfo != null)
            {
                using (FileStream stream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read))
                {
                    // The whole chunk is read into memory from the given offset, so each call
                    // holds up to partSize bytes.
                    stream.Position = start;
                    byte[] body = new byte[length];
                    stream.Read(body, 0, body.Length);
                    MemoryStream f                      = new MemoryStream(body);
                    StreamContent partContent           = new StreamContent(f);
                    content.Add(partContent, "file", fileInfo.Name);
                }
            }
            content.Add(startContent, "start");
            content.Add(finishContent, "finish");
            content.Add(sizeContent, "size");
            content.Add(sha1Content, "sha1");
            content.Add(new StringContent(this.orderInfo.Did), "pid");
            content.Add(absolutePathContent, "absolutepath");
            content.Add(optionContent, "option");
            request.Method      = HttpMethod.Post;
            request.RequestUri  = uri;
            request.Content     = content;
            request.Headers.Clear();
            // Reset so that this request's speed is not computed against the previous call's
            // counters.
            lastTicks           = 0;
            lastBytesTransferred = 0;
            progressEvents = 0;
            EventHandler<System.Net.Http.Handlers.HttpProgressEventArgs> progressHandler = new EventHandler<System.Net.Http.Handlers.HttpProgressEventArgs>((sender, e) =>
            {
                try
                {

                    long count = e.BytesTransferred;
                    progressEvents  += 1;
                    // Only every 1000th progress event is reported, which limits UI invocations.
                    // The first report has no earlier sample, so its time and speed stay 0.
                    if (progressEvents % 1000 == 0)
                    {

                        long now            = DateTime.Now.Ticks;
                        long time           = 0;//两次报告的时间差
                        if (lastTicks > 0) time = now - lastTicks;
                        lastTicks           = now;
                        long bytesCount     = 0;
                        if(lastBytesTransferred>0)bytesCount = count - lastBytesTransferred;
                        lastBytesTransferred = count;
                        long speed = 0;
                        // Ticks are 100 ns, so dividing by 10,000,000 gives seconds; for example
                        // 5,000,000 bytes over 10,000,000 ticks gives 5,000,000 B/s.
                        if (time != 0 && bytesCount !=0)speed = (long)(bytesCount / (time / 10000000.0));

                        Console.WriteLine(time + "~" + bytesCount + "~" + Formatter.sizeFormat(speed) + "/S");

                        int percent     = e.ProgressPercentage;
                        Console.WriteLine(percent);
                        // The event may run off the UI thread, so the form update goes through
                        // Invoke when required. The size shown is the order's completed bytes plus
                        // the bytes this request has sent.
                        if (Common.mainForm.InvokeRequired)
                        {
                            MainForm.SetUploadProgressAndSpeed setProgressAndSpeed = Common.mainForm.setUploadProgressAndSpeed;
                            Common.mainForm.Invoke(setProgressAndSpeed, orderInfo.OrderNumber, Formatter.sizeFormat(orderInfo.CompletedSize+e.BytesTransferred) + "/" + Formatter.sizeFormat(orderInfo.TotalSize), Formatter.sizeFormat(speed)+"/S");
                        }
                        else
                        {
                            Common.mainForm.setUploadProgressAndSpeed(orderInfo.OrderNumber, Formatter.sizeFormat(orderInfo.CompletedSize+e.BytesTransferred) + "/" + Formatter.sizeFormat(orderInfo.TotalSize), Formatter.sizeFormat(speed) + "/S");
                        }
                    }

                }
                catch(Exception ep){
                    // A reporting error is only logged, so it cannot fail the upload.
                    Console.WriteLine(ep.Message);
                }
            } );
           
            progressMessageHandler.HttpSendProgress += progressHandler;
            HttpResponseMessage response = null;
            try
            {
                // .Result blocks until the response arrives. A session failure runs the handler,
                // but the return value is still decided by the status check below.
                response = httpClient.SendAsync(request).Result;
                if (response.StatusCode.ToString() == ConnectionInfo.SESSION_INVALID)
                {
                    Common.afterSessionProblem();
                }
            }
            catch (ThreadAbortException e)
            {
 
            }
            catch
            {
                // Any other send error, including a connection failure, notifies the connection
                // handler and fails this chunk.
                Console.WriteLine("error");
                Common.afterConnectionProblem();

                return false;
            }
            finally
            {
                // The handler must be removed because progressMessageHandler lives as long as the
                // uploader; otherwise handlers from earlier chunks would keep firing.
                progressMessageHandler.HttpSendProgress -= progressHandler;
            }
            Console.WriteLine(response.Content.ReadAsStringAsync().Result);
            // Any 2xx status counts as success.
            if (response != null && response.IsSuccessStatusCode)
            {
                return true;
            }
            return false;
        }
        /// <param name="option">0代表源文件 1代表优化文件</param>
        public bool uploadAllPart(FileInfo fileInfo,string option)
        {
            // A file moved or deleted since the order was made cannot be uploaded.
            if (!fileInfo.Exists) {
                return false;
            }
            // One hash of the whole file identifies it to the server, both for the existence check
            // and for every chunk.
            string hashCode = Common.getHashCode(fileInfo.FullName);
            CheckHashResponse response = null;
            try
            {
                // A connection failure during the check fails the file instead of propagating.
                response = HttpSender.checkHashCode(hashCode);
            }catch(AggregateException ex){
                return false;
            }
            if (response == null) {
                return false;
            }
            // Server already holds this hash: the whole length counts as done and a zero-length
            // request registers the file for this order; a refused registration fails the file.
            if (response.exist)
            {
                orderInfo.CompletedSize += fileInfo.Length;
                if (!upload(0, 0, null, 0, hashCode, fileInfo.FullName,option)) {
                    return false;
                }
                if (Common.mainForm != null)
                {
                    if (Common.mainForm.InvokeRequired)
                    {
                        MainForm.SetUploadProgressAndSpeed setProgressAndSpeed = Common.mainForm.setUploadProgressAndSpeed;
                        Common.mainForm.Invoke(setProgressAndSpeed, orderInfo.OrderNumber, Formatter.sizeFormat(orderInfo.CompletedSize) + "/" + Formatter.sizeFormat(orderInfo.TotalSize), "0.0B/S");
                    }
                    else
                    {
                        Common.mainForm.setUploadProgressAndSpeed(orderInfo.OrderNumber, Formatter.sizeFormat(orderInfo.CompletedSize) + "/" + Formatter.sizeFormat(orderInfo.TotalSize), "0.0B/S");
                    }
                }
                
                return true;
            }
            else
            {

                long totalSize = fileInfo.Length;
                // seek is the byte offset the server already holds for this hash, sent as a
                // string; a non-numeric value throws FormatException here.
                long seek      = long.Parse(response.seek);
                orderInfo.CompletedSize += seek;
                long partialSize = totalSize - seek;
                completeSize   += seek;
                if (partialSize < 0) {
                    return false;
                }
                // Worked example: a 25 MiB file with seek 3 MiB leaves 22 MiB. That gives a count
                // of 2 full chunks, at offsets 3 and 13 MiB, and the 2 MiB remainder is sent from
                // 23 MiB.
                long count      = partialSize / partSize;
                for (int i = 0; i < count; i++)
                {
                    // A failed chunk is not retried: the file fails, and a later upload resumes from
                    // the offset the server holds.
                    if (upload(seek + partSize * i, partSize, fileInfo, totalSize, hashCode, fileInfo.FullName,option))
                    {
                        completeSize   += partSize;
                        orderInfo.CompletedSize += partSize;
                    }
                    else
                    {
                        return false;
                    }
                }
                // The remainder is sent only when it is non-zero. A file ending on a chunk
                // boundary, or one with partialSize 0, returns true without another request.
                long last       = partialSize % partSize;
                if(last > 0)
                if (upload(seek + count * partSize, last, fileInfo, totalSize, hashCode, fileInfo.FullName,option))
                {
                    completeSize   += last;
                    orderInfo.CompletedSize += last;
                    
                }
                else
                {
                    return false;
                }
                return true;
            }
            
        }
    }
}
