/*
 * A RelativeLayout holding a control id and page id, both set before the display-config helper and
 * then the theme helper are given the control. ControlType hands the runtime type, not a fixed
 * one, to WalletExtension.BaseClassName.
 */
using Wallet.Helpers;
using Wallet.Models;
using Xamarin.Forms;
namespace Wallet.Views.Custom
{
    public class CustomRelativeLayout : RelativeLayout, ICustomControl
    {
        public CustomRelativeLayout(string id = null, string pageId = null)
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
