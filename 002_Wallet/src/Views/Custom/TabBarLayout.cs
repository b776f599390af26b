/*
 * Horizontal tab bar that builds a MenuItemLayout for each of the app's tab items, up to ten, and
 * marks the one whose id matches the initially selected menu. Each cell's tap goes to
 * HandleTabSelected. That method either opens a custom item in the external browser or sends
 * guests to login for member-only items. Otherwise it moves the highlight, notifies MenuTapHandler
 * and asks the main page to show the item. selectedMenuId holds the current tab across these
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using MenuItem = Wallet.Models.MenuItem;

namespace Wallet.Views.Custom
{
    public class TabBarLayout : CustomStackLayout
    {
        /// <summary>
        /// Stays false until a one-shot timer fires 600 ms after construction; taps before then are
        /// ignored.
        /// </summary>
        bool isClick = false;
        public MenuHandler MenuTapHandler;
        string selectedMenuId = "";
        IList<MenuItem> menus = new List<MenuItem>();
        /// <summary>
        /// Bar height is 49 plus the bottom safe-area inset, which matches the bottom padding set
        /// in the constructor.
        /// </summary>
        public static double FixedHeight => 49 + App.SafeAreaBottom;
        private const int MaxItemCount = 10;

        public Action<string> LoadingAction { get; set; }

        public IList<MenuItem> MenuItems
        {
            get { return menus; }
            // Assigning a list adds cells for it through BuildMenus.
            set
            {
                this.menus = value;
                BuildMenus();
            }
        }


        public TabBarLayout(MenuItem selectedMenu) : base("Home_TabBar", "CommonPage")
        {
            // Stored before MenuItems is assigned, because BuildMenus compares each item's id with
            // it.
            this.selectedMenuId = selectedMenu.Id;
            this.Spacing = 0;
            Orientation = StackOrientation.Horizontal;
            VerticalOptions = LayoutOptions.End;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            MenuItems = App.Instance.TabBarItems;
            // for padding on home tabbar
            Padding = new Thickness(0, 0, 0, App.SafeAreaBottom);
            Device.StartTimer(TimeSpan.FromMilliseconds(600), delegate
            {
                isClick = true;
                // Returning false stops the timer after its first tick.
                return false;
            });

        }

        void BuildMenus()
        {
            var count = Math.Min(MenuItems.Count, MaxItemCount);

            for (var i = 0; i < count; i++)
            {
                var menuItem = MenuItems[i];

                var isSelected = menuItem.Id == this.selectedMenuId;
                // Writes the flag onto the shared menu item, which MenuItemLayout reads when it is
                // constructed.
                menuItem.IsSelected = isSelected;

                var itemLayout = new MenuItemLayout(i, menuItem);
                itemLayout.MenuTappedHandler += async (s, m) =>
                {
                    await HandleTabSelected(s, m);
                };

                this.Children.Add(itemLayout);
            }
        }

        async Task HandleTabSelected(int selectedIndex, MenuItem menuItem)
        {
            if (!isClick)
                return;

            // Re-tapping the current internal tab does nothing.
            if (menuItem.Id == this.selectedMenuId && menuItem.MenuType == MenuType.MENU_INTERNAL)
                return;

            if (menuItem.MenuType == MenuType.MENU_CUSTOM && menuItem.OpenInBrowser)
            {
                TrackingManager.GetInstance().Access_CustomMenu(menuItem.Name);

                // Browser items are tracked and opened externally without changing the selected
                // tab.
                await Browser.OpenAsync(menuItem.URL, BrowserLaunchMode.External);
            }
            else
            {
                if (!App.Instance.IsLoginSuccess && !menuItem.IsPublic)
                {
                    // If the login menu is already selected, no further login prompt is shown.
                    if (App.Instance.SelectedMenuId.Equals(MenuItem.LoginMenuId))
                        return;

                    if (((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation.NavigationStack.Count != 1)
                    {
                        await ((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation.PopToRootAsync();
                    }

                    // The requested item is remembered before the login page is shown.
                    App.Instance.menuItemPrev = menuItem;
                    await App.Instance.ShowLoginPageRequiredForGuestUserAccessMemberPageAsync();
                    return;
                }

                this.selectedMenuId = menuItem.Id;

                for (int i = 0; i < Math.Min(MenuItems.Count, MaxItemCount); i++)
                {
                    try
                    {
                        var menus = MenuItems[i];
                        // Relies on child i being the cell for menu item i, as BuildMenus added
                        // them in that order; exceptions are swallowed for each cell.
                        var itemLayout = this.Children[i] as MenuItemLayout;
                        if (itemLayout != null)
                        {
                            itemLayout.IsSelected = selectedIndex == i;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                if (MenuTapHandler != null)
                {
                    MenuTapHandler(selectedIndex, menuItem);
                }
                // Listeners are notified only after the highlight is updated and before navigation
                // starts.
                this.TabHandler(menuItem);
            }
        }

        private void TabHandler(MenuItem menuItem)
        {
            //if user still on create member  account tab , don't change...
            App.Instance.ProcessSaveUnChangedProfile(async () =>
            {
                // Pops the detail stack back to its root, then raises item selection with the
                // tapped menu item; any failure is swallowed.
                try
                {
                    if (((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation.NavigationStack.Count != 1)
                    {
                        await ((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation.PopToRootAsync();
                    }
                    var item = new SelectedItemChangedEventArgs(menuItem);
                    App.Instance.MainContentPage.OnItemSelected(null, item);
                }
                catch (Exception)
                {
                }
            });
        }
    }
}
