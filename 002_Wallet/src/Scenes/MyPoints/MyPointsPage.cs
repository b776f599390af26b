/*
 * Builds a screen that shows a member's point and chance totals, an optional list of point
 * expiries with additional-point rows, and a point-history table whose columns come from app
 * configuration, all inside a pull-to-refresh scroll view. BuildContentContainer creates the
 * sections in a fixed order, and each section appends to the shared vertical stack `layout`, so
 * screen order follows call order. ReloadData runs on every appearance and on every pull. It
 * checks connectivity, loads a MembershipSummary through LoadData and passes it to the view model.
 * DisplayUserInfo, DisplayPointHistory and UpdateAdditionalPoints fill the controls, and each one
 * skips any control that was never built because its configured section was hidden.
 */
using Refractored.XamForms.PullToRefresh;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Scenes.MyAccount;
using Wallet.Utils;
using Wallet.Views;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet.Scenes.MyPoints
{
    /// <summary>
    /// Page and view in one: it hands itself to the MVVM base as IMyPointsView, so the view model
    /// updates the screen through the public display methods below.
    /// </summary>
    public class MyPointsPage : HeaderBasePage<IMyPointsView, MyPointsViewModel>, IMyPointsView
    {
        private CustomLabel PointsLabel;
        private CustomLabel ChancesLabel;
        private ListView ExpiryListView;
        public MembershipSummary membership;
        public CustomStackLayout LayoutAllPoints;
        /// <summary>
        /// Horizontal inset of 15 used for the expiry rows, the additional-points block and the
        /// expiry header.
        /// </summary>
        private readonly double marginValue = 15;

        CustomLabel pointExpiry;
        ListView transactionList;
        CustomStackLayout pointsLayout;
        CustomStackLayout layout;
        PullToRefreshLayout pullToRefreshLayout;
        /// <summary>
        /// Starts empty, so GetColumnDefinitions and CreateMsg produce nothing until CreateHeader
        /// replaces it with the filtered, ordered configuration.
        /// </summary>
        IList<TransitionConfig> transitionConfigList = new List<TransitionConfig>();

        public override IMyPointsView GetMvvmView()
        {
            return this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Passing false shows the full loading screen on every appearance, unlike a pull,
            // where the refresh spinner is the only indicator.
            ReloadData(false);
        }

        /// <summary>
        /// Key combined with each control id when custom controls look up their configured text,
        /// visibility and styling.
        /// </summary>
        protected override string pageId
        {
            get
            {
                return "MyPointsPage";
            }
        }

        protected override void BuildContentContainer()
        {
            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = pageId;
            contentContainer.ApplyTheme();

            // Order matters: each builder appends to `layout`, and BuildListView needs
            // `pointExpiry`, which BuildPointExpiryGroup sets inside it.
            BuildRefreshLayout();
            BuildPointsChancesGroup();
            BuildListView();
            BuildPointHistory();
            TrackingManager.GetInstance().Access_My_Points();

            // Queued on the main thread so the additional-points request starts after the layout
            // is built, without blocking construction.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await viewModel.GetAdditionalPoints();
            });
        }

        void BuildRefreshLayout()
        {
            // Shared stack that every section builder appends to, wrapped in a scroll view and
            // then in the pull-to-refresh layout.
            layout = new CustomStackLayout()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            ScrollView _scrollView = new ScrollView { VerticalOptions = LayoutOptions.FillAndExpand, Content = layout };
            pullToRefreshLayout = new PullToRefreshLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = _scrollView,
                RefreshColor = Color.FromHex("#c7c7c7"),
                BackgroundColor = Color.White,
                IsPullToRefreshEnabled = true
            };
            // The parameterless call keeps isRefreshing true, so no loading overlay appears while
            // the pull spinner is showing.
            pullToRefreshLayout.RefreshCommand = new Command(() =>
             {
                 ReloadData();
             });
            contentContainer.Children.Add(pullToRefreshLayout);
        }

        protected void BuildListView()
        {
            // Used only to read whether the PointExpiryList control is configured visible; the
            // layout itself is never added to the page.
            CustomAbsoluteLayout customAbsoluteLayout = new CustomAbsoluteLayout("PointExpiryList", pageId);
            if (customAbsoluteLayout.IsVisible)
            {
                // The expiry header, hidden submit button and additional-points block are built
                // only in this branch, so LayoutAllPoints stays null when the expiry list is
                // hidden.
                BuildPointExpiryGroup();
                int heightItem = HeightItem;
                CustomLabel lb_PointExpiryItemFormat = new CustomLabel("PointExpiryItemFormat", pageId);
                CustomLabel lb_PointExpiryPointDataFormat = new CustomLabel("PointExpiryPointDataFormat", pageId);
                CustomLabel lb_PointExpiryDateDataFormat = new CustomLabel("PointExpiryDateDataFormat", pageId);
                CustomLabel lb_PointExpiryDateFormat = new CustomLabel("PointExpiryDateFormat", pageId);
                // When this configured flag is visible, rows get two lines and double height, for
                // example 30 becomes 60.
                bool isMultipleLine = new CustomLabel("PointExpiryItemIsMultipleLine", pageId).IsVisible;
                if (isMultipleLine)
                    heightItem = heightItem * 2;
                // Row heights are fixed; RecycleElement reuses cells, and each PointExpiryCell
                // receives the four configured format strings read once here.
                ExpiryListView = new ListView(ListViewCachingStrategy.RecycleElement)
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Fill,
                    RowHeight = heightItem,
                    SeparatorVisibility = SeparatorVisibility.None,
                    ItemTemplate = new DataTemplate(() => { return new PointExpiryCell(lb_PointExpiryItemFormat.Text, lb_PointExpiryPointDataFormat.Text, lb_PointExpiryDateDataFormat.Text, lb_PointExpiryDateFormat.Text, isMultipleLine, marginValue, pageId); }),
                    BackgroundColor = pointExpiry.BackgroundColor
                };
                layout.Children.Add(ExpiryListView);
                // The handler only clears the selection, so tapped rows are not left highlighted.
                ExpiryListView.ItemTapped += ListView_ItemTapped;
            }
        }

        /// <summary>
        /// Base row height shared by both lists and used in the history list height calculation.
        /// </summary>
        static int HeightItem = 30;
        protected void BuildPointHistory()
        {
            // Whether this section is visible comes from the PointHistoryList configuration; the
            // list is built only when it is visible.
            pointsLayout = new CustomStackLayout("PointHistoryList", pageId)
            {
                Margin = new Thickness(15, 10, 15, 5),
                Spacing = 0
            };
            layout.Children.Add(pointsLayout);

            CustomLabel pointHistory = new CustomLabel("PointHistoryLabel", pageId)
            {
                VerticalOptions = LayoutOptions.Center,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3),
                Margin = new Thickness(0, 10)
            };
            pointsLayout.Children.Add(pointHistory);

            // The title is removed when its configured text is empty, so no blank row takes space
            // above the table header.
            if (pointHistory.Text.IsNullOrEmpty())
            {
                pointsLayout.Children.Remove(pointHistory);
            }

            if (pointsLayout.IsVisible)
            {
                BuildListViewPointsHistory();
            }
        }

        void BuildListViewPointsHistory()
        {
            // CreateHeader must run before BuildListTransaction because it loads the filtered
            // column configuration that the cells read when they are created.
            pointsLayout.Children.Add(CreateHeader());
            // A one-pixel, half-opaque black rule between the header row and the transaction rows.
            pointsLayout.Children.Add(new BoxView
            {
                HeightRequest = 1,
                Color = Color.Black,
                Opacity = 0.5,
            });
            pointsLayout.Children.Add(BuildListTransaction());
        }

        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ExpiryListView.SelectedItem = null;
        }

        /// <summary>
        /// Container for additional-point rows; UpdateLayoutAllPoint fills it later when the
        /// additional points arrive.
        /// </summary>
        protected void BuildLayoutAllPoints()
        {
            LayoutAllPoints = new CustomStackLayout("LayoutAllPoint", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(marginValue, marginValue),
            };

            layout.Children.Add(LayoutAllPoints);
        }

        protected void BuildPointExpiryGroup()
        {
            // Starts hidden, but it still holds a place in the stack above the additional-points
            // block.
            CustomBoxView horizontalSeperator = new CustomBoxView()
            {
                HeightRequest = 1,
                Margin = new Thickness(marginValue, 0.0),
                HorizontalOptions = LayoutOptions.Fill,
                IsVisible = false
            };
            layout.Children.Add(horizontalSeperator);

            BuildLayoutAllPoints();

            CustomStackLayout pointExpiryLayout = new CustomStackLayout("PointExpiryLayout", pageId)
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Margin = 0,
                Padding = 0,
            };

            layout.Children.Add(pointExpiryLayout);

            pointExpiry = new CustomLabel("PointExpiryLabel", pageId)
            {
                Margin = new Thickness(marginValue, 28, marginValue, 7),
                VerticalOptions = LayoutOptions.Center,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3)
            };

            pointExpiryLayout.Children.Add(pointExpiry);

            pointExpiryLayout.BackgroundColor = pointExpiry.BackgroundColor;

            // Wired to the view model's use-points handler, but hidden right after it is added, so
            // it shows only if something sets IsVisible later.
            CustomButton buttonSubmit = new CustomButton("Button_Submit_Id", pageId)
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0, 0, marginValue, 0),
                FontAttributes = FontAttributes.Bold,
                WidthRequest = 120
            };

            buttonSubmit.Clicked += viewModel.BtnUsePoints_Clicked;
            pointExpiryLayout.Children.Add(buttonSubmit);
            buttonSubmit.IsVisible = false;
        }

        protected void BuildPointsChancesGroup()
        {
            // Top summary block; its labels hold placeholder text until DisplayUserInfo replaces
            // it.
            CustomStackLayout viewLayout = new CustomStackLayout("MyAccount_PointsChancesLayout", pageId)
            {
                Padding = new Thickness(0, 30),
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 0
            };

            CustomLabel totalPoint = new CustomLabel("TotalPointLabel", pageId)
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1),
            };
            viewLayout.Children.Add(totalPoint);
            PointsLabel = new CustomLabel("MyAccount_PointsTotalFormat", pageId)
            {
                Text = "0 Points",
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.2)
            };
            ChancesLabel = new CustomLabel("MyAccount_ChancesLabel", pageId)
            {
                Text = "0 Chances",
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            viewLayout.Children.Add(PointsLabel);
            viewLayout.Children.Add(ChancesLabel);

            layout.Children.Add(viewLayout);
        }

        /// <summary>
        /// Builds one column per configured key; null or non-positive widths fall back to defaults.
        /// Example: Date with null width, Category 0 and Balance 120 give columns of 70, star and
        /// 120. Unknown keys add no column.
        /// </summary>
        public ColumnDefinitionCollection GetColumnDefinitions()
        {
            ColumnDefinitionCollection columnDefinitions = new ColumnDefinitionCollection();
            foreach (var config in transitionConfigList)
            {
                // A null width becomes -1, so it follows the same fallback as zero or negative
                // widths.
                var width = config.Width ?? -1;
                switch (config.Key)
                {
                    case "Date":
                        {
                            columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width > 0 ? width : 70) });
                            break;
                        }
                    case "Category":
                        {
                            if (width > 0)
                            {
                                columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width) });
                            }
                            else
                            {
                                columnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                            }
                            break;
                        }
                    case "Balance":
                        {
                            columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width > 0 ? width : 90) });
                            break;
                        }
                    case "Description":
                        if (width > 0)
                        {
                            columnDefinitions.Add(new ColumnDefinition { Width = new GridLength(width) });
                        }
                        else
                        {
                            columnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                        }
                        break;
                    default:
                        break;
                }
            }
            return columnDefinitions;
        }


        private Grid CreateHeader()
        {
            // Replaces the field so later calls to GetColumnDefinitions, CreateMsg and the history
            // cells all use the same filtered list.
            transitionConfigList = App.Instance.appConfig.MyAccountSubTabConfig.MyPointSection.transactionConfigs;
            // Keeps displayed entries sorted by Order; for example, orders 3, 1, 2 with the entry
            // of order 2 hidden give the order 1, 3.
            transitionConfigList = transitionConfigList.Where(a => a.Display).OrderBy(f => f.Order).ToList();
            //header row
            Grid gridContent = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions = GetColumnDefinitions(),
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The caption at position i goes in column i, which matches the column definitions
            // only while every key is one of the four handled there.
            for (int i = 0; i < transitionConfigList.Count; i++)
            {
                gridContent.Children.Add(new CustomLabel("Exp", pageId)
                {
                    Text = transitionConfigList[i].Caption,
                    TextColor = Color.FromHex("#121212"),
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontSize = 13,
                    Opacity = 0.6
                }, i, 0);
            }
            return gridContent;
        }

        /// <summary>
        /// Builds the popup text for one history row: for each displayed entry, the caption and a
        /// colon, a newline, the value and a blank line. An unknown key adds only its caption line,
        /// and a null Date adds an empty value.
        /// </summary>
        public string CreateMsg(PointHistory item)
        {
            var msgStr = "";
            foreach (var config in transitionConfigList)
            {
                if (config.Display)
                {
                    msgStr += config.Caption + ":" + "\n";
                    switch (config.Key)
                    {
                        case "Date":
                            msgStr += item.Date?.ToString(DateTimeExtension.DefaultDateTimeFormat) + "\n\n";
                            break;
                        case "Category":
                            msgStr += item.Category + "\n\n";
                            break;
                        case "Balance":
                            msgStr += item.Balance.ToString() + "\n\n";
                            break;
                        case "Description":
                            msgStr += item.Description + "\n\n";
                            break;
                        default:
                            break;
                    }
                }
            }
            return msgStr;
        }

        View BuildListTransaction()
        {
            // The template reads the field each time a cell is created, so it gets the list that
            // CreateHeader already filtered.
            var itemTemplate = new DataTemplate(() =>
            {
                var cell = new PointHistoryCell(this, transitionConfigList, pageId);
                // Tapping a cell opens a popup with that row's full details, formatted by
                // CreateMsg.
                cell.callBack = new Action<PointHistory>((item) =>
                {
                    this.ShowPopupMessage_V2(CreateMsg(item));
                });
                return cell;
            });

            transactionList = new ListView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                ItemTemplate = itemTemplate,
                RowHeight = HeightItem,
                SeparatorVisibility = SeparatorVisibility.None,
                BackgroundColor = Color.White,
            };
            // Clearing the selection on tap and on select keeps rows from staying highlighted.
            transactionList.ItemTapped += (s, e) => { transactionList.SelectedItem = null; };
            transactionList.ItemSelected += TransactionList_ItemSelected;

            return transactionList;
        }

        /// <summary>
        /// isRefreshing is true for pulls and false for page appearances, and only the false case
        /// shows or hides the loading overlay.
        /// </summary>
        private void ReloadData(bool isRefreshing = true)
        {
            if (!isRefreshing)
                this.ShowLoadingScreen(true, Message.GeneralLoading);
            // With no connection, the spinner and any overlay are dismissed and nothing is loaded,
            // so the screen keeps showing its current data.
            if (!WalletService.CheckNetworkConnectivity())
            {
                pullToRefreshLayout.IsRefreshing = false;
                if (!isRefreshing)
                    ShowLoadingScreen(false);
                return;
            }
            // Loads under the key "PointsExpiry" with forceReload false. The handler stops both
            // indicators, then passes the same summary to the view model twice, once whole and
            // once as its point history.
            this.LoadData("PointsExpiry",
                loader: async () => await viewModel.GetData(),
                dataHandler: (MembershipSummary data) =>
                {
                    pullToRefreshLayout.IsRefreshing = false;
                    ShowLoadingScreen(false);
                    viewModel.FinishLoadData_MemberInfo(data);
                    viewModel.FinishLoadData_PointHistory(data.PointsHistory);
                },
                forceReload: false);
        }

        private void TransactionList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var listView = (ListView)sender;
            listView.SelectedItem = null; //just clear it
        }

        /// <summary>
        /// Returns when the additional-points block was never built because the expiry section is
        /// hidden. Each call appends one 45-high row per entry, with the name on the left and the
        /// converted points on the right, to any rows already present.
        /// </summary>
        public void UpdateLayoutAllPoint(IList<AdditionPoint> listPoints)
        {
            if (LayoutAllPoints == null)
                return;
            for (int i = 0; i < listPoints.Count; i++)
            {
                StackLayout _stackLayout = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,

                    HeightRequest = 45
                };
                LayoutAllPoints.Children.Add(_stackLayout);

                CustomLabel point_Name = new CustomLabel("TitlePointLabel", pageId)
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Text = listPoints[i].Name,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                };
                _stackLayout.Children.Add(point_Name);

                CustomLabel point_label = new CustomLabel("PointLabel", pageId)
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Text = listPoints[i].ConvertPoint(),
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Center,
                };
                _stackLayout.Children.Add(point_label);
            }
        }
        /// <summary>
        /// Does nothing for a null result or when the history list was not built. Each item gets
        /// its position as Index before it is bound.
        /// </summary>
        public void DisplayPointHistory(IList<PointHistory> result)
        {
            if (result != null && transactionList != null)
            {

                for (int i = 0; i < result.Count; i++)
                {
                    result[i].Index = i;
                }

                transactionList.ItemsSource = result;
                // Height is one row more than the item count, so five entries at 30 each give 180.
                transactionList.HeightRequest = (result.Count + 1) * HeightItem;
            }
        }

        /// <summary>
        /// Stores the summary even when it is null, but updates controls only when it is not null.
        /// </summary>
        public virtual void DisplayUserInfo(MembershipSummary response)
        {
            membership = response;
            if (membership != null)
            {
                // Refreshes the header bar first, in the same pass as the totals on this page.
                headerBarLayout.UpdateUI();
                if (PointsLabel != null)
                {
                    // A missing AccountSummary or balance counts as 0. The configured format text
                    // replaces its "{point}" token with the converted number.
                    var point = CommonUtils.ConvertNumber(membership.AccountSummary?.balance ?? 0);
                    var labelText = new CustomLabel("MyAccount_PointsTotalFormat", pageId).Text;
                    labelText = labelText.Replace("{point}", point ?? "");
                    PointsLabel.Text = labelText;
                }
                if (ChancesLabel != null)
                {
                    var bucketSummary = membership.ChanceSummary;
                    // A null chance balance counts as 0. Unlike the points label, the suffix here
                    // is the fixed text " Chances" rather than configured text.
                    var chance = CommonUtils.ConvertNumber(bucketSummary.Balance != null ? bucketSummary.Balance : 0);
                    ChancesLabel.Text = chance + " Chances";

                }
                if (ExpiryListView != null && membership.PointExpiries != null)
                {
                    for (var i = 0; i < membership.PointExpiries.Count; i++)
                    {
                        membership.PointExpiries[i].Index = i;
                    }
                    ExpiryListView.ItemsSource = membership.PointExpiries;
                    // Height fits every row exactly, so three entries at a doubled row height of
                    // 60 give 180.
                    ExpiryListView.HeightRequest = membership.PointExpiries.Count * ExpiryListView.RowHeight;
                }
                // With no expiry data at all, the list is removed from the stack instead of being
                // left empty.
                if (membership.PointExpiries == null && ExpiryListView != null)
                {
                    layout.Children.Remove(ExpiryListView);
                }
            }
        }

        /// <summary>
        /// Entry point for additional points, which come from the request started in
        /// BuildContentContainer. It delegates to UpdateLayoutAllPoint and has the same null and
        /// append behaviour.
        /// </summary>
        public void UpdateAdditionalPoints(IList<AdditionPoint> listPoints)
        {
            UpdateLayoutAllPoint(listPoints);
        }
    }
}
