using System;
using Xamarin.Forms;
using Wallet.Helpers;
using Wallet.Models;

namespace Wallet.Views.Custom
{
    public class CustomStackLayout : StackLayout, ICustomControl
    {
        public int ExtraHeight { get; set; }
        private bool IsSizeChanged;
        public Action<string> ShowLineError;
        public Action HideLineError;
        public string Code { get; set; }
        public bool Checked { get; set; }
        public string DefaultText { get; set; }

        public CustomStackLayout(string id = null, string pageId = null)
        {
            ControlId = id;
            PageId = pageId;
            LayoutHelper.ApplyDisplayConfig(this);
            ThemeHelper.ApplyTheme(this);

            //Add wrapper if you want to fix case text multiline
            this.SizeChanged += CustomStackLayout_SizeChanged;
        }

        /// <summary>
        /// This is a one-shot growth for horizontal stacks. IsSizeChanged is set before
        /// HeightRequest changes, so the resize this causes does not add ExtraHeight again.
        /// Example: Height 40 with ExtraHeight 10 gives 50.
        /// </summary>
        void CustomStackLayout_SizeChanged(object sender, EventArgs e)
        {
            // While ExtraHeight is 0 the flag stays false, so a value set later still applies on
            // the next size change.
            if (Orientation == StackOrientation.Horizontal && Height != Double.NaN && !IsSizeChanged && ExtraHeight > 0)
            {
                IsSizeChanged = true;
                /*
                * Hien tai dang bi truong hop trên viewport text dài 2 dòng nhưng khi chuyển sang gia tri tiep theo chi co 1 dòng
                * view port ko can doi dc vi` fix cứng Height
                */
                HeightRequest = Height + ExtraHeight;
            }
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

        /// <summary>
        /// This runs only on Android and fixes the side margins at 5 while keeping top and bottom.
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
