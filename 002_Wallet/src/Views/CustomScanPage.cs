/*
 * Shows a full-screen camera scanner and hands the first decoded text back to the app by storing
 * it in App.Instance.QrCodeData and popping the page. The constructor recolors the navigation bar
 * and builds a grid with the scanner view underneath an overlay grid of dimmed text bands and
 * corner markers. Scanning starts in OnAppearing. OnDisappearing stops scanning, detaches the
 * result handler and removes the scanner view from the grid. The resultHandled flag makes only one
 * result count, even when the scanner reports several in a row.
 */
using System;
using Wallet.Helpers;
using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace Wallet.Views
{
    public class CustomScanPage : ContentPage
    {
        /// <summary>
        /// Backs VoucherNumber as a two-way bindable string with a null default.
        /// </summary>
        public static readonly BindableProperty VoucherNumberProperty = BindableProperty.Create("VoucherNumber", typeof(string), typeof(MenuCell), null, BindingMode.TwoWay, null, null, null, null, null);

        private ZXingScannerView zxing;
        private Grid grid;
        private ZXingDefaultOverlay overlay;
        /// <summary>
        /// Set by the first handled scan and never reset on this instance, so every later result is
        /// ignored.
        /// </summary>
        private bool resultHandled;

        public string VoucherNumber
        {
            get
            {
                return (string)GetValue(VoucherNumberProperty);
            }
            set
            {
                SetValue(VoucherNumberProperty, value);
            }
        }

        public CustomScanPage()
        {
            var background = Color.FromHex("#081a2d");
            // The bar background starts as one color and switches to another only when the app's
            // package name matches either of the two listed names.
            if (Hardware.GetPackageName().Equals("com.velridex.cylebex.buddy") || Hardware.GetPackageName().Equals("com.velridex.cylebex.uat"))
            {
                background = Color.FromHex("#ec6c6b");
            }
            Title = "Scan QR Code";
            ((NavigationPage)Application.Current.MainPage).BarTextColor = Color.White;
            ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = background;


            zxing = new ZXingScannerView
            {
                AutomationId = "zxingScannerView",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Options = new MobileBarcodeScanningOptions()
                {
                    InitialDelayBeforeAnalyzingFrames = 30,
                    DelayBetweenAnalyzingFrames = 50,
                    DelayBetweenContinuousScans = 50
                }
            };
            zxing.AutoFocus();
            zxing.OnScanResult += OnScanResult;

            overlay = new ZXingDefaultOverlay
            {
                TopText = "Hold your phone up to the barcode",
                BottomText = "Scanning will happen automatically",
                ShowFlashButton = true,
                AutomationId = "zxingDefaultOverlay",
            };
            overlay.FlashButtonClicked += (sender, e) =>
            {
                zxing.IsTorchOn = !zxing.IsTorchOn;                   
            };

            grid = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Grid children added later are drawn on top, so the camera view is the bottom layer
            // and the overlay layout covers it.
            grid.Children.Add(zxing);

            var layout = createLayoutOverlay(); 
            grid.Children.Add(layout);
            
            Content = grid;
        }


        public void OnScanResult(ZXing.Result result)
        {
            // Results can arrive off the UI thread, so handling is posted to the main thread.
            // Because posted actions run one after another there, the flag check stops a second
            // quick result from popping the page twice.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (resultHandled)
                {
                    return;
                }
                resultHandled = true;
                // Stops decoding further frames as soon as a result is accepted.
                zxing.IsAnalyzing = false;
                App.Instance.QrCodeData = result.Text;
                // The pop happens only when there is a page on the navigation stack to pop.
                if (Navigation.NavigationStack.Count > 0)
                {
                    await Navigation.PopAsync();
                }
            });
        }

        private Grid createLayoutOverlay()
        {
            var layout = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            // Rows are 1.25:3:1.25 stars out of 5.5. On a 550-point-high page that gives 125, 300
            // and 125 points, with the tall middle row framing the scan area.
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.25, GridUnitType.Star) });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.25, GridUnitType.Star) });

            AbsoluteLayout top = createLayoutText("Ask the merchant for a QR code");
            // Children.Add(view, column, row): the top text goes in row 0, the bottom text in row
            // 2 and the corner markers in row 1.
            layout.Children.Add(top, 0, 0);

            AbsoluteLayout bottom = createLayoutText("Place the QR code within the borders\nFocus on the code to scan");
            layout.Children.Add(bottom, 0, 2);

            var middle = createLayoutMiddle();
            layout.Children.Add(middle, 0, 1);

            return layout;

        }

        private AbsoluteLayout createLayoutText(string text)
        {
            var label = new Label
            {
                Text = text,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontSize = 20,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            var layout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // A half-transparent black band dims the camera behind the text. The label is added
            // after it, so the label draws above the band at full opacity.
            var v = new StackLayout
            {
                BackgroundColor = Color.Black,
                Opacity = 0.5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // With all flags proportional, (0.5, 0.5, 1, 1) centers the child and stretches it to
            // the full width and height of the layout.
            layout.Children.Add(v, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);
            layout.Children.Add(label, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);

            return layout;
        }

        private AbsoluteLayout createLayoutMiddle()
        {
            var absolute = new AbsoluteLayout();
            
            // Only the position is proportional, so each marker is a fixed 50 by 50. The padding
            // of 0.1 places the markers at 10% and 90% of the height.
            var labelWidth = 50;
            var padding = 0.1f;

            var imageLeftTop = new Image
            {
                Source = ThemeHelper.ImageResourceForImageName("square_corner.png"),
            };
            // A proportional x places the image at (parent width minus image width) times x. In a
            // 300-wide area, 0.2 puts the left edge at (300-50)*0.2 = 50.
            absolute.Children.Add(imageLeftTop, new Rectangle(0.2, 0 + padding, labelWidth, labelWidth), AbsoluteLayoutFlags.PositionProportional);

            var imageLeftBottom = new Image
            {
                Source = ThemeHelper.ImageResourceForImageName("square_corner.png"),
                Rotation = 270,
            };
            // The same corner image is rotated so each copy faces a different corner; the
            // unrotated copy sits top-left.
            absolute.Children.Add(imageLeftBottom, new Rectangle(0.2, 1 - padding, labelWidth, labelWidth), AbsoluteLayoutFlags.PositionProportional);

            var imageRightTop = new Image
            {
                Source = ThemeHelper.ImageResourceForImageName("square_corner.png"),
                Rotation = 90
            };
            absolute.Children.Add(imageRightTop, new Rectangle(0.8, 0 + padding,labelWidth, labelWidth), AbsoluteLayoutFlags.PositionProportional);

            var imageRightBottom = new Image
            {
                Source = ThemeHelper.ImageResourceForImageName("square_corner.png"),
                Rotation = 180
            };
            absolute.Children.Add(imageRightBottom, new Rectangle(0.8, 1 - padding, labelWidth, labelWidth), AbsoluteLayoutFlags.PositionProportional);

            return absolute;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Scanning restarts each time the page appears.
            zxing.IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            zxing.IsScanning = false;
            zxing.OnScanResult -= OnScanResult;
            // Removing the scanner view takes the camera preview out of the page's layout.
            grid.Children.Remove(zxing);
            
            base.OnDisappearing();
        }
    }

}
