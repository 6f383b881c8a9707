/*
 * Wraps each portal call the client makes in a static, blocking method built on the shared
 * Resources.Client. Each method posts or gets JSON, waits on .Result, and on a success status
 * deserializes the reply into the matching model type. A status whose name equals
 * ConnectionInfo.SESSION_INVALID triggers Common.afterSessionProblem, and the method then returns
 * null or, in queryTask and commitOrder, a marker value. send must run first, since it stores the
 * session key and rebuilds Resources.Client with the JSESSIONID cookie that later calls carry.
 * Only send catches the AggregateException that .Result raises on a connection failure; the other
 * waiting methods let it reach their caller.
 */
using Client.model;
using Client.model.announcement;
using Client.model.cancelTask;
using Client.model.commitTask;
using Client.model.delMessage;
using Client.model.message;
using Client.model.queryTask;
using Client.model.upload;
using Client.util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Net.Http;

namespace Client.util.HTTP
{
    class HttpSender
    {
        /// <summary>
        /// 登陆
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public static LoginResult send(User user)
        {
            // Stays null on a connection failure or a non-success status, and that null is what
            // the caller receives in those cases.
            LoginResult loginResult = null;
            HttpClient httpClient   = Resources.Client;
            HttpResponseMessage response =null;
            // Reading .Result blocks until the post completes and wraps a transport error in
            // AggregateException, which here yields null instead of propagating.
            try{response = httpClient.PostAsJsonAsync("portal/client!clientLogin.action", user).Result;}catch(AggregateException en){return loginResult;}
            if (response.IsSuccessStatusCode)
            {
                loginResult = response.Content.ReadAsAsync<LoginResult>().Result;
                // The key becomes the session id before setCookie, because setCookie puts
                // Resources.jSessionId into the new client's cookie. The empty catch swallows any
                // error here, such as a null body, and the login result is still returned.
                try
                {
                    Resources.jSessionId = loginResult.key;
                    Resources.setCookie();
                }
                catch { }
            }
            return loginResult;
        }

        /// <summary>
        /// 请求删除已完成的历史任务
        /// </summary>
        /// <param name="delMsgRequestBody"></param>
        /// <returns></returns> 
        public static DelMessageResponseBody DelMessage(DelMessageRequestBody delMsgRequestBody)
        {
            DelMessageResponseBody delMsgResponseBody = null;
            HttpClient httpClient = Resources.Client;
            // Unlike send, a connection failure here is not caught and reaches the caller as
            // AggregateException.
            HttpResponseMessage response = httpClient.PostAsJsonAsync<DelMessageRequestBody>("portal/client!delMessage.action", delMsgRequestBody).Result;
            if (response.IsSuccessStatusCode)
            {
                delMsgResponseBody = response.Content.ReadAsAsync<DelMessageResponseBody>().Result;
            }
            else if (response.StatusCode.ToString() == ConnectionInfo.SESSION_INVALID)
            {
                // StatusCode.ToString() yields the enum member's name, so the check compares names
                // as strings. On a match the session handler runs and null is still returned.
                Common.afterSessionProblem();
            }
            return delMsgResponseBody;
        }


        /// <summary>
        /// 获取通知公告
        /// </summary>
        /// <param name="annRequestBody"></param>
        /// <returns></returns>
        public static AnnouncementsResponseBody GetAnnouncements(AnnouncementsRequestBody annRequestBody)
        {
            AnnouncementsResponseBody annResponseBody = null;
            HttpClient httpClient = Resources.Client;
            HttpResponseMessage response = httpClient.PostAsJsonAsync<AnnouncementsRequestBody>("portal/client!querynotice.action", annRequestBody).Result;
            if (response.IsSuccessStatusCode)
            {
                annResponseBody = response.Content.ReadAsAsync<AnnouncementsResponseBody>().Result;
            }
            else if (response.StatusCode.ToString() == ConnectionInfo.SESSION_INVALID)
            {
                Common.afterSessionProblem();
            }
            return annResponseBody;
        }

        /// <summary>
        /// 获取账户
        /// </summary>
        /// <returns></returns>
        public static Account GetAccount()
        {
            Account account = null;
            HttpClient httpClient = Resources.Client;
            // The action takes no parameters, so an empty object is posted as the JSON body.
            HttpResponseMessage response = httpClient.PostAsJsonAsync("portal/client!getAccount.action", new object()).Result;
            if (response.IsSuccessStatusCode)
            {
                account = response.Content.ReadAsAsync<Account>().Result;
            }
            else if (response.StatusCode.ToString() == ConnectionInfo.SESSION_INVALID)
            {
                Common.afterSessionProblem();
            }
            return account;
        }

        /// <summary>
        /// 请求会话列表
        /// </summary>
        /// <param name="MessageRequestBody">请求会话列表的vo</param>
        /// <returns>返回会话列表容器</returns>
        public static QueryMessageResponseBody GetMessage(QueryMessageRequestBody MessageRequestBody)
        {
            QueryMessageResponseBody MessageResponseBody = null;
            HttpClient httpClient = Resources.Client;
            HttpResponseMessage response = httpClient.PostAsJsonAsync<QueryMessageRequestBody>("portal/client!queryMessage.action", MessageRequestBody).Result;
            if (response.IsSuccessStatusCode)
            {
                MessageResponseBody = response.Content.ReadAsAsync<QueryMessageResponseBody>().Result;
            }
            else if (response.StatusCode.ToString() == ConnectionInfo.SESSION_INVALID)
            {
                Common.afterSessionProblem();
            }
            return MessageResponseBody;
        }

        public static void logout()
        {
            HttpClient httpClient =  Resources.Client;
            // The response is not inspected; only a connection failure surfaces, as
            // AggregateException from .Result.
            HttpResponseMessage response = httpClient.PostAsJsonAsync("portal/client!clientlogout.action", new object()).Result;
        }

        public static CancelTaskResponseBody cancelTask(CancelTaskRequestBody cancelTaskRequestBody)
        {
            CancelTaskResponseBody cancelTaskResponseBody = null;
            HttpClient httpClient =  Resources.Client;
            HttpResponseMessage response = httpClient.PostAsJsonAsync<CancelTaskRequestBody>("portal/client!cancleDD.action", cancelTaskRequestBody).Result;
            if (response.IsSuccessStatusCode)
            {
                cancelTaskResponseBody = response.Content.ReadAsAsync<CancelTaskResponseBody>().Result;
            }
            else if (response.StatusCode.ToString() == ConnectionInfo.SESSION_INVALID)
            {
                Common.afterSessionProblem();
            }
            return cancelTaskResponseBody;
        }

        public static QueryTaskResponseBody queryTask(QueryTaskRequestBody queryTaskRequestBody)
        {
            QueryTaskResponseBody queryTaskResponseBody = null;
            HttpClient httpClient =  Resources.Client;
            HttpResponseMessage response = httpClient.PostAsJsonAsync<QueryTaskRequestBody>("portal/client!queryMission.action", queryTaskRequestBody).Result;
            if (response.IsSuccessStatusCode)
            {
                queryTaskResponseBody = response.Content.ReadAsAsync<QueryTaskResponseBody>().Result;
            }
            else if (response.StatusCode.ToString() == ConnectionInfo.SESSION_INVALID)
            {
                Common.afterSessionProblem();
                // Unlike the other wrappers, a session failure returns a body with total set to
                // -555 rather than null, so callers can tell it apart from the null returned for
                // other non-success statuses.
                queryTaskResponseBody = new QueryTaskResponseBody() { total = -555 };
            }
            return queryTaskResponseBody;
        }

        public static QueryTaskDetailResponseBody queryTaskDetail(QueryTaskDetailRequestBody queryTaskDetailRequestBody)
        {
            QueryTaskDetailResponseBody queryTaskDetailResponseBody = null;
            HttpClient httpClient = Resources.Client;
            HttpResponseMessage response = httpClient.PostAsJsonAsync<QueryTaskDetailRequestBody>("portal/client!showMission.action", queryTaskDetailRequestBody).Result;
            if (response.IsSuccessStatusCode)
            {
                queryTaskDetailResponseBody = response.Content.ReadAsAsync<QueryTaskDetailResponseBody>().Result;
            }
            else if (response.StatusCode.ToString() == ConnectionInfo.SESSION_INVALID)
            {
                Common.afterSessionProblem();
            }
            return queryTaskDetailResponseBody;
        }


        public static CheckHashResponse checkHashCode(string hashCode)
        {
            CheckHashResponse response = null;
            // The hash is appended directly to the ConnectionInfo.CHECK path, without encoding.
            HttpResponseMessage message = Resources.Client.GetAsync(ConnectionInfo.CHECK + hashCode).Result;
            // Requiring the name "OK" narrows success to status 200, so another 2xx status such as
            // 204 leaves the result null.
            if (message.IsSuccessStatusCode && message.StatusCode.ToString() == "OK")
            {
                response = message.Content.ReadAsAsync<CheckHashResponse>().Result;
            }
            else if (message.StatusCode.ToString() == ConnectionInfo.SESSION_INVALID)
            {
                Common.afterSessionProblem();
            }
            return response;
        }

        public static UploadPath getUploadPath(string orderNumber, string inputPath)
        {
            UploadPath path = null;
            // The input_path parameter is added only for a non-empty path and is URL-encoded; for
            // example "a b" becomes "?input_path=a+b", while null or "" adds no query string.
            string query = inputPath == null || inputPath == "" ? "" : "?input_path=" + System.Web.HttpUtility.UrlEncode(inputPath);
            HttpResponseMessage message = Resources.Client.GetAsync(ConnectionInfo.GET_UPLOAD_PATH + orderNumber + query).Result;
            if (message.IsSuccessStatusCode && message.StatusCode.ToString() == "OK")
            {
                path = message.Content.ReadAsAsync<UploadPath>().Result;
            }
            else if (message.StatusCode.ToString() == ConnectionInfo.SESSION_INVALID)
            {
                Common.afterSessionProblem();
            }
            return path;
        }
        /// <summary>
        /// Waits for the request, so a connection failure surfaces as AggregateException; the
        /// response is not inspected.
        /// </summary>
        public static void ensureOrderFilesComplete(string orderNumber)
        {
            HttpResponseMessage response = Resources.Client.GetAsync(ConnectionInfo.ENSURE_UPLOAD_COMPLETE + orderNumber).Result;
        }
        /// <summary>
        /// Fire-and-forget: this posts without waiting or checking the result.
        /// </summary>
        public static void ensureTransFilesComplete(EnsureRequest ensureRequest)
        {
            Resources.Client.PostAsJsonAsync("portal/client!uploadOver.action", ensureRequest);
        }
        /// <summary>
        /// Polls the result list and starts a download for each entry that is not already being
        /// downloaded.
        /// </summary>
        public static void checkDownloadFiles()
        {
            List<DownloadFile> downloadFiles = null;
            HttpResponseMessage response = Resources.Client.GetAsync(ConnectionInfo.RESULT_LIST).Result;
            if (response.IsSuccessStatusCode && response.StatusCode.ToString() == "OK")
            {
                downloadFiles = response.Content.ReadAsAsync<List<DownloadFile>>().Result;
            }
            else if (response.StatusCode.ToString() == ConnectionInfo.SESSION_INVALID)
            {
                Common.afterSessionProblem();
            }
            if (downloadFiles != null)
            {
                foreach (DownloadFile downloadFile in downloadFiles)
                {
                    // Entries whose trans_id is already a key in
                    // DownloadThreadUtil.DownloadThreads are skipped, so repeated polling does not
                    // start a second download of the same result.
                    if (!DownloadThreadUtil.DownloadThreads.ContainsKey(downloadFile.trans_id))
                    {
                        DownloadThreadUtil.downloadFile(downloadFile);
                    }
                }
            }
        }


        /// <summary>
        /// Returns the server's Trans_id on status "00", the literal "01" on status "01", and "02"
        /// after a session failure. It returns null for any other reply status or any other HTTP
        /// failure.
        /// </summary>
        public static string commitOrder(string body)
        {
            string transId = null;
            // The caller's JSON text is parsed into a generic Json.NET object and re-serialized as
            // the request body, so malformed text throws here before any request is sent.
            HttpResponseMessage response =  Resources.Client.PostAsJsonAsync("portal/client!applyDD.action", JsonConvert.DeserializeObject(body)).Result;
            if(response.IsSuccessStatusCode)
            {
                CommitTaskResponse commitTaskResponse = response.Content.ReadAsAsync<CommitTaskResponse>().Result;
                Console.WriteLine(commitTaskResponse.Status);
                if (commitTaskResponse.Status == "00")
                {
                    transId = commitTaskResponse.Trans_id;
                }
                else if (commitTaskResponse.Status=="01")
                {
                    transId = "01";
                }
            }
            else if (response.StatusCode.ToString() == ConnectionInfo.SESSION_INVALID)
            {
                Common.afterSessionProblem();
                transId = "02";
            }
            return transId;
        }
        public static void deleteResult(string orderNumber)
        {
           // Sends an HTTP DELETE for the order's results; the response is ignored.
           HttpResponseMessage response = Resources.Client.DeleteAsync(ConnectionInfo.RESULT_DELETE + orderNumber).Result;
        }
    }
}
