/*
 * Shows the line items of one transaction as a table inside a pull-to-refresh scroll view.
 * Building the content container reads the column setup from page config text, then builds, in
 * this order, the refresh and scroll shell, the caption, header grid, divider and list, and a
 * hidden empty-state panel. The later steps depend on the column models and the inner layout
 * created by the earlier ones. Each appearance and each pull reloads the items through the view
 * model for the stored transaction. DisplayTransactionDetail binds the result and switches between
 * the list and the empty panel.
 */
using System;
using System.Collections.Generic;
using Refractored.XamForms.PullToRefresh;
using Wallet.Helpers;
using Wallet.Models.Network;
using Wallet.Utils;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Wallet.Views
{
    public class MyTransactionsDetailPage : HeaderBasePage<IMyTransactionsDetailView, MyTransactionsDetailViewModel> , IMyTransactionsDetailView
    {
        CustomStackLayout layout;
        PullToRefreshLayout pullToRefreshLayout;
        CustomStackLayout pointsLayout;

        CustomStackLayout emptyLayout;

        private MemberTransactionResponse data;

        private string _TableCaption;
        private string _TableColumnFieldCodes;
        private string _TableColumnFieldNames;
        private string _TableColumnFieldAlignments;
        private string _TableColumnFieldMaxWidth;
        /// <summary>
        /// One model per table column, shared by the header, the column definitions and every list
        /// cell. It is only ever appended to, so each run of GetDataFromPageConfigs adds another
        /// full set of columns.
        /// </summary>
        private IList<TransactionDetailTableModel> tableItemLists = new List<TransactionDetailTableModel>(); private string _TableRowGroupFieldNamesFormat = "";
        protected override string pageId
        {
            get { return "MyTransactionsDetailPage"; }
        }

        /// <summary>
        /// Used both as the list's row height and as the unit for sizing the whole list in
        /// DisplayTransactionDetail.
        /// </summary>
        public static int HeightItem = 60;
        private int marginVal = 20;

        ListView transactionList;

       
        /// <summary>
        /// The stored transaction is passed to the view model on every reload; the page only reads
        /// it.
        /// </summary>
        public MyTransactionsDetailPage(MemberTransactionResponse _data)
        {
            data = _data;
        }

        protected override bool ShouldShowMenuButton()
        {
            return false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Passing false shows the full loading screen, because nothing is on screen yet when
            // the page appears.
            ReloadData(false);
        }
        
        /// <summary>
        /// Resolves a config value by building a label with this control id and page id and taking
        /// its text. Null or empty text falls back to the given default.
        /// </summary>
        string getString(string controlID, string defVal)
        {
            var l = new CustomLabel(controlID, pageId, null, null);
            if(String.IsNullOrEmpty(l.Text))
            {
                return defVal;
            }
            return l.Text;
        }

        protected override void BuildContentContainer()
        {
            ShouldShowTabBar = false;
            base.BuildContentContainer();
            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = pageId;
            ThemeHelper.ApplyTheme(contentContainer);
            BuildUIs();
            
        }

        void BuildUIs()
        {
            // Must run first: the header, the list cells and GetColumnDefinitions all read
            // tableItemLists. BuildRefreshLayout must also come before the other two, since they
            // add into the layout it creates.
            GetDataFromPageConfigs();
            BuildRefreshLayout();
            BuildTransactionsDetailLayout();
            BuildEmptyLayout();

        }

        void GetDataFromPageConfigs()
        {
            _TableCaption = getString("TableCaption", "ITEM");
            _TableColumnFieldCodes = getString("TableColumnFieldCodes", "f2, f3, f4, f5");
            _TableColumnFieldNames = getString("TableColumnFieldNames", "SKU, SIZE, QTY, AMOUNT");
            _TableColumnFieldAlignments = getString("TableColumnFieldAlignments", "0, 1, 1, 1");
            _TableColumnFieldMaxWidth = getString("TableColumnFieldMaxWidth", "20, 10, 5, 10");
            _TableRowGroupFieldNamesFormat = getString("TableRowGroupFieldNamesFormat", "Item: {f1}");

            // Split keeps the spaces after commas, so the default "f2, f3, f4, f5" gives "f2", "
            // f3", " f4" and " f5".
            var fields = _TableColumnFieldCodes.Split(',');
            var names = _TableColumnFieldNames.Split(',');
            var alignments = _TableColumnFieldAlignments.Split(',');
            var maxWidthList = _TableColumnFieldMaxWidth.Split(',');

            // The code list decides the column count, and shorter lists are padded with empty
            // strings. For example, with four codes and names "SKU, SIZE", columns three and four
            // get an empty name.
            for (int i = 0; i<fields.Length; i++)
            {
                var field = fields[i];
                var name = (i < names.Length) ? names[i] : "";
                var alignment = (i < alignments.Length) ? alignments[i] : "";
                var maxWidth = (i < maxWidthList.Length) ? maxWidthList[i] : "";
                tableItemLists.Add(new TransactionDetailTableModel(alignment, field, maxWidth, name));
            }
        }

        void BuildRefreshLayout()
        {
            // Inner stack that holds both the table section and the empty panel, wrapped in a
            // scroll view and then the refresh layout.
            layout = new CustomStackLayout(null, null)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var scroll = new ScrollView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            scroll.Content = layout;
            
            pullToRefreshLayout = new PullToRefreshLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = scroll,
                RefreshColor = Color.FromHex("#c7c7c7"),
                IsPullToRefreshEnabled = true,
                BackgroundColor = Color.White
            };
            

            // A pull calls ReloadData with its default of true, so only the pull spinner shows
            // progress, not the loading screen.
            pullToRefreshLayout.RefreshCommand = new Xamarin.Forms.Command(() =>
            {
                ReloadData();
            });

            contentContainer.Children.Add(pullToRefreshLayout);
        }

        protected void BuildTransactionsDetailLayout()
        {

            pointsLayout = new CustomStackLayout(null, null)
            {
                Margin = new Thickness(15, 10, 15, 5),
                Spacing = 0,
            };

            layout.Children.Add(pointsLayout);
            
            // The caption text is resolved by the label itself from the "TableCaption" control id.
            var pointHistoryLabel = new CustomLabel("TableCaption", pageId, null, null)
            {
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0, 20),
                TextColor = Color.Black,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            pointsLayout.Children.Add(pointHistoryLabel);

            BuildListViewPointsHistory();
        }
        
        void BuildEmptyLayout()
        {
            // Starts hidden; DisplayTransactionDetail shows it only when there are no rows.
            emptyLayout = new CustomStackLayout("MyAccount_TransactionBackground", pageId)
            {
                Padding = new Thickness(20, 20, 20, 20),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };
            layout.Children.Add(emptyLayout);

            var record = new CustomLabel("TableNoRecordFound", pageId, null, null)
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(2.4),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            emptyLayout.Children.Add(record);
        }

        private void BuildListViewPointsHistory()
        {
            // The header, a half-opacity divider and then the list, so the header columns sit
            // directly above the rows.
            pointsLayout.Children.Add(CreateHeader());

            pointsLayout.Children.Add(new BoxView()
            {
                HeightRequest = 1,
                Color = Color.Black,
                Opacity = 0.5,
                Margin = new Thickness(0, 0, 0, 15)
            });

            pointsLayout.Children.Add(BuildListTransaction());
        }

        private View BuildListTransaction()
        {
            // Each cell gets the same column models and row-group format as the header, along with
            // this page.
            DataTemplate transactionCell = new DataTemplate(() =>
            {
                TransactionDetailCell tempCell = new TransactionDetailCell(_TableRowGroupFieldNamesFormat, this, tableItemLists, pageId);
                return tempCell;
            });
            
            transactionList = new ListView()
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                RowHeight = HeightItem,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = transactionCell
            };


            // Clearing the selection on both tap and select keeps the rows as display only, with
            // no item left highlighted.
            transactionList.ItemTapped += (s, e) =>
            {
                transactionList.SelectedItem = null;
            };

            transactionList.ItemSelected += (s, e) =>
            {
                transactionList.SelectedItem = null;
            };
            
            return transactionList;
        }

        /// <summary>
        /// Builds a new collection on each call, with one column per model. A positive GetMaxWidth,
        /// for example 20, gives a fixed column 20 units wide. Zero or less gives a star column
        /// that shares the leftover width.
        /// </summary>
        public ColumnDefinitionCollection GetColumnDefinitions()
        {
            ColumnDefinitionCollection c = new ColumnDefinitionCollection();
            foreach (var tit in tableItemLists)
            {
                var width = tit.GetMaxWidth();
                if (width > 0)
                {
                    c.Add(new ColumnDefinition() {Width = new GridLength(width)});
                }
                else
                {
                    c.Add(new ColumnDefinition() {Width = GridLength.Star});
                }
            }

            return c;
        }
        
        /// <summary>
        /// One auto-height row, with each column's label placed at column i, row 0. The "Title"
        /// control id sets the styling, while Text is overridden with the column name.
        /// </summary>
        Grid CreateHeader()
        {
            Grid grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition {Height = GridLength.Auto}
                },
                ColumnDefinitions = GetColumnDefinitions(),
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            for (int i = 0; i < tableItemLists.Count; i++)
            {
                grid.Children.Add(new CustomLabel("Title", pageId, null, null)
                {
                    Text = tableItemLists[i].GetName(),
                    TextColor = Color.Black,
                    HorizontalTextAlignment = tableItemLists[i].GetHorAligement(),
                    FontSize = 14
                },i,0);
            }
            return grid; 
        }

        void ReloadData(bool isRefreshing = true)
        {
            // The loading screen appears only for the first load; pull refreshes rely on the
            // spinner.
            if(!isRefreshing)
            {
                ShowLoadingScreen(true, Message.GeneralLoading);
            }

            // When offline, both indicators are cleared and the method returns, so any items
            // already shown stay as they were.
            if (!WalletService.CheckNetworkConnectivity())
            {
                pullToRefreshLayout.IsRefreshing = false;
                ShowLoadingScreen(false);
                return;
            }

            // Inside the fetch lambda, data is the stored transaction field. In the completion
            // callback below, the data parameter is the loaded item list and hides that field.
            LoadData("TransactionDetail", async () =>
            {
                return await viewModel.GetData(data);
            }, (data) =>
            {
                // Both indicators are cleared before display, whichever of the two started this
                // load.
                pullToRefreshLayout.IsRefreshing = false;
                ShowLoadingScreen(false);

                DisplayTransactionDetail(data);
            });
        }

        public void DisplayTransactionDetail(IList<SkuItemResponse> result)
        {
            if (result != null)
            {
                if (transactionList != null)
                {
                    transactionList.ItemsSource = result;
                    // The list is sized to hold every row so the outer scroll view scrolls it,
                    // rather than the list scrolling itself. For example, 3 items give (3 + 1) ×
                    // 60 = 240.
                    transactionList.HeightRequest = ((result.Count + 1) * HeightItem); // add this 1 is adjustment to header height
                }
            }

            // Null and empty results both hide the list and show the empty panel. Any other count
            // shows the list and hides the panel.
            if (result ==null || (result!= null && result.Count==0))
            {
                transactionList.IsVisible = false;
                emptyLayout.IsVisible = true;
            }
            else
            {
                transactionList.IsVisible = true;
                emptyLayout.IsVisible = false;
            }
        }
        
        /// <summary>
        /// The page itself serves as the view interface for the base page and its view model.
        /// </summary>
        public override IMyTransactionsDetailView GetMvvmView()
        {
            return this;
        }
        
    }
}
