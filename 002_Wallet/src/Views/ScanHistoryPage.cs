/*
 * Lists past scan results and offers a single button to delete them all. Building the page asks
 * the view model for the history, and the view model answers through LoadScanHistoryFinished. A
 * null or empty list switches to the same empty state that DeleteScanHistoryFinished shows after a
 * delete: the list and button are hidden and the "no record" label is shown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;

using Wallet.ViewModels;
using Wallet.Views.Base;
using Wallet.Views.Custom;
using Wallet.Views.ViewCells;
using Wallet.Models.Network.Responses;

namespace Wallet.Views
{
	class ScanHistoryPage: HeaderBasePage <IScanHistoryView, ScanHistoryViewModel>, IScanHistoryView
	{
		ListView scanListView;
		CustomButton deleleAllButton;
		CustomLabel noRecordLabel;

		protected override string pageId => "ScanHistoryPage";

		protected override void BuildContentContainer()
		{
			var template = new DataTemplate(()=>
			{
				// Each cell is given a callback so it can show this page's loading screen.
				return new ScanHistoryViewCell((isShow, message) =>
				{
					ShowLoadingScreen(isShow, message);
				}, pageId);
			});

			scanListView = new ListView(ListViewCachingStrategy.RetainElement)
			{
				RowHeight = 160,
				HorizontalOptions = LayoutOptions.Fill,
				ItemTemplate = template,
				SeparatorVisibility = SeparatorVisibility.None,
			};

			contentContainer.Children.Add(this.scanListView);

			scanListView.ItemTapped += (sender, e) =>
			{
				if (e.Item == null)
				{
					return;
				}

				var listView = (ListView)sender;
				// Clearing the selection keeps a tapped row from staying highlighted.
				listView.SelectedItem = null;
			};

			deleleAllButton = new CustomButton("DeleleAllButton", pageId)
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};

			deleleAllButton.Clicked += async (s, e) => await DeleteButton_Clicked(s, e);

			contentContainer.Children.Add(this.deleleAllButton);

			noRecordLabel = new CustomLabel("NoRecordLabel", pageId)
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				IsVisible = false,
			};

			contentContainer.Children.Add(this.noRecordLabel);

			// This must stay after the three controls are created, because the view model's
			// callbacks use them.
			viewModel.LoadScanHistory();
		}

		protected override bool ShouldShowTopRightButton()
		{
			return false;
		}

		async Task DeleteButton_Clicked(object sender, System.EventArgs e)
		{
			await viewModel.DeleteAllScanHistory();
		}

		public override IScanHistoryView GetMvvmView() => this;

		public void LoadScanHistoryFinished(List<ScanForSizeResponse> scanItems)
		{
			// A null list gives null > 0, which is false, so it takes the empty-state branch.
			if (scanItems?.Count > 0)
			{
            	scanListView.ItemsSource = scanItems;
			}
			else
			{
				DeleteScanHistoryFinished();
			}
		}

		public void ShowLoading(bool isShow)
		{
            ShowLoadingScreen(isShow);
		}

		public void DeleteScanHistoryFinished()
		{
			scanListView.ItemsSource = new List<ScanForSizeResponse>();
			scanListView.IsVisible = false;
            deleleAllButton.IsVisible = false;
            noRecordLabel.IsVisible = true;
		}
	}
}
