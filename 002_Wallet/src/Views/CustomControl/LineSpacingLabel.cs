/*
 * A CustomLabel with an extra LineSpacing property; its constructor passes all arguments to the
 * base label.
 */
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet.Views.CustomControl
{
    public class LineSpacingLabel : CustomLabel
    {
        public double LineSpacing { get; set; }

        public LineSpacingLabel(string id = null, string pageId = null,
            Theme theme = null,
            string runtimeStyleClass = null) : base(id, pageId, theme, runtimeStyleClass)
        {
        }

    }
}
