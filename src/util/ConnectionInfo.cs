/*
 * This class holds fixed addresses and paths. The portal and web base URLs are built from
 * application settings, and the plugin socket port is fixed. It also holds the per-user data
 * folder and the portal's relative endpoint paths.
 */
using System;
using System.IO;
using Client.Properties;

namespace Client.util
{
    /// <summary>
    /// 服务器地址与本地路径
    /// </summary>
    class ConnectionInfo
    {
        public static readonly string PORTAL_BASE_URI = "http://" + Settings.Default.PORTAL_DOMAIN_NAME + ":" + Settings.Default.PORTAL_PORT + "/";
        public static readonly string WEB_BASE_URI = "http://" + Settings.Default.WEB_DOMAIN_NAME + ":" + Settings.Default.WEB_PORT + "/";
        public static readonly string LOCALHOST_IP = Settings.Default.LOCALHOST_IP;
        // 插件连接的端口
        public const int SOCKET_SERVER_PORT = 9870;
        /// <summary>
        /// The path ends with a separator, so file names can be appended by plain concatenation, as
        /// UploadCacheFileUtil does.
        /// </summary>
        public static readonly string DATA_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Client") + Path.DirectorySeparatorChar;
        // 门户对失效会话的应答（401）
        public const string SESSION_INVALID = "Unauthorized";

        /// <summary>
        /// These are relative paths, to be joined to PORTAL_BASE_URI. RESULT_DELETE ends with a
        /// slash, ready for an id.
        /// </summary>
        public const string CHECK = "portal/upload/check/";
        public const string GET_UPLOAD_PATH = "portal/upload/path/";
        public const string ENSURE_UPLOAD_COMPLETE = "portal/upload/complete/";
        public const string RESULT_LIST = "portal/result/list";
        public const string RESULT_DELETE = "portal/result/";
        /// <summary>
        /// Unlike the paths above, UPLOAD is already a full URL.
        /// </summary>
        public static readonly string UPLOAD = PORTAL_BASE_URI + "portal/upload/part";
    }
}
