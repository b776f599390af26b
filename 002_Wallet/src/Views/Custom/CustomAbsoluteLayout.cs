/*
 * An AbsoluteLayout tagged with a control id and page id. Both ids are stored before the
 * display-config helper and then the theme helper receive the control, so the helpers see them.
 * ControlType passes the runtime type to WalletExtension.BaseClassName.
 */
using Wallet.Helpers;
using Wallet.Models;
using Xamarin.Forms;

namespace Wallet.Views.Custom
{
    public class CustomAbsoluteLayout : AbsoluteLayout, ICustomControl
    {
        public CustomAbsoluteLayout(string id = null, string pageId = null)
        {
            ControlId = id;
            PageId = pageId;
            LayoutHelper.ApplyDisplayConfig(this);
            ThemeHelper.ApplyTheme(this);
        }

        public string ControlId
        {
            get;
            set;
        }
        public string PageId { get; set; }
        public string ControlType
        {
            get
            {
                return WalletExtension.BaseClassName(GetType());
            }
        }
        public string RunTimeStyleClass { get; set; }
    }
}
