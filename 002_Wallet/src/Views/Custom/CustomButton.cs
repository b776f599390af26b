/*
 * A Button that records a control id and page id, then hands itself to the theme helper and
 * afterwards the display-config helper. ControlType passes the runtime type through
 * WalletExtension.BaseClassName.
 */
using Xamarin.Forms;
using Wallet.Models;
using Wallet.Helpers;

namespace Wallet.Views.Custom
{
    public class CustomButton : Button, ICustomControl
    {
        public string ControlId { get; set; }
        public string ControlType { get { return WalletExtension.BaseClassName(GetType()); } }
        public string PageId { get; set; }
        public string RunTimeStyleClass { get; set; }
        public CustomButton(string id = null, string pageId = null, Theme theme = null)
        {
            ControlId = id;
            PageId = pageId;
            ThemeHelper.ApplyTheme(this);
            LayoutHelper.ApplyDisplayConfig(this);
        }
    }
}
