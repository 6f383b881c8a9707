/*
 * Holds the process-wide HttpClient for portal calls, its base Uri and the session id. The static
 * constructor builds the Uri from ConnectionInfo.PORTAL_BASE_URI and creates a cookieless client.
 * setCookie replaces the client with one whose handler carries jSessionId as the JSESSIONID
 * cookie, and reset replaces it with a fresh cookieless one. Callers should read Client each time,
 * since a reference held across these calls keeps the old instance.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Client.util
{
    public static class Resources{
          private static HttpClient client;
          public static Uri uri;
          public static string SessionCookie { get; set; } 
          public static string jSessionId;
        static Resources() { 
              uri = new Uri(ConnectionInfo.PORTAL_BASE_URI); 
              reset();
        }
        
        public static HttpClient Client
        { 
            get
            { 
                return client;
            } 
        }
        /// <summary>
        /// jSessionId must be set before this call, because its value is put into the cookie when
        /// the new client is built.
        /// </summary>
        public static void setCookie()
        {
            HttpClientHandler handler       = new HttpClientHandler();
            client                          = new HttpClient(handler);
            client.BaseAddress              = uri;
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.ExpectContinue = false;
            handler.CookieContainer.Add(uri, new System.Net.Cookie("JSESSIONID", jSessionId));
        }
        public static void reset()
        {
            client = new HttpClient();
            client.BaseAddress = uri;
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.ExpectContinue = false;
        }
    }
}
