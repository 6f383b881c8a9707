/*
 * Holds application-wide static state, namely the open forms and the online and session flags,
 * along with helpers that can be called from any thread. The form helpers forward to mainForm and
 * use Invoke when the caller is not on the form's UI thread, so worker threads such as the socket
 * readers can report problems and refresh orders. Without mainForm they do nothing, except Alert,
 * which falls back to a message box. The rest are file, registry and hashing utilities, plus
 * pwdEncoding, which builds the password token sent with the top-up page request.
 */
using System;
using System.Text;
using Client.model;
using System.Windows.Forms;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;

namespace Client.util
{
    class Common
    {
        public static MainForm mainForm;
        public static LoginForm loginForm;
        public static bool IS_ONLINE = false;
        public static bool IS_SESSION_VALID = false;

        /// <summary>
        /// 会话出问题了，做后期恢复处理
        /// </summary>
        public static void afterSessionProblem() {
            if (mainForm != null)
            {
                Resources.reset();
                if (mainForm.InvokeRequired)
                {
                    MainForm.AfterSessionProblem af = new MainForm.AfterSessionProblem(mainForm.afterSessionProblem);
                    mainForm.Invoke(af);
                }
                else
                {
                    mainForm.afterSessionProblem();
                }
            }
        }

        /// <summary>
        /// 连接有问题，后期清理恢复处理
        /// </summary>
        public static void afterConnectionProblem() {
            if (mainForm != null)
            {
                if (mainForm.InvokeRequired)
                {
                    MainForm.AfterConnectionProblem af = new MainForm.AfterConnectionProblem(mainForm.afterConnectionProblem);
                    mainForm.Invoke(af);
                }
                else
                {
                    mainForm.afterConnectionProblem();
                }
            }
        }
        /// <summary>
        /// 消息提醒
        /// </summary>
        /// <param name="title"></param>
        /// <param name="msg"></param>
        public static void Alert(string title, string msg, int tag)
        {
            if (mainForm != null)
            {
                if (mainForm.InvokeRequired)
                {
                    MainForm.Alert af = new MainForm.Alert(mainForm.alert);
                    mainForm.Invoke(af, new object[] { title, msg, tag });
                }
                else
                {
                    mainForm.alert(title, msg, tag);
                }
            }
            else
            {
                // Without a main form, only the message is shown and the title and tag are
                // dropped.
                MessageBox.Show(msg);
            }

        }
        public static void Alert(string title, string msg)
        {
            Alert(title, msg, 0);
        }
        /// <summary>
        /// Asks the main form to reload its order list, for example after createTask saves a new
        /// order.
        /// </summary>
        public static void RefreshOrder()
        {
            if (mainForm != null)
            {
                if (mainForm.InvokeRequired)
                {
                    MainForm.RefreshOrders af = new MainForm.RefreshOrders(mainForm.refreshOrders);
                    mainForm.Invoke(af);
                }
                else
                {
                    mainForm.refreshOrders();
                }
            }
        }

        public static void rename(string oldName, string newName) {
            // Does nothing if the source is missing; an existing target is deleted first because
            // File.Move throws when the destination exists.
            if (File.Exists(oldName))
            {
                if (File.Exists(newName))
                {
                    File.Delete(newName);
                }
                File.Move(oldName, newName);
            }
        }

        /// <summary>
        /// Reads the named value from a fixed Settings key under HKLM\SOFTWARE and appends a
        /// backslash. A missing key or value throws inside the try, so the result stays C:\.
        /// </summary>
        public static string getRegSettings(string name) {

            string path = "C:\\";
            try
            {
                Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine;
                Microsoft.Win32.RegistryKey software = hklm.OpenSubKey("SOFTWARE", false);

                Microsoft.Win32.RegistryKey aimdir = software.OpenSubKey("Valroro\\RCClient\\Settings", false);

                path = aimdir.GetValue(name).ToString() + "\\";
            }
            catch
            {
            }
            return path;
        }

        /// <summary>
        /// Returns the SHA-1 of the file contents as 40 lowercase hex digits; for example, bytes 0A
        /// 1B become 0a1b once the hyphens that BitConverter inserts are removed.
        /// </summary>
        public static string getHashCode(string file)
        {
            using (FileStream stream = File.OpenRead(file))
            {
                SHA1Managed sha = new SHA1Managed();
                byte[] checksum = sha.ComputeHash(stream);
                string fileMessageString = BitConverter.ToString(checksum).Replace("-", String.Empty);
                return fileMessageString.ToLower();
            }
        }

        public static String Md5Encrypt(String str)
        {
            String pwd = "";
            MD5 md5 = MD5.Create();//实例化一个md5对像
            // 加密后是一个字节类型的数组，这里要注意编码UTF8/Unicode等的选择　
            byte[] s = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
            // 16 hash bytes at two digits each give a 32-character string, which is the length
            // that pwdEncoding indexes into.
            for (int i = 0; i < s.Length; i++)
            {
                // 将得到的字符串使用十六进制类型格式。格式后的字符是小写的字母，如果使用大写（X）则格式后的字符是大写字符
                pwd = pwd + s[i].ToString("x2");
            }
            return pwd;
        }

        /// <summary>
        /// Builds a 149-character token from the MD5 of the current user's password mixed with
        /// random filler, so UserInfo.currentUser must be set.
        /// </summary>
        public static String pwdEncoding() {
            char[] rsp = Common.Md5Encrypt(UserInfo.currentUser.password).ToCharArray();
            String seed =String.Empty;
            for (int i = 0; i < 4; i++)//Guid.NewGuid().ToString()随机种子计算128位必须用循环
            {
                seed += Guid.NewGuid().ToString().Replace("-", "");
            }//随机生成一个128个字符的种子
            seed = seed.Substring(0, 117);//取前117个字符作为填充字符
            Int32[] mixsar1 = new Int32[32] { 24, 20, 8, 28, 14, 17, 26, 5, 
                                                31, 22, 12, 30, 4, 21, 29, 3, 
                                                18, 11, 27, 32, 10, 25, 23, 15, 
                                                19, 16, 1, 9, 13, 2, 7, 6 };
            Char[] seed2 = new Char[32];

            // Reorders the 32 hash characters: seed2[i] takes the character at 1-based position
            // mixsar1[i], so seed2[0] is rsp[23].
            for (int i = 0; i < mixsar1.Length; i++)
            {
                //下标从0开始所以
                seed2[i] = rsp[mixsar1[i] - 1];
            }
            Int32[] mixsar2 = new Int32[32] {
                                                100, 132, 147, 1, 4, 8, 12, 146, 
                                                120 , 115, 123, 50, 30, 9, 110, 18, 
                                                25, 37, 135, 29, 87, 20, 145, 142, 
                                                133, 148, 125, 5, 130, 90, 114, 127 
                                            };
            Char[] password = new Char[149];
            Char[] seed3 = seed.ToCharArray();
            Int32 j = 1;
            Int32 k = 0;
            // Fills positions 1 to 149. A position listed in mixsar2 at index i gets seed2[i], and
            // every other position takes the next filler character. The 32 listed positions plus
            // 117 filler positions cover all 149; for example, position 1 is mixsar2[3] and gets
            // seed2[3], while position 2 gets seed3[0].
            for (; j <= password.Length; j++)
            {
                Boolean b = false;
                for (Int32 i = 0; i < mixsar2.Length; i++)
                {
                    if (j == mixsar2[i])
                    {
                        password[j - 1] = seed2[i];
                        b = true;
                        break;
                    }
                }
                if (b == false)
                {
                    password[j - 1] = seed3[k];
                    k++;
                }
            }
            String mix = new String(password);
            return mix;
        }

        
    }
}
