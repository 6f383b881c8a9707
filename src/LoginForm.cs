/*
 * Drives the client's sign-in window. It restores the saved account from a local JSON file, checks
 * the input, sends the credentials through HttpSender and branches on the returned status code. On
 * success it saves the account, protecting the password for the current Windows user when
 * remembering is on, and publishes the user in UserInfo. It then starts the socket listener,
 * resumes uploads left in the cache folder and starts the main form's timers before closing. The
 * remember-password and auto-login boxes keep each other consistent through their change handlers,
 * and a thread-pool wait on Program.ProgramStart brings a window forward each time that handle is
 * signalled.
 */
using Client.model;
using Client.util;
using Client.util.HTTP;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraSplashScreen;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Client.socket;

namespace Client
{
    public class LoginForm : RibbonForm
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraBars.Ribbon.RibbonControl ribbon;
        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup1;
        private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel1;
        private DevExpress.Utils.ToolTipController toolTipController1;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private System.Windows.Forms.ImageList imageList1;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private DevExpress.XtraEditors.LabelControl lblRegister;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        /// <summary>
        /// Receives every validation and server message; its SizeChanged handler keeps it centred
        /// in panelControl1.
        /// </summary>
        private DevExpress.XtraEditors.LabelControl loginError;
        private DevExpress.XtraEditors.LabelControl labelFindPwd;
        private DevExpress.XtraEditors.CheckEdit autoLogin;
        private DevExpress.XtraEditors.CheckEdit passwordRecord;
        private DevExpress.XtraEditors.TextEdit username;
        private DevExpress.XtraEditors.TextEdit password;
        private DevExpress.XtraEditors.SimpleButton loginButton;

        /// <summary>
        /// Order matters: controls and their CheckedChanged handlers must exist before
        /// loadLoginInfo fills them. The wait registered at the end has an infinite timeout and is
        /// not one-shot, so OnProgramStarted runs on every signal and its timeout argument stays
        /// false.
        /// </summary>
        public LoginForm()
        {
            // Creates the controls and wires the CheckedChanged handlers that loadLoginInfo relies
            // on below.
            InitializeComponent();
            // 设置启用双缓冲
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            //使用自定义的渲染图标
            this.Icon = Client.Properties.Resources.XIAOLOGO1616;

            //读取登录信息
            loadLoginInfo();

            //设置输入提示
            username.Properties.NullValuePrompt = "请输入示例账号/手机号/邮箱";
            username.Properties.NullValuePromptShowForEmptyValue = true;
            password.Properties.NullValuePrompt = "请输入密码";
            password.Properties.NullValuePromptShowForEmptyValue = true;

            //设置panel颜色
           this.panelControl1.BackColor = Color.FromArgb(50,255,255,255);
            //初始化登录窗口监听程序启动的线程
           ThreadPool.RegisterWaitForSingleObject(Client.Program.ProgramStart, OnProgramStarted, null, -1, false);

        }

        /// <summary>
        ///  程序再次启动时显示当前窗口
        /// </summary>
        /// <param name="state"></param>
        /// <param name="timeout"></param>
        private void OnProgramStarted(Object state,bool timeout)
        {
            // Runs on a thread-pool thread. Before login it restores the login window; after login
            // the main form handles the request instead.
            if (!Status.isLogin)
            {
                //回调在线程池线程上，交给界面线程显示窗口
                Common.loginForm.BeginInvoke(new MethodInvoker(() =>
                {
                    Common.loginForm.Visible = true;
                    Common.loginForm.WindowState = FormWindowState.Normal;
                    Common.loginForm.Activate();
                }));
            }
            else
            {
                if (Common.mainForm != null)
                {
                    // Forwarded with the same arguments, so the main form applies its own restore
                    // logic.
                    Common.mainForm.OnProgramStarted(state, timeout);
                }
            }

        }

        //点击登录按钮
        private void simpleButton1_Click(object sender, EventArgs e)
        {

            // Only an exactly empty string is rejected; whitespace-only input still goes to the
            // server.
            if (username.Text == "")
            {
               loginError.Text = "用户名不能为空！";
                return;
            }

            if (password.Text == "")
            {
                loginError.Text =  "密码不能为空！";
                return;
            }

            login();
            
        }

        //登录方法
        private void login()
        {
            //登录窗口隐藏
            this.Hide();

            // Closes any splash form already open before ShowForm opens the wait form.
            if (SplashScreenManager.Default != null)
            {
                SplashScreenManager.CloseForm();
            }

            //显示等待窗口
            SplashScreenManager.ShowForm(typeof(LoginWaitForm));

            model.User user = new model.User();
            user.nickname = username.Text;
            user.password = password.Text;
            user.client_version = Application.ProductVersion;
            // Blocking call on the UI thread. The wait form stays up until a branch below closes
            // it, and a null result is reported as a connection failure.
            model.LoginResult result = HttpSender.send(user);

            if (result == null)
            {
                this.Show();

                //关闭等待窗口
                if (DevExpress.XtraSplashScreen.SplashScreenManager.Default.IsSplashFormVisible)
                {
                    DevExpress.XtraSplashScreen.SplashScreenManager.CloseForm();
                }

                loginError.Text = "无法连接至服务器...";

                return;
            }

            // "00" is the only success branch. "01" shows the server's detail text and opens the
            // download page once the box returns OK, "04" reports a frozen account, and any other
            // value is reported as a wrong name or password.
            if (result.status == "00")
            {
                // These steps run in order. Status.isLogin is set only when all of them finish,
                // because any exception jumps to the catch and skips it.
                try
                {
                    //设置等待窗口信息
                    DevExpress.XtraSplashScreen.SplashScreenManager.Default.SetWaitFormDescription("加载用户信息...");
                    //记录本次登录信息
                    recordLoginInfo();
                    // The display name comes from the server reply, not from the typed text.
                    user.nickname_ = result.nickname;
                    initMainFormUserInfo(user);
                    SocketServerFactory.startListenThread();
                    // Cleared just before loadFileToUpload refills it from the cache folder.
                    UploadThreadUtil.threadQueue.Clear();
                    loadFileToUpload();
                    loadTimers();
                    this.DialogResult = DialogResult.OK;
                    Status.isLogin = true;
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    MessageBox.Show(ex.StackTrace);
                }

                // Reached whether or not the steps above threw.
                this.Close();
            }
            else if (result.status == "01")
            {
                this.Show();

                //关闭等待窗口
                if (DevExpress.XtraSplashScreen.SplashScreenManager.Default.IsSplashFormVisible)
                {
                    DevExpress.XtraSplashScreen.SplashScreenManager.CloseForm();
                }

                if (MessageBox.Show(result.detail) == System.Windows.Forms.DialogResult.OK)
                {
                    System.Diagnostics.Process.Start("iexplore.exe", ConnectionInfo.WEB_BASE_URI+"download.htm");
                }



            }
            else if(result.status == "04")
            {
                this.Show();
            
                //关闭等待窗口
                if (DevExpress.XtraSplashScreen.SplashScreenManager.Default.IsSplashFormVisible)
                {
                    DevExpress.XtraSplashScreen.SplashScreenManager.CloseForm();
                }

                loginError.Text = "用户已冻结，请联系客服！";

            }
            else
            {
                this.Show();
               
                //关闭等待窗口
                if (DevExpress.XtraSplashScreen.SplashScreenManager.Default.IsSplashFormVisible)
                {
                    DevExpress.XtraSplashScreen.SplashScreenManager.CloseForm();
                }

                loginError.Text =  "账号或密码错误，请重新输入！";
            }
        }

        /// <summary>
        /// Does nothing when the main form has not been created yet.
        /// </summary>
        private void loadTimers()
        {
            if (Common.mainForm != null)
            {
                Common.mainForm.startAllHTTPTimers();
            }

        }



        //检测上次关闭时是否有文件没有被上传，若有的话，重新上传
        private void loadFileToUpload()
        {
            UploadThreadUtil.removeAllUploadThreadWithNew();
            // Each file in the cache folder stands for one order. Its name is the order number,
            // and its first line is a JSON object holding totalSize.
            DirectoryInfo folder=new DirectoryInfo(UploadCacheFileUtil.getFileBasePath());
            if (folder.Exists)
            {
                FileInfo[] files=folder.GetFiles();
                foreach(FileInfo file in files)
                {
                    //读取文件内容
                    FileStream stream = new FileStream(file.FullName, FileMode.Open);
                    StreamReader reader = new StreamReader(stream);
                    String json = reader.ReadLine();
                    stream.Close();
                    reader.Close();

                    //将其解析为对象，无法读取的记录删除
                    JObject jsonObj;
                    long totalSize;
                    try
                    {
                        // A file that fails to parse, or whose totalSize is missing or not
                        // numeric, is deleted and skipped.
                        jsonObj = JObject.Parse(json);
                        totalSize=(long)jsonObj["totalSize"];
                    }
                    catch (Exception)
                    {
                        File.Delete(file.FullName);
                        continue;
                    }

                    //获取文件中所有没有被传入OSS的文件大小
                    long filesSize = UploadCacheFileUtil.getOrderNumberFilesSize(file.Name, jsonObj);

                    // Example: totalSize 1000 with 300 still pending gives CompletedSize 700, and
                    // the order is resumed. When nothing is pending, the cache file is removed.
                    if (filesSize > 0)
                    {
                        OrderInfo info = new OrderInfo();
                        info.OrderNumber = file.Name;
                        info.TotalSize = totalSize;
                        info.CompletedSize = totalSize - filesSize;
                        UploadThreadUtil.uploadOrderFiles(info,jsonObj);

                    }
                    else
                    {
                        //删除文件
                        if (File.Exists(file.FullName))
                        {
                            File.Delete(file.FullName);
                        }
                    }
                    
                }
            }

        }

        //自动登录处理
        private void autoLogin_CheckedChanged(object sender, EventArgs e)
        {
            // Auto-login needs a remembered password, so checking it also checks passwordRecord.
            if (autoLogin.Checked)
            {
                passwordRecord.Checked = true;
            }
        }

        //记住密码
        private void passwordRecord_CheckedChanged(object sender, EventArgs e)
        {
            // The reverse rule: clearing passwordRecord clears autoLogin, so auto-login never
            // stays on alone.
            if (!passwordRecord.Checked)
            {
                autoLogin.Checked = false;
            }
        }

        //加载登录信息
        private void loadLoginInfo()
        {
            //如果目录不存在则创建目录
            Directory.CreateDirectory(ConnectionInfo.DATA_PATH);
            // OpenOrCreate leaves an empty file on the first run, which yields an empty
            // dictionary; malformed JSON falls back to empty as well.
            using (FileStream fs = new FileStream(ConnectionInfo.DATA_PATH + "data.bin", FileMode.OpenOrCreate))
            {
                Dictionary<String, UserRecord> users = null;

                //流不为空
                if (fs.Length > 0)
                {
                    //读取JSON格式的登录信息
                    StreamReader reader = new StreamReader(fs);
                    try
                    {
                        users = JsonConvert.DeserializeObject<Dictionary<String, UserRecord>>(reader.ReadToEnd());
                    }
                    catch (JsonException)
                    {
                        users = null;
                    }
                }

                UserInfo.users = users ?? new Dictionary<String, UserRecord>();

                // Each record overwrites the fields, so with several records the last one
                // enumerated wins, and recordLoginInfo only ever writes one. Setting the boxes
                // fires their handlers: a stored isRecordPassword false with isAutoLogin true ends
                // with both boxes checked.
                foreach (UserRecord user in UserInfo.users.Values)
                {
                    passwordRecord.Checked = user.isRecordPassword;
                    autoLogin.Checked = user.isAutoLogin;
                    username.Text = user.nickname;

                    if (passwordRecord.Checked)
                    {
                        try
                        {
                            // ProtectedData with CurrentUser scope can only be decrypted by the
                            // Windows user who saved it. Any failure, including text that is not
                            // Base64, leaves the stored string shown as the password.
                            password.Text = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(user.password), null, DataProtectionScope.CurrentUser));
                        }
                        catch (Exception)
                        {
                            //旧版本保存的明文密码，下次登录时加密保存
                            password.Text = user.password;
                        }
                    }
                }

            }
        }

        //记录登录信息
        private void recordLoginInfo()
        {
            //在线
            Common.IS_ONLINE = true;
            //标记session有效
            Common.IS_SESSION_VALID = true;

            UserRecord user = new UserRecord();

            // FileMode.Create truncates the file, so it is rewritten with only the account built
            // here.
            using (FileStream fs = new FileStream(ConnectionInfo.DATA_PATH + "data.bin", FileMode.Create))
            {

                user.isRecordPassword = passwordRecord.Checked;
                user.isAutoLogin = autoLogin.Checked;
                user.nickname = username.Text;

                if (user.isRecordPassword)
                {
                    //密码只以当前系统用户的加密形式保存
                    user.password = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password.Text), null, DataProtectionScope.CurrentUser));
                }else
                {
                    // When remembering is off, an empty string is stored so no password stays on
                    // disk.
                    user.password = "";
                }

                if (UserInfo.users.ContainsKey(user.nickname))
                {
                    UserInfo.users.Remove(user.nickname);
                }

                // After Clear, the dictionary and therefore the file hold exactly the current
                // account.
                UserInfo.users.Clear();
                UserInfo.users.Add(user.nickname, user);
                //将对象以JSON格式输出到fs中
                using (StreamWriter writer = new StreamWriter(fs))
                {
                    writer.Write(JsonConvert.SerializeObject(UserInfo.users));
                }

            }
        }

        //检查是否需要自动登录
        private void checkAutoLogin()
        {
            //允许自动登录 并且checkbox被勾选
            if (!Status.isAfterLogout && autoLogin.Checked && username.Text != "" && password.Text != "")
            {
                // Skipped after a logout and whenever either field is empty. login hides this
                // window while it works.
                login();
            }

        }



        /// <summary>
        /// Fires once the window is first displayed, so an automatic login starts with the window
        /// already on screen.
        /// </summary>
        private void LoginForm_Shown(object sender, EventArgs e)
        {
            checkAutoLogin();           

        }

        /// <summary>
        /// 将登录用户信息加载mainform
        /// </summary>
        /// <param name="user">登录用户信息</param>
        private void initMainFormUserInfo(model.User user)
        {

            // Published through UserInfo.currentUser, including the nickname_ taken from the
            // server reply.
            UserInfo.currentUser = user;
        }

        private void LoginForm_Load(object sender, EventArgs e)
        {

        }

        private void lblRegister_Click(object sender, EventArgs e)
        {
            // Starts a separate browser process on a page under ConnectionInfo.WEB_BASE_URI; the
            // password link below works the same way.
            System.Diagnostics.Process.Start("iexplore.exe", ConnectionInfo.WEB_BASE_URI + "registerPage.htm");


        }

        private void labelFindPwd_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("iexplore.exe", ConnectionInfo.WEB_BASE_URI + "findPassword.htm");

        }

        private void panelControl2_Paint(object sender, PaintEventArgs e)
        {

        }

        private void loginError_SizeChanged(object sender, EventArgs e)
        {
            // Centres the label in the panel. Example: a 400x200 panel and a 100x20 label put it
            // at (150, 90).
            loginError.Location = new System.Drawing.Point(this.panelControl1.Width / 2 - loginError.Width /2, this.panelControl1.Height / 2 - loginError.Height / 2);
        }

        /// <summary>
        /// The components container owns the tooltip controller, look-and-feel and image list, so
        /// disposing it releases them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout. It sets AcceptButton to loginButton so Enter triggers the login
        /// click, limits the user name to 50 characters and the password to 16, and attaches the
        /// Load, Shown, click, CheckedChanged and SizeChanged handlers used above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginForm));
            this.ribbon = new DevExpress.XtraBars.Ribbon.RibbonControl();
            this.ribbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ribbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
            this.defaultLookAndFeel1 = new DevExpress.LookAndFeel.DefaultLookAndFeel(this.components);
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.lblRegister = new DevExpress.XtraEditors.LabelControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.loginError = new DevExpress.XtraEditors.LabelControl();
            this.labelFindPwd = new DevExpress.XtraEditors.LabelControl();
            this.autoLogin = new DevExpress.XtraEditors.CheckEdit();
            this.passwordRecord = new DevExpress.XtraEditors.CheckEdit();
            this.username = new DevExpress.XtraEditors.TextEdit();
            this.password = new DevExpress.XtraEditors.TextEdit();
            this.loginButton = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.ribbon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.autoLogin.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.passwordRecord.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.username.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.password.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // ribbon
            // 
            this.ribbon.ExpandCollapseItem.Id = 0;
            this.ribbon.ExpandCollapseItem.Name = "";
            this.ribbon.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.ribbon.ExpandCollapseItem});
            resources.ApplyResources(this.ribbon, "ribbon");
            this.ribbon.MaxItemId = 1;
            this.ribbon.Name = "ribbon";
            this.ribbon.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.ribbonPage1});
            this.ribbon.ToolTipController = this.toolTipController1;
            // 
            // ribbonPage1
            // 
            this.ribbonPage1.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ribbonPageGroup1});
            this.ribbonPage1.Name = "ribbonPage1";
            resources.ApplyResources(this.ribbonPage1, "ribbonPage1");
            // 
            // ribbonPageGroup1
            // 
            this.ribbonPageGroup1.Name = "ribbonPageGroup1";
            resources.ApplyResources(this.ribbonPageGroup1, "ribbonPageGroup1");
            // 
            // toolTipController1
            // 
            this.toolTipController1.Active = false;
            // 
            // defaultLookAndFeel1
            // 
            this.defaultLookAndFeel1.LookAndFeel.SkinName = "Sharp";
            // 
            // labelControl3
            // 
            this.labelControl3.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("labelControl3.Appearance.BackColor")));
            resources.ApplyResources(this.labelControl3, "labelControl3");
            this.labelControl3.Name = "labelControl3";
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.imageList1, "imageList1");
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // panelControl1
            // 
            this.panelControl1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panelControl1.Appearance.BackColor")));
            this.panelControl1.Appearance.Options.UseBackColor = true;
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.lblRegister);
            this.panelControl1.Controls.Add(this.labelControl1);
            this.panelControl1.Controls.Add(this.loginError);
            this.panelControl1.Controls.Add(this.labelFindPwd);
            this.panelControl1.Controls.Add(this.autoLogin);
            this.panelControl1.Controls.Add(this.passwordRecord);
            this.panelControl1.Controls.Add(this.username);
            this.panelControl1.Controls.Add(this.password);
            this.panelControl1.Controls.Add(this.loginButton);
            resources.ApplyResources(this.panelControl1, "panelControl1");
            this.panelControl1.Name = "panelControl1";
            // 
            // lblRegister
            // 
            this.lblRegister.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblRegister.Appearance.Font")));
            this.lblRegister.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("lblRegister.Appearance.ForeColor")));
            this.lblRegister.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.lblRegister, "lblRegister");
            this.lblRegister.Name = "lblRegister";
            this.lblRegister.Click += new System.EventHandler(this.lblRegister_Click);
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl1.Appearance.Font")));
            this.labelControl1.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("labelControl1.Appearance.ForeColor")));
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.Name = "labelControl1";
            // 
            // loginError
            // 
            this.loginError.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("loginError.Appearance.ForeColor")));
            resources.ApplyResources(this.loginError, "loginError");
            this.loginError.Name = "loginError";
            this.loginError.SizeChanged += new System.EventHandler(this.loginError_SizeChanged);
            // 
            // labelFindPwd
            // 
            this.labelFindPwd.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelFindPwd.Appearance.Font")));
            this.labelFindPwd.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("labelFindPwd.Appearance.ForeColor")));
            this.labelFindPwd.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.labelFindPwd, "labelFindPwd");
            this.labelFindPwd.Name = "labelFindPwd";
            this.labelFindPwd.Click += new System.EventHandler(this.labelFindPwd_Click);
            // 
            // autoLogin
            // 
            resources.ApplyResources(this.autoLogin, "autoLogin");
            this.autoLogin.MenuManager = this.ribbon;
            this.autoLogin.Name = "autoLogin";
            this.autoLogin.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("autoLogin.Properties.Appearance.Font")));
            this.autoLogin.Properties.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("autoLogin.Properties.Appearance.ForeColor")));
            this.autoLogin.Properties.Appearance.Options.UseFont = true;
            this.autoLogin.Properties.Appearance.Options.UseForeColor = true;
            this.autoLogin.Properties.Caption = resources.GetString("autoLogin.Properties.Caption");
            this.autoLogin.CheckedChanged += new System.EventHandler(this.autoLogin_CheckedChanged);
            // 
            // passwordRecord
            // 
            resources.ApplyResources(this.passwordRecord, "passwordRecord");
            this.passwordRecord.MenuManager = this.ribbon;
            this.passwordRecord.Name = "passwordRecord";
            this.passwordRecord.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("passwordRecord.Properties.Appearance.Font")));
            this.passwordRecord.Properties.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("passwordRecord.Properties.Appearance.ForeColor")));
            this.passwordRecord.Properties.Appearance.Options.UseFont = true;
            this.passwordRecord.Properties.Appearance.Options.UseForeColor = true;
            this.passwordRecord.Properties.Caption = resources.GetString("passwordRecord.Properties.Caption");
            this.passwordRecord.CheckedChanged += new System.EventHandler(this.passwordRecord_CheckedChanged);
            // 
            // username
            // 
            resources.ApplyResources(this.username, "username");
            this.username.MenuManager = this.ribbon;
            this.username.Name = "username";
            this.username.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("username.Properties.Appearance.Font")));
            this.username.Properties.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("username.Properties.Appearance.ForeColor")));
            this.username.Properties.Appearance.Options.UseFont = true;
            this.username.Properties.Appearance.Options.UseForeColor = true;
            this.username.Properties.Appearance.Options.UseTextOptions = true;
            this.username.Properties.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.username.Properties.AutoHeight = ((bool)(resources.GetObject("username.Properties.AutoHeight")));
            this.username.Properties.MaxLength = 50;
            // 
            // password
            // 
            resources.ApplyResources(this.password, "password");
            this.password.MenuManager = this.ribbon;
            this.password.Name = "password";
            this.password.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("password.Properties.Appearance.Font")));
            this.password.Properties.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("password.Properties.Appearance.ForeColor")));
            this.password.Properties.Appearance.Options.UseFont = true;
            this.password.Properties.Appearance.Options.UseForeColor = true;
            this.password.Properties.Appearance.Options.UseTextOptions = true;
            this.password.Properties.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.password.Properties.AutoHeight = ((bool)(resources.GetObject("password.Properties.AutoHeight")));
            this.password.Properties.MaxLength = 16;
            this.password.Properties.PasswordChar = '*';
            // 
            // loginButton
            // 
            this.loginButton.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("loginButton.Appearance.Font")));
            this.loginButton.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.loginButton, "loginButton");
            this.loginButton.Name = "loginButton";
            this.loginButton.Click += new System.EventHandler(this.simpleButton1_Click);
            // 
            // LoginForm
            // 
            this.AcceptButton = this.loginButton;
            this.AllowDisplayRibbon = false;
            this.AllowFormGlass = DevExpress.Utils.DefaultBoolean.False;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayoutStore = System.Windows.Forms.ImageLayout.Stretch;
            this.BackgroundImageStore = Client.Properties.Resources.loginBackGround;
            this.Controls.Add(this.panelControl1);
            this.Controls.Add(this.labelControl3);
            this.Controls.Add(this.ribbon);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "LoginForm";
            this.Ribbon = this.ribbon;
            this.Load += new System.EventHandler(this.LoginForm_Load);
            this.Shown += new System.EventHandler(this.LoginForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.ribbon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.autoLogin.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.passwordRecord.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.username.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.password.Properties)).EndInit();
            this.ResumeLayout(false);

        }

    }
}
