// Stand-in for the DevExpress control suite (a commercial library that cannot be had here).
// Each control is the matching Windows Forms control with only the members the client uses;
// skins are drawing, so look-and-feel members only hold their values.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }

    public enum VertAlignment { Default, Top, Center, Bottom }

    public class ToolTipController : Component
    {
        public ToolTipController(IContainer container) { container.Add(this); }
        public bool Active { get; set; }
    }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseFont { get; set; }
        public bool UseTextOptions { get; set; }
    }

    public class TextOptions
    {
        public VertAlignment VAlignment { get; set; }
    }

    /// <summary>Colours and font of a control, written through to the control it belongs to.</summary>
    public class AppearanceObject
    {
        private readonly Control owner;
        public AppearanceObject(Control owner) { this.owner = owner; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
        public Color BackColor { get { return owner.BackColor; } set { owner.BackColor = value; } }
        public Color ForeColor { get { return owner.ForeColor; } set { owner.ForeColor = value; } }
        public Font Font { get { return owner.Font; } set { owner.Font = value; } }
    }
}

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        public string SkinName { get; set; }
    }

    public class DefaultLookAndFeel : Component
    {
        public DefaultLookAndFeel(IContainer container) { container.Add(this); }
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
    }
}

namespace DevExpress.XtraBars
{
    public class BarItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    public class RibbonPageGroup
    {
        public string Name { get; set; }
        public string Text { get; set; }
    }

    public class RibbonPage
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public List<RibbonPageGroup> Groups { get; } = new List<RibbonPageGroup>();
    }

    public class RibbonControl : Control, ISupportInitialize
    {
        public BarItem ExpandCollapseItem { get; } = new BarItem();
        public List<BarItem> Items { get; } = new List<BarItem>();
        public List<RibbonPage> Pages { get; } = new List<RibbonPage>();
        public int MaxItemId { get; set; }
        public ToolTipController ToolTipController { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RibbonForm : Form
    {
        private bool allowDisplayRibbon = true;
        private RibbonControl ribbon;

        public DefaultBoolean AllowFormGlass { get; set; }
        // Painted with a texture brush rather than through BackgroundImage: under Mono, drawing the
        // image behind the children of a half-transparent panel leaves them unpainted.
        public Image BackgroundImageStore { get; set; }
        public ImageLayout BackgroundImageLayoutStore { get; set; }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (BackgroundImageStore != null)
            {
                using (TextureBrush brush = new TextureBrush(BackgroundImageStore))
                {
                    brush.ScaleTransform((float)ClientSize.Width / BackgroundImageStore.Width, (float)ClientSize.Height / BackgroundImageStore.Height);
                    e.Graphics.FillRectangle(brush, e.ClipRectangle);
                }
            }
        }

        public bool AllowDisplayRibbon
        {
            get { return allowDisplayRibbon; }
            set { allowDisplayRibbon = value; if (ribbon != null) ribbon.Visible = value; }
        }

        public RibbonControl Ribbon
        {
            get { return ribbon; }
            set { ribbon = value; if (ribbon != null) ribbon.Visible = allowDisplayRibbon; }
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder }

    public enum StringId
    {
        TextEditMenuUndo, TextEditMenuCut, TextEditMenuCopy, TextEditMenuPaste,
        TextEditMenuDelete, TextEditMenuSelectAll, TabHeaderButtonClose
    }

    /// <summary>Captions of the controls; the program registers its own as Active.</summary>
    public abstract class Localizer
    {
        public static Localizer Active { get; set; }
        public abstract string Language { get; }
        /// <summary>
        /// This base returns the enum member's name, for example TextEditMenuCopy, whereas
        /// DevExpress's default localizer returns English captions.
        /// </summary>
        public virtual string GetLocalizedString(StringId id) { return id.ToString(); }
    }
}

namespace DevExpress.XtraEditors
{
    public class LabelControl : Label
    {
        public LabelControl() { AutoSize = true; BackColor = Color.Transparent; Appearance = new AppearanceObject(this); }
        public AppearanceObject Appearance { get; }

        // Raised once the new size is settled: under Mono, a SizeChanged handler that moves the label
        // while its size is being set is undone by the next layout.
        protected override void OnSizeChanged(EventArgs e)
        {
            if (IsHandleCreated)
            {
                BeginInvoke(new Action(() => base.OnSizeChanged(e)));
            }
            else
            {
                base.OnSizeChanged(e);
            }
        }
    }

    public class SimpleButton : Button
    {
        public SimpleButton() { Appearance = new AppearanceObject(this); }
        public AppearanceObject Appearance { get; }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        public PanelControl() { SetStyle(ControlStyles.SupportsTransparentBackColor, true); Appearance = new AppearanceObject(this); }
        public AppearanceObject Appearance { get; }
        public new BorderStyles BorderStyle
        {
            get { return base.BorderStyle == System.Windows.Forms.BorderStyle.None ? BorderStyles.NoBorder : BorderStyles.Default; }
            set { base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RepositoryItem : ISupportInitialize
    {
        public RepositoryItem(Control owner) { Appearance = new AppearanceObject(owner); }
        public AppearanceObject Appearance { get; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private readonly CheckEdit owner;
        public RepositoryItemCheckEdit(CheckEdit owner) : base(owner) { this.owner = owner; }
        public string Caption { get { return owner.Text; } set { owner.Text = value; } }
    }

    public class CheckEdit : CheckBox
    {
        public CheckEdit() { Properties = new RepositoryItemCheckEdit(this); }
        public RepositoryItemCheckEdit Properties { get; }
        public object MenuManager { get; set; }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private readonly TextEdit owner;
        private bool showForEmpty;
        public RepositoryItemTextEdit(TextEdit owner) : base(owner) { this.owner = owner; }
        public int MaxLength { get { return owner.MaxLength; } set { owner.MaxLength = value; } }
        public char PasswordChar { get { return owner.PasswordChar; } set { owner.PasswordChar = value; } }
        public bool AutoHeight { get { return owner.AutoSize; } set { owner.AutoSize = value; } }
        public string NullValuePrompt { get { return owner.Prompt.Text; } set { owner.Prompt.Text = value; owner.ShowPrompt(); } }
        public bool NullValuePromptShowForEmptyValue { get { return showForEmpty; } set { showForEmpty = value; owner.ShowPrompt(); } }
    }

    /// <summary>A text box whose right-click menu takes its captions from Localizer.Active, and that shows
    /// its NullValuePrompt in grey over its empty text while it has no focus.</summary>
    public class TextEdit : TextBox
    {
        internal readonly Label Prompt = new Label { AutoSize = true, ForeColor = Color.Gray, Visible = false };

        public TextEdit()
        {
            Properties = new RepositoryItemTextEdit(this);
            ContextMenu = new ContextMenu();
            ContextMenu.Popup += (s, e) => BuildMenu();
            BuildMenu();
            Prompt.Click += (s, e) => Focus();
            Controls.Add(Prompt);
        }

        internal void ShowPrompt() { Prompt.Visible = Properties.NullValuePromptShowForEmptyValue && Text == "" && !Focused; }
        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); ShowPrompt(); }
        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); ShowPrompt(); }
        protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); ShowPrompt(); }

        public RepositoryItemTextEdit Properties { get; }
        public object MenuManager { get; set; }

        private void BuildMenu()
        {
            ContextMenu.MenuItems.Clear();
            AddItem(StringId.TextEditMenuUndo, Undo);
            ContextMenu.MenuItems.Add("-");
            AddItem(StringId.TextEditMenuCut, Cut);
            AddItem(StringId.TextEditMenuCopy, Copy);
            AddItem(StringId.TextEditMenuPaste, Paste);
            AddItem(StringId.TextEditMenuDelete, () => SelectedText = "");
            ContextMenu.MenuItems.Add("-");
            AddItem(StringId.TextEditMenuSelectAll, SelectAll);
        }

        private void AddItem(StringId id, Action action)
        {
            string caption = Localizer.Active == null ? id.ToString() : Localizer.Active.GetLocalizedString(id);
            ContextMenu.MenuItems.Add(caption, (s, e) => action());
        }
    }
}

namespace DevExpress.XtraSplashScreen
{
    /// <summary>A small window shown while the program works; its second line is the description.</summary>
    public class WaitForm : Form
    {
        public virtual void SetDescription(string description) { }
    }

    public class SplashScreenManager
    {
        private readonly WaitForm form;
        private SplashScreenManager(WaitForm form) { this.form = form; }

        public static SplashScreenManager Default { get; private set; }

        public bool IsSplashFormVisible { get { return form.Visible; } }

        public static void ShowForm(Type waitFormType)
        {
            WaitForm form = (WaitForm)Activator.CreateInstance(waitFormType);
            Default = new SplashScreenManager(form);
            // DevExpress shows wait forms on a thread of their own. This stub creates and shows
            // the form on the calling thread and repaints it once, so the form cannot repaint
            // while that thread is busy.
            form.Show();
            form.Refresh();
        }

        public static void CloseForm()
        {
            // With no form open, this stub returns quietly, whereas DevExpress's parameterless
            // CloseForm throws InvalidOperationException in that case.
            if (Default != null)
            {
                Default.form.Close();
                Default = null;
            }
        }

        public void SetWaitFormDescription(string description)
        {
            form.SetDescription(description);
            form.Refresh();
        }
    }
}
