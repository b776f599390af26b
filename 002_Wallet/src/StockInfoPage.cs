/*
 * Shows stock for a scanned product: a grid with one size cell per stock balance, a list of stores
 * holding the selected size, and a camera area for a product photo. The constructor stores the
 * scan response and optional location, then assigns StockBalances, which fills in each store's
 * distance, rebuilds the size grid and selects the first size. Tapping a size runs SelectTab,
 * which swaps the store list and the code, colour and description labels to that balance.
 * Selecting a store opens a map page for it. Tapping the camera area asks the view model for a
 * picture, and TakeAPictureFinished swaps the placeholder for the image.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Plugin.CrossPlatformTintedImage.Abstractions;
using Plugin.Geolocator.Abstractions;
using Wallet.Helpers;
using Wallet.Utils;
using Wallet.Views;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet
{
    public class StockInfoPage : HeaderBasePage<IStockInfoView, StockInfoViewModel>, IStockInfoView
    {
		/// <summary>
		/// Passed to every custom control together with its name.
		/// </summary>
		protected override string pageId {get {return "StockInfoPage";}}
        /// <summary>
        /// Number of size cells per grid row, not the number of rows.
        /// </summary>
        private const int ROW_NUM = 4;
        /// <summary>
        /// Balances in display order; a grid cell's index is also the index into this list.
        /// </summary>
        IList<StockBalance> stockBalances;
        private CustomLabel itemCode, itemColor, itemProductSKU;
        private CustomLabel footerLabel;
        private Grid controlGrid;
        private CustomStackLayout takeAPicture;
        private CachedImage avatarImage;
        /// <summary>
        /// Size cell now highlighted, so SelectTab can reset it when another size is chosen.
        /// </summary>
        private View currentTab;
        private ListView storesList;
        private ScanForSizeResponse scanForSizeResponse;
        /// <summary>
        /// Null when no location was given, in which case no distances are computed.
        /// </summary>
        private Position currentLocation;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // ItemSelected only fires when the selection changes, so clearing it here lets the
            // same store be picked again after returning from the map page; the handler ignores
            // the null this produces.
            storesList.SelectedItem = null;
        }

        public IList<StockBalance> StockBalances
        {
            // Needs the labels, grid and camera controls to exist already, and at least one
            // balance, because it selects the first grid cell.
            set
            {
                stockBalances = value;
                string productSKU = string.Empty;
                foreach (StockBalance stockBalance in stockBalances)
                {
                    foreach (StockBalanceDetail stockBalanceDetail in stockBalance.Details)
                    {
                        // A distance is set only when both the current location and the store's
                        // latitude and longitude are known; otherwise any earlier distance is
                        // cleared to null.
                        if (currentLocation != null && stockBalanceDetail.Latitude != null && stockBalanceDetail.Longitude != null)
                            stockBalanceDetail.Distance = LocationHelper.distance(currentLocation.Latitude, currentLocation.Longitude, stockBalanceDetail.Latitude.Value, stockBalanceDetail.Longitude.Value);
                        else
                            stockBalanceDetail.Distance = null;
                    }
                    // Keeps the first non-empty description, e.g. balances described "", "Shirt",
                    // "Coat" give "Shirt".
                    if (string.IsNullOrEmpty(productSKU))
                        productSKU = stockBalance.Description;
                }
                itemProductSKU.Text = productSKU;
                InitGridView();
                // Highlights the first size and loads its stores; this also overwrites the label
                // set just above with the first balance's own description.
                SelectTab(controlGrid.Children[0], 0);
                // The placeholder and the photo share the same area, so exactly one is visible;
                // the source is assigned only for a non-empty path.
                takeAPicture.IsVisible = scanForSizeResponse.ImagePath == null;
                avatarImage.IsVisible = scanForSizeResponse.ImagePath != null;
                if (!string.IsNullOrEmpty(scanForSizeResponse.ImagePath))
                    avatarImage.Source = scanForSizeResponse.ImagePath;
            }
        }

        protected override bool ShouldShowTopRightButton()
        {
            return false;
        }

        public StockInfoPage(ScanForSizeResponse scanForSizeResponse, Position currentLocation = null)
        {
            this.scanForSizeResponse = scanForSizeResponse;
            this.currentLocation = currentLocation;
            // Goes through the setter so distances, grid and first selection are applied at once.
            StockBalances = scanForSizeResponse.StockBalances;
        }

        protected override void BuildContentContainer()
        {
            itemProductSKU = new CustomLabel("ProductSKULabel", pageId, null, null)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            // The footer shows the day, abbreviated month and four-digit year from the moment the
            // page is built.
            footerLabel = new CustomHtmlLabel("StockFooter_Label", pageId, null)
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 5),
                Text = String.Format(Message.StockInfoFooterTextFormat,DateTime.Now.ToString("dd MMM yyyy")).WrappedByFontFamilyDiv()
            };

            // Order of adding sets the vertical order: description, photo and details, store list,
            // footer.
            contentContainer.Children.Add(itemProductSKU);
            contentContainer.Children.Add(CreateMainInfo());
            contentContainer.Children.Add(CreateNearestStoresArea());
			contentContainer.Children.Add (footerLabel);
        }

        protected override bool ShouldShowMenuButton()
        {
            return false;
        }

        private View CreateMainInfo()
        {
            var layout = new CustomStackLayout(null, null)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal, 
                Padding = new Thickness(5,10,5,10)
            };

            layout.Children.Add(CreateCameraArea());
            layout.Children.Add(CreateItemDetailArea());
            return layout;
        }

        private View CreateNearestStoresArea()
        {
            // Each row is a StockBalanceDetailCell 50 units high; its items are replaced by
            // SelectTab whenever a size is chosen.
            storesList = new ListView()
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowHeight = 50,
                SeparatorColor = Color.Gray,
                ItemTemplate = new DataTemplate(() => { return new StockBalanceDetailCell(pageId); })
            };
            storesList.ItemTapped += (sender, e) => { var item = e.Item as StockBalanceDetail; };
            storesList.ItemSelected += StoresList_ItemSelected;
            return new CustomStackLayout("NearestStoreAreaLayout", pageId)
            {
                Spacing = 0,
                Padding = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new CustomLabel("NearestStoresLabel", pageId, null, null)
                    {
                        VerticalOptions = LayoutOptions.Fill,
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center
                    },
                    storesList
                }
            };
        }

        /// <summary>
        /// Opens the map for the chosen store, passing its description, coordinates and brand.
        /// </summary>
        private void StoresList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var balanceDetail = e.SelectedItem as StockBalanceDetail;
            // A null selection comes from clearing it in OnAppearing and must not open a map.
            if (balanceDetail == null)
                return;
            // Coordinates are passed as "lat,lng", e.g. "51.5,-0.12", formatted with the invariant
            // culture; a missing value leaves its side empty.
            OpenMapPage(balanceDetail.LocationDescription, FormattableString.Invariant($"{balanceDetail.Latitude},{balanceDetail.Longitude}"), balanceDetail.BrandName);
        }

        /// <summary>
        /// Builds a MapPage from the address, "lat,lng" string and brand, then opens it through
        /// OpenPageAsync.
        /// </summary>
        public async void OpenMapPage(string address, string positionString, string brandName)
        {
            MapPage page = new MapPage(address,positionString, brandName);
            await OpenPageAsync(page);
        }

        /// <summary>
        /// Builds the code and colour rows, the size prompt and the size grid, keeping the value
        /// labels in fields for SelectTab.
        /// </summary>
        private View CreateItemDetailArea()
        {
            var layout = new CustomStackLayout(null, null)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = 0
            };

            itemCode = new CustomLabel("ItemCodeValueLabel", pageId, null, null);
            layout.Children.Add(new CustomStackLayout(null, null)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new CustomLabel("ItemCodeLabel", pageId, null, null) { Text = "ITEM CODE:" },
                    itemCode,
                }
            });

            itemColor = new CustomLabel("ItemColorValueLabel", pageId, null, null);
            layout.Children.Add(new CustomStackLayout("ItemColorLabel", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new CustomLabel(null, null, null, null) { Text = "COLOUR:" },
                    itemColor,
                }
            });

            layout.Children.Add(new CustomLabel("SelectSizeLabel",pageId,null,null)
            {
                Text = "SELECT SIZE: ",
            });

            controlGrid = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 5,
                ColumnSpacing = 5,
            };
            // At this point no balances may be set yet, in which case InitGridView leaves the grid
            // empty.
            InitGridView();

            layout.Children.Add(controlGrid);
            return layout;
        }

        /// <summary>
        /// Builds one bordered, tappable size label per balance, laid out ROW_NUM to a row.
        /// </summary>
        private void InitGridView()
        {
            // Returns early when called during layout before any balances are known.
            if (stockBalances == null)
                return;

            controlGrid.Children.Clear();
            // Integer division plus one: 5 sizes give 1 + 1 = 2 rows, and 8 sizes give 2 + 1 = 3
            // rows, one more than the cells fill.
            int rowNum = (stockBalances.Count / ROW_NUM) + 1;
            int size = 48;
            for (int i = 0; i < rowNum; i++)
                controlGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(size) });

            // On Android the four columns split the width equally; on iOS each is a fixed 48
            // units, matching the row height; other platforms get no column definitions.
            if (Device.RuntimePlatform == Device.Android)
            {
                controlGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                controlGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                controlGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                controlGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                controlGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(size, GridUnitType.Absolute) });
                controlGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(size, GridUnitType.Absolute) });
                controlGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(size, GridUnitType.Absolute) });
                controlGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(size, GridUnitType.Absolute) });
            }

            int count = stockBalances.Count;
            for (int i = 0; i < count; i++)
            {
                var text = new CustomLabel("SizeLabel",pageId,null,null) {
                    Text = stockBalances[i].Size,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                // Copies the loop counter so each tap handler keeps its own index; capturing i
                // directly would give every handler the final value, count, which is past the end
                // of the list.
                int index = i;
                var tapGesture = new TapGestureRecognizer();
                tapGesture.Tapped += (sender, e) =>
                {
                    TapManager.GetInstance().AllowOneShortDuration(() => SelectTab(text, index));
                };
                text.GestureRecognizers.Add(tapGesture);
                text.Effects.Add(new BorderColorEffect { BorderWidth = 1, Color = Color.DarkGray });

                // Cell i goes to column i % 4 and row i / 4, e.g. i = 5 lands in column 1, row 1.
                controlGrid.Children.Add(text, i % ROW_NUM, i / ROW_NUM);
            }
        }

        /// <summary>
        /// Moves the highlight from the previous cell to view, then shows balance i's stores,
        /// description, colour and style number.
        /// </summary>
        private void SelectTab(View view, int i)
        {
            if (currentTab != null)
                currentTab.BackgroundColor = Color.Transparent;
            currentTab = view;
            currentTab.BackgroundColor = Color.FromHex("#E0E0E0");

            // Without the store list the data update is skipped and only the highlight changes.
            if (storesList != null)
            {
                storesList.ItemsSource = stockBalances[i].Details;
                itemProductSKU.Text = stockBalances[i].Description;
                itemColor.Text = stockBalances[i].Color;
                itemCode.Text = stockBalances[i].StyleNo;
            }
        }

        /// <summary>
        /// Builds a 120 by 200 bordered area where the photo and the take-a-picture prompt overlap;
        /// tapping anywhere in it starts the camera.
        /// </summary>
        private View CreateCameraArea()
        {
            var absLayout = new AbsoluteLayout
            {
                WidthRequest = 120,
                HeightRequest = 200,
            };
			avatarImage = new CachedImage()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFill
            };

            // The proportional rectangle (0, 0, 1, 1) with all flags proportional makes the image
            // fill the whole area.
            absLayout.Children.Add(avatarImage, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

			takeAPicture = new CustomStackLayout(null,null)
            {
                VerticalOptions = LayoutOptions.Center, 
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Children = {
					new CustomImage("Stock_Info_Take_Picture",pageId, null)
                    {
                        HeightRequest = 40,
                        Margin = 5,
                    },
					new CustomLabel("SnapPicLabel",pageId, null, null)
                    {
                        Margin = 5,
                        FontSize = 13,
                        HorizontalTextAlignment = TextAlignment.Center
                    }
                }
            };
            // Placed over the same full area as the image; visibility decides which one shows.
            absLayout.Children.Add(takeAPicture, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            absLayout.Effects.Add(new BorderColorEffect { BorderWidth = 1, Color = Color.LightGray });
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += (sender, e) =>
            {
                TapManager.GetInstance().AllowOneShortDuration(() => CameraTapped());
            };
            absLayout.GestureRecognizers.Add(tapGesture);

            return absLayout;
        }

        private void CameraTapped()
        {
            // The returned task is not awaited, so this returns before any picture is taken.
            viewModel.TakeAPictureAsync();
        }

        /// <summary>
        /// The page itself is the view the view model talks to.
        /// </summary>
        public override IStockInfoView GetMvvmView()
        {
            return this;
        }

        /// <summary>
        /// Shows the new image in place of the placeholder and records its path on the scan
        /// response.
        /// </summary>
        public void TakeAPictureFinished(string imagePath)
        {
           scanForSizeResponse.ImagePath = imagePath;
            takeAPicture.IsVisible = scanForSizeResponse.ImagePath == null;
            avatarImage.IsVisible = scanForSizeResponse.ImagePath != null;
            avatarImage.Source = imagePath;

            // The ID is regenerated from its previous value each time a picture is stored.
            scanForSizeResponse.ID = CommonUtils.GenerateID(scanForSizeResponse.ID);
        }

        /// <summary>
        /// Shows or hides the loading screen through the base page.
        /// </summary>
        public void ShowLoading(bool isShow)
        {
            ShowLoadingScreen(isShow);
        }
    }
}
