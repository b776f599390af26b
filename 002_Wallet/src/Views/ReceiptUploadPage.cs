/*
 * Shows a captured receipt image with Retake and Upload buttons and sends the image to the view
 * model as a Base64 string. The caller fills Base64ImageString, ImageFileName and ImageView's
 * content before the user acts. The upload result comes back through UploadReceiptFinishedHandler,
 * which marks success, flags the receipt list for reload and goes back after a popup. When the
 * page disappears, the saved picture file is deleted unless an upload succeeded, and a failed
 * deletion is sent as an exception report.
 */
using System;
using System.Diagnostics;
using Wallet.Helpers;
using Wallet.Views.Custom;
using Wallet.Views.Pages;
using Xamarin.Forms;
using Wallet.ViewModels;
using Wallet.Models.Network.Responses;
using Wallet.Utils;

namespace Wallet.Views
{
    public class ReceiptUploadPage : HeaderBasePage<IReceiptUploadView, ReceiptUploadViewModel>, IReceiptUploadView
    {
        const int FooterHeight = 70,
            TitleHeight = 30;

        /// <summary>
        /// This is sent unchanged when Upload is tapped, so it must be set beforehand.
        /// </summary>
        public string Base64ImageString { get; set; }
        public string ImageFileName { get; set; }
        protected override string pageId => "ReceiptUploadPage";
        public CustomImage ImageView { get; set; }

        /// <summary>
        /// This stays false until an upload returns a receipt name. While it is false,
        /// OnDisappearing deletes the image file.
        /// </summary>
        bool uploadSucceeded = false;

        public ReceiptUploadPage()
        {
        }

        #region MVVM Related

        public override IReceiptUploadView GetMvvmView()
        {
            return this;
        }

        #endregion

        protected override void BuildContentContainer()
        {
            base.BuildContentContainer();
            var titleLabel = new CustomLabel("TitleLabel", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // Control id and page id are assigned before ApplyTheme is called on the container.
            contentContainer.ControlId = "ContentContainer";
            this.contentContainer.PageId = this.pageId;
            Helpers.ThemeHelper.ApplyTheme(this.contentContainer);
            this.SizeChanged += ReceiptUploadPage_SizeChanged;
            this.contentContainer.Children.Add(titleLabel);
            // The height is fixed at 390, and AspectFit shows the whole receipt inside it without
            // cropping.
            ImageView = new CustomImage("ImageView", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 390,
                Aspect = Aspect.AspectFit
            };
            // The expanding stacks on both sides of the image center it vertically between the
            // title and the footer.
            contentContainer.Children.Add(new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            });
            this.contentContainer.Children.Add(ImageView);
            this.contentContainer.Children.Add(new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            });
            contentContainer.Children.Add(CreateFooterOverlay());
        }

        Xamarin.Forms.View CreateFooterOverlay()
        {
            var footerOverlay = new CustomStackLayout("ReceiptUploadFooter", pageId)
            { 
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Color.Transparent,
                    HeightRequest = FooterHeight,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.End,
                    Spacing = 10,
                    Padding = new Thickness(10, 0)
            };

            var retakeButton = new CustomButton("ReceiptRetakeButton", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold
            };
            retakeButton.Clicked += RetakeButton_Clicked;

            var uploadButton = new CustomButton("ReceiptUploadButton", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold
            };
            uploadButton.Clicked += UploadButton_ClickedAsync;

            footerOverlay.Children.Add(retakeButton);
            footerOverlay.Children.Add(uploadButton);
            return footerOverlay;
        }

        private void ReceiptUploadPage_SizeChanged(object sender, EventArgs e)
        {
          
        }

        void UploadButton_ClickedAsync(object sender, EventArgs e)
        {
            // The call is not awaited. The outcome is handled later in
            // UploadReceiptFinishedHandler.
            viewModel.UploadReceiptAsync(Base64ImageString);
        }

        void RetakeButton_Clicked(object sender, System.EventArgs e)
        {
            // Retake leaves this page first and then opens receipt capture again. The page's
            // disappearance deletes the unuploaded image file.
            Device.BeginInvokeOnMainThread(
                      () =>
                      {
                          OnBackButtonPressed();
                          App.Instance.MainContentPage.ShowReceiptCaptureAsync(true);
                      });
        }

        public void ShowLoading(bool isShow, string msg = null)
        {
            ShowLoadingScreen(isShow, msg);
        }

        public void UploadReceiptFinishedHandler(UploadReceiptResponse result)
        {
            // Tracking is recorded for every result. Success is judged only by a non-empty
            // ReceiptName, and other results get no popup.
            TrackingManager.GetInstance().Action_UploadReceipt();
            if (!string.IsNullOrEmpty(result.ReceiptName))
            {
                uploadSucceeded = true;
                ReceiptListPage.NeedReloadReceiptList = true;

                // The popup is shown on the main thread, and dismissing it navigates back.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(
                          () => ShowPopupMessage(Message.ReceiptUploaded, () => OnBackButtonPressed()));
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // After a successful upload, the local file is kept.
            if (uploadSucceeded)
            {
                return;
            }

            var fileHelper = DependencyService.Get<IFileHelper>();

            // A failed deletion is caught and reported, so leaving the page never throws here.
            try
            {
                fileHelper.DeletePicture(ImageFileName);
            }
            catch (Exception ex)
            {
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
            }
        }
    }
}
