/*
 * Logs in against the test portal and opens the main window, then checks its timer-driven order
 * list, its alert list, the download and removal of finished results, and how it handles an
 * unreachable portal or an ended session. It also checks logout and the second-start signal.
 * Orders are made directly through HttpSender, so the window learns of them only through its own
 * polling.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using Client.model;
using Client.util;
using Client.util.HTTP;
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;
using Xunit;

namespace Client.Tests
{
    public class MainFormTests : Harness
    {
        private static string NewOrder()
        {
            // The commit body carries empty file lists. The returned value is used as the order's
            // trans_id.
            return HttpSender.commitOrder("{\"commitpath\":{\"renderfiles\":\"\",\"externalfiles\":[]}}");
        }

        private static bool Listening()
        {
            try
            {
                // A refused connection throws SocketException, which is read as no listener on the
                // plugin port.
                new TcpClient(ConnectionInfo.LOCALHOST_IP, ConnectionInfo.SOCKET_SERVER_PORT).Close();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        [Fact]
        public void The_main_window_closes_the_wait_form_and_its_timer_lists_the_orders()
        {
            MainForm main = Start();
            Assert.Null(SplashScreenManager.Default);
            Assert.True(Ui(() => Field<Timer>(main, "httpTimer").Enabled));

            string order = NewOrder();

            // The order list is keyed by trans_id and filled only on timer ticks, hence the
            // polling.
            Assert.True(Eventually(() => Field<ListView>(main, "orderList").Items.ContainsKey(order)));
            // "上传中" is the status the portal gives a new order; column 1 holds the status.
            Assert.Equal("上传中", Ui(() => Field<ListView>(main, "orderList").Items[order].SubItems[1].Text));
        }

        [Fact]
        public void An_alert_from_another_thread_is_listed_without_blocking_it()
        {
            MainForm main = Start();

            // Wait returns false if the alert call holds its calling thread for more than five
            // seconds.
            Assert.True(Task.Run(() => Common.Alert("提示", "消息")).Wait(5000));

            Assert.Contains(Ui(() => Field<ListBox>(main, "alertList").Items.Cast<string>().ToList()), a => a.EndsWith("提示：消息"));
        }

        [Fact]
        public void A_finished_result_is_downloaded_once_and_deleted_from_the_portal()
        {
            MainForm main = Start();
            string order = NewOrder();
            // With no files, the portal's Complete sets the result to an empty string rather than
            // null. That is enough for the order to appear in the result list.
            HttpSender.ensureOrderFilesComplete(order);
            Assert.True(Eventually(() => Resources.Client.GetStringAsync(ConnectionInfo.RESULT_LIST).Result.Contains(order)));

            HttpSender.checkDownloadFiles();
            // The second check runs while the first download may still be going. The single alert
            // checked below shows the result is fetched only once.
            HttpSender.checkDownloadFiles();

            // The DownloadPath setting uses backslashes, which are turned into the platform's
            // separator.
            string downloaded = Common.getRegSettings("DownloadPath").Replace('\\', Path.DirectorySeparatorChar) + order + ".txt";
            Assert.True(Eventually(() => File.Exists(downloaded) && DownloadThreadUtil.DownloadThreads.Count == 0));
            // Deleting a result makes the portal set it to null, which drops the order from the
            // list.
            Assert.DoesNotContain(order, Resources.Client.GetStringAsync(ConnectionInfo.RESULT_LIST).Result);
            Assert.Single(Ui(() => Field<ListBox>(main, "alertList").Items.Cast<string>().Where(a => a.Contains(order)).ToList()));
        }

        [Fact]
        public void A_portal_out_of_reach_is_shown_in_the_window()
        {
            MainForm main = Start();
            Resources.uri = new Uri("http://127.0.0.1:9/");
            Resources.reset();

            // The refresh is called directly rather than waiting for a timer tick.
            Ui(() => main.refreshOrders());

            Assert.False(Common.IS_ONLINE);
            Assert.Contains("无法连接至服务器", Ui(() => Field<Label>(main, "statusLabel").Text));
            Assert.True(Ui(() => main.Visible));
        }

        [Fact]
        public void An_expired_session_goes_back_to_login_and_a_new_login_restores_the_window()
        {
            MainForm main = Start();
            // This clears every portal session, so the next call with the old cookie gets 401.
            Stub("endSessions");

            Ui(() => main.refreshOrders());

            Assert.False(Ui(() => main.Visible));
            Assert.False(Status.isLogin);
            Assert.False(Listening());
            LoginForm login = Common.loginForm;
            Assert.True(Ui(() => login.Visible));

            Ui(() =>
            {
                // Only the password is typed in again before the click.
                Field<TextEdit>(login, "password").Text = "demo123";
                Field<SimpleButton>(login, "loginButton").PerformClick();
            });

            // The same main window must come back, shown and polling again, rather than a new one.
            Assert.True(Ui(() => main.Visible));
            Assert.True(Ui(() => Field<Timer>(main, "httpTimer").Enabled));
            Assert.True(Listening());
        }

        [Fact]
        public void Logout_ends_the_session_and_shows_the_login_window_without_auto_login()
        {
            // Auto login is checked, so the test below can show that it is no longer acted on
            // after logout.
            Login("demo", "demo123", autoLogin: true);
            MainForm main = Ui(() => { Common.mainForm = new MainForm(); Common.mainForm.Show(); return Common.mainForm; });
            string session = Resources.jSessionId;

            Ui(() => Field<Button>(main, "logoutButton").PerformClick());

            Assert.True(Status.isAfterLogout);
            Assert.False(Ui(() => main.Visible || Field<Timer>(main, "httpTimer").Enabled));
            Assert.False(Listening());
            // Eventually giving false after three seconds means the shown login window did not log
            // in by itself.
            Assert.False(Eventually(() => Common.loginForm.DialogResult == DialogResult.OK, 3));
            Assert.True(Ui(() => Common.loginForm.Visible));
            HttpClientHandler handler = new HttpClientHandler();
            handler.CookieContainer.Add(Resources.uri, new Cookie("JSESSIONID", session));
            // A separate client sends the old session cookie. The portal answers 401 to any
            // non-login call whose cookie names no session, so this shows the logout removed the
            // session.
            Assert.Equal(HttpStatusCode.Unauthorized, new HttpClient(handler).PostAsync(Resources.uri + "portal/client!getAccount.action", new StringContent("{}")).Result.StatusCode);
        }

        [Fact]
        public void A_second_start_brings_the_running_window_back()
        {
            MainForm main = Start();
            Ui(() => { main.WindowState = FormWindowState.Minimized; main.Hide(); });

            Program.ProgramStart.Set();

            Assert.True(Eventually(() => main.Visible && main.WindowState == FormWindowState.Normal));
        }
    }
}
