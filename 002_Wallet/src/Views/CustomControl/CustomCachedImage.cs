/*
 * An FFImageLoading cached image that holds a control id, page id and style class, and applies
 * display configuration and then the theme when it is constructed.
 */
using FFImageLoading.Forms;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet.Views.CustomControl
{
    public class CustomCachedImage : CachedImage, ICustomControl
    {
        /// <summary>
        /// The ids are set before either helper runs.
        /// </summary>
        public CustomCachedImage(string id = null, string pageId = null)
        {
            this.ControlId = id;
            this.PageId = pageId;
            LayoutHelper.ApplyDisplayConfig(this);
            ThemeHelper.ApplyTheme(this);
        }

        public string ControlId { get; set; }

        public string ControlType => GetType().BaseClassName();

        public string PageId { get; set; }

        public string RunTimeStyleClass { get; set; }
    }
}
