/*
 * A small fixed tool window, centred on screen, that shows two centred 30-pixel label rows while
 * login runs. The lower row is the description, and SetDescription replaces its text.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraSplashScreen;

namespace Client
{
    /// <summary>
    /// 登录时的等待窗口
    /// </summary>
    public class LoginWaitForm : WaitForm
    {
        private readonly Label description = new Label { Text = "正在登录...", Dock = DockStyle.Top, Height = 30, TextAlign = ContentAlignment.MiddleCenter };

        public LoginWaitForm()
        {
            Text = "请稍候";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(240, 70);
            Controls.Add(description);
            // This label is added after the description and so is docked first, which puts it in
            // the top row above the description.
            Controls.Add(new Label { Text = "请稍候", Dock = DockStyle.Top, Height = 30, TextAlign = ContentAlignment.MiddleCenter });
        }

        public override void SetDescription(string description)
        {
            this.description.Text = description;
        }
    }
}
