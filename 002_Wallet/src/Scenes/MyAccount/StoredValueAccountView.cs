/*
 * Displays one stored-value account inside its parent detail page: name, account number, optional
 * expiry and balance at the top, then a column header and a list of transactions. The shown
 * columns, their order, captions and widths come from the app config's transaction settings, which
 * CreateHeader filters and sorts into transitionConfigList; the header grid, each
 * StoredValueTranstionCell and the popup text built by CreateMsg all read that list. Data is
 * fetched through parentPage.LoadData, with BindListTransction as the fetch step and
 * FinishLoadData as the callback, both on Appearing and on pull-to-refresh. Loading, error, popup,
 * border and web view requests are forwarded to the parent page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CocosSharp;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Scenes.StoredValueAccountDetail;
using Wallet.Views.Base;
using Wallet.Views.Custom;
using Xamarin.Forms;
using Button = Xamarin.Forms.Button;
using Image = Xamarin.Forms.Image;
using Label = Xamarin.Forms.Label;
using StackLayout = Xamarin.Forms.StackLayout;
using TextAlignment = Xamarin.Forms.TextAlignment;

namespace Wallet.Scenes.MyAccount
{
    public class StoredValueAccountView : BaseContentView
    {
        ListView transactionList;
        string pageId;
        StoredValueAccountDetailPage parentPage;
        CustomStackLayout layout;
        /// <summary>
        /// Starts empty and is replaced in CreateHeader by the displayed, ordered configs; column
        /// definitions, cells and popup text rely on that having run first.
        /// </summary>
        IList<TransitionConfig> transitionConfigList = new List<TransitionConfig>();

        CustomLabel lbName;
        CustomLabel lbAccNumber;
        CustomLabel lbExp;
        CustomLabel lbMoney;

        public StoredValueAccountView(StoredValueAccountDetailPage parent, string pageId, MyAccountViewModel viewModel) :
            base(null)
        {
            parentPage = parent;
            this.pageId = pageId;
            ViewModel = viewModel;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            Content = CreateContainer();
        }

        public override void Appearing()
        {
            // Header labels are filled from parentPage.getData() before the request starts;
            // FinishLoadData later overwrites the balance and expiry with the response.
            loadData();
            parentPage.ShowLoadingScreen(true, Wallet.Helpers.Message.LoadingMyAccountData);
            parentPage.LoadData("StoredValueTransactions", BindListTransction, (result) =>
            {
                FinishLoadData(result);
            }, true);
        }

        void loadData()
        {
            // The same account's AccountNumber is what BindListTransction sends in its request.
            var data = parentPage.getData();
            // A null name shows the literal text "EMPTY".
            lbName.Text = data.Name ?? "EMPTY";
            // Replaces the text with the "Account Number: " caption followed by the number.
            lbAccNumber.Text = "Account Number: " + data.AccountNumber;
            // Balance always has two decimals and a period separator regardless of device culture;
            // for example currency "USD" and amount 5 give "USD 5.00".
            lbMoney.Text = data.Currency + " " + data.Amount.ToString("0.00", CultureInfo.InvariantCulture);
        }

        public ColumnDefinitionCollection GetColumnDefinitions()
        {
            ColumnDefinitionCollection cols = new ColumnDefinitionCollection();
            foreach (var item in transitionConfigList)
            {
                // A missing width becomes -1, so the cases below treat it like zero or a negative
                // value and fall back to their default.
                int width = item.Width ?? -1;

                // One column per known key, in list order: Date, Action and Amount default to
                // fixed widths of 75, 55 and 55, while Location and Reason default to star and
                // share leftover width. Example: Date with no width, Location with 120 and Amount
                // with no width give columns 75, 120 and 55. A key outside these five adds no
                // column.
                switch (item.Key)
                {
                    case "Date":
                        cols.Add(new ColumnDefinition() { Width = new GridLength(width > 0 ? width : 75) });
                        break;
                    case "Location":
                        if (width > 0)
                        {
                            cols.Add(new ColumnDefinition() { Width = new GridLength(width) });
                        }
                        else
                        {
                            cols.Add(new ColumnDefinition() { Width = GridLength.Star });
                        }
                        
                        break;
                    case "Action":
                        cols.Add(new ColumnDefinition() { Width = new GridLength(width > 0 ? width : 55) });
                        break;
                    case "Reason":
                        if (width > 0)
                        {
                            cols.Add(new ColumnDefinition() { Width = new GridLength(width) });
                        }
                        else
                        {
                            cols.Add(new ColumnDefinition() { Width = GridLength.Star });
                        }
                        break;
                    case "Amount":
                        cols.Add(new ColumnDefinition() { Width = new GridLength(width > 0 ? width : 55 ) });
                        break;
                }
            }

            return cols;
        }

        Grid CreateHeader()
        {
            // Keeps only configs with Display set and sorts them by Order; the result is stored in
            // the field because GetColumnDefinitions, CreateMsg and each new cell read it
            // afterwards.
            transitionConfigList = App.Instance.appConfig.MyAccountSubTabConfig.StoredValueAccountSection.detailAccount.transactionConfigs;
            transitionConfigList = transitionConfigList.Where( a => a.Display ).OrderBy( f => f.Order ).ToList();
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = GridLength.Auto
                    }
                },
                ColumnDefinitions = GetColumnDefinitions(),
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Caption i goes into column i of row 0, matching the column order built from the same
            // list.
            for (int i = 0; i < transitionConfigList.Count; i++)
            {
                grid.Children.Add(
                    new CustomLabel("Exp", pageId)
                    {
                        Text = transitionConfigList[i].Caption,
                        TextColor = Color.FromHex("#121212"),
                        HorizontalTextAlignment = TextAlignment.Start,
                        FontSize = 13,
                        Opacity = 0.6
                    }, i, 0);
            }

            return grid;
        }

        #region BuildListTransaction
        public CustomStackLayout CreateContainer()
        {
            layout = new CustomStackLayout() 
            { 
                HorizontalOptions = LayoutOptions.FillAndExpand, 
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(15, 25),
                Spacing = 0
            };
            lbName = new CustomLabel("Name", pageId)
            {
                TextColor = Color.Black,
                FontSize = 22
            };
            layout.Children.Add(lbName);
            var layoutDetail = new CustomStackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            layout.Children.Add(layoutDetail);
            lbAccNumber = new CustomLabel("Exp", pageId)
            {
                Text = "Account Number: ",
                TextColor = Color.FromHex("#121212"),
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 12,
                Opacity= 0.6
            };
            layoutDetail.Children.Add(lbAccNumber);
            lbExp = new CustomLabel("Exp", pageId)
            {
                Text = "Expiry: ",
                TextColor = Color.FromHex("#121212"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = 12,
                Opacity = 0.6,
                IsVisible = App.Instance.appConfig.MyAccountSubTabConfig.StoredValueAccountSection.detailAccount.ShowExpiry
            };
            layoutDetail.Children.Add(lbExp);
            //Number Money
            lbMoney = new CustomLabel("Name", pageId)
            {
                TextColor = Color.Black,
                FontSize = 30,
                Margin = new Thickness(0, 30)
            };
            layout.Children.Add(lbMoney);
            //HeaderTitle
            layout.Children.Add(CreateHeader());
            layout.Children.Add(new BoxView()
            {
                HeightRequest = 1,
                Color = Color.Black,
                Opacity = 0.5
            });
            //TransactionList
            layout.Children.Add(BuildListTransaction());
            return layout;
        }

        public string CreateMsg(StoredValueTransition item)
        {
            var result = "";
            // Builds popup text as caption, colon, newline, value and a blank line for each
            // displayed config. Example: captions Date and Amount give
            // "Date:\n<date>\n\nAmount:\n<amount>\n\n".
            foreach (var itemConfig in transitionConfigList)
            {
                if (!itemConfig.Display)
                    continue;

                result += (itemConfig.Caption + ":\n");
                switch (itemConfig.Key)
                {
                    case "Date":
                        // A null Date leaves the value line empty; the caption is still written.
                        result += (item.Date?.ToString(DateTimeExtension.DefaultDateTimeFormat) + "\n\n");
                        break;
                    case "Location":
                        result += (item.Location + "\n\n");
                        break;
                    case "Action":
                        result += (item.Action + "\n\n");
                        break;
                    case "Reason":
                        result += (item.Reason + "\n\n");
                        break;
                    case "Amount":
                        result += (item.Amount.ToString() + "\n\n");
                        break;
                }
            }
            return result;
        }

        View BuildListTransaction()
        {
            var dt = new DataTemplate(() =>
            {
                // Each cell gets this view, the column config list and the page id; when the cell
                // invokes callBack with its transaction, a popup shows CreateMsg's text for it.
                var cell = new StoredValueTranstionCell(this, transitionConfigList, pageId);               
              
                cell.callBack = (item ) =>
                {
                    parentPage.ShowPopupMessage_V2(CreateMsg(item), null, null, "", "", null, true);
                };

                return cell;
            });

            transactionList = new ListView()
            {
                BackgroundColor = Color.White,
                IsPullToRefreshEnabled = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowHeight = 30,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = dt
            };
            // Selection is cleared on both tap and select, so rows never stay highlighted and the
            // same row can be tapped again.
            transactionList.ItemTapped += (s, e) =>
            {
                transactionList.SelectedItem = null;
            };

            transactionList.ItemSelected += TransactionList_ItemSelected;
            transactionList.Refreshing += (sender, e) =>
            {
                // Pull-to-refresh reruns the load with the "Transactions" key; the finally block
                // in BindListTransction clears IsRefreshing when the fetch ends.
                parentPage.LoadData("Transactions", BindListTransction, (result) =>
                {
                    FinishLoadData(result);
                }, true);
            };
            return transactionList;
        }

        void TransactionList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        void FinishLoadData(StoredValueAccountTransactionResponse result)
        {
            // A null result, which BindListTransction returns after an exception, leaves the list,
            // expiry and balance as they were; the loading screen is still hidden.
            if (result != null)
            {
                transactionList.ItemsSource = result.Transitions;
                // A null Expiry leaves the label reading just "Expiry: ".
                lbExp.Text = "Expiry: " + result.Expiry?.ToString(DateTimeExtension.DefaultDateTimeFormat);
                lbMoney.Text = (result.Currency + " " + result.Amount.ToString("0.00", CultureInfo.InvariantCulture));
            }
            parentPage.ShowLoadingScreen(false);
        }

        /// <summary>
        /// Fetch step handed to LoadData: requests the account's detail, with its transactions,
        /// expiry and balance, by account number.
        /// </summary>
        async Task<StoredValueAccountTransactionResponse> BindListTransction()
        {
            StoredValueAccountTransactionResponse result = null;
            try
            {
                result = await Wallet.Models.Network.WalletService.GetStoredValueAccountDetail(parentPage.getData().AccountNumber);
            }
            catch (Exception ex)
            {
                // Any failure is recorded in the app's exception report and sent, then swallowed,
                // so callers get a null result instead of an exception.
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
            }
            finally
            {
                // Runs on success and failure, hiding the loading screen and stopping the
                // pull-to-refresh spinner.
                parentPage.ShowLoadingScreen(false);
                transactionList.IsRefreshing = false;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// This and the overrides below forward to the parent page; with no parent set they do
        /// nothing.
        /// </summary>
        public override void DisplayLoadError(Error err)
        {
            parentPage?.DisplayLoadError(err);
        }

        public override void ShowLoadingScreen(bool show, string message = null)
        {
            parentPage?.ShowLoadingScreen(show, message);
        }

        public override void ShowWebView(string url, string title = null)
        {
            parentPage?.ShowWebView(url, title);
        }

        public override void SetBorder(View view)
        {
            parentPage?.SetBorder(view);
        }

        public override void ShowPopupMessage(string msg, Action callbackOK = null, Action callbackCancel = null, string okString = "OK", string cancelString = "Cancel", string title = null)
        {
            parentPage?.ShowPopupMessage(msg, callbackOK, callbackCancel, okString, cancelString, title);
        }

        public override void ShowPopupMessage(string msg, Action callbackOK = null, Action callbackCancel = null)
        {
            parentPage?.ShowPopupMessage(msg, callbackOK, callbackCancel);
        }
    }
}
