/*
 * Supplies Chinese text for DevExpress editor strings: the text-edit context menu commands and the
 * tab close button. Every other string id falls back to the base Localizer.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace Client.util
{
    class ChineseLocalizer:Localizer
    {
        public override string Language
        {
            get { return "Chinese"; }
        }

        /// <summary>
        /// Each returned string is the Chinese word for the command named by its StringId, for
        /// example Copy and Paste.
        /// </summary>
        public override string GetLocalizedString(StringId id)
        {
            switch (id)
            {
                case StringId.TextEditMenuCopy:
                    return "复制";
                case StringId.TextEditMenuPaste:
                    return "粘贴";
                case StringId.TextEditMenuDelete:
                    return "删除";
                case StringId.TextEditMenuUndo:
                    return "撤销";
                case StringId.TextEditMenuSelectAll:
                    return "全部选择";
                case StringId.TextEditMenuCut:
                    return "剪切";
                case StringId.TabHeaderButtonClose:
                    return "关闭";
                default:
                    return base.GetLocalizedString(id);
            }
        }
    }
}
