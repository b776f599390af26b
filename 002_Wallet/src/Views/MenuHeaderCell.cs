/*
 * Renders a menu section header row: a single label inside a horizontal stack, showing the bound
 * MenuItem's Title over the header color from the app's menu config. The layout is built once in
 * the constructor. Text and color are filled in OnBindingContextChanged each time the cell is
 * bound to an item, not through the Title property.
 */
using Wallet.Models;
using Wallet.Views.Custom;
using Xamarin.Forms;
using MenuItem = Wallet.Models.MenuItem;

namespace Wallet.Views
{
	public class MenuHeaderCell : ViewCell
    {

        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(MenuCell), null, BindingMode.TwoWay, null, null, null, null, null);
        public static readonly BindableProperty BgColorProperty = BindableProperty.Create("MenuBgColor", typeof(string), typeof(MenuCell), null, BindingMode.TwoWay, null, null, null, null, null);

        private CustomLabel menuLabel;
        private StackLayout horizontalLayout;


        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        public string BgColor
        {
            get
            {
                return (string)GetValue(BgColorProperty);
            }
        }

        public MenuHeaderCell(string pageId)
        {

            var menuCellLayout = new CustomStackLayout("MenuPage_CellStyle", pageId);

            var mLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                HeightRequest = (menuCellLayout.HeightRequest / 3) * 2
            };

            this.horizontalLayout = new StackLayout()
            {
                HeightRequest = 100,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };

            this.menuLabel = new CustomLabel("HeaderCellMenuLabel", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent
            };

            this.horizontalLayout.Children.Add(this.menuLabel);
            mLayout.Children.Add(this.horizontalLayout);

            View = mLayout;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext != null)
            {
                // A binding context that is not a MenuItem throws InvalidCastException here.
                MenuItem mItem = (MenuItem)BindingContext;
                if (mItem != null)
                {
                    this.menuLabel.Text = mItem.Title;
                }

                // The header color is applied only when a menu config exists; otherwise the row
                // keeps whatever background it already had. Color.FromHex parses colorHeader as a
                // hex color string.
                if(App.Instance.appConfig.MenuConfig != null)
                    this.horizontalLayout.BackgroundColor = Color.FromHex(App.Instance.appConfig.MenuConfig.colorHeader);
            }
        }
    }
}
