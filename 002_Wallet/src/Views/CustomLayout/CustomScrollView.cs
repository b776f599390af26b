/*
 * A ScrollView that carries a control id and a page id and applies the display configuration and
 * theme when it is constructed.
 */
using Xamarin.Forms;
using Wallet.Views.Custom;
using Wallet.Helpers;

namespace Wallet.Views.CustomLayout
{
    public class CustomScrollView : ScrollView, ICustomControl
    {
        string _id, _pageId;

        public string ControlId
        {
            get { return _id; }
            set
            {
                _id = value;
            }
        }

        public string PageId
        {
            get { return _pageId; }
            set
            {
                _pageId = value;
            }
        }

        public string ControlType { get { return this.GetType().BaseClassName(); } }

        public string RunTimeStyleClass { get; set; }

        public CustomScrollView(string id = null, string pageId = null)
        {
            this.ControlId = id;
            this.PageId = pageId;

            // The ids are assigned first, so ApplyDisplayConfig and ApplyTheme run with them
            // already set.
            this.ApplyDisplayConfig(null);
            this.ApplyTheme();
        }

    }
}
