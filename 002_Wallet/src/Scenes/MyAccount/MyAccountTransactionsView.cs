/*
 * Shows the member's transaction list inside a pull-to-refresh container and hands all loading to
 * the parent MyTransactionsPage. Appearing shows the loading screen and asks the parent to run
 * LoadData under the key "Transactions", with BindListTransction as the fetch step and
 * FinishLoadData as the step that binds the result. A pull on either the outer layout or the list
 * itself runs ReloadData, which takes the same path. BindListTransction reports any exception and
 * returns null, and its finally block stops both refresh spinners. The view's loading, error,
 * popup and web-view hooks all forward to the parent page.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Plugin.Messaging;
using Wallet.Scenes.MyTransactions;
using Wallet.Views.Base;
using Xamarin.Essentials;
using Xamarin.Forms;

using Wallet.Views.Custom;
using Wallet.Helpers;
using Wallet.Utils;
using Refractored.XamForms.PullToRefresh;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Base;

namespace Wallet.Scenes.MyAccount
{
	public class MyAccountTransactionsView : BaseContentView
	{
		ListView transactionList;
		string pageId = null;
		MyTransactionsPage parentPage;
		/// <summary>
		/// Set by BuildListTransaction when the app's package name matches either of two fixed
		/// values. It picks the title font size (15 instead of 20) and is passed to every
		/// TransactionItemCell.
		/// </summary>
		private bool isOldVersion = false;
		CustomLabel emptyLabel;
		/// <summary>
		/// This label is never added to the layout. FinishLoadData reads only its IsVisible to
		/// decide whether emptyLabel appears when there are no transactions.
		/// </summary>
		private CustomLabel NoTransactionFoundMessage_lb;

		private PullToRefreshLayout pullToRefreshLayout;
		/// <summary>
		/// pageId must be assigned before BuildListTransaction runs, because every CustomLabel it
		/// creates is looked up with that id. base receives null.
		/// </summary>
		public MyAccountTransactionsView(MyTransactionsPage parent, string pageId, MyAccountViewModel viewModel)
		 : base(null)
		{
			this.parentPage = parent;
			this.pageId = pageId;
			ViewModel = viewModel;
			this.HorizontalOptions = LayoutOptions.FillAndExpand;
			this.VerticalOptions = LayoutOptions.FillAndExpand;
			pullToRefreshLayout = new PullToRefreshLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.White,
				Content = BuildListTransaction(),
				RefreshColor = Color.FromHex("#c7c7c7"),
				IsPullToRefreshEnabled = true
			};
			
			pullToRefreshLayout.RefreshCommand = new Command(() =>
			{
				ReloadData();
			});

			Content = pullToRefreshLayout;
		}

		/// <summary>
		/// Differs from Appearing in two ways: it does not show the loading screen first, and it
		/// passes true as the fourth argument to LoadData.
		/// </summary>
		private void ReloadData()
		{
            parentPage.LoadData("Transactions", async () =>
            {
                return await BindListTransction();
            }, (data) =>
            {
                FinishLoadData(data);
            }, true);
        }

		public override void Appearing()
		{
			parentPage.ShowLoadingScreen(true, Message.LoadingMyAccountData);

            parentPage.LoadData("Transactions", async () =>
            {
                return await BindListTransction();
            }, (data) =>
            {
                FinishLoadData(data);
            });
            
		}

		View
			BuildListTransaction()
		{
			// Rows are two lines tall unless both line-2 format labels are empty. For example, if
			// both are empty the row height is 35, and if either has text it is 65.
			var isTwoLines = true;
			var lbl2Format = new CustomLabel("TransactionItemLeftContentLine2Format", pageId).Text as string;
			var lbl2Format2 = new CustomLabel("TransactionItemRightContentL2Format", pageId).Text as string;

			var packageName = Hardware.GetPackageName();
			if (packageName.Equals("com.velridex.zendevan.uat") || packageName.Equals("com.velridex.zendevan"))
			{
				isOldVersion = true;
			}

			if (string.IsNullOrEmpty(lbl2Format) && string.IsNullOrEmpty(lbl2Format2))
			{
				isTwoLines = false;
			}

			transactionList = new ListView
			{
				IsPullToRefreshEnabled = true,
				RefreshCommand = new Command(() => ReloadData()),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				RowHeight = isTwoLines ? 65 : 35,
				SeparatorVisibility = SeparatorVisibility.None,
				ItemTemplate = new DataTemplate(() => new TransactionItemCell(isTwoLines, pageId, isOldVersion))
			};

			// Tapping or selecting a row clears SelectedItem, so rows never stay highlighted.
			transactionList.ItemTapped += delegate {
				this.transactionList.SelectedItem = null;
			};
			transactionList.ItemSelected += TransactionList_ItemSelected;

			NoTransactionFoundMessage_lb = new CustomLabel("NoTransactionFoundMessage", pageId);
			emptyLabel = new CustomLabel("NoTransactionFoundMessage", pageId)
			{
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(2.4),
				IsVisible = false,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};

			var stackLayout = new CustomStackLayout("MyAccount_TransactionBackground", pageId)
			{
				Spacing = 10,
				Padding = new Thickness(20, 20, 20, 20),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					new CustomLabel("TransactionListTitle", pageId)
					{
						TextColor = Color.Black,
						FontSize = isOldVersion ? 15 : 20,
						VerticalOptions = LayoutOptions.Fill,
						HorizontalOptions = LayoutOptions.Fill,
						VerticalTextAlignment = TextAlignment.Center,
						HorizontalTextAlignment = TextAlignment.Start,
						CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.4)
					},
					transactionList,
					emptyLabel
				}
			};
            // Copied after the initializer runs so the list shows the background colour of the
            // configured stack layout.
            transactionList.BackgroundColor = stackLayout.BackgroundColor;
			return stackLayout;
		}

		void TransactionList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			((ListView)sender).SelectedItem = null;
		}

		private void FinishLoadData(IList<MemberTransactionResponse> result)
		{
			// A null result comes from a failed fetch in BindListTransction, whose finally has
			// already hidden the loading screen, so nothing else is changed here.
			if (result == null)
			{
				return;
			}

			if (result.Count > 0)
			{
				for (int i = 0; i < result.Count; ++i)
				{
					// Numbers the items in place from 0 to Count-1, so three transactions get 0, 1
					// and 2.
					result[i].Index = i;
				}
				transactionList.ItemsSource = result;
				emptyLabel.IsVisible = false;
				transactionList.IsVisible = true;
				if (result != null)
				{
					// Sizes the list to exactly its rows, for example 65 × 4 = 260 for four
					// two-line rows.
					transactionList.HeightRequest = transactionList.RowHeight * result.Count;
				}
			}
			else
			{
				// With no transactions, the empty message appears only when the configured label
				// is visible.
				emptyLabel.IsVisible = NoTransactionFoundMessage_lb.IsVisible;
				transactionList.IsVisible = false;
			}

			parentPage.ShowLoadingScreen(false);
		}

		/// <summary>
		/// Returns the service result, or null after any exception once it has been reported
		/// through App.Instance.
		/// </summary>
		async Task<IList<MemberTransactionResponse>> BindListTransction()
		{
			IList<MemberTransactionResponse> data = null;
			try
			{
				data = await WalletService.GetMemberTransactions();
				return data;
			}
			catch (HttpRequestException exception)
			{
				// Handle known exception
				App.Instance.ExceptionReportModel.StackTrace = exception.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = exception.Message;
				App.Instance.SendExceptionReport();
				ShowLoadingScreen(false);

				DisplayLoadError(Errors.NetworkIssue());
			}
			catch (Exception exception)
			{
				// Handle general exception
				App.Instance.ExceptionReportModel.StackTrace = exception.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = exception.Message;
				App.Instance.SendExceptionReport();
			}
			finally
			{
				// Runs on success as well as on failure, so both the outer and the list spinners
				// stop on every path.
				parentPage.ShowLoadingScreen(false);
				pullToRefreshLayout.IsRefreshing = false;
				transactionList.IsRefreshing = false;
			}
			return null;
		}

		public override void DisplayLoadError(Error err)
		{
			// Every override below forwards to the parent page and does nothing when parentPage is
			// null.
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
