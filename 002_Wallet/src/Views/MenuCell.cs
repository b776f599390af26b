/*
 * A list cell for side-menu entries. Each row shows an optional icon and a title, and the language
 * and app-version items also get a right-aligned value with an arrow; a 1-high separator sits
 * under every row. The constructor builds the layout once and reads style values such as height,
 * margin and visibility from styled controls created only for that purpose.
 * OnBindingContextChanged fills the cell from the bound Models.MenuItem and from the bindable
 * ImageName and IsPublic values. It also colours the row from the app's menu config.
 */
using FFImageLoading;
using FFImageLoading.Transformations;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network.Responses;
using Wallet.Utils;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Wallet.Views
{
    public class MenuCell : ViewCell
    {
        //UI
        readonly FFImageLoading.Forms.CachedImage image;
        readonly CustomLabel menuLabel;
        readonly StackLayout horizontalLayout;
        readonly StackLayout curLanguageLayout;
        readonly CustomLabel curLanguageLb;

        //Bind
        public static readonly BindableProperty TitleProperty =
        BindableProperty.Create("Title", typeof(string), typeof(MenuCell), null, BindingMode.OneWay);

        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create("ImageName", typeof(string), typeof(MenuCell), null, BindingMode.OneWay);

        public static readonly BindableProperty BgColorProperty =
            BindableProperty.Create("MenuBgColor", typeof(string), typeof(MenuCell), null, BindingMode.OneWay);

        /// <summary>
        /// Stored as a string, but OnBindingContextChanged runs bool.Parse on it whenever a menu
        /// config exists. It must then be "true" or "false" in any letter case; null or other text
        /// throws.
        /// </summary>
        public static readonly BindableProperty IsPublicProperty =
            BindableProperty.Create("IsPublic", typeof(string), typeof(MenuCell), null, BindingMode.OneWay);

        //Method bind
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string ImageName
        {
            get { return (string)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// BgColor and IsPublic have getters only, so their values can only arrive through bindings
        /// on the bindable properties.
        /// </summary>
        public string BgColor
        {
            get { return (string)GetValue(BgColorProperty); }
        }

        public string IsPublic
        {
            get { return (string)GetValue(IsPublicProperty); }
        }

        public MenuCell(string pageId)
        {
            var layoutStyle = new CustomStackLayout("MenuPage_CellStyle", pageId);

            // This CustomImage is created only to copy the Margin its style gives the "MenuImage"
            // id.
            var defaultMargin = new CustomImage("MenuImage", pageId, null).Margin;

            image = new FFImageLoading.Forms.CachedImage
            {
                HeightRequest = 30,
                Margin = defaultMargin
            };

            image.VerticalOptions = LayoutOptions.Center;

            menuLabel = new CustomLabel("SideMenuLabel", pageId, null)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            StackLayout root = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
            };

            // The row height comes from the "MenuPage_CellStyle" styled layout, while the inner
            // horizontal row asks for 100.
            root.HeightRequest = layoutStyle.HeightRequest;

            horizontalLayout = new StackLayout
            {
                HeightRequest = 100,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
            };

            // Hidden by default; OnBindingContextChanged shows it only for the "menu_language" and
            // "menu_appversion" items.
            curLanguageLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                IsVisible = false,
            };

            curLanguageLb = new CustomLabel("CurrentLanguageMenuLabel", pageId, null)
            {
                VerticalOptions = LayoutOptions.Center,
            };
            curLanguageLayout.Children.Add(curLanguageLb);

            Image img = new Image
            {
                Source = ThemeHelper.ImageResourceForImageName("right_arrow_menu.png"),
                Margin = new Thickness(10, 0, 10, 0),
            };
            curLanguageLayout.Children.Add(img);

            horizontalLayout.Children.Add(image);
            horizontalLayout.Children.Add(menuLabel);
            horizontalLayout.Children.Add(curLanguageLayout);

            root.Children.Add(horizontalLayout);
            root.Children.Add(new CustomBoxView("MenuPage_CellSeparator", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                HeightRequest = 1,
            });

            View = root;

            // The visibility of the "ShowIconInCell" styled layout serves as a setting. When that
            // layout is hidden, the icon is hidden and the label gets a 20 left margin in place of
            // the icon, keeping its other margins.
            CustomStackLayout showIconInCell = new CustomStackLayout("ShowIconInCell", pageId);

            if (!showIconInCell.IsVisible)
            {
                image.IsVisible = false;
                menuLabel.Margin = new Thickness(20, menuLabel.Margin.Top, menuLabel.Margin.Right, menuLabel.Margin.Bottom);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext != null)
            {
                // A direct cast, so a non-null BindingContext of any other type throws
                // InvalidCastException here.
                var menuItem = (Models.MenuItem)BindingContext;

                // The icon comes from the bindable ImageName property, not from the menu item.
                // Text starting with "http" (which also covers "https") loads from that URI, and
                // new Uri throws if the text is malformed; any other name is resolved as a themed
                // image resource.
                if (!string.IsNullOrEmpty(ImageName))
                {
                    if (ImageName.StartsWith("http"))
                    {
                        image.Source = ImageSource.FromUri(new System.Uri(ImageName));
                    }
                    else
                    {
                        image.Source = ThemeHelper.ImageResourceForImageName(ImageName);
                    }
                }

                if (menuItem != null)
                {
                    menuLabel.Text = menuItem.Title;

                    // Ids are compared exactly and case-sensitively; for these two items the extra
                    // label shows the current language name or the app version.
                    if (menuItem.Id.Equals("menu_language"))
                    {
                        curLanguageLayout.IsVisible = true;

                        string languageName = AppSettings.Instance.LanguageName();

                        curLanguageLb.Text = languageName;
                    }
                    else if (menuItem.Id.Equals("menu_appversion"))
                    {
                        curLanguageLayout.IsVisible = true;

                        string appVersion = Hardware.GetAppVersion();
                        curLanguageLb.Text = appVersion;
                    }
                }

                // With no menu config the row background is left unchanged; otherwise IsPublic
                // picks the public or private hex colour.
                if (App.Instance.appConfig.MenuConfig != null)
                {
                    if (bool.Parse(IsPublic))
                    {
                        horizontalLayout.BackgroundColor = Color.FromHex(App.Instance.appConfig.MenuConfig.colorPublic);
                    }
                    else
                    {
                        horizontalLayout.BackgroundColor = Color.FromHex(App.Instance.appConfig.MenuConfig.colorPrivate);
                    }
                }

            }

        }

    }
}
