using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Client.model;

using Client.socket;
using Client.util;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraSplashScreen;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Client.Tests
{
    /// <summary>
    /// The program's UI thread, its start as Program.Main joins it, and the portal stand-in's controls.
    /// The portal stand-in runs on the address of stubs/Client.exe.config (test.sh starts it).
    /// </summary>
    public abstract class Harness : IDisposable
    {
        private static Form host;

        static Harness()
        {
            // Mono's settings provider reads the config of the entry assembly, which a test domain
            // lacks: the test assembly's own config (stubs/Client.exe.config) is applied by hand.
            ClientSettingsSection section = (ClientSettingsSection)ConfigurationManager.GetSection("applicationSettings/Client.Properties.Settings");
            foreach (SettingElement setting in section.Settings)
            {
                Client.Properties.Settings.Default[setting.Name] = Convert.ChangeType(setting.Value.ValueXml.InnerText, Client.Properties.Settings.Default.Properties[setting.Name].PropertyType);
            }
            Localizer.Active = new ChineseLocalizer();
            // Without a DownloadPath setting, results go to the folder "C:" under the working directory.
            Directory.CreateDirectory("C:");
            ManualResetEvent ready = new ManualResetEvent(false);
            Form created = null;
            Thread thread = new Thread(() =>
            {
                created = new Form();
                IntPtr handle = created.Handle;
                ready.Set();
                Application.Run();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            host = created;
        }

        protected Harness()
        {
            Clean();
        }

        // Kept out of the constructor, whose compilation would read ConnectionInfo before the settings are applied.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Clean()
        {
            Directory.CreateDirectory(ConnectionInfo.DATA_PATH);
            File.Delete(ConnectionInfo.DATA_PATH + "data.bin");
            if (Directory.Exists(UploadCacheFileUtil.getFileBasePath()))
            {
                Directory.Delete(UploadCacheFileUtil.getFileBasePath(), true);
            }
            Stub("minVersion/1.0.0");
        }

        public void Dispose()
        {
            Ui(() =>
            {
                if (Status.isLogin)
                {
                    SocketServerFactory.stopListenThread();
                }
                Status.isLogin = false;
                Status.isAfterLogout = false;
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f != host).ToList())
                {
                    form.Dispose();
                }
                SplashScreenManager.CloseForm();
                Common.mainForm = null;
                Common.loginForm = null;
                Resources.uri = new Uri(ConnectionInfo.PORTAL_BASE_URI);
                Resources.reset();
            });
            UploadThreadUtil.threadQueue.Clear();
            UploadThreadUtil.removeAllUploadThreadWithNew();
        }

        public static void Ui(Action action)
        {
            host.Invoke(action);
        }

        public static T Ui<T>(Func<T> func)
        {
            return (T)host.Invoke(func);
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>Polls the condition on the UI thread until it holds or the time is up.</summary>
        public static bool Eventually(Func<bool> condition, int seconds = 30)
        {
            DateTime deadline = DateTime.Now.AddSeconds(seconds);
            while (!Ui(condition))
            {
                if (DateTime.Now > deadline)
                {
                    return false;
                }
                Thread.Sleep(100);
            }
            return true;
        }

        /// <summary>Shows a login window as Program.Main does, fills it and clicks 登录.</summary>
        public static LoginForm Login(string user, string password, bool autoLogin = false)
        {
            return Ui(() =>
            {
                LoginForm form = Common.loginForm = new LoginForm();
                form.Show();
                Field<TextEdit>(form, "username").Text = user;
                Field<TextEdit>(form, "password").Text = password;
                Field<CheckEdit>(form, "autoLogin").Checked = autoLogin;
                Field<SimpleButton>(form, "loginButton").PerformClick();
                return form;
            });
        }

        /// <summary>Logs in and opens the main window, as Program.Main does after a login.</summary>
        public static MainForm Start(string user = "demo", string password = "demo123")
        {
            LoginForm login = Login(user, password);
            Assert.Equal(DialogResult.OK, Ui(() => login.DialogResult));
            return Ui(() =>
            {
                Common.mainForm = new MainForm();
                Common.mainForm.Show();
                return Common.mainForm;
            });
        }

        private static readonly HashSet<Form> answered = new HashSet<Form>();

        /// <summary>Answers the next message box the program shows and gives back its text.</summary>
        public static Task<string> AnswerMessageBox(DialogResult answer)
        {
            return Task.Run(() =>
            {
                DateTime deadline = DateTime.Now.AddSeconds(30);
                while (DateTime.Now < deadline)
                {
                    Form box = Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && !answered.Contains(f));
                    if (box != null)
                    {
                        answered.Add(box);
                        box.BeginInvoke(new MethodInvoker(() => box.DialogResult = answer));
                        return (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                    }
                    Thread.Sleep(100);
                }
                return null;
            });
        }

        /// <summary>Calls a control of the portal stand-in: endSessions, or minVersion/VERSION.</summary>
        public static void Stub(string control)
        {
            using (HttpClient client = new HttpClient())
            {
                client.PostAsync(ConnectionInfo.PORTAL_BASE_URI + "stub/" + control, null).Result.EnsureSuccessStatusCode();
            }
        }

        public static string BrowserLog()
        {
            string log = Environment.GetEnvironmentVariable("IEXPLORE_LOG");
            return File.Exists(log) ? File.ReadAllText(log) : "";
        }
    }
}
