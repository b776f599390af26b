/*
 * Label subclass that adds no behaviour but reports the ControlType string derived from the
 * CustomLabel type rather than from its own.
 */
using Wallet.Helpers;
using Wallet.Models;
using Xamarin.Forms;

namespace Wallet.Views.Custom
{
    public class CustomHtmlLabel : CustomLabel
    {
        public override string ControlType => typeof(CustomLabel).BaseClassName();

        public CustomHtmlLabel(string id = null, string pageId = null, Theme theme = null) : base(id, pageId, theme)
        {
        }
    }
}
