/*
 * Runs a store-locator page that shows a map of stores, a search row with a text box and a brand
 * picker, and a list of store cells below. A constructor starts loading brands; UpdateBrands then
 * stores them and builds the subviews, and OnAppearing asks for location permission once, runs a
 * store search and puts a new map into the placeholder. Every search trigger (entry completion,
 * search icon, brand picker, OnSearchCompleted) writes curSearchText and curBrandCodeText and
 * calls SearchStoreLocator, which shows a loading screen. UpdateAll then binds the results, pins
 * them on the map and hides the loading screen, while ShowEmptyData shows the empty message
 * instead. BuildContentContainer must run before BuildSubviews, because the subviews are added to
 * the layout it creates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Plugin.Geolocator;
using Plugin.Messaging;
using Plugin.Permissions.Abstractions;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Utils;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using Wallet.Views.CustomControl;
using Wallet.Views.ViewCells;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Position = Xamarin.Forms.Maps.Position;

namespace Wallet.Views
{
    public class FindUsPage : HeaderBasePage<IFindUsView, FindUsViewModel>, IFindUsView, ISearchAction
    {
        /// <summary>
        /// Map shown inside mapPlaceholder; it can be null when location permission was not granted
        /// at build time, so every map call below uses the null-conditional operator.
        /// </summary>
        private CustomMap storeMap;
        private const double mapZoomKM = 2.0;
        private const int topBarHeight = 30;
        private const int mapHeight = 250;
        private ListView storeListView;
        private AbsoluteLayout mainInfoContainer;
        private ContentView mapPlaceholder;
        private CustomAbsoluteLayout layoutOtherStoreTitle;
        private CustomLabel emptyLabel;
        private CustomEntryEx searchEntry;
        private CustomCountryPicker searchPicker;
        private CustomStackLayout searchLayout;
        private StackLayout layout;
        /// <summary>
        /// Row height in device units read from config in BuildOtherStoreListView, with a default
        /// of 100.
        /// </summary>
        private int nearestDetailHeight = 100;
        /// <summary>
        /// Top margin of the store-list title, also subtracted in CalculateListViewHeight; it is
        /// set to 0 when both search controls are hidden.
        /// </summary>
        private int otherStoreTopMargin = 30;
        /// <summary>
        /// Height of the search row counted in the list height calculation; set to 40 only when the
        /// StoreDisplayFilterSection config flag is on.
        /// </summary>
        private double searchLayoutHeight;
        /// <summary>
        /// True when the "StoreInfoCell_TapToDetailPage" config layout is visible; passed to each
        /// FindUsInfoCell.
        /// </summary>
        protected bool IsNewStyle;
        private bool isShowSearhText, isShowFilter;
        /// <summary>
        /// Current search state shared by all search triggers; an empty brand code means no brand
        /// filter.
        /// </summary>
        string curSearchText = "";
        string curBrandCodeText = "";
        /// <summary>
        /// Brands in the same order as the picker entries after its first placeholder entry, so
        /// brand i sits at picker index i + 1.
        /// </summary>
        IList<BrandInfo> listBrandInfo = new List<BrandInfo>();
        private List<string> dataList = new List<string>();
        /// <summary>
        /// True when the "HideGoogleMap" config layout is visible; then the map container is hidden
        /// and no map or pins are built.
        /// </summary>
        private bool HideMap;

        protected override string pageId
        {
            get
            {
                return "FindUsPage";
            }
        }

        /// <summary>
        /// Keeps the brand code so BuildSubviews can preselect it in the picker and searches filter
        /// by it. The loading screen shown here stays up until UpdateAll hides it.
        /// </summary>
        public FindUsPage(string _brandCode)
        {
            curBrandCodeText = _brandCode;
            ShowLoadingScreen(true, Message.LoadingBrandDetail);
            Device.BeginInvokeOnMainThread(async () =>
            {
                await viewModel.GetBrandsAsync();
            });
        }


        public FindUsPage()
        {
            ShowLoadingScreen(true, Message.LoadingBrandDetail);
            Device.BeginInvokeOnMainThread(async () =>
            {
                await viewModel.GetBrandsAsync();
            });
            ShowLoadingScreen(false, null);
        }

        protected override bool ShouldShowMenuButton()
        {
            // The menu button appears only when this page is the root of the detail navigation
            // stack; when it was pushed on top of another page, the stack holds more than one
            // page.
            if (App.Instance.MainContentPage.Detail.Navigation.NavigationStack.Count == 1)
            {
                return true;
            }
            return false;
        }
        protected override bool ShouldShowTopRightButton()
        {
            return true;
        }
        public override IFindUsView GetMvvmView()
        {
            return this;
        }

        /// <summary>
        /// Counts permission prompts so OnAppearing asks for location access only on the first
        /// appearance of this page instance.
        /// </summary>
        int count;
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            TrackingManager.GetInstance().Access_Store_Locator();
            // Asks only when the app has no location permission yet. On denial the map container
            // is hidden and the list title loses its top margin so the list moves up; any
            // exception from the prompt or tracking is ignored.
            if (!App.Instance.PermissionLocation && count < 1)
            {
                try
                {
                    count++;
                    var check = await ConfirmPermission();
                    if (check)
                    {
                        await App.Instance.TrackLocationAsync();
                    }
                    else
                    {
                        mainInfoContainer.IsVisible = false;
                        layoutOtherStoreTitle.Margin = new Thickness(0, 0, 0, 0);
                    }
                }
                catch (Exception)
                {
                }
            }
            
            // Re-reads the permission after the prompt, so the flag matches the current system
            // setting on each appearance.
            App.Instance.PermissionLocation = await CurrentLocationPermission();

            SearchStoreLocator();
            // A new map with a zero radius around a fixed center is created on every appearance.
            // It replaces the one from BuildMapLayout and only becomes visible if the placeholder
            // exists; the placeholder is null when the map is hidden or the subviews are not built
            // yet.
            storeMap = new CustomMap(
                    MapSpan.FromCenterAndRadius(
                        new Position(1.351616, 103.808053),
                        Distance.FromMeters(0)));
            storeMap.IsShowingUser = true;
            storeMap.SetVisibleRegion(new MapSpan(new Position(1.351616, 103.808053), 0, 0));

            if (mapPlaceholder != null && storeMap != null)
            {
                mapPlaceholder.Content = storeMap;
            }
        }
        /// <summary>
        /// Fire-and-forget search with the shared text and brand code. The loading screen shown
        /// here is hidden by UpdateAll, not by this method.
        /// </summary>
        public async void SearchStoreLocator()
        {
            ShowLoadingScreen(true, Message.LoadingStores);
            await viewModel.GetSearchStoreLocator(curSearchText, curBrandCodeText);
        }
        public async Task<bool> ConfirmPermission()
        {
            if (!await WalletExtension.CheckPermission(Permission.LocationWhenInUse))
            {
                return false;
            }
            return true;
        }
        public async Task<bool> CurrentLocationPermission()
        {
            return await WalletExtension.CheckCurrentLocationPermission(Permission.LocationWhenInUse);
        }
        /// <summary>
        /// Builds the whole page once the brands are known, since the picker entries come from
        /// listBrandInfo. Results are shown right away only if stores are already loaded.
        /// </summary>
        public void UpdateBrands()
        {
            listBrandInfo = viewModel.BrandsItem;
            BuildSubviews();

            if (viewModel.StoreLocatorItems.Count != 0)
            {
                UpdateAll();
            }
        }

        /// <summary>
        /// If the views are not built yet, the empty state is remembered in isEmptyData and applied
        /// by BuildOtherStoreListView. Otherwise the message replaces both the list and the map.
        /// </summary>
        public void ShowEmptyData()
        {
            if (emptyLabel == null)
            {
                isEmptyData = true;
                return;
            }
            emptyLabel.IsVisible = true;
            storeListView.IsVisible = false;
            mainInfoContainer.IsVisible = false;
            isEmptyData = false;
        }
        /// <summary>
        /// Does nothing before BuildOtherStoreListView has created the list. It shows the list and
        /// map again, so it also undoes ShowEmptyData.
        /// </summary>
        public void UpdateAll()
        {
            if (storeListView == null)
            {
                return;
            }
            if (emptyLabel != null)
            {
                emptyLabel.IsVisible = false;
            }
            storeListView.IsVisible = true;
            mainInfoContainer.IsVisible = true;
            storeListView.ItemsSource = viewModel.StoreLocatorItems;
            // Pins are added only when the view model has a nearest store.
            if (viewModel.NearestStore != null)
            {
                AddPins();
            }
            else
            {
                ShowNearestStoreGroup(false);
            }
            if (App.Instance.appConfig.StoreDisplayFilterSection)
            {
                searchLayoutHeight = 40;
            }

            CalculateListViewHeight();
            ShowLoadingScreen(false, null);
        }

        /// <summary>
        /// Rebuilds all map pins from the store items. Each Position text is read as
        /// "latitude,longitude" with invariant culture, so "1.30, 103.85" gives a pin at
        /// 1.30/103.85 whatever the device locale. Items with fewer than two comma parts are
        /// skipped, and a part that is not a number makes float.Parse throw. The item at index 0
        /// centers the map at a 2 km radius and opens its info window.
        /// </summary>
        private void AddPins()
        {
            if (HideMap)
            {
                mainInfoContainer.IsVisible = false;
                return;
            }
            storeMap?.Pins.Clear();
            for (int i = 0; i < viewModel.StoreLocatorItems.Count; i++)
            {
                var storeItem = viewModel.StoreLocatorItems[i];
                var positions = storeItem.Position.Text.Split(',');
                if (positions.Length < 2) continue;
                var position = new Xamarin.Forms.Maps.Position(float.Parse(positions[0].Trim(), CultureInfo.InvariantCulture), float.Parse(positions[1].Trim(), CultureInfo.InvariantCulture));

                Xamarin.Forms.Maps.Pin pin = new Xamarin.Forms.Maps.Pin
                {
                    Type = Xamarin.Forms.Maps.PinType.Place,
                    Position = position,
                    Label = storeItem?.StoreName?.Text ?? "",
                    Address = storeItem?.Address?.Text ?? ""
                };
                storeMap?.Pins.Add(pin);
                if (i == 0)
                {
                    storeMap?.MoveToRegion(Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(position, Xamarin.Forms.Maps.Distance.FromKilometers(mapZoomKM)));
                    storeMap?.ShowInfoWindow(pin);
                }
            }
        }
        protected override void BuildContentContainer()
        {
            base.BuildContentContainer();
            // These config-driven layouts are never added to the page; only their IsVisible value
            // is read, as a feature flag.
            CustomStackLayout layoutHideMap = new CustomStackLayout("HideGoogleMap", pageId);
            HideMap = layoutHideMap.IsVisible;
            CustomStackLayout layoutPinStoreInfo = new CustomStackLayout("StoreInfoCell_TapToDetailPage", pageId);
            IsNewStyle = layoutPinStoreInfo.IsVisible;

            // Vertical stack that all later sections are appended to, in the order BuildSubviews
            // calls its builders.
            layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentContainer.Children.Add(layout);
        }


        /// <summary>
        /// The order of the builders sets the on-screen order: map, search row, list title, list.
        /// BuildSearchAction must come before BuildOtherStoreTitle, because it sets the visibility
        /// flags the title margin depends on.
        /// </summary>
        private void BuildSubviews()
        {
            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = pageId;
            ThemeHelper.ApplyTheme(contentContainer);

            BuildDetailContent();
            BuildSearchAction();
            BuildOtherStoreTitle();
            BuildOtherStoreListView();
            // Preselects the brand given to the constructor. The picker index is the brand index
            // plus one, because of the placeholder entry; a code matching listBrandInfo[2] selects
            // index 3.
            if (curBrandCodeText != "")
            {
                for (int i = 0; i < listBrandInfo.Count; i++)
                {
                    if (curBrandCodeText.Equals(listBrandInfo[i].BrandCode))
                    {
                        searchPicker.SelectedIndex = i + 1;
                        break;
                    }
                }
            }

        }
        private void BuildSearchAction()
        {

            // Added hidden with a fixed height of 40; the visible search controls live in
            // gridSearch.
            searchLayout = new CustomStackLayout("SearchLayout", pageId)
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 0,
                HeightRequest = 40,
                IsVisible = false
            };

            layout.Children.Add(searchLayout);

            Grid gridSearch = new Grid()
            {
                ColumnSpacing = 0,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
            };
            // Two equal star columns, one for text search and one for the brand filter; a hidden
            // control's column is later set to zero stars so the other takes the full width.
            gridSearch.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridSearch.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridSearch.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            layout.Children.Add(gridSearch);
            CustomLabel lblCountry = new CustomLabel("SearchPicker_caption", pageId);

            var groupSearchByTextLayout = new CustomAbsoluteLayout("StoreInfoCell_SearchByText", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5, 0),
                BackgroundColor = Color.Transparent
            };
            gridSearch.Children.Add(groupSearchByTextLayout, 0, 0);

            CustomLabel searchByStoreCaptionLabel = new CustomLabel("SearchByStore_caption", pageId)
            {
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.FromHex("#7d7d7d"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 5)
            };
            // The caption sits over the entry and acts as its placeholder; the focus handlers
            // below hide it while the user types and bring it back only when the entry is left
            // empty.
            groupSearchByTextLayout.Children.Add(searchByStoreCaptionLabel, new Rectangle(5, 1, 1, 1), AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.SizeProportional);
            searchEntry = new CustomEntryEx()
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent
            };
            groupSearchByTextLayout.Children.Add(searchEntry, new Rectangle(0, 1, 1, 1), AbsoluteLayoutFlags.All);
            searchEntry.Focused += (sender, e) =>
            {

                if (string.IsNullOrEmpty(searchEntry.Text))
                {
                    searchByStoreCaptionLabel.IsVisible = false;
                }

            };
            searchEntry.Unfocused += (sender, e) =>
            {
                if (string.IsNullOrEmpty(searchEntry.Text))
                {
                    searchByStoreCaptionLabel.IsVisible = true;
                }
                else
                {
                    searchByStoreCaptionLabel.IsVisible = false;
                }
            };
            searchEntry.Completed += (sender, e) =>
            {
                curSearchText = searchEntry.Text;
                SearchStoreLocator();
            };

            // A right margin of 35 keeps typed text clear of the 35-wide search icon placed at the
            // right edge.
            searchEntry.Margin = new Thickness(
                searchEntry.Margin.Left,
                searchEntry.Margin.Top,
                15 + 20,
                searchEntry.Margin.Bottom);

            var bxVSearch = new BoxView()
            {
                Color = lblCountry.TextColor
            };
            // Full width and one unit high at the bottom of the group, drawing an underline in the
            // caption color.
            groupSearchByTextLayout.Children.Add(bxVSearch, new Rectangle(0, 1, 1, 1), AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
            var imageSearch = new Image()
            {
                Source = ThemeHelper.ImageResourceForImageName("icon_search.png"),
                Margin = new Thickness(10, 0, 0, 0)
            };
            groupSearchByTextLayout.Children.Add(imageSearch, new Rectangle(1, 0, 35, 35), AbsoluteLayoutFlags.PositionProportional);
            var tapSearch = new TapGestureRecognizer();
            tapSearch.Tapped += (s, e) =>
            {
                curSearchText = searchEntry.Text;
                SearchStoreLocator();

            };
            imageSearch.GestureRecognizers.Add(tapSearch);

            CustomAbsoluteLayout groupSearchByFilterLayout = new CustomAbsoluteLayout("StoreInfoCell_SearchByFilter", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(5, 0)
            };
            gridSearch.Children.Add(groupSearchByFilterLayout, 1, 0);

            dataList.Add(Message.FilterByBrands);
            for (int i = 0; i < listBrandInfo.Count; i++)
            {
                dataList.Add(listBrandInfo[i].BrandName);
            }

            // CreatePicker assigns searchPicker as a side effect, so searchPicker is not null when
            // it is added on the next line.
            var picker = CreatePicker(dataList);
            picker.HorizontalOptions = LayoutOptions.FillAndExpand;
            groupSearchByFilterLayout.Children.Add(searchPicker, new Rectangle(0, 1, 1, 1), AbsoluteLayoutFlags.All);
            groupSearchByFilterLayout.Children.Add(picker, new Rectangle(0, 1, 1, 1), AbsoluteLayoutFlags.All);

            var bxVFilter = new BoxView()
            {
                Color = lblCountry.TextColor
            };
            groupSearchByFilterLayout.Children.Add(bxVFilter, new Rectangle(0, 1, 1, 1), AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
            var imageFilter = new Image()
            {
                Source = ThemeHelper.ImageResourceForImageName("drop_down_arrow.png")
            };
            groupSearchByFilterLayout.Children.Add(imageFilter, new Rectangle(1, 0.5, 15, 8), AbsoluteLayoutFlags.PositionProportional);
            var tapFilter = new TapGestureRecognizer();
            tapFilter.Tapped += (s, e) =>
            {
                // Focusing the picker from the arrow tap opens its selection list; it is posted to
                // the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    searchPicker.Focus();
                });

            };
            imageFilter.GestureRecognizers.Add(tapFilter);
            // Visibility of the two groups comes from config through their control ids; the flags
            // also drive the title margin and list height.
            isShowSearhText = groupSearchByTextLayout.IsVisible;
            isShowFilter = groupSearchByFilterLayout.IsVisible;

            // With both hidden the grid is removed from layout; with one hidden its column width
            // becomes zero stars.
            if (!isShowSearhText && !isShowFilter)
            {
                gridSearch.IsVisible = false;
            }
            else
            {
                if (!isShowSearhText)
                {
                    ColumnDefinition cd = new ColumnDefinition { Width = new GridLength(0, GridUnitType.Star) };
                    gridSearch.ColumnDefinitions[0] = cd;

                }
                if (!isShowFilter)
                {
                    ColumnDefinition cd = new ColumnDefinition { Width = new GridLength(0, GridUnitType.Star) };
                    gridSearch.ColumnDefinitions[1] = cd;

                }
            }
        }

        private CustomStackLayout CreateSearchByNameBox()
        {
            // Fills the searchEntry field through the out parameter, so the Completed handler is
            // attached to the entry this helper builds.
            CustomStackLayout searchEntryLayout = UserEntryCell.BuildEntryLayout(out searchEntry, out View searchByStoreLabel, "SearchEntry", null, false, pageId, Keyboard.Text, false, null, false);
            searchEntry.Completed += (sender, e) =>
            {
                curSearchText = searchEntry.Text;
                SearchStoreLocator();
            };

            searchEntry.Margin = new Thickness(
                searchEntry.Margin.Left,
                searchEntry.Margin.Top,
                15 + 20,
                searchEntry.Margin.Bottom);

            return searchEntryLayout;
        }
        /// <summary>
        /// Builds the brand picker from dataList, whose entry 0 is the "filter by brands"
        /// placeholder, and stores it in searchPicker. lblCountry is replaced by the label that
        /// BuildCountryEntry returns, and the handler writes to that label.
        /// </summary>
        private View CreatePicker(List<string> dataList)
        {
            CustomLabel lblCountry = new CustomLabel(null, null, null, null)
            {
                BackgroundColor = Color.Transparent,
            };
            searchPicker = new CustomCountryPicker(dataList[0], null, null, true, false)
            {
                ItemsSource = dataList,
                SelectedIndex = 0,
                BackgroundColor = Color.Transparent,
            };
            View entryLayout = UserEntryCell.BuildCountryEntry(searchPicker, out lblCountry, null, null);
            entryLayout.BackgroundColor = Color.Transparent;
            searchPicker.SelectedIndexChanged += (sender, e) =>
            {
                lblCountry.Text = searchPicker.Text;
                // Gray text marks the placeholder entry; any real brand is shown in dark text.
                lblCountry.TextColor = searchPicker.SelectedIndex == 0 ? Color.FromHex("7d7d7d") : Color.FromHex("383838");
                lblCountry.Focus();
                // Index 0 clears the brand filter. Any other index maps back to BrandsItem[index -
                // 1], so index 3 filters by the third brand. Both paths keep the current entry
                // text.
                if (searchPicker.SelectedIndex == 0)
                {
                    curSearchText = searchEntry.Text;
                    curBrandCodeText = string.Empty;
                    SearchStoreLocator();
                }
                else
                {
                    var index3 = searchPicker.SelectedIndex - 1;
                    curBrandCodeText = viewModel.BrandsItem[index3].BrandCode;
                    curSearchText = searchEntry.Text;
                    SearchStoreLocator();
                }


            };
            return entryLayout;
        }
        private View CreateBoxView(List<string> dataList)
        {

            CustomLabel lblCountry = new CustomLabel(null, null, null, null);
            searchPicker = new CustomCountryPicker(dataList[0], null, null, true, false)
            {
                ItemsSource = dataList,
                SelectedIndex = 0,
            };

            searchPicker.SelectedIndexChanged += (sender, e) =>
            {
                lblCountry.Text = searchPicker.Text;
                lblCountry.TextColor = searchPicker.SelectedIndex == 0 ? Color.FromHex("7d7d7d") : Color.FromHex("383838");
                lblCountry.Focus();
                if (searchPicker.SelectedIndex == 0)
                {
                    curSearchText = searchEntry.Text;
                    curBrandCodeText = string.Empty;
                    SearchStoreLocator();
                }
                else
                {
                    var index3 = searchPicker.SelectedIndex - 1;
                    curBrandCodeText = viewModel.BrandsItem[index3].BrandCode;
                    curSearchText = searchEntry.Text;
                    SearchStoreLocator();
                }


            };

            // LayoutHelper.BuildPicker replaces lblCountry through the out parameter before any
            // selection can fire the handler above.
            View boxView = LayoutHelper.BuildPicker(searchPicker, out lblCountry, "SearchPicker", pageId, null, null);

            return boxView;
        }
        /// <summary>
        /// Set when ShowEmptyData runs before the list exists, so BuildOtherStoreListView can show
        /// the empty state once it is built.
        /// </summary>
        private bool isEmptyData;


        /// <summary>
        /// Opens the full map page with all store items, but only when a nearest store was found.
        /// </summary>
        public async Task HandleOpenMapNearestButton()
        {
            if (viewModel.NearestStore != null)
            {
                await OpenMapPageAsync(viewModel.StoreLocatorItems);
            }
        }
        private void ShowNearestStoreGroup(bool isShown)
        {
        }

        private void BuildOtherStoreTitle()
        {
            CustomLabel text;
            // The title layout and label take their look and text from config through these ids.
            layoutOtherStoreTitle = CreateTitleLayout(out text, "NearestTitleLayout", "OtherStoreTitle");

            // With no search controls shown the title sits flush under the map; otherwise its
            // configured top margin is kept and reused in the list height calculation.
            if (!isShowSearhText && !isShowFilter)
            {
                otherStoreTopMargin = 0;
                layoutOtherStoreTitle.Margin = new Thickness(0, otherStoreTopMargin, 0, 0);
            }
            else
            {
                otherStoreTopMargin = (int)layoutOtherStoreTitle.Margin.Top;
            }
            layoutOtherStoreTitle.HeightRequest = topBarHeight;
            layout.Children.Add(layoutOtherStoreTitle);
        }
        public override void CallBackUpdateHeight()
        {
            base.CallBackUpdateHeight();
            CalculateListViewHeight();
        }
        /// <summary>
        /// Runs only while the list has a Height of -1, which in Xamarin.Forms means it has not
        /// been laid out yet, and returns when the list does not exist. The list gets the container
        /// height minus the fixed sections: with a container of 700, 700 - (250 + 30 + 30 + 40 +
        /// 30) = 320.
        /// </summary>
        private void CalculateListViewHeight()
        {
            if (storeListView == null || storeListView.Height != -1)
            {
                return;
            }
            if (App.Instance.appConfig.StoreDisplayFilterSection)
            {
                if (!isShowSearhText && !isShowFilter)
                {
                    searchLayoutHeight = 0;
                }
                else
                {
                    searchLayoutHeight = 40;
                }
            }

            const int nearestTitleHeight = 30;

            var listViewHeight = contentContainer.Height - (mapHeight + topBarHeight + nearestTitleHeight + searchLayoutHeight + otherStoreTopMargin);

            storeListView.HeightRequest = listViewHeight;
        }

        private void BuildOtherStoreListView()
        {
            // With the WhatsApp label shown, a row gets an extra topBarHeight; with the default of
            // 100 that is 130.
            nearestDetailHeight = App.Instance.appConfig.GetIntegerValueControl("StoreInfoCell_FixedHeight", pageId, 100);
            // RetainElement builds one FindUsInfoCell per item, each given the view model and the
            // style and map flags.
            storeListView = new ListView(ListViewCachingStrategy.RetainElement)
            {
                ItemTemplate = new DataTemplate(() =>
                {
                    FindUsInfoCell findUsInfoCell = new FindUsInfoCell(viewModel, pageId, IsNewStyle, HideMap);
                    return findUsInfoCell;
                }),
                RowHeight = App.Instance.appConfig.IsVisibleControl("StoreInfoCell_WhatsAppLabel", pageId) ? nearestDetailHeight + topBarHeight : nearestDetailHeight
            };

            CalculateListViewHeight();
            // The separator color depends on the package name of the running app, with a default
            // for all other packages.
            if (Hardware.GetPackageName().Equals("com.velridex.zendevan") || Hardware.GetPackageName().Equals("com.velridex.zendevan.uat"))
            {
                storeListView.SeparatorColor = Color.FromHex("#4e4e4e");
            }
            else if (Hardware.GetPackageName().Equals("com.velridex.altemex.uat") || Hardware.GetPackageName().Equals("com.velridex.altemex")
                || Hardware.GetPackageName().Equals("com.velridex.lorretia.uat") || Hardware.GetPackageName().Equals("com.velridex.lorretia"))
            {
                storeListView.SeparatorColor = Color.FromHex("f8f8f8");
            }
            else if (Hardware.GetPackageName().Equals("com.velridex.dalvilixsg.uat") || Hardware.GetPackageName().Equals("com.velridex.dalvilix"))
            {
                storeListView.SeparatorColor = Color.FromHex("f8f8f8");
            }
            else if (Hardware.GetPackageName().Equals("com.velridex.cylebex.buddy") || Hardware.GetPackageName().Equals("com.velridex.cylebex.uat"))
            {
                storeListView.SeparatorColor = Color.FromHex("000000");
            }
            else
            {
                storeListView.SeparatorColor = Color.FromHex("171717");
            }

            // On iOS the list is transparent and has no separators, which overrides the color
            // chosen above.
            if (Device.RuntimePlatform == Device.iOS)
            {
                storeListView.BackgroundColor = Color.Transparent;
                storeListView.SeparatorVisibility = SeparatorVisibility.None;
            }
            layout.Children.Add(storeListView);

            // The empty message takes the list's requested height, which the list has just
            // received from CalculateListViewHeight.
            emptyLabel = new CustomLabel("LocationServiceNotAllowedMessage", pageId)
            {
                Margin = new Thickness(20, 0),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(2.4),
                IsVisible = false,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = storeListView.HeightRequest
            };
            layout.Children.Add(emptyLabel);
            // Applies an empty state that ShowEmptyData recorded before this list existed.
            if (isEmptyData)
            {
                emptyLabel.IsVisible = true;
                storeListView.IsVisible = false;
                mainInfoContainer.IsVisible = false;
            }
        }

        private void BuildDetailContent()
        {
            // A fixed 250-high container, matching mapHeight in the list height calculation.
            mainInfoContainer = new AbsoluteLayout
            {
                HeightRequest = mapHeight
            };

            layout.Children.Add(mainInfoContainer);

            BuildMapLayout();
        }
        /// <summary>
        /// Fills the map container with a placeholder and a full-map button. The map itself is
        /// created only when location permission is already granted; otherwise storeMap stays null
        /// until OnAppearing makes one.
        /// </summary>
        private void BuildMapLayout()
        {
            if (HideMap)
            {
                mainInfoContainer.IsVisible = false;
                return;
            }
            try
            {
                mapPlaceholder = new ContentView();
                mainInfoContainer.Children.Add(mapPlaceholder, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

                Xamarin.Forms.Image fullMapImage = new Xamarin.Forms.Image
                {
                    WidthRequest = 40,
                    HeightRequest = 40,
                    Margin = new Thickness(5,5),
                    Source = ThemeHelper.ImageResourceForImageName("icon_full_map.png"),
                    BackgroundColor = Color.Transparent
                };

                // A 40-by-40 button anchored at the bottom-left corner of the map container.
                mainInfoContainer.Children.Add(fullMapImage, new Rectangle(0, 1, 40, 40), AbsoluteLayoutFlags.PositionProportional);

                var fullMapTap = new TapGestureRecognizer();
                fullMapTap.Tapped += async (s, e) =>
                {
                    await HandleOpenMapNearestButton();
                };
                fullMapImage.GestureRecognizers.Add(fullMapTap);

                if (App.Instance.PermissionLocation)
                {
                    storeMap = new CustomMap
                        (
                            MapSpan.FromCenterAndRadius
                            (
                                new Position(1.351616, 103.808053),
                                Distance.FromMeters(0)
                            ))
                    {
                        IsShowingUser = true
                    };
                    mapPlaceholder.Content = storeMap;
                }
                else
                {
                    storeMap = null;
                }

            }
            catch (Exception ex)
            {
                // Any failure while building the map is sent as an exception report, and the
                // RequireGGService message is shown instead of a map.
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
                ShowPopupMessage(Message.RequireGGService);
            }
        }
        /// <summary>
        /// Builds a config-styled layout whose label fills it and is centered both ways; the label
        /// is returned through the out parameter.
        /// </summary>
        private CustomAbsoluteLayout CreateTitleLayout(out CustomLabel label, string layoutId, string labelId)
        {
            var layout = new CustomAbsoluteLayout(layoutId, pageId);

            label = new CustomLabel(labelId, pageId)
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            layout.Children.Add(label, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            return layout;
        }

        public async Task OpenMapPageAsync(string address, string positionString, string brandName)
        {
            var page = new MapPage(address, positionString, brandName);
            await OpenPageAsync(page);
        }
        public async Task OpenFindUsDetailPage(StoreItemModel item)
        {
            var page = new FindUsDetailPage(item);
            await OpenPageAsync(page);
        }

        public void ShowStoreInfo(StoreItemModel item)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                DialogStoreInfo.Create(mainContainerLayout, "Store Info", item, viewModel).Show();
            });
        }
        /// <summary>
        /// Not async despite its name. It centers the map on the given "latitude,longitude" text at
        /// a 2 km radius and opens an info window for a new pin. The pin is not added to
        /// storeMap.Pins, and text with fewer than two comma parts is ignored.
        /// </summary>
        public void MoveToStoreAsync(string address, string positionString, string brandName)
        {
            var positions = positionString.Split(',');
            if (positions.Length < 2)
            {
                return;
            }
            var position = new Position(float.Parse(positions[0].Trim(), CultureInfo.InvariantCulture), float.Parse(positions[1].Trim(), CultureInfo.InvariantCulture));

            Xamarin.Forms.Maps.Pin pin = new Xamarin.Forms.Maps.Pin
            {
                Type = Xamarin.Forms.Maps.PinType.Place,
                Position = position,
                Label = brandName,
                Address = address
            };
            storeMap?.MoveToRegion(Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(position, Xamarin.Forms.Maps.Distance.FromKilometers(mapZoomKM)));
            storeMap?.ShowInfoWindow(pin);
        }
        public async Task OpenMapPageAsync(IList<StoreItemModel> listItems)
        {
            var page = new MapPage(listItems);
            await OpenPageAsync(page);
        }
        /// <summary>
        /// Passes the page to the helper, which uses it when placing the call.
        /// </summary>
        public void MakeCall(string address,string number)
        {
            WalletExtension.MakePhoneCall(address, number, this);
        }
        /// <summary>
        /// Search from ISearchAction: replaces the text but keeps the current brand filter.
        /// </summary>
        public void OnSearchCompleted(string keyword)
        {
            curSearchText = keyword;
            SearchStoreLocator();
        }
    }
}
