/*
 * Data types for login: the request, the server's reply, a saved login record, and static state
 * shared across the program for saved users, the current user and login flags.
 */
using System.Collections.Generic;

namespace Client.model
{
    /// <summary>
    /// 登录请求
    /// </summary>
    public class User
    {
        public string nickname { get; set; }
        public string password { get; set; }
        public string client_version { get; set; }
        /// <summary>
        /// nickname_ is sent alongside nickname as part of the login request.
        /// </summary>
        public string nickname_ { get; set; }
    }

    /// <summary>
    /// 登录结果：00 成功，01 版本过低，04 已冻结，其他为账号或密码错误
    /// </summary>
    public class LoginResult
    {
        public string status { get; set; }
        public string detail { get; set; }
        public string key { get; set; }
        public string nickname { get; set; }
    }

    /// <summary>
    /// data.bin 中保存的登录记录
    /// </summary>
    public class UserRecord
    {
        public string nickname { get; set; }
        public string password { get; set; }
        public bool isRecordPassword { get; set; }
        public bool isAutoLogin { get; set; }
    }

    public class UserInfo
    {
        /// <summary>
        /// The saved records are shared statically and keyed by a string, so every form sees the
        /// same map.
        /// </summary>
        public static Dictionary<string, UserRecord> users = new Dictionary<string, UserRecord>();
        public static User currentUser;
    }

    public class Status
    {
        /// <summary>
        /// These are plain static flags with no locking. MainForm clears isLogin in backToLogin and
        /// returns early when it is already false.
        /// </summary>
        public static bool isLogin = false;
        /// <summary>
        /// The logout button sets this to true after it calls HttpSender.logout.
        /// </summary>
        public static bool isAfterLogout = false;
    }

    public class Account
    {
        public string nickname { get; set; }
        /// <summary>
        /// The balance is a decimal, so amounts carry no binary rounding.
        /// </summary>
        public decimal balance { get; set; }
    }
}
