/*
 * Shows a catalogue of redeemable vouchers in a scrolling list, with a points header above it and
 * a bar holding a category filter and a sort picker. BuildContentContainer builds the header, the
 * filter and sort bar, and the list. Each time the page appears it refreshes the cached balance,
 * rebuilds the header and reloads vouchers through the base LoadData and the view model.
 * LoadDataFinished keeps the full list in redeemableVouchers and rebuilds the filter choices from
 * the voucher categories. FilterAndSortAction then copies that list, narrows it by the chosen
 * category, orders it by the chosen sort key and passes it to DisplayVoucher. Picker changes rerun
 * the same filter and sort path on the stored list without a new request, and pull-to-refresh
 * forces a reload when the network is available.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Utils;
using Wallet.ViewModels;
using Wallet.Views;
using Wallet.Views.Custom;
using Wallet.Views.CustomControl;
using Wallet.Views.ViewCells;
using Xamarin.Forms;
using static Wallet.Views.Custom.CustomLabel;
using static Xamarin.Forms.StackLayout;
using static Xamarin.Forms.AbsoluteLayout;

namespace Wallet.Scenes.RedemptionCatalogue
{
    /// <summary>
    /// The list, empty view and voucher collections are inherited; this class adds the points
    /// header, the filter and sort bar, and category filtering and sorting on top of them.
    /// </summary>
    public class RedemptionCataloguePage : VoucherListPage, IRedemptionCatalogueView
    {
        /// <summary>
        /// Category picker. Index 0 always holds the filter caption, which means no filtering;
        /// later indices hold category names.
        /// </summary>
        private CustomCountryPicker filterPicker;

        protected override string pageId => "RedemptionCataloguePage";

        private string EmptyText = Message.RedemptionSorting_Empty;
        /// <summary>
        /// Full voucher list from the last completed load. Filtering and sorting start again from
        /// it each time, so a picker change needs no new request.
        /// </summary>
        private IList<MemberVoucher> redeemableVouchers = null;
        /// <summary>
        /// Working list for FilterAndSortAction. It starts as the same reference as
        /// redeemableVouchers and is replaced by new lists from Where or OrderBy. When neither
        /// picker narrows or orders it, MemberVouchers ends up holding the full list itself.
        /// </summary>
        private IList<MemberVoucher> tempRedeemableVouchers = null;
        private CustomLabel filterCaptionLabel;
        private CustomCountryPicker sortingPicker;
        /// <summary>
        /// Last balance read from the cached member info; UpdateMyPoint compares against it to
        /// report a change.
        /// </summary>
        private double myPoint;
        bool sortAsc = true;
        private CustomLabel filterLb;
        private CustomLabel sortLb;
        private CustomLabel lbMyPoint;
        private CustomStackLayout leftLayout;
        private CustomStackLayout rightLayout;
        /// <summary>
        /// Sort keys read from the SortBy_Order label, in picker order. It stays null when that
        /// label is empty, and SortAction then leaves the list unordered.
        /// </summary>
        private string[] listOrderValue = null;
        /// <summary>
        /// Image and row heights computed in BuildListView; every cell the voucher template creates
        /// reads them.
        /// </summary>
        private int hImage;
        private int hVoucher;
        /// <summary>
        /// Header area for the balance or the login prompt. BuildTitle creates it and
        /// UpdateHeaderInfo refills it.
        /// </summary>
        private CustomStackLayout layoutHeader;

        protected override void CreateNewVM()
        {
            viewModel = new RedemptionCatalogueViewModel();
        }

        /// <summary>
        /// The header and the filter and sort bar are added to contentContainer first. The pickers
        /// are created before voucherListView exists, which is why FilterAndSortAction returns
        /// early on a null list view.
        /// </summary>
        protected override void BuildContentContainer()
        {
            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = pageId;
            // theme
            ThemeHelper.ApplyTheme(contentContainer);

            BuildTitle();
            CreateFilterAndSortLayout();

            // Runs before any header label exists, so only myPoint and App.Instance.MyPoint are
            // set here; lbMyPoint is created and filled later by UpdateHeaderInfo.
            UpdateMyPoint();

            // Every mode except SQUARE_LIKE_FEATURE uses this class's list with fixed-height
            // square cells. SQUARE_LIKE_FEATURE keeps the list built by VoucherListPage, and then
            // hImage and hVoucher are never computed.
            if (App.Instance.appConfig.RedeemableVoucherMode != RedeemableVoucherMode.SQUARE_LIKE_FEATURE)
            {
                BuildListView();
            }
            else
            {
                base.BuildListView();
            }

            CreateEmptyLabel();

            // The loading screen shown here is dismissed at the end of LoadDataFinished through
            // viewModel.HideLoadingScreen.
            ShowLoadingScreen(true, Message.LoadingVouchers);
            TrackingManager.GetInstance().Access_RedemptionCatalogue("All Rewards");
        }

        /// <summary>
        /// Builds the category picker with the caption as its only choice; PrepareCategories
        /// replaces the choices once vouchers arrive. The handler ignores an empty choice and one
        /// equal to the text already in filterLb, so picking the current category again does not
        /// re-filter.
        /// </summary>
        private void CreateUI_FILTER_Picker(string _title)
        {
            CustomLabel tmpNoSortControlLb = new CustomLabel("FilterCaptionLabel", pageId);
            Dictionary<string, IList<string>> countriesAndCities = new Dictionary<string, IList<string>>();
            countriesAndCities.Add(tmpNoSortControlLb.Text, new List<string>()
            {
                tmpNoSortControlLb.Text
            });

            // On a new choice, filterLb shows it and FilterAndSortAction recomputes from the
            // stored full list without any network request.
            filterPicker = new CustomCountryPicker(_title, countriesAndCities, (s, e) =>
            {
                string selected = (string)filterPicker.SelectedItem;

                if (string.IsNullOrEmpty(selected))
                {
                    return;
                }

                if (selected.Equals(filterLb.Text))
                {
                    return;
                }

                filterLb.Text = selected;
                FilterAndSortAction();
            }, true, false);

            leftLayout.Children.Add(filterPicker);

            // The picker sits inside leftLayout. A tap anywhere in the left half hands focus to it
            // on the main thread.
            TapGestureRecognizer tapClickFilter = new TapGestureRecognizer();
            tapClickFilter.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    filterPicker.Focus();
                });


            };
            leftLayout.GestureRecognizers.Add(tapClickFilter);
        }

        /// <summary>
        /// Fills the sort picker from configuration. When the SortBy_Order label is empty, three
        /// fixed English captions are shown and listOrderValue stays null, so picking one changes
        /// only sortLb and leaves the order as it is.
        /// </summary>
        private void CreateUI_SORT_Picker(string _title)
        {
            sortingPicker = new CustomCountryPicker(_title, null, (s, e) =>
            {
                string selected = (string)sortingPicker.SelectedItem;

                if (string.IsNullOrEmpty(selected))
                {
                    return;
                }

                if (selected.Equals(sortLb.Text))
                {
                    return;
                }

                sortLb.Text = selected;
                FilterAndSortAction();
            }, true, false);
            rightLayout.Children.Add(sortingPicker);

            // Same tap-to-focus arrangement as the filter half, applied to the right half.
            TapGestureRecognizer tapClickSort = new TapGestureRecognizer();
            tapClickSort.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    sortingPicker.Focus();
                });

            };
            rightLayout.GestureRecognizers.Add(tapClickSort);

            CustomLabel sortOptionCaption = new CustomLabel("SortBy_Order", pageId);
            if (string.IsNullOrEmpty(sortOptionCaption.Text))
            {
                sortingPicker.ItemsSource = new List<string>()
                {
                    "Newest",
                    "Points: Lowest To Highest",
                    "Points: Highest To Lowest"
                };

                sortingPicker.SelectedIndex = 0;
            }
            else
            {
                // SortBy_Order holds comma-separated keys such as SortBy_Newest,SortBy_Point_ASC.
                // Each key is itself a label id whose text the picker shows, while listOrderValue
                // keeps the keys so SortAction can map the selected index back. Keys are not
                // trimmed, so a space after a comma becomes part of the key.
                listOrderValue = sortOptionCaption.Text.Split(',');
                CustomLabel sortDefaultLabel = new CustomLabel("SortBy_Default", pageId);
                int selectedIndex = 0;
                List<string> sorts = new List<string>();
                for (int i = 0; i < listOrderValue.Length; i++)
                {
                    var item = listOrderValue[i];
                    var lb = new CustomLabel(item, pageId);
                    sorts.Add(lb.Text);
                    // The default is found by matching the key, not its shown text, against
                    // SortBy_Default; with no match the first entry stays selected. For example,
                    // the order SortBy_Newest,SortBy_Point_ASC with default SortBy_Point_ASC
                    // selects index 1.
                    if (item.Equals(sortDefaultLabel.Text))
                    {
                        selectedIndex = i;
                    }
                }
                sortingPicker.ItemsSource = sorts;
                sortingPicker.SelectedIndex = selectedIndex;
            }
        }

        /// <summary>
        /// Builds the 50-unit bar: hairline dividers at the top and bottom, a filter half on the
        /// left, a sort half on the right and a short vertical line between them. Each half shows a
        /// bold caption, then a label with the current choice, plus an attached picker.
        /// </summary>
        private void CreateFilterAndSortLayout()
        {
            filterCaptionLabel = new CustomLabel("FilterCaptionLabel", pageId);

            //Layout
            var absoluteLayout = new CustomAbsoluteLayout(null, null)
            {
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            contentContainer.Children.Add(absoluteLayout);
            //Divider
            BoxView topDivider = new BoxView()
            {
                HeightRequest = 0.5,
                Color = Color.Black,
                Opacity = 0.1,
            };
            // Width is proportional, where 1 is the full bar width, while the 1-unit height is
            // absolute. At y 0 this is the top divider; the bottom divider uses a proportional y
            // of 1 instead.
            absoluteLayout.Children.Add(topDivider, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.WidthProportional);
            //Filter layout
            leftLayout = new CustomStackLayout(null, null)
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0,
            };
            // Left half: proportional width 0.5 and an absolute height of 50, matching the bar.
            absoluteLayout.Children.Add(leftLayout, new Rectangle(0, 0, .5, 50), AbsoluteLayoutFlags.WidthProportional);

            CustomLabel filterLabel = new CustomLabel("Filter_Text", pageId)
            {
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 13,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura PT Heavy"),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1f),
            };
            leftLayout.Children.Add(filterLabel);
            // Falls back to a fixed caption when Filter_Text has no configured text; the picker
            // title uses this text in upper case.
            if(string.IsNullOrEmpty(filterLabel.Text))
            {
                filterLabel.Text = "Filter".ToUpper();
            }

            // Shows the current category choice, starting with the filter caption, and is compared
            // with each picker selection to skip repeats.
            filterLb = new CustomLabel()
            {
                Text = filterCaptionLabel.Text,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#323232")),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 13,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
            };
            leftLayout.Children.Add(filterLb);

            CreateUI_FILTER_Picker(filterLabel.Text.ToUpper());


            //Sort layout
            rightLayout = new CustomStackLayout(null, null)
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0,
            };
            // Right half: with All flags, x 1 aligns it to the right edge, and width .5 with
            // height 1 makes it half the bar wide and full height.
            absoluteLayout.Children.Add(rightLayout,
                new Rectangle(1, 0, .5, 1),
                AbsoluteLayoutFlags.All);

            CustomLabel sortbyLabel = new CustomLabel("SortBy_Text", pageId)
            {
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 13,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura PT Heavy"),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1f),
            };
            rightLayout.Children.Add(sortbyLabel);
            if (string.IsNullOrEmpty(sortbyLabel.Text))
            {
                sortbyLabel.Text = "Sort By".ToUpper();
            }

            // Starts without text and receives the chosen sort caption when the sort picker's
            // handler accepts a selection.
            sortLb = new CustomLabel()
            {
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#323232")),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 13,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
            };
            rightLayout.Children.Add(sortLb);
            CreateUI_SORT_Picker(sortbyLabel.Text.ToUpper());

            BoxView bottomDivider = new BoxView()
            {
                HeightRequest = 0.5,
                Color = Color.Black,
                Opacity = 0.1,
            };
            absoluteLayout.Children.Add(bottomDivider, new Rectangle(0, 1, 1, 1), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);


            BoxView sortscBorderLine = new BoxView()
            {
                WidthRequest = 1,
                Color = Color.Black,
                Opacity = 0.1,
            };
            // Centred divider between the halves, 1 unit wide and 60 percent of the bar height.
            absoluteLayout.Children.Add(sortscBorderLine,
                new Rectangle(0.5, 0.5, 1, 0.6),
                AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
        }

        /// <summary>
        /// Reads the balance from the memory-cached UserInfo response, treating any missing level
        /// as 0. It stores the value, refreshes lbMyPoint if the header has built one and copies
        /// the value to App.Instance.MyPoint. Returns true only when the value differs from the
        /// previous myPoint. For example, stored 1000 and cached 1200 give true, and an immediate
        /// second call gives false. Because myPoint starts at 0, a first read of 0 also reports no
        /// change.
        /// </summary>
        private bool UpdateMyPoint()
        {
            MemberInfoResponse memberCache = WalletExtension.GetMemCachedDataFromKey("UserInfo") as MemberInfoResponse;
            double tmp1 = memberCache?.MembershipSummary?.AccountSummary?.balance ?? 0;

            bool isChanged = false;
            if (myPoint != tmp1)
            {
                myPoint = tmp1;
                isChanged = true;
            }

            if (lbMyPoint != null)
            {
                lbMyPoint.Text = CommonUtils.ConvertNumber(myPoint) + " " + Message.PointType_Label;
            }
            App.Instance.MyPoint = myPoint;
            return isChanged;
        }



        /// <summary>
        /// Cells are built from this factory as the list needs them, so each one reads hVoucher and
        /// hImage at creation time. A cell's full-screen request awaits the square-voucher detail
        /// view for that voucher.
        /// </summary>
        private DataTemplate CreateSquareVoucherTemplate()
        {
            return new DataTemplate(() =>
            {
                return new RedemptionVoucherCell(App.Instance.appConfig.VoucherInfoDisplayMode, viewModel, hVoucher, hImage, pageId)
                {
                    VoucherFullScreenCallback = async (memberVoucherItem) =>
                    {
                        await ShowVoucherDetailFullScreen_SquareVoucherAsync(memberVoucherItem);
                    }
                };
            });
        }

        /// <summary>
        /// Sizes rows from the screen width. The image fills the width minus a margin on each side
        /// at the configured width-to-height ratio, and each row adds VoucherOtherInfoHeight below
        /// the image. With assumed values of width 375, margin 16 and ratio 1.5: maxWidth is 343,
        /// hImage is 228 because the cast drops .67, and hVoucher is 228 plus the info height.
        /// </summary>
        protected override void BuildListView()
        {
            double widthScreen = App.Instance.MainPageWidth;
            double heightScreen = App.Instance.MainPageHeight;

            float imageWHRatio = App.Instance.appConfig.VoucherImageWidthHeightAspectRatio;
            int maxWidth = (int)widthScreen - 2 * RedemptionVoucherCell.Margin;
            hImage = (int)((float)maxWidth / imageWHRatio);
            hVoucher = hImage + RedemptionVoucherCell.VoucherOtherInfoHeight;
     
            DataTemplate vouTemplate = CreateSquareVoucherTemplate();

            // This local layout only supplies the configured background colour for the list. It
            // hides the contentContainer field and is not added to the page.
            CustomStackLayout contentContainer = new CustomStackLayout("HomeBackground", pageId);
            // RecycleElement reuses cells as rows scroll, and the fixed RowHeight makes every row
            // hVoucher tall.
            voucherListView = new ScrollListView(ListViewCachingStrategy.RecycleElement)
            {
                ItemTemplate = vouTemplate,
                IsPullToRefreshEnabled = true,
                RowHeight = (int)hVoucher,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                SeparatorVisibility = SeparatorVisibility.None,
                BackgroundColor = contentContainer.BackgroundColor,
                RefreshControlColor = Color.Black
            };
            voucherListView.ItemSelected += VoucherListView_ItemSelected;
            // PULL TO REFRESH ADD
            voucherListView.Refreshing += (sender, e) =>
            {
                // When offline, the spinner is stopped at once instead of being left running; when
                // online, LoadData is called with forceLoad true.
                if (!WalletService.CheckNetworkConnectivity())
                {
                    ShowPullToRefresh(false);
                    return;
                }
                LoadData(true);
            };
        }

        /// <summary>
        /// Does nothing until BuildTitle has created the header. Each call clears and rebuilds it:
        /// when logged out, a tappable prompt that opens login; when logged in, a caption and a new
        /// lbMyPoint showing the current balance. Because lbMyPoint is recreated here, later
        /// UpdateMyPoint calls write to the label on screen.
        /// </summary>
        private void UpdateHeaderInfo()
        {
            if (layoutHeader == null)
            {
                return;
            }
            layoutHeader.Children.Clear();
            if (App.Instance.IsLoginSuccess == false)
            {
                CustomLabel toLoginTitle = new CustomLabel("LoginHeader_Text", pageId)
                {
                    TextColor = Color.Black,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 18,
                    FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi")
                };
                layoutHeader.Children.Add(toLoginTitle);
                TapGestureRecognizer tapped = new TapGestureRecognizer();
                tapped.Tapped += (s, e) =>
                {
                    // The login call runs through TapManager.AllowOneShortDuration rather than
                    // directly on each tap.
                    TapManager.GetInstance().AllowOneShortDuration(() =>
                    {
                        App.Instance.ShowLogin(true);
                    });
                };
                toLoginTitle.GestureRecognizers.Add(tapped);
                if (string.IsNullOrEmpty(toLoginTitle.Text))
                {
                    toLoginTitle.Text = "Login to start redeeming your rewards";
                }
            }
            else
            {
                // Row 1
                CustomLabel earnedTitle = new CustomLabel("YouHave_Text", pageId)
                {
                    TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#323232")),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.End,
                    FontSize = 13,
                    FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book")
                };
                layoutHeader.Children.Add(earnedTitle);
                if (string.IsNullOrEmpty(earnedTitle.Text))
                {
                    earnedTitle.Text = "You have";
                }
                lbMyPoint = new CustomLabel()
                {
                    Text = CommonUtils.ConvertNumber(myPoint) + " " + Message.PointType_Label,
                    TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColorV3("#0f3a61")),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Start,
                    FontSize = 17,
                    FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi")
                };
                layoutHeader.Children.Add(lbMyPoint);
            }
        }

        /// <summary>
        /// Only adds the empty 55-high header container; UpdateHeaderInfo fills its content on each
        /// appearance.
        /// </summary>
        private void BuildTitle()
        {
            layoutHeader = new CustomStackLayout(null, null)
            {
                HeightRequest = 55,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#f7f7f7"),
                Spacing = 3
            };
            contentContainer.Children.Add(layoutHeader);
        }

        /// <summary>
        /// MemberVoucher.CurrentVoucherType is static shared state. LoadData sets it to REDEEM, and
        /// leaving the page sets it back to NONE.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MemberVoucher.CurrentVoucherType = "NONE";
        }

        protected override void OnAppearing()
        {
            // Same rule as after a load: the cell template is rebuilt only when the balance
            // changed and only in FULL_WIDTH_GARVOLIA mode.
            if (UpdateMyPoint() && App.Instance.appConfig.RedeemableVoucherMode == RedeemableVoucherMode.FULL_WIDTH_GARVOLIA)
            {
                voucherListView.ItemTemplate = CreateSquareVoucherTemplate();
            }
            // The header is rebuilt on every appearance, so a login or logout since the last visit
            // shows up.
            UpdateHeaderInfo();
            // Forces a reload each time the page appears; LoadData itself does nothing when
            // offline.
            LoadData(true);
            MyAnalyticsManager.TrackingPage(pageId);
        }

        /// <summary>
        /// Recomputes the visible list from the full stored list: reset the working list, narrow it
        /// by category, order it by sort key, publish it to MemberVouchers and redraw. Starting
        /// from redeemableVouchers each time means a new category choice widens the list again
        /// rather than filtering an already filtered list.
        /// </summary>
        private void FilterAndSortAction()
        {
            if (voucherListView == null)
            {
                return;
            }
            tempRedeemableVouchers = redeemableVouchers;
            FilterAction();
            SortAction();
            MemberVouchers = tempRedeemableVouchers;
            DisplayVoucher();
        }

        /// <summary>
        /// Index 0 is the caption entry, meaning all vouchers, so only an index of 1 or more
        /// filters. Matching on VoucherCategory is exact and case-sensitive. For example, choices
        /// caption, Food, Travel with index 2 keep only vouchers whose category is exactly Travel.
        /// Vouchers with no category appear only under index 0.
        /// </summary>
        private void FilterAction()
        {
            if (redeemableVouchers == null)
            {
                return;
            }
            int selectedIndex = filterPicker.SelectedIndex;
            string selectedItem = (string)filterPicker.SelectedItem;
            if (selectedIndex >= 1)
            {
                tempRedeemableVouchers = tempRedeemableVouchers.Where(v => string.Equals(v.VoucherCategory, selectedItem)).ToList();
            }
        }

        /// <summary>
        /// Maps the picker index back to its sort key through listOrderValue. SortBy_Newest orders
        /// by descending ItemID; SortBy_Point_ASC and SortBy_Point_DES order by CostValue ascending
        /// or descending. Any other key leaves the filtered order unchanged. OrderBy is stable, so
        /// vouchers with equal cost keep their relative order.
        /// </summary>
        private void SortAction()
        {
            if (redeemableVouchers == null || listOrderValue == null)
            {
                return;
            }
            int selectedIndex = sortingPicker.SelectedIndex;
            string sortWrongLable = listOrderValue[selectedIndex];

            if (sortWrongLable.Equals("SortBy_Newest"))
            {
                tempRedeemableVouchers = tempRedeemableVouchers.OrderByDescending(v => v.ItemID).ToList();
            }
            else if (sortWrongLable.Equals("SortBy_Point_ASC"))
            {
                tempRedeemableVouchers = tempRedeemableVouchers.OrderBy(v => v.CostValue).ToList();
            }
            else if (sortWrongLable.Equals("SortBy_Point_DES"))
            {
                tempRedeemableVouchers = tempRedeemableVouchers.OrderByDescending(v => v.CostValue).ToList();
            }
        }

        /// <summary>
        /// Skips the request entirely when offline, leaving the current list on screen. Otherwise
        /// it fetches vouchers through the view model under the RedeemableVouchers key. When data
        /// arrives, PreloadUserInfo is awaited before UpdateMyPoint reads the cached balance, and
        /// the data is then passed to FinishLoadData.
        /// </summary>
        protected override void LoadData(bool forceLoad = false)
        {
            if (!WalletService.CheckNetworkConnectivity())
            {
                return;
            }
            MemberVoucher.CurrentVoucherType = "REDEEM";
            LoadData<IList<MemberVoucher>>("RedeemableVouchers", async () =>
            {
                return await ((RedemptionCatalogueViewModel)viewModel).GetVouchers();
            }, async (data) =>
            {
                await PreloadUserInfo();

                // In FULL_WIDTH_GARVOLIA mode, a new template is set only when the balance actually
                // changed. A new template makes the list build new cells instead of recycling
                // existing ones.
                if (UpdateMyPoint() && App.Instance.appConfig.RedeemableVoucherMode == RedeemableVoucherMode.FULL_WIDTH_GARVOLIA)
                {
                    var redeemableVouchersTemplate = CreateSquareVoucherTemplate();
                    voucherListView.ItemTemplate = redeemableVouchersTemplate;
                }

                ((RedemptionCatalogueViewModel)viewModel).FinishLoadData(data);
            }, forceLoad);
        }

        /// <summary>
        /// Collects the distinct non-empty VoucherCategory values, counting vouchers per category
        /// in the dictionary, and makes them the filter choices after the caption at index 0. For
        /// example, categories Food, Travel, Food and an empty one give the caption plus Food and
        /// Travel. With no named category, the picker offers only the caption.
        /// </summary>
        private void PrepareCategories(IList<MemberVoucher> data = null)
        {
            Dictionary<string, int> categories = new Dictionary<string, int>();
            foreach (MemberVoucher voucher in data)
            {
                int cateIndex = -1;
                string cateName = voucher.VoucherCategory;
                if (string.IsNullOrEmpty(cateName))
                {
                    continue;
                }
                if (categories.TryGetValue(cateName, out cateIndex))
                {
                    categories[cateName] += 1;
                }
                else
                {
                    categories.Add(cateName, 1);
                }
            }
            if (categories.Keys.Count < 1)
            {
                CustomLabel filterLabel = new CustomLabel("FilterCaptionLabel", pageId);
                filterPicker.ItemsSource?.Clear();
                filterPicker.ItemsSource = new List<string>()
                {
                    filterLabel.Text
                };

            }
            else
            {
                var filterItems = categories.Keys.ToList();
                filterItems.Insert(0, filterCaptionLabel.Text);
                filterPicker.ItemsSource = filterItems;
            }
        }

        /// <summary>
        /// Stores the loaded list, rebuilds the filter choices and shows the list before filtering.
        /// The filter index read after the choices are replaced is applied again, with a negative
        /// index becoming 0, the caption. This keeps a chosen category by position across reloads;
        /// if the categories changed, that position may now name a different category. An empty
        /// load shrinks the choices to the caption alone. FilterAndSortAction then redraws from the
        /// new data, and the loading screen is hidden last.
        /// </summary>
        void IRedemptionCatalogueView.LoadDataFinished(IList<MemberVoucher> vouchers)
        {
            redeemableVouchers = vouchers;
            int sortingPickerSelectedIndex = sortingPicker?.SelectedIndex ?? -1;
            PrepareCategories(vouchers);

            voucherListView.IsVisible = true;
            emptyLayout.IsVisible = false;
            CurrentCell = null;

            // roll back filter value
            int pickedIndex = filterPicker?.SelectedIndex < 0 ? 0 : filterPicker.SelectedIndex;
            if (vouchers?.Count == 0)
            {
                CustomLabel filterLabel = new CustomLabel("FilterCaptionLabel", pageId);
                filterPicker.ItemsSource = new List<string>()
                {
                    filterLabel.Text
                };
            }
            filterPicker.SelectedIndex = pickedIndex;
            FilterAndSortAction();

            // Calls Reset on each MemberVoucher now bound to the list; the as cast skips any item
            // that is not a voucher.
            foreach (var t in voucherListView.ItemsSource ?? Enumerable.Empty<object>())
            {
                var tmp = t as MemberVoucher;
                tmp?.Reset();
            }
            viewModel.HideLoadingScreen();
        }

        /// <summary>
        /// Shows MemberVouchers or, when it is null or empty, the empty state. For a non-empty
        /// list, the footer and header are created anew on each call, each only when its configured
        /// layout (FooterListView, HeaderListView) is visible, and every bound voucher is Reset.
        /// </summary>
        protected override void DisplayVoucher()
        {
            if (voucherListView == null)
            {
                return;
            }
            ListMemberVouchers = MemberVouchers;

            if (ListMemberVouchers != null && ListMemberVouchers.Count > 0)
            {
                CurrentCell = null;
                voucherListView.IsVisible = true;
                emptyLayout.IsVisible = false;
                voucherListView.ItemsSource = ListMemberVouchers;
                var footerContainer = new CustomStackLayout("FooterListView", pageId);
                if (footerContainer.IsVisible)
                {
                    voucherListView.Footer = CreateFooter();
                }

                var headerContainer = new CustomStackLayout("HeaderListView", pageId);
                if (headerContainer.IsVisible)
                {
                    voucherListView.Header = CreateHeader();
                }

                foreach (var t in voucherListView.ItemsSource)
                {
                    var tmp = t as MemberVoucher;
                    tmp?.Reset();
                }

            }
            else
            {
                DisplayEmpty();
            }
        }

        /// <summary>
        /// After the base empty handling, this page hides emptyLayout again and cuts the filter
        /// choices back to the caption, so an empty result leaves no category to pick.
        /// </summary>
        public override void DisplayEmpty()
        {
            base.DisplayEmpty();
            emptyLayout.IsVisible = false;
            CustomLabel filterLabel = new CustomLabel("FilterCaptionLabel", pageId);
            filterPicker.ItemsSource = new List<string>()
            {
                filterLabel.Text
            };
        }

        /// <summary>
        /// Two labels side by side, filled from Header1_Text and Header2_Text in upper case, with
        /// fixed English fallbacks when a label has no text.
        /// </summary>
        private StackLayout CreateHeader()
        {
            StackLayout layoutBG = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 2,
                Padding = new Thickness(0, 24, 0, 10)
            };

            var headerTitle = new CustomLabel("Header1_Text", pageId)
            {
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#323232")),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1f),
            };
            layoutBG.Children.Add(headerTitle);
            if (string.IsNullOrEmpty(headerTitle.Text))
            {
                headerTitle.Text = "For our most loyal customers".ToUpper();
            }
            else
            {
                var cap = headerTitle.Text.ToUpper();
                headerTitle.Text = cap;
            }


            var headerSubTitle = new CustomLabel("Header2_Text", pageId)
            {
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(2f),
            };
            layoutBG.Children.Add(headerSubTitle);
            if (string.IsNullOrEmpty(headerSubTitle.Text))
            {
                headerSubTitle.Text = "exclusive offerings".ToUpper();
            }
            else
            {
                var cap = headerSubTitle.Text.ToUpper();
                headerSubTitle.Text = cap;
            }

            return layoutBG;
        }

        /// <summary>
        /// Builds a bordered card inside a 180-high layout; its body text shows certain phrases in
        /// a heavier, darker font. The dalviLix theme changes only the card background.
        /// </summary>
        private StackLayout CreateFooter()
        {
            CustomFrame layoutBG = new CustomFrame(null, null)
            {
                CornerRadius = 5,
                BorderColor = Color.FromRgb(231, 231, 231),
                Margin = new Thickness(16, 32),
                BackgroundColor = Color.FromHex("#ffffff"),
                HasShadow = false
            };

            if (App.Instance.appConfig.ThemeName.Equals("dalviLix"))
            {
                layoutBG.BackgroundColor = Color.FromHex("#FFFBF5");
            }

            StackLayout layoutContainer = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 4,
            };
            layoutBG.Content = layoutContainer;

            CustomLabel footerTitle = new CustomLabel("FooterTitle", pageId)
            {
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#323232")),
                FontSize = 11,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1f),
            };
            layoutContainer.Children.Add(footerTitle);
            // The title is upper-cased whether it comes from FooterTitle or from the fallback.
            footerTitle.Text = string.IsNullOrEmpty(footerTitle.Text) ? "None of the rewards listed are interesting?".ToUpper() : footerTitle.Text?.ToUpper();

            CustomLabel footerContent = new CustomLabel()
            {
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                FontSize = 15,
            };
            layoutContainer.Children.Add(footerContent);
            FormattedString footerStr = new FormattedString();

            CustomLabel footerCaption = new CustomLabel("FooterContent", pageId);
            CustomLabel footerBold = new CustomLabel("FooterBoldContent", pageId);
            string footContent = string.IsNullOrEmpty(footerCaption.Text) ? "Speak to one of our ambassadors by heading over to our Contact Us page by tapping on My Account tab below.": footerCaption.Text;
            string contentBold = string.IsNullOrEmpty(footerBold.Text) ? "Contact Us,My Account" : footerBold.Text;
            // Every occurrence of each bold phrase is wrapped as #[b]phrase#, and the text is
            // split on #. Parts carrying [b] become bold spans with the marker removed; the rest
            // become plain spans. For example, "tap Contact Us now" with "Contact Us" splits into
            // "tap ", "[b]Contact Us" and " now". Any # already in the text also splits it.
            var ls = contentBold.Split(',');
            foreach (var content in ls)
            {
                footContent = footContent.Replace(content,"#[b]"+ content +"#");
            }
            var ss = footContent.Split('#');
            for (int i = 0; i < ss.Length; i++)
            {
                if(!ss[i].Contains("[b]"))
                {
                    Span font1 = new Span()
                    {
                        FontSize = 15,
                        FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                        Text = ss[i],
                        TextColor = Color.FromRgb(65, 65, 65)
                    };
                    footerStr.Spans.Add(font1);
                }
                else
                {
                    Span font2 = new Span()
                    {
                        FontSize = 15,
                        FontFamily = WalletExtension.DeviceFontFamilyValue("Futura PT Heavy"),
                        Text = ss[i].Replace("[b]", ""),
                        TextColor = Color.FromRgb(35, 35, 35)
                    };
                    footerStr.Spans.Add(font2);
                }
            }

            footerContent.FormattedText = footerStr;
            var layoutRet = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 180
            };
            layoutRet.Children.Add(layoutBG);

            return layoutRet;

        }
    }
}
