/*
 * Shows one brand's store details: a map block with a title, the brand name and the nearest store
 * overlaid on it, a call/open-map action bar, then a list of the brand's other stores. The
 * constructor puts the brand on the view model and builds the whole layout at once, but the map is
 * created there only if location permission is already held. On the first appearance the page asks
 * for location permission, tracks location, loads data through the view model, and creates the map
 * late if permission was just granted. UpdateUI fills the labels and list from the loaded data and
 * pins the nearest store on the map.
 */
using System;
using System.Threading.Tasks;
using CarouselView.FormsPlugin.Abstractions;
using System.Globalization;
using System.Linq;
using Plugin.Permissions;
using Wallet.Helpers;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using Wallet.Views.ViewCells;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Position = Xamarin.Forms.Maps.Position;
using Wallet.Models;

namespace Wallet.Views
{
    public class StoreDetailPage : HeaderBasePage<IStoreDetailView, StoreDetailViewModel>, IStoreDetailView
    {
        private CustomLabel BrandNameLabel;
        /// <summary>
        /// Cleared on the first OnAppearing, so the permission check and data load run once per
        /// page instance and not each time the page reappears.
        /// </summary>
        private bool isFirstLaunch = true;
        /// <summary>
        /// Null when location permission was missing while the layout was built; every map use
        /// checks for null.
        /// </summary>
        private CustomMap storeMap;

        /// <summary>
        /// Radius around the pinned store used when the map region is moved.
        /// </summary>
        const double mapZoomKM = 0.5;
        const int topBarHeight = 30;
        const int mapHeight = 280;
        const int nearestDetailHeight = 65;
        const int otherStoreTopMargin = 14;

        protected override string pageId => "StoreDetailPage";
        ListView storeListView;
        AbsoluteLayout mainInfoContainer;
        CustomAbsoluteLayout actionContainer;
        CustomLabel storeAddressLabel;
        CustomLabel phoneNumberLabel;
        CustomLabel distanceLabel;
        CustomAbsoluteLayout nearestStoreTitle;
        CustomAbsoluteLayout nearestStoreDetail;
        ContentView mapPlaceholder;

        /// <summary>
        /// Keeps the untruncated nearest-store address, so the tap popup can show it in full even
        /// when the label shows a shortened form.
        /// </summary>
        string detail_nearest_full = "";

        /// <summary>
        /// Only the brand is set here; the data is loaded later in OnAppearing.
        /// </summary>
        public StoreDetailPage(String brandCode, string brandName)
        {
            viewModel.BrandCode = brandCode;
            viewModel.BrandName = brandName;
            BuildSubviews();
        }

        protected override bool ShouldShowMenuButton()
        {
            return false;
        }

        protected override bool ShouldShowTopRightButton()
        {
            return false;
        }

        public override IStoreDetailView GetMvvmView()
        {
            return this;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Read before the permission prompt, so a change can be detected after the prompt.
            var hasPermission = App.Instance.PermissionLocation;

            if (isFirstLaunch)
            {
                // Failures in the permission check or location tracking are swallowed, so the
                // store data still loads.
                try{
                    isFirstLaunch = false;
                    // check permission in not yet
                    if (await ConfirmPermission())
                        await App.Instance.TrackLocationAsync();
                }
                catch(Exception){
                    //ignore
                }
                
                ShowLoadingScreen(true, Message.LoadingStores);
                await viewModel.PopulateData();
                ShowLoadingScreen(false);

                // True only when permission was off before the prompt and is on now;
                // BuildMapLayout left storeMap null in that case, so the map is created here.
                if(hasPermission != App.Instance.PermissionLocation && !hasPermission)
                    storeMap =  new CustomMap(){IsShowingUser = true};

                //update map
                if (storeMap != null && viewModel.BrandDetail != null)
                {
                    // Puts a late-created map into the placeholder; for a map built with the
                    // layout, the same view is assigned again.
                    mapPlaceholder.Content = storeMap;
                    storeMap?.ShowInfoWindow(storeMap?.Pins.LastOrDefault());
                    UpdateMap(viewModel.NearestStore, viewModel.BrandDetail.BrandName);
                }
            }
        }

        /// <summary>
        /// Returns true when location-when-in-use is granted; otherwise it shows a popup with an
        /// option to open the app settings and returns false without awaiting the user's choice.
        /// </summary>
        public async Task<bool> ConfirmPermission()
        {
            var confirmed = await WalletExtension.CheckPermission(Plugin.Permissions.Abstractions.Permission.LocationWhenInUse);

            if (confirmed == false)
            {
                // This branch runs only when confirmed is false, so the text always ends up as a
                // newline followed by "Location.".
                var requireText = "\n";
                requireText += confirmed == false ? "Location." : "";

                ShowPopupMessage(Message.MustGrantPermissions + requireText, 
                                 () => 
                { 
                    CrossPermissions.Current.OpenAppSettings();                 
                }, () => { }, 
                                 Message.OpenAppSettings, Message.Cancel);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Expects the view model to hold a non-null BrandDetail and BrandName.
        /// </summary>
        public void UpdateUI()
        {
            storeListView.ItemsSource = viewModel.BrandDetail.StoreItemModels;

            BrandNameLabel.Text = viewModel.BrandName.ToUpper();

            StoreItemModel nearestStore = viewModel.NearestStore;
            if (nearestStore != null)
            {
                storeAddressLabel.Text = nearestStore.Address.Text;

                if (nearestStore.Phone != null)
                {
                    phoneNumberLabel.Text = nearestStore.Phone.Text;
                }

                // A negative distance means no known distance and shows "N/A"; otherwise the value
                // is fixed-point with the culture's default decimals, e.g. 1.5 shows "1.50 km"
                // where that default is two.
                distanceLabel.Text = nearestStore.Distance.Value >= 0 ? nearestStore.Distance.Value.ToString("F") + " km" : "N/A";
                UpdateMap(nearestStore, viewModel.BrandDetail.BrandName);

                detail_nearest_full = nearestStore.Address.Text;
                // topBarHeight (30) also serves as the character limit: a 45-character address
                // shows its first 30 characters followed by " ...".
                if (detail_nearest_full.Length > topBarHeight)
                {
                    storeAddressLabel.Text = string.Format("{0} ...", storeAddressLabel.Text.Substring(0, topBarHeight));
                }

                // A tap on the address opens a popup with the full text from detail_nearest_full.
                storeAddressLabel.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command((obj) =>
                    {
                        viewModel.ShowPopupMessage(detail_nearest_full);
                    })
                });

            }
            // no nearest, hiding things
            else
            {
                // With no nearest store, the action bar, the nearest title and the nearest detail
                // rows are all hidden.
                ShowNearestStoreGroup(false);
            }
        }

        /// <summary>
        /// Position text is "lat,lng", e.g. "10.77, 106.70" gives lat 10.77 and lng 106.70; it is
        /// parsed with the invariant culture, so '.' is the decimal point on any device locale.
        /// Text with fewer than two parts is skipped, while a part that is not a number makes
        /// float.Parse throw. Each call adds another pin and earlier pins stay.
        /// </summary>
        private void UpdateMap(StoreItemModel store, string label)
        {
            if (store == null) return;

            var location = store.Position.Text.Split(',');
            if (location.Length < 2) return;

            var lat = float.Parse(location[0].Trim(), CultureInfo.InvariantCulture);
            var lng = float.Parse(location[1].Trim(), CultureInfo.InvariantCulture);

            var position = new Position(lat, lng);
            var pin = new Pin
            {
                Type = PinType.Place,
                Position = position,
                Label = label,
                Address = store.Address.Text
            };

            if (storeMap != null)
            {
                storeMap.Pins.Add(pin);
                storeMap.MoveToRegion(MapSpan.FromCenterAndRadius(position,
                                                                           Distance.FromKilometers(mapZoomKM)));
                storeMap.ShowInfoWindow(pin);
            }
        }

        protected override void BuildContentContainer()
        {
            base.BuildContentContainer();
        }

        /// <summary>
        /// Each call appends its section to contentContainer, so this order is the order in which
        /// the sections are added.
        /// </summary>
        private void BuildSubviews()
        {
            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = pageId;

            ThemeHelper.ApplyTheme(contentContainer);

            BuildDetailContent();
            BuildDetailAction();
            BuildOtherStoreTitle();
            BuildOtherStoreListView();
        }


        /// <summary>
        /// With a proportional width of 0.5, originX 0 places the group in the left half and 1
        /// places it in the right half.
        /// </summary>
        void BuildActionGroup(string imageId, Action action, int originX , string labelId = null)
        {
            // main layout
            var mainActionLayout = new AbsoluteLayout();
            actionContainer.Children.Add(mainActionLayout, new Rectangle(originX, 0.5, 0.5, 1), AbsoluteLayoutFlags.All);

            var placemenLayout = new AbsoluteLayout();
            var placemenLayoutW = 97;
            var placemenLayoutH = 36;
            // A fixed 97×36 block centered in that half holds the icon and the label.
            mainActionLayout.Children.Add(placemenLayout, new Rectangle(0.5, 0.5, placemenLayoutW, placemenLayoutH), AbsoluteLayoutFlags.PositionProportional);



            var imageAction = new CustomImage(imageId, pageId);
            var imageW = 29;
            placemenLayout.Children.Add(imageAction, new Rectangle(0, 0.5, imageW, imageW), AbsoluteLayoutFlags.YProportional);

            //label
            var actionLabel = new CustomLabel(labelId, pageId);
            // The label starts 5 points right of the 29-point icon and is 68 points wide (97 −
            // 29).
            placemenLayout.Children.Add(actionLabel, new Rectangle(imageW + 5, 0.5, placemenLayoutW - imageW, 17), AbsoluteLayoutFlags.YProportional);

            // button
            var buttonItem = new BoxView
            {
            };

            buttonItem.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command((obj) =>
                {
                    action();
                })
            });

            mainActionLayout.Children.Add(buttonItem, new Rectangle(0.5, 0.5, 0.8, 0.8), AbsoluteLayoutFlags.All);
        }

        void BuildCallActionGroup()
        {
            BuildActionGroup("CallImage", viewModel.HandleCallNearestButton, 0, "CallStoreButton");
        }

        void BuildOpenMapActionGroup()
        {
            BuildActionGroup("LocationImage", HandleOpenMapNearestButton, 1, "OpenMapButton");
        }

        /// <summary>
        /// Does nothing when the view model has no nearest store.
        /// </summary>
        public async void HandleOpenMapNearestButton()
        {
            if (viewModel.NearestStore is StoreItemModel nearestStore)
            {
                await OpenMapPageAsync(nearestStore.Address.Text, nearestStore.Position.Text);
            }
        }

        void ShowNearestStoreGroup(bool isShown)
        {
            actionContainer.IsVisible = isShown;
            nearestStoreTitle.IsVisible = isShown;
            nearestStoreDetail.IsVisible = isShown;
        }

        void BuildDetailAction()
        {
            actionContainer = new CustomAbsoluteLayout("ActionLayout", pageId)
            {
                HeightRequest = nearestDetailHeight
            };

            contentContainer.Children.Add(actionContainer);

            BuildCallActionGroup();
            BuildOpenMapActionGroup();
            var separator = new CustomBoxView("ActionSeparator", pageId);
            // A one-point-wide, full-height line centered between the two action groups.
            actionContainer.Children.Add(separator, new Rectangle(0.5, 0, 1, 1), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.HeightProportional);
        }

        void BuildOtherStoreTitle()
        {
            CustomLabel titleLabl;
            // Uses the same layout style id as the nearest-store title.
            var titleLayout = CreateTitleLayout(out titleLabl, "NearestTitleLayout", "OtherStoreTitle");
            titleLayout.Margin = new Thickness(0, otherStoreTopMargin, 0, 0);
            titleLayout.HeightRequest = topBarHeight;
            contentContainer.Children.Add(titleLayout);
        }

        void BuildOtherStoreListView()
        {
            // The height is worked out once, when the list is built: the page's Height at that
            // moment minus the map block, action bar, title margin, title row and header bar.
            storeListView = new ListView(ListViewCachingStrategy.RetainElement)
            {
                ItemTemplate = new DataTemplate(() =>
                {
                    return new StoreInfoCell(viewModel, pageId);
                }),
                RowHeight = nearestDetailHeight,
                HeightRequest =
                    Height
                     - mapHeight
                     - nearestDetailHeight
                     - otherStoreTopMargin
                     - topBarHeight
                     - headerBarLayout.Height
            };

            // The separator color depends on the app's package name: two specific package names
            // get one color, every other build gets another.
            if (Hardware.GetPackageName().Equals("com.velridex.zendevan") || Hardware.GetPackageName().Equals("com.velridex.zendevan.uat"))
            {
                storeListView.SeparatorColor = Color.FromHex("ac6657");
            }
            else
            {
                storeListView.SeparatorColor = Color.FromHex("171717");
            }
            // On iOS the list is transparent and has no separators.
            if (Device.RuntimePlatform == "iOS")
            {
                storeListView.BackgroundColor = Color.Transparent;
                storeListView.SeparatorVisibility = SeparatorVisibility.None;
            }
            contentContainer.Children.Add(storeListView);
        }

        void BuildDetailContent()
        {
            // Fixed at mapHeight (280): the map fills it and rows overlay it, with the top title
            // at y 0, the brand name at 30, the nearest title at 185 (280 − 65 − 30) and the
            // nearest detail at 215.
            mainInfoContainer = new AbsoluteLayout
            {
                HeightRequest = mapHeight,
            };
            contentContainer.Children.Add(mainInfoContainer);

            BuildMapLayout();
            BuildTopTitle();
            BuildBrandNameLabel();
            BuildNearestStoreTitle();
            BuildNearestStoreDetail();
        }

        void BuildNearestStoreTitle()
        {
            CustomLabel titleLabl;
            nearestStoreTitle = CreateTitleLayout(out titleLabl, "NearestTitleLayout", "NearestStoreTitle");
            mainInfoContainer.Children.Add(nearestStoreTitle, new Rectangle(0, mapHeight - nearestDetailHeight - 30, 1, 30), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);
        }

        void BuildNearestStoreDetail()
        {
            BoxView separator = null;

            nearestStoreDetail = StoreInfoCell.CreateMainLayout(
                "StoreLocator_NearestDetailLayout",
                out storeAddressLabel,
                out phoneNumberLabel,
                out distanceLabel,
                out separator,
                pageId);

            mainInfoContainer.Children.Add(nearestStoreDetail, new Rectangle(0, mapHeight - nearestDetailHeight, 1, nearestDetailHeight), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);
        }

        void BuildMapLayout()
        {
            try
            {
                // The placeholder is always added, so OnAppearing can put a map in it later.
                mapPlaceholder = new ContentView();
                mainInfoContainer.Children.Add(mapPlaceholder, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
                if (App.Instance.PermissionLocation)
                {
                    storeMap = new CustomMap() { IsShowingUser = true };
                    mapPlaceholder.Content = storeMap;
                }
                else
                {
                    storeMap = null;
                }
            }
            catch (Exception exception)
            {
                // Any failure while creating the map is sent as an exception report, then the
                // RequireGGService message is shown.
                App.Instance.ExceptionReportModel.StackTrace = exception.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = exception.Message;
                App.Instance.SendExceptionReport();
                ShowPopupMessage(Message.RequireGGService);
            }
        }

        /// <summary>
        /// The label fills the layout and is centered both ways; it is returned through out so a
        /// caller can keep it.
        /// </summary>
        CustomAbsoluteLayout CreateTitleLayout(out CustomLabel label, string layoutId, string labelId)
        {
            var topTittleLayout = new CustomAbsoluteLayout(layoutId, pageId);

            label = new CustomLabel(labelId, pageId)
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            topTittleLayout.Children.Add(label, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            return topTittleLayout;
        }

        void BuildTopTitle()
        {
            CustomLabel titleLabl;
            var titleLayout = CreateTitleLayout(out titleLabl, "TopTitleLayout", "TopTitle");
            mainInfoContainer.Children.Add(titleLayout, new Rectangle(0, 0, 1, 30), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);
        }

        void BuildBrandNameLabel()
        {
            // The out argument writes straight into the BrandNameLabel field, which UpdateUI later
            // fills.
            var brandLayout = CreateTitleLayout(out BrandNameLabel, "BrandNameLayout", "BrandNameLabel");
            mainInfoContainer.Children.Add(brandLayout, new Rectangle(0, 30, 1, 30), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);
        }

        public async Task OpenMapPageAsync(string address, string positionString)
        {
            // A missing BrandDetail passes a null brand name to the map page.
            var mapPage = new MapPage(address, positionString, viewModel.BrandDetail?.BrandName);
            await OpenPageAsync(mapPage);
        }

        public void MakeCall(String number)
        {
            WalletExtension.MakePhoneCall(number, this);
        }
    }
}
