/*
 * Shows the user's captured receipts in a pull-to-refresh list, with buttons to scan a receipt or
 * a QR code. BuildContentContainer adds a title, the two scan buttons, a receipt heading, the list
 * area and a transactions button to contentContainer. Each time the page appears, LoadData asks
 * the view model for the receipt list through the base class's LoadData helper. It forces a reload
 * when the static NeedReloadReceiptList flag is true. FinishLoadDataHandler then binds the result
 * and shows or hides an empty-state label. Selecting a row opens that receipt's image in a modal
 * page.
 */
using System;
using System.Collections.Generic;
using Wallet.Models;
using Wallet.Models.Network.Responses;
using Wallet.Utils;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using Wallet.Views.ViewCells;
using Xamarin.Forms;

namespace Wallet.Views.Pages
{
    public class ReceiptListPage : HeaderBasePage<IReceiptListView, ReceiptListViewModel>, IReceiptListView
    {
        CustomAbsoluteLayout background;
        /// <summary>
        /// Static and public, so any code can set it to true to make the next OnAppearing force a
        /// reload; LoadData clears it at the start of every load.
        /// </summary>
        public static bool NeedReloadReceiptList = false;
        private ListView receiptListView;
        private CustomLabel noRecordLabel;

        protected override string pageId { get { return "ReceiptListPage"; } }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Passes the flag's current value; LoadData resets it, so setting it once causes one
            // forced reload.
            LoadData(NeedReloadReceiptList);
        }

        public override IReceiptListView GetMvvmView()
        {
            return this;
        }

        protected override void BuildContentContainer()
        {
            base.BuildContentContainer();
            var layout = new CustomAbsoluteLayout("ContentContainer", pageId);
            // The layout object is used here only for its BackgroundColor, which the container
            // takes.
            contentContainer.BackgroundColor = layout.BackgroundColor;
            var titleLabel = new CustomLabel("TitleLabel", pageId, null, null)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            contentContainer.Children.Add(titleLabel);

            var btnScanReceipt = new CustomButton("ScanNewReceipt", pageId, null)
            {
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(15, 10),
            };
            btnScanReceipt.Clicked += ButtonScanReceipt_Clicked;
            contentContainer.Children.Add(btnScanReceipt);

            var btnScanQR = new CustomButton("ScanQRCode", pageId, null)
            {
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(15, 10),
            };
            btnScanQR.Clicked += ButtonScanQR_Clicked;
            contentContainer.Children.Add(btnScanQR);

            var receiptTitle = new CustomLabel("ReceiptTitleLabel", pageId, null, null)
            {
                HeightRequest = 40,
                TextColor = Color.FromRgb(80, 80, 80),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(10, 0)
            };
			// A default sentence is used only when the label has no text yet. The next line
			// formats with the same day count, so a text holding a {0} placeholder gets the
			// number: "Last {0} days" with 30 becomes "Last 30 days". The default has no
			// placeholder and passes through unchanged.
			receiptTitle.Text = receiptTitle.Text ?? $"Your receipts in the last {App.Instance.appConfig.Receipt.MaxPeriodDays} days:";
			receiptTitle.Text = string.Format(receiptTitle.Text, App.Instance.appConfig.Receipt.MaxPeriodDays);

			contentContainer.Children.Add(receiptTitle);

            // BuildListView adds its area to contentContainer itself, so calling it here puts the
            // list after the heading and before the transactions button.
            BuildListView();

            var btnViewTrans = new CustomButton("ViewTransactions", pageId, null)
            {
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(15, 10),
            };
            btnViewTrans.Clicked += ButtonViewTrans_Clicked;
            contentContainer.Children.Add(btnViewTrans);
        }

        private void BuildListView()
        {
            background = new CustomAbsoluteLayout(null,null)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            receiptListView = new ListView(ListViewCachingStrategy.RecycleElement);
            receiptListView.RowHeight = 40;
            receiptListView.ItemTemplate = new DataTemplate(() =>
            {
                // Each cell's DiscardCallBack shows the status and comment together in one popup,
                // separated by a blank line.
                return new ReceiptItemCell(pageId)
                {
                    DiscardCallBack = (QualifiedStatus,Comment) =>
                    {
                        viewModel.ShowPopupMessage(QualifiedStatus + "\n\n" + Comment);
                    }
                };
            });
            receiptListView.SeparatorVisibility = SeparatorVisibility.None;
            receiptListView.IsPullToRefreshEnabled = true;
            receiptListView.HorizontalOptions = LayoutOptions.FillAndExpand;
            receiptListView.VerticalOptions = LayoutOptions.Fill;
            // Pull-to-refresh always forces a reload; FinishLoadDataHandler ends the refresh
            // indicator once data arrives.
            receiptListView.RefreshCommand = new Command(() =>
            {
                LoadData(true);
            });
         
            receiptListView.BackgroundColor = contentContainer.BackgroundColor;

            receiptListView.ItemTapped += (sender, e) =>
            {
                // Clearing the selection on tap lets the same row be chosen again; the resulting
                // ItemSelected with a null item is ignored by the handler below.
                receiptListView.SelectedItem = null;
            };

            receiptListView.ItemSelected += async (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    // Selected items that are not a ReceiptResponse do nothing.
                    var item = e.SelectedItem as ReceiptResponse;
                    if (item != null)
                    {
                        TrackingManager.GetInstance().Action_ViewReceipt(item.ReceiptNo);
                        var singleImagePage = new SingleImagePage(item.ImageName, item.ReceiptCaptureDate);
                        await Navigation.PushModalAsync(singleImagePage);
                    }
                }
            };

            // Width and height of 1 with SizeProportional make the list fill the background
            // layout.
            background.Children.Add(receiptListView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.SizeProportional);

            //Label
            noRecordLabel = new CustomLabel("NoReceiptLabel", pageId, null, null)
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            
            // Centered over the list at proportional position 0.5, 0.5, with automatic width and a
            // fixed height of 30; FinishLoadDataHandler toggles it.
            background.Children.Add(noRecordLabel, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, 30), AbsoluteLayoutFlags.PositionProportional);

            contentContainer.Children.Add(background);
        }

        private void LoadData(bool forceLoad = false)
        {
            // Reset before loading, so a later appearance forces a reload only if something sets
            // the flag again.
            NeedReloadReceiptList = false;
            // The base helper receives a key, the fetch delegate and a completion callback, and
            // forceLoad is passed through to it unchanged.
            this.LoadData("ReceiptList", async() => await viewModel.GetReceiptListAsync(), (data) =>
            {
                FinishLoadDataHandler(data);
            }, forceLoad);
        }

        public void FinishLoadDataHandler(IList<ReceiptResponse> receipts)
        {
            // The refresh end and the new ItemsSource are queued to the main thread, because the
            // UI list is updated from the load's completion callback.
            Device.BeginInvokeOnMainThread(() =>
            {
                if(receiptListView.IsRefreshing)
                {
                    receiptListView.EndRefresh();
                }
                receiptListView.ItemsSource = receipts;
            });


            // A null list and an empty list both show the empty-state label.
            if(receipts ==null || receipts.Count == 0)
            {
                noRecordLabel.IsVisible = true;
                return;
            }
            noRecordLabel.IsVisible = false;
        }

        private void ButtonScanReceipt_Clicked(object sender, EventArgs e)
        {
            // Receipt capture is handed to the main content page, with no sender or event
            // arguments.
            App.Instance.MainContentPage.ReceiptCaptureHandler(null, null);
        }

        private void ButtonScanQR_Clicked(object sender, EventArgs e)
        {
            // The QR scan page is pushed onto this page's navigation stack from the main thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var page = new ReceiptScanQrPage();
                await Navigation.PushAsync(page);
            });
        }

        private void ButtonViewTrans_Clicked(object sender, EventArgs e)
        {
        }
    }
}
