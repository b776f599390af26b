/*
 * A Forms progress bar that holds a control id, page id and runtime style class, and styles itself
 * when constructed.
 */
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet.Views.CustomControl
{
    public class CustomProgressBar : ProgressBar, ICustomControl
    {
        public string ControlId { get; set; }

        public string ControlType => GetType().BaseClassName();

        public string PageId { get; set; }

        public string RunTimeStyleClass { get; set; }

        public CustomProgressBar(string id = null, string pageId = null,
            Theme theme = null,
            string runtimeStyleClass = null) : base()
        {
            ControlId = id;
            PageId = pageId;
            RunTimeStyleClass = runtimeStyleClass;

            // The theme is applied first and display configuration second, after the ids and the
            // style class are set.
            ThemeHelper.ApplyTheme(this);
            LayoutHelper.ApplyDisplayConfig(this);
        }

    }
}
