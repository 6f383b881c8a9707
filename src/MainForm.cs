/*
 * The main window lists orders, keeps per-order upload progress and speed, and shows alerts and a
 * connection status line. A 5-second UI timer rebuilds the order list from the first page of tasks
 * and, while online and logged in, checks for render results to download. Connection failures set
 * the offline state, and each later successful query clears it. Logging out or a session problem
 * stops polling, listening and uploads, hides this form and opens a new LoginForm. Closing that
 * login form with OK shows this form again; any other result closes it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Client.model;
using Client.model.queryTask;
using Client.socket;
using Client.util;
using Client.util.HTTP;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraSplashScreen;

namespace Client
{
    /// <summary>
    /// 主窗口：订单列表、上传进度、消息提醒
    /// </summary>
    public class MainForm : RibbonForm
    {
        /// <summary>
        /// These delegate types match the signatures of setUploadProgressAndSpeed,
        /// afterSessionProblem, afterConnectionProblem, alert and refreshOrders.
        /// </summary>
        public delegate void SetUploadProgressAndSpeed(string orderNumber, string progress, string speed);
        public delegate void AfterSessionProblem();
        public delegate void AfterConnectionProblem();
        public delegate void Alert(string title, string msg, int tag);
        public delegate void RefreshOrders();

        private readonly ListView orderList = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        private readonly ListBox alertList = new ListBox { Dock = DockStyle.Bottom, Height = 100 };
        private readonly Label statusLabel = new Label { Dock = DockStyle.Bottom, Height = 24, ForeColor = Color.Red, TextAlign = ContentAlignment.MiddleLeft };
        private readonly Button logoutButton = new Button { Text = "退出登录", Dock = DockStyle.Right, Width = 100 };
        /// <summary>
        /// This is a Windows Forms timer, so Tick runs on the UI thread every 5000 ms and can touch
        /// the list controls directly.
        /// </summary>
        private readonly Timer httpTimer = new Timer { Interval = 5000 };
        // 上传进度与速度，刷新订单列表后仍显示
        private readonly Dictionary<string, string[]> uploadProgress = new Dictionary<string, string[]>();

        public MainForm()
        {
            Text = "云渲染客户端";
            Icon = Client.Properties.Resources.XIAOLOGO1616;
            ClientSize = new Size(680, 440);
            StartPosition = FormStartPosition.CenterScreen;
            orderList.Columns.Add("订单号", 240);
            orderList.Columns.Add("状态", 120);
            orderList.Columns.Add("上传进度", 180);
            orderList.Columns.Add("速度", 100);
            Panel toolbar = new Panel { Dock = DockStyle.Top, Height = 32 };
            toolbar.Controls.Add(logoutButton);
            Controls.Add(orderList);
            Controls.Add(toolbar);
            Controls.Add(statusLabel);
            Controls.Add(alertList);
            logoutButton.Click += logoutButton_Click;
            httpTimer.Tick += httpTimer_Tick;
            Shown += MainForm_Shown;
            // The timer is not among the form's controls, so it is disposed here together with the
            // form.
            Disposed += (sender, e) => httpTimer.Dispose();
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
            //关闭登录时的等待窗口
            SplashScreenManager.CloseForm();
            // Polling starts only once the form is first shown, after the wait window is closed.
            startAllHTTPTimers();
        }

        public void startAllHTTPTimers()
        {
            refreshOrders();
            httpTimer.Start();
        }

        //轮询订单列表与渲染结果
        private void httpTimer_Tick(object sender, EventArgs e)
        {
            // The refresh runs even while offline, because a successful query is what sets
            // IS_ONLINE back to true. The download check then waits for that.
            refreshOrders();
            if (!Common.IS_ONLINE || !Status.isLogin)
            {
                return;
            }
            try
            {
                HttpSender.checkDownloadFiles();
            }
            catch (AggregateException)
            {
                Common.afterConnectionProblem();
            }
        }

        /// <summary>
        /// The method asks for page 1 with 50 rows and rebuilds the list from scratch. Each item is
        /// named by its trans_id so that setUploadProgressAndSpeed can find it by key. Progress is
        /// taken from uploadProgress, because clearing the items would otherwise lose it. On a
        /// connection failure, a null result or a session marker, the old list stays as it was.
        /// </summary>
        public void refreshOrders()
        {
            QueryTaskResponseBody result;
            try
            {
                result = HttpSender.queryTask(new QueryTaskRequestBody() { page = 1, rows = 50 });
            }
            catch (AggregateException)
            {
                Common.afterConnectionProblem();
                return;
            }
            // total 为 -555 表示会话失效，已由 afterSessionProblem 处理
            if (result == null || result.total == -555)
            {
                return;
            }
            Common.IS_ONLINE = true;
            statusLabel.Text = "";
            orderList.BeginUpdate();
            orderList.Items.Clear();
            foreach (Mission mission in result.rows)
            {
                string[] progress;
                if (!uploadProgress.TryGetValue(mission.trans_id, out progress))
                {
                    progress = new string[] { "", "" };
                }
                // The columns are trans_id, status, progress and speed, so SubItems[2] and [3] are
                // the two upload columns.
                orderList.Items.Add(new ListViewItem(new string[] { mission.trans_id, mission.status, progress[0], progress[1] }) { Name = mission.trans_id });
            }
            orderList.EndUpdate();
        }

        public void setUploadProgressAndSpeed(string orderNumber, string progress, string speed)
        {
            // The value is stored even when the order is not listed yet, so the next refresh shows
            // it.
            uploadProgress[orderNumber] = new string[] { progress, speed };
            // Items[string] looks up by item Name and gives null when no item has that key.
            ListViewItem item = orderList.Items[orderNumber];
            if (item != null)
            {
                item.SubItems[2].Text = progress;
                item.SubItems[3].Text = speed;
            }
        }

        public void alert(string title, string msg, int tag)
        {
            // The newest alert is inserted at index 0 and shown as time, title, a full-width colon
            // and the message.
            alertList.Items.Insert(0, DateTime.Now.ToString("HH:mm:ss") + " " + title + "：" + msg);
        }

        public void afterConnectionProblem()
        {
            // IS_ONLINE stays false until refreshOrders next succeeds. The tick skips the download
            // check until then.
            Common.IS_ONLINE = false;
            statusLabel.Text = "无法连接至服务器，请检查网络连接。";
        }

        public void afterSessionProblem()
        {
            Common.IS_SESSION_VALID = false;
            backToLogin();
        }

        private void logoutButton_Click(object sender, EventArgs e)
        {
            try
            {
                // If the server cannot be reached, the logout still goes ahead locally.
                HttpSender.logout();
            }
            catch (AggregateException)
            {
            }
            Status.isAfterLogout = true;
            backToLogin();
        }

        //停止轮询、监听与上传，回到登录窗口
        private void backToLogin()
        {
            // This guard makes a second call a no-op until a new login sets isLogin again, for
            // example a session problem after logout.
            if (!Status.isLogin)
            {
                return;
            }
            // The flag is cleared first, then polling, the listener and uploads are stopped before
            // the window is swapped.
            Status.isLogin = false;
            httpTimer.Stop();
            SocketServerFactory.stopListenThread();
            UploadThreadUtil.removeAllUploadThreadWithNew();
            Resources.reset();
            Hide();
            Common.loginForm = new LoginForm();
            // The handler decides whether this form comes back or the program ends.
            Common.loginForm.FormClosed += loginForm_FormClosed;
            Common.loginForm.Show();
        }

        private void loginForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Anything other than OK closes the main form, which ends Application.Run in Program
            // and so exits the process.
            if (((Form)sender).DialogResult != DialogResult.OK)
            {
                Close();
                return;
            }
            // The wait window that may still be open from the login is closed before this form is
            // shown again.
            SplashScreenManager.CloseForm();
            Show();
        }

        /// <summary>
        ///  程序再次启动时显示主窗口
        /// </summary>
        public void OnProgramStarted(object state, bool timeout)
        {
            // BeginInvoke posts the work to the form's UI thread, so this method can be called
            // from a wait callback on another thread. The state and timeout arguments are not
            // read.
            BeginInvoke(new MethodInvoker(() =>
            {
                Show();
                WindowState = FormWindowState.Normal;
                Activate();
            }));
        }
    }
}
