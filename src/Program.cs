/*
 * The program runs as a single instance through a named auto-reset event. A later launch only
 * signals the event and exits. The first launch shows the login form, runs the main form only if
 * login ended with OK, and then ends the process.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Client.util;
using DevExpress.XtraEditors.Controls;

namespace Client
{
    static class Program
    {
        /// <summary>
        /// The value is set by the EventWaitHandle constructor below: true only when this process
        /// created the named event.
        /// </summary>
        private static bool firstStart;

        /// <summary>
        /// 程序再次启动时通知已运行的程序显示窗口
        /// </summary>
        public static EventWaitHandle ProgramStart = new EventWaitHandle(false, EventResetMode.AutoReset, "Client.ProgramStart", out firstStart);

        [STAThread]
        static void Main()
        {
            if (!firstStart)
            {
                // With auto-reset, Set wakes one waiting thread and then resets the event.
                ProgramStart.Set();
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The captions of the DevExpress controls are taken from this localizer.
            Localizer.Active = new ChineseLocalizer();

            Common.loginForm = new LoginForm();
            Application.Run(Common.loginForm);
            if (Common.loginForm.DialogResult == DialogResult.OK)
            {
                Common.mainForm = new MainForm();
                Application.Run(Common.mainForm);
            }
            // 监听与上传线程是前台线程，关闭主窗口即结束进程
            Environment.Exit(0);
        }
    }
}
