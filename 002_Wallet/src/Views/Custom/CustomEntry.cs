/*
 * An Entry carrying a control id and page id, which are set before the theme and display-config
 * helpers run so those helpers see them. HasUnderline starts false, and IsValid is a plain flag
 * for callers.
 */
using Xamarin.Forms;
using Wallet.Models;
using Wallet.Helpers;

namespace Wallet.Views.Custom
{
    public class CustomEntry : Entry, ICustomControl
    {
        public string ControlId { get; set; }
        public string PageId { get; set; }
        public bool HasUnderline { get; set; }
        public bool IsValid { get; set; } //We only serve for case set text in code, not binding

        /// <summary>
        /// The constructor does not call this. On Android only, it sets the left and right margins
        /// to 5 and keeps top and bottom, so (0,8,0,4) becomes (5,8,5,4).
        /// </summary>
        public void FixWidthAndroidUI()
        {
            if (Device.RuntimePlatform == "Android")
            {
                this.Margin = new Thickness(5, this.Margin.Top, 5, this.Margin.Bottom);
            }
        }

        public string ControlType
        {
            get
            {
                return WalletExtension.BaseClassName(GetType());
            }
        }
        public string RunTimeStyleClass { get; set; }
        public CustomEntry(string id = null, string pageId = null, Theme theme = null)
        {
            ControlId = id;
            PageId = pageId;
            HasUnderline = false;
            ThemeHelper.ApplyTheme(this);
            LayoutHelper.ApplyDisplayConfig(this);
        }
    }
}
