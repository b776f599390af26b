/*
 * Builds one carousel page: an optional header label, an optional subheader label and an image
 * shown inside a HybridWebView, with a loading spinner on top. The constructor stacks these
 * children in an absolute layout, then starts an asynchronous load on the main thread that
 * downloads the image, embeds it as a base64 data URI in a small HTML page and hands that page to
 * the web view. The web view's height is recomputed on every size change as the space left under
 * the labels. The spinner is shown at construction and hidden once loading ends, whether it
 * succeeded, failed or had no URL.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading;
using FFImageLoading.Transformations;
using Wallet.Utils;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet.Views.ViewCells
{
    public class CarouselViewCell : ContentView
    {
        ActivityIndicator loadingIndicator;
        string pageId = "NewsAndPromotionsPage";
        public Action GestureHandler;
        HybridWebView webView;
        double y_CarouselImage;

        /// <summary>
        /// Label heights are absolute values; an empty header or subheader gets its height set to
        /// zero so that everything below it moves up.
        /// </summary>
        public CarouselViewCell(double height_HeaderLabel, double height_SubHeaderLabel, string header, string subHeader, string imgUrl, Action gestureHandler)
        {
            // The handler runs only after layout, by which time webView is assigned; it gives the
            // web view all the height left below the labels, starting at y_CarouselImage.
            SizeChanged += (sender, e) =>
            {
                webView.HeightRequest = this.Content.Height - y_CarouselImage;
            };
            GestureHandler = gestureHandler;

            var lbHeader = new CustomLabel("HeaderLabel", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = header,
            };
            var lbSubHeader = new CustomLabel("SubHeaderLabel", pageId)
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = subHeader
            };

            webView = new HybridWebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Black
            };

            // A null handler is not forwarded, so the web view keeps whatever gesture handler it
            // already has.
            if (GestureHandler != null)
            {
                webView.GestureHandler = GestureHandler;
            }

            var outputLayout = new CustomAbsoluteLayout("1", pageId) { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            loadingIndicator = new ActivityIndicator() { Color = Color.FromHex("#a8a8a8") };
            ShowLoading(true);

            // Queued on the main thread, so the load starts after the constructor has finished
            // adding children and setting Content.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await LoadImageAsync(webView, imgUrl, outputLayout);
            });

            if (!string.IsNullOrEmpty(header))
            {
                outputLayout.Children.Add(lbHeader, new Rectangle(0, 0, 1, height_HeaderLabel), AbsoluteLayoutFlags.WidthProportional);
            }
            else
            {
                height_HeaderLabel = 0;
            }

            if (!string.IsNullOrEmpty(subHeader))
            {
                // The subheader starts one unit below the header; with no header it starts at y =
                // 1.
                outputLayout.Children.Add(lbSubHeader, new Rectangle(0, height_HeaderLabel + 1, 1, height_SubHeaderLabel), AbsoluteLayoutFlags.WidthProportional);
            }
            else
            {
                height_SubHeaderLabel = 0;
            }
            // Example: header 40 and subheader 30 give an image at y = 70; with no header (0) and
            // subheader 30, y = 30.
            y_CarouselImage = height_HeaderLabel + height_SubHeaderLabel;
            outputLayout.Children.Add(webView, new Rectangle(0, y_CarouselImage, 1, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.WidthProportional);
            // PositionProportional centres the 40 by 40 spinner horizontally and puts it at 46% of
            // the layout height.
            outputLayout.Children.Add(loadingIndicator, new Rectangle(.5, .46, 40, 40), AbsoluteLayoutFlags.PositionProportional);
            this.Content = outputLayout;
        }

        /// <summary>
        /// A null URL only hides the spinner. Otherwise the image is fetched through
        /// FFImageLoading, re-encoded as a JPEG stream at quality 80, read fully into memory,
        /// base64 encoded and placed into the HTML template below.
        /// </summary>
        private async Task LoadImageAsync(HybridWebView webView, string imgUrl, AbsoluteLayout containerLayout)
        {
            try
            {
                if (imgUrl == null){ ShowLoading(false); return; }

                var stream = await ImageService.Instance.LoadUrl(imgUrl)
                    .AsJPGStreamAsync(80);
                if (stream != null)
                {
                    byte[] bytes = new byte[stream.Length];
                    await stream.ReadAsync(bytes, 0, (int)stream.Length);
                    var dString = System.Convert.ToBase64String(bytes);
                    // {0} receives the base64 data. The viewport lets the user zoom up to 3x, and
                    // the image fills the page width on a black background.
                    var html = @"<html><head><meta charset='utf-8'><meta name='viewport' content='width=device-width, initial-scale=1, maximum-scale=3.0,user-scalable=1'></head><body style=""margin: 0; padding: 0""><div style=""margin: 0 auto;width:100%;height:100%;padding:0;background-color:black;""><img style=""width:100%;"" src='data:image/jpg;base64,{0}' /></div></body></html>";
                    webView.HtmlContentString = string.Format(html, dString);
                }
            }
            catch (Exception)
            {
            }
            // Reached after success, after a null stream and after any exception caught above, so
            // the spinner never stays visible.
            ShowLoading(false);
        }

        private void ShowLoading(bool IsShow)
        {
            loadingIndicator.IsRunning = IsShow;
            loadingIndicator.IsVisible = IsShow;
        }
    }
}
