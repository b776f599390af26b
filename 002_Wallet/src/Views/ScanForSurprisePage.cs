/*
 * Shows a full-screen camera barcode scanner with a framing overlay and acts on each decoded code.
 * The scanner result handler sends web links to a web view, passes "reward=" codes to the view
 * model, and shows a "not recognized" popup for anything else. The view model reports back through
 * ScanBarcodeFinishAsync, which picks the popup message. Analysis is paused while a result is
 * handled and while a popup is open. The popup's close callback, OnAppearing and the web-link
 * branch turn it back on.
 */
using System;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
using Wallet.Helpers;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using Wallet.Models.Network.Responses;
using CarouselView.FormsPlugin.Abstractions;

namespace Wallet.Views
{
    class ScanForSurprisePage : HeaderBasePage<IScanForSurpriseView, ScanForSurpriseViewModel>, IScanForSurpriseView
    {
        ZXingScannerView zxing;
        CustomLabel resultLabel;

        protected override string pageId => "ScanForSurprisePage";

        /// <summary>
        /// Write-only switch for the scanner's decoding, so callers can pause and resume it without
        /// touching the scanner directly; it assigns only when the value changes.
        /// </summary>
        bool IsAnalyzing
		{
            set
            {
                if (zxing.IsAnalyzing != value)
                {
                    zxing.IsAnalyzing = value;
                }
            }
		}

        public void ShowNewStyle()
        {
            headerBarLayout.IsShowMenu = false;
        }

		protected override bool ShouldShowTopRightButton()
		{
			return false;
		}

		protected override void BuildContentContainer()
		{
			var mainContent = new AbsoluteLayout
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

            // Results are marshalled to the main thread because the handler updates the UI and the
            // popup; analysis is switched off first so further frames are not decoded while this
            // one is handled.
            zxing.OnScanResult += (result) => Device.BeginInvokeOnMainThread(async () =>
            {
                IsAnalyzing = false;
                var text = result.Text ?? string.Empty;

                // The prefix test is case-sensitive here, while the reward test below lowercases
                // the text first.
                if (text.StartsWith("http"))
				{
					ShowWebView(text);
                    IsAnalyzing = true;
					return;
				}
                else if (text.ToLower().StartsWith("reward="))
				{
					// Strip the "reward=" prefix to get the reward code
					text = text.Substring(7);
                    // Only the prefix test is lowercased, so "Reward=AbC1" also matches and "AbC1"
                    // is sent with its case kept. Analysis stays off here until the view model's
                    // result leads to a popup.
                    await viewModel.ScanForSubpriseAsync(text);
				}
				else
				{
					// Any other text goes straight to the failure popup, whose close callback
					// restarts analysis.
					ScanBarcodeFinishAsync(null);
				}
            });

            IsAnalyzing = true;

			resultLabel = new CustomLabel("ScanResultLabel", pageId)
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				FontSize = 18,
				IsVisible = false,
				TextColor = Color.Black,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				BackgroundColor = Color.White,
			};

			// The same three layers are added either when the check returns true or, in the
			// callback, when permission is granted. Each fills the whole layout: scanner at the
			// bottom, then the overlay, then the hidden result label on top.
			if (Hardware.IsGrantedCameraPermission((isGranted) =>
             {
				 if (isGranted)
				 {
					mainContent.Children.Add(this.zxing, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
					mainContent.Children.Add(this.CreateOverlayLayout(), new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
					mainContent.Children.Add(this.resultLabel, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

					contentContainer.Children.Add(mainContent);
				 }
             }))
			{
				mainContent.Children.Add(this.zxing, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
				mainContent.Children.Add(this.CreateOverlayLayout(), new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
				mainContent.Children.Add(this.resultLabel, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

				contentContainer.Children.Add(mainContent);
			}
		}

        protected override void OnAppearing()
		{
			base.OnAppearing();

			// Scanning is not resumed while a popup is showing; closing the popup resumes it
			// instead.
			if (!IsShowingPopup)
			{
				zxing.IsScanning = true;
				IsAnalyzing = true;
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			IsAnalyzing = false;
			zxing.IsScanning = false;
		}

		public override IScanForSurpriseView GetMvvmView() => this;

        /// <summary>
        /// Scan Barcode of Surprise
        /// </summary>
        /// <param name="scanForSizeResponse"></param>
		public void ScanBarcodeFinishAsync(ScanForSurpriseResponse scanForSizeResponse)
		{
			var message = Message.ScanSurprisePopupNotRecognized;

			// A null response or one with Success not true both give the "not recognized" message.
			if (scanForSizeResponse != null && scanForSizeResponse.Success == true)
			{
				    message = Message.ScanSurprisePopupSuccess;
			}

			ShowPopupResultMessage(message);

			// Analysis stays paused until the popup's close callback turns it back on.
			IsAnalyzing = false;
		}

		public void ShowLoading(bool isShow)
		{
			ShowLoadingScreen(isShow, Message.Scanning);
		}

		void ShowPopupResultMessage(string message)
		{
			ShowPopupMessage(message, () =>
			{
				zxing.IsScanning = true;
				IsAnalyzing = true;
			});
		}

		/// <summary>
		/// Rows of 1.25, 3 and 1.25 stars give the middle framing area 3/5.5, about 55%, of the
		/// height, with header and footer text bands above and below it.
		/// </summary>
		Grid CreateOverlayLayout()
		{
			var grid = new Grid
			{
				RowSpacing = 0,
				ColumnSpacing = 0,
			};

			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.25, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.25, GridUnitType.Star) });

			var layout1 = CreateTextLayout("OverlayHeaderLabel");
			grid.Children.Add(layout1, 0, 0);

			var layout3 = CreateTextLayout("OverlayFooterLabel");
			grid.Children.Add(layout3, 0, 2);

			var layout2 = CreateMiddleLayout();
			grid.Children.Add(layout2, 0, 1);

			return grid;
		}

		Layout CreateTextLayout(string id)
		{
			var label = new CustomLabel(id, pageId)
			{
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
			};

			var topLayout = new CustomAbsoluteLayout("OverlayHeaderFooterLayout", pageId)
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					{ label, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All },
				}
			};

			return topLayout;
		}

		AbsoluteLayout CreateMiddleLayout()
		{
			var mainLayout = new AbsoluteLayout();
			var padding = 0.1f;

			var topLeftImage = new Image
			{
				Source = ThemeHelper.ImageResourceForImageName("square_corner.png"),
			};

			// X and Y are proportional and the size is a fixed 50 by 50, so the corners sit at 20%
			// and 80% across and 10% and 90% down, whatever the screen size.
			mainLayout.Children.Add(topLeftImage, new Rectangle(0.2, padding + 0, 50, 50), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);

			var bottomLeftImage = new Image
			{
				Source = ThemeHelper.ImageResourceForImageName("square_corner.png"),
				Rotation = 270,
			};

			// The same corner image is used for all four copies; rotations of 0, 90, 180 and 270
			// degrees turn it to a different direction for each one.
			mainLayout.Children.Add(bottomLeftImage, new Rectangle(0.2, 1 - padding, 50, 50), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);

			var topRightImage = new Image
			{
				Source = ThemeHelper.ImageResourceForImageName("square_corner.png"),
				Rotation = 90,
			};

			mainLayout.Children.Add(topRightImage, new Rectangle(0.8, padding + 0, 50, 50), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);

			var bottomRightImage = new Image
			{
				Source = ThemeHelper.ImageResourceForImageName("square_corner.png"),
				Rotation = 180,
			};

			mainLayout.Children.Add(bottomRightImage, new Rectangle(0.8, 1 - padding, 50, 50), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);

			return mainLayout;
		}
    }
}
