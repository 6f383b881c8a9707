/*
 * Drives the login window on the UI thread against the test portal and checks both what the window
 * shows and what a login leaves behind: the session, the record in data.bin, the plugin listener
 * on its port, and pages written to the browser log. Each test starts from the state the Harness
 * constructor sets up (no data.bin, no upload cache, minimum version 1.0.0). Tests never run in
 * parallel, so they can share the static Status and Common state that Dispose resets after each
 * one.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Client.model;
using Client.util;
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;
using Newtonsoft.Json;
using System.Collections.Generic;
using Xunit;

namespace Client.Tests
{
    public class LoginTests : Harness
    {
        /// <summary>
        /// The label belongs to the UI thread, so its text is read there through Ui.
        /// </summary>
        private static string Error(LoginForm form)
        {
            return Ui(() => Field<LabelControl>(form, "loginError").Text);
        }

        [Fact]
        public void Login_opens_the_session_saves_the_record_and_starts_the_plugin_listener()
        {
            LoginForm form = Login("demo", "demo123");

            Assert.Equal(DialogResult.OK, Ui(() => form.DialogResult));
            Assert.True(Status.isLogin);
            Assert.False(string.IsNullOrEmpty(Resources.jSessionId));
            Assert.Equal("demo", UserInfo.currentUser.nickname_);
            // data.bin maps each nickname to its record, so a successful login writes the quoted
            // name into the file.
            Assert.Contains("\"demo\"", File.ReadAllText(ConnectionInfo.DATA_PATH + "data.bin"));
            using (TcpClient plugin = new TcpClient())
            {
                // A refused connection throws and fails the test, so reaching the end proves the
                // login left a listener on the plugin port.
                plugin.Connect(ConnectionInfo.LOCALHOST_IP, ConnectionInfo.SOCKET_SERVER_PORT);
            }
        }

        [Fact]
        public void A_plugin_port_held_by_another_program_leaves_the_client_running()
        {
            // The port is taken before login, so the client's listener cannot have it.
            TcpListener other = new TcpListener(IPAddress.Parse(ConnectionInfo.LOCALHOST_IP), ConnectionInfo.SOCKET_SERVER_PORT);
            other.Start();
            try
            {
                LoginForm form = Login("demo", "demo123");
                // The pause gives the client time to meet the taken port before the window's
                // result is read.
                Thread.Sleep(1000);
                Assert.Equal(DialogResult.OK, Ui(() => form.DialogResult));
            }
            finally
            {
                // The port is released in finally, so later tests can bind it even when the
                // assertion fails.
                other.Stop();
            }
        }

        [Fact]
        public void Empty_fields_are_refused_before_any_request()
        {
            LoginForm form = Login("", "x");
            Assert.Equal("用户名不能为空！", Error(form));

            form = Login("demo", "");
            Assert.Equal("密码不能为空！", Error(form));
            // Status.isLogin staying false shows that neither refusal opened a session.
            Assert.False(Status.isLogin);
        }

        [Fact]
        public void A_wrong_password_a_frozen_user_and_no_portal_each_bring_the_window_back_with_the_reason()
        {
            // For an unknown nickname or a wrong password, the portal answers status 02.
            LoginForm form = Login("demo", "wrong");
            Assert.Equal("账号或密码错误，请重新输入！", Error(form));
            Assert.True(Ui(() => form.Visible));

            // This user's password matches, so the portal reaches its frozen check and answers
            // status 04.
            form = Login("frozen", "frozen123");
            Assert.Equal("用户已冻结，请联系客服！", Error(form));
            Assert.True(Ui(() => form.Visible));

            // Nothing is expected to answer on port 9 of the local host, so the request fails.
            // Resources.reset follows the address change here, as it does in Dispose.
            Resources.uri = new Uri("http://127.0.0.1:9/");
            Resources.reset();
            form = Login("demo", "demo123");
            Assert.Equal("无法连接至服务器...", Error(form));
            Assert.True(Ui(() => form.Visible));
            Assert.False(Status.isLogin);
        }

        [Fact]
        public void An_old_client_is_shown_the_portal_detail_and_the_download_page()
        {
            // With 99.0 above the client's version, the portal answers status 01 with a detail
            // naming 99.0. The box watcher starts before the login, so it is already polling when
            // the box appears.
            Stub("minVersion/99.0");
            var box = AnswerMessageBox(DialogResult.OK);

            LoginForm form = Login("demo", "demo123");

            // Result blocks until the watcher finds the box. It gives null after 30 seconds, which
            // fails Contains.
            Assert.Contains("99.0", box.Result);
            Assert.True(Eventually(() => BrowserLog().Contains(ConnectionInfo.WEB_BASE_URI + "download.htm")));
            Assert.True(Ui(() => form.Visible));
            Assert.Null(SplashScreenManager.Default);
            Assert.False(Status.isLogin);
        }

        [Fact]
        public void The_boxes_keep_each_other_right_and_the_saved_record_follows_them()
        {
            // The window is made but never shown, so only its check boxes' own handlers run.
            LoginForm form = Ui(() => new LoginForm());
            CheckEdit remember = Field<CheckEdit>(form, "passwordRecord"), auto = Field<CheckEdit>(form, "autoLogin");

            // Checking auto login must also check remember password, and clearing remember must
            // clear auto login.
            Ui(() => auto.Checked = true);
            Assert.True(Ui(() => remember.Checked));
            Ui(() => remember.Checked = false);
            Assert.False(Ui(() => auto.Checked));

            Login("demo", "demo123");
            // The record is read back as the nickname-keyed dictionary that data.bin holds.
            UserRecord saved = JsonConvert.DeserializeObject<Dictionary<string, UserRecord>>(File.ReadAllText(ConnectionInfo.DATA_PATH + "data.bin"))["demo"];
            Assert.Equal("", saved.password);
            Assert.False(saved.isAutoLogin);
        }

        [Fact]
        public void A_saved_auto_login_logs_in_by_itself_when_the_window_is_shown()
        {
            // Auto login is checked, which per the previous test also checks remember password, so
            // the record keeps a password.
            Login("demo", "demo123", autoLogin: true);
            // This ends the first session's listener and login flag; see StopListener.
            Ui(() => StopListener());
            // The password is kept in the file, but not as plain text.
            Assert.DoesNotContain("demo123", File.ReadAllText(ConnectionInfo.DATA_PATH + "data.bin"));

            LoginForm second = Ui(() => Common.loginForm = new LoginForm());
            // The new window fills the password back from the saved record before it is shown.
            Assert.Equal("demo123", Ui(() => Field<TextEdit>(second, "password").Text));
            Ui(() => second.Show());

            // Showing the window starts the automatic login. Eventually polls for up to 30 seconds
            // for the OK result.
            Assert.True(Eventually(() => second.DialogResult == DialogResult.OK));
        }

        private static void StopListener()
        {
            // The first login's listener is stopped as the main window's logout does, so the second
            // login can bind the port again.
            socket.SocketServerFactory.stopListenThread();
            // Clearing the flag also keeps Dispose from stopping the listener a second time, since
            // it stops it only while isLogin is set.
            Status.isLogin = false;
        }

        [Fact]
        public void A_second_start_before_login_brings_the_login_window_back()
        {
            // The window is minimized and hidden, which is the state a second start has to undo.
            LoginForm form = Ui(() => { Common.loginForm = new LoginForm(); Common.loginForm.Show(); Common.loginForm.WindowState = FormWindowState.Minimized; Common.loginForm.Hide(); return Common.loginForm; });

            // Setting Program.ProgramStart gives the signal a second start of the program would
            // give.
            Program.ProgramStart.Set();

            Assert.True(Eventually(() => form.Visible && form.WindowState == FormWindowState.Normal));
        }

        [Fact]
        public void The_text_box_menu_reads_the_registered_localizer()
        {
            LoginForm form = Ui(() => new LoginForm());
            ContextMenu menu = Ui(() => Field<TextEdit>(form, "username").ContextMenu);

            // Separator items have the text "-" and are dropped, so only the six commands are
            // compared.
            string[] captions = Ui(() => menu.MenuItems.Cast<MenuItem>().Select(i => i.Text).Where(t => t != "-").ToArray());

            // These captions come from the ChineseLocalizer that Harness registers as
            // Localizer.Active.
            Assert.Equal(new[] { "撤销", "剪切", "复制", "粘贴", "删除", "全部选择" }, captions);
        }

        [Fact]
        public void The_register_and_find_password_links_open_their_pages()
        {
            LoginForm form = Ui(() => new LoginForm());
            foreach (string link in new[] { "lblRegister", "labelFindPwd" })
            {
                Control label = Field<Control>(form, link);
                // Control.OnClick is protected, so it is invoked by reflection to raise Click as a
                // mouse click would.
                Ui(() => typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(label, new object[] { EventArgs.Empty }));
            }

            // Only the later click's page is waited for. The register page, opened by the earlier
            // click, is then expected in the log already.
            Assert.True(Eventually(() => BrowserLog().Contains(ConnectionInfo.WEB_BASE_URI + "findPassword.htm")));
            Assert.Contains(ConnectionInfo.WEB_BASE_URI + "registerPage.htm", BrowserLog());
        }
    }
}
