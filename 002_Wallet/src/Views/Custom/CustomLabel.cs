/*
 * A Label carrying a control id, a page id and a runtime style class, all handed to the theme and
 * display-config helpers. TransactionItemCell builds these labels with config ids just to read the
 * Text and IsVisible the helpers give them. ControlType is virtual, so subclasses can replace it.
 */
using Xamarin.Forms;
using Wallet.Models;
using Wallet.Helpers;

namespace Wallet.Views.Custom
{
    public class CustomLabel : Label, ICustomControl
    {
        public float LetterSpacing { get; set; }

        public string ControlId { get; set; }
        public virtual string ControlType
        {
            get
            {
                return WalletExtension.BaseClassName(GetType());
            }
        }
        public string PageId { get; set; }
        public bool IsValid { get; set; } //We only serve for case set text in code, not binding
        public string RunTimeStyleClass { get; set; }

        public Color DeselectedTextColor { get; set; }

        public CustomLabel(string id = null, string pageId = null, Theme theme = null, string runtimeStyleClass = null)
        {
            ControlId = id;
            PageId = pageId;
            // Assigned before the helpers run, so the style class is already set when ThemeHelper
            // receives the label.
            RunTimeStyleClass = runtimeStyleClass;
            ThemeHelper.ApplyTheme(this);
            LayoutHelper.ApplyDisplayConfig(this);
        }

        /// <summary>
        /// Opt-in and not called by the constructor. On iOS it sets the LineHeight multiplier to 1;
        /// other platforms are left unchanged.
        /// </summary>
        public void FixLineHeightiOS_UI()
        {
            if (Device.RuntimePlatform == "iOS")
            {
                this.LineHeight = 1;
            }
        }

        public void FixWidthAndroidUI()
        {
            if (Device.RuntimePlatform == "Android")
            {
                this.Margin = new Thickness(5, this.Margin.Top, 5, this.Margin.Bottom);
            }
        }
    }
}
