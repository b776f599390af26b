/*
 * Reads receipt QR codes with a ZXing scanner view and checks the decoded text before handing it
 * to the view model for upload. The camera view and its corner overlay are added only when camera
 * permission is granted, either at once or through the permission callback. Analysis is switched
 * off while a result is checked or a popup is open. Popup close actions, OnReset and OnAppearing
 * switch it back on. OnFailure and ScanQrReceiptFinishedHandler show the outcome of an upload. A
 * successful upload flags the receipt list for reload and leaves the page.
 */
using System;
using System.Linq;
using ZXing.Net.Mobile.Forms;

using Wallet.Helpers;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using Wallet.Utils;
using Wallet.Models.Network;
using Wallet.Models.Network.Responses;

using Xamarin.Forms;
using FFImageLoading.Forms;
using Wallet.Views.Pages;



namespace Wallet.Views
{
    public class ReceiptScanQrPage : HeaderBasePage<IReceiptScanQrView, ReceiptScanQrViewModel>, IReceiptScanQrView
    {

        private ZXingScannerView zxing;


        /// <summary>
        /// Write-only, and writes through to the scanner only when the value changes. zxing must
        /// already exist, so BuildContentContainer has to run before any setter use.
        /// </summary>
        private bool IsAnalyzing { set {
                if (zxing.IsAnalyzing != value)
                {  zxing.IsAnalyzing = value; }
            } }

        protected override string pageId
        {
            get
            {
                return "ReceiptScanQrPage";
            }
        }

        public string Base64ImageString { get; set; }
        public string ImageFileName { get; set; }

        public CustomImage ImageView { get; set; }

        public ReceiptScanQrPage()
        {
        }

        public override IReceiptScanQrView GetMvvmView()
        {
            return this;
        }

        protected override void BuildContentContainer()
        {
            ShouldShowTabBar = false; 

            base.BuildContentContainer();
            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = pageId;

            ThemeHelper.ApplyTheme(contentContainer);

            AbsoluteLayout mainContent = new AbsoluteLayout
            {
                BackgroundColor = Color.Black,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            zxing = new ZXingScannerView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // A null result text becomes empty, which OnProcess treats as no result and resumes at
            // once. OnProcess opens popups, so it runs on the main thread.
            zxing.OnScanResult += (result) =>
                Device.BeginInvokeOnMainThread(async () =>
                {
                    OnProcess(result.Text ?? string.Empty);
                });

            IsAnalyzing = true;

            // Permission callback that adds the same scanner, overlay and container as the
            // immediate path below. When permission is refused, nothing is added.
            Action<bool> action = (isGranted) =>
            {
                //1. if no camera permission, the app will not using camera, but all other things are the same
                if (isGranted)
                {
                    mainContent.Children.Add(zxing, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
                    mainContent.Children.Add(CreateOverlayLayout(), new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
                    contentContainer.Children.Add(mainContent);
                }
            };

            if (Hardware.IsGrantedCameraPermission(action)) //2. make sure user has granted camera permission before start camera
            {
                mainContent.Children.Add(zxing, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
                mainContent.Children.Add(CreateOverlayLayout(), new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
                contentContainer.Children.Add(mainContent);
            }
        }

        /// <summary>
        /// Needs the exact pattern of two-digit day and month, four-digit year, and 24-hour time
        /// with seconds, separated by "/" and ":". A single-digit day or a missing seconds part
        /// fails.
        /// </summary>
        private bool IsParseDateTime(string value)
        {
           
            try
            {
                DateTime result = DateTime.ParseExact(value, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception) { }
          
            return false;
        }

        /// <summary>
        /// Uses the current culture, so the accepted decimal separator follows the device settings.
        /// For example, "12.50" passes where "." is the separator, and "abc" fails.
        /// </summary>
        private bool IsParseNumber(string value)
        {
            try
            {
                decimal resultDecimal = new decimal(0);
                if(decimal.TryParse(value, out resultDecimal))
                {
                    return true;
                }
            }
            catch (Exception) { }
            return false;
        }

        private void OnReset()
        {
            IsAnalyzing = true;
        }

        /// <summary>
        /// Analysis stops first, so no further results arrive while this one is checked. Each
        /// rejection shows a popup whose close calls OnReset to resume scanning.
        /// </summary>
        private void OnProcess(string scanData)
        {
            IsAnalyzing = false;

            // Empty data resumes scanning at once, without a popup.
            if (string.IsNullOrEmpty(scanData))
            {
                IsAnalyzing = true;
                return;
            }

            string[] resultScanDataArray = scanData?.Split(';');
            // Exactly four ';'-separated fields are required. "A;B;C" gives 3 fields and a
            // trailing ";" after four fields gives 5, so both are rejected.
            if (resultScanDataArray.Length != 4)
            {
                string popupMessage = new CustomLabel("InsufficientNumberFieldsLabel", pageId).Text;
                ShowPopupMessage_V2(popupMessage, () => OnReset());
                return;
            }

            // The field names come from configured label text split on ';'. If that text is null,
            // i < null is false and the field name becomes "".
            string[] fieldNameArray = new CustomLabel("FieldNamesLabel", pageId).Text?.Split(';');
            string popupMessage1 = "";
            for (int i = 0; i < resultScanDataArray.Length; i++)
            {
                string item = resultScanDataArray[i];

                if (string.IsNullOrEmpty(item))
                {
                    string fieldName = i < (fieldNameArray?.Length) ? fieldNameArray[i] : "";
                    popupMessage1 = new CustomLabel("EmptyLabel", pageId).Text;
                    // The configured empty-field text is a format string, and the field name fills
                    // its {0}.
                    ShowPopupMessage_V2(string.Format(popupMessage1, fieldName), () => OnReset());
                    return;
                }

                // index == 1 is 'CIRNumber' - it does not check, because it has no format

                if (i == 2)
                {
                    if(!IsParseDateTime(item))
                    {
                        popupMessage1 = new CustomLabel("ReceiptDateErrorLabel", pageId).Text;
                        ShowPopupMessage_V2(popupMessage1, () => OnReset());
                        return;
                    }
                }
                else if (i == 3)
                {
                    if (!IsParseNumber(item))
                    {
                        popupMessage1 = new CustomLabel("AmountErrorLabel", pageId).Text;
                        ShowPopupMessage_V2(popupMessage1, () => OnReset());
                        return;
                    }
                }

            }

            // Analysis stays off after a valid scan. It resumes through OnFailure's popup, or the
            // page is left after a successful upload.
            viewModel.ScanQrReceiptAsync(scanData);
        }

        public void ShowLoading(bool isShow, string msg = null)
        {
            ShowLoadingScreen(isShow, msg);
        }

        /// <summary>
        /// The failure popup is titled with Message.TryAgain, and closing it resumes analysis.
        /// </summary>
        public void OnFailure(Error err)
        {
            ShowPopupMessage_V2(err.Message, () => IsAnalyzing = true,
                title: Message.TryAgain);
        }

        public void ScanQrReceiptFinishedHandler(UploadReceiptResponse result)
        {
            // Only a non-empty ReceiptName counts as success. The static flag makes the receipt
            // list reload, and closing the popup goes back.
            if(!string.IsNullOrEmpty(result.ReceiptName))
            {
                ReceiptListPage.NeedReloadReceiptList = true;

                Device.BeginInvokeOnMainThread(() =>
                {
                    string popupMessage =  Message.ReceiptUploaded;
                    ShowPopupMessage(popupMessage, () => OnBackButtonPressed());

                });
            }
        }

        /// <summary>
        /// Stops both analysis and the camera while the page is hidden.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            IsAnalyzing = false;
            zxing.IsScanning = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The camera restarts every time the page appears.
            zxing.IsScanning = true;

            // Analysis does not restart under an open popup; that popup's close action resumes it.
            if (!IsShowingPopup)
            {
                IsAnalyzing = true;
            }
            
        }

        /// <summary>
        /// A one-argument call binds to this overload rather than the one with an optional message,
        /// so it always shows Message.Scanning.
        /// </summary>
        public void ShowLoading(bool isShow)
        {
            ShowLoadingScreen(isShow, Message.Scanning);
        }


        /// <summary>
        /// The star rows split the height 1.25 : 3 : 1.25. The middle scan area gets 3 / 5.5, about
        /// 55%, with the header text in row 0 and the footer text in row 2.
        /// </summary>
        Grid CreateOverlayLayout()
        {
            Grid parentLayout = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0
            };

            parentLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.25, GridUnitType.Star) });
            parentLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(3, GridUnitType.Star) });
            parentLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1.25, GridUnitType.Star) });

            var overlayHeaderLabel = CreateTextLayout("OverlayHeaderLabel");
            parentLayout.Children.Add(overlayHeaderLabel, 0, 0);

            var overlayFooterLabel = CreateTextLayout("OverlayFooterLabel");
            parentLayout.Children.Add(overlayFooterLabel, 0, 2);

            var middleLayout = CreateMiddleLayout();
            parentLayout.Children.Add(middleLayout, 0, 1);

            return parentLayout;
        }

        /// <summary>
        /// The label is centred inside a layout that fills its grid cell, through a proportional
        /// rectangle at 0.5, 0.5 with size 1 by 1.
        /// </summary>
        Layout CreateTextLayout(string id)
        {
            CustomLabel overlayHeaderLabel = new CustomLabel(id, pageId)
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            return new CustomAbsoluteLayout("OverlayHeaderFooterLayout", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,

                Children = { { overlayHeaderLabel, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All } }
            };
        }

        /// <summary>
        /// One corner image, rotated 0, 270, 90 and 180 degrees, forms the four 50x50 corners.
        /// Proportional positions put each one at (parent size - 50) × factor. For example, with a
        /// width of 350, x = 0.2 gives 60 and x = 0.8 gives 240. directionRatio sets the vertical
        /// factors to 0.1 and 0.9.
        /// </summary>
        AbsoluteLayout CreateMiddleLayout()
        {
            AbsoluteLayout absoluteLayout = new AbsoluteLayout();

            // ** USED TO SET SCAN AREA OVERLAY DIRECTION **
            float directionRatio = 0.1f;
            Image img1 = new Image
            {
                Source = ThemeHelper.ImageResourceForImageName("square_corner.png")
            };
            absoluteLayout.Children.Add(img1, new Rectangle(0.2f, 0.0f + directionRatio, 50, 50), AbsoluteLayoutFlags.PositionProportional);

            Image img2 = new Image
            {
                Source = ThemeHelper.ImageResourceForImageName("square_corner.png"),
                Rotation = 270
            };
            absoluteLayout.Children.Add(img2, new Rectangle(0.2f, 1f - directionRatio, 50, 50), AbsoluteLayoutFlags.PositionProportional);

            Image img3 = new Image
            {
                Source = ThemeHelper.ImageResourceForImageName("square_corner.png"),
                Rotation = 90
            };
            absoluteLayout.Children.Add(img3, new Rectangle(0.8f, 0.0f + directionRatio, 50, 50), AbsoluteLayoutFlags.PositionProportional);

            Image img4 = new Image
            {
                Source = ThemeHelper.ImageResourceForImageName("square_corner.png"),
                Rotation = 180
            };
            absoluteLayout.Children.Add(img4, new Rectangle(0.8f, 1f - directionRatio, 50, 50), AbsoluteLayoutFlags.PositionProportional);

            return absoluteLayout;
        }

        private void ShowReceiptUploadedPopup()
        {
            string popupMessage =  Message.ReceiptUploaded;
            ShowPopupMessage(popupMessage, () => OnBackButtonPressed());

        }

        private void GoBack()
        {
            OnBackButtonPressed();
        }
    }
}
