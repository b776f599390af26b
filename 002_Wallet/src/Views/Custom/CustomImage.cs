/*
 * An Image that stores a control id and page id before the theme and display-config helpers run.
 * ControlType comes from the runtime type, and ImageSourcePath is only stored.
 */
using Xamarin.Forms;
using Wallet.Models;
using Wallet.Helpers;

namespace Wallet.Views.Custom
{
    public class CustomImage : Image, ICustomControl
    {
        public string ControlId { get; set; }
        public string PageId { get; set; }
        public string ControlType { get { return WalletExtension.BaseClassName(GetType()); } }
        public string ImageSourcePath { get; set; }
        public string RunTimeStyleClass { get; set; }
        public CustomImage(string id = null, string pageId = null, Theme theme = null)
        {
            ControlId = id;
            PageId = pageId;
            ThemeHelper.ApplyTheme(this);
            LayoutHelper.ApplyDisplayConfig(this);
        }

        /// <summary>
        /// The constructor does not call this. On Android it replaces only the horizontal margins
        /// with 5, leaving top and bottom untouched.
        /// </summary>
        public void FixWidthAndroidUI()
        {
            if (Device.RuntimePlatform == "Android")
            {
                this.Margin = new Thickness(5, this.Margin.Top, 5, this.Margin.Bottom);
            }
        }
    }
}
