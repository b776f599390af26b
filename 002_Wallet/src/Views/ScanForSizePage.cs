/*
 * Builds a screen where the user enters a code by camera (a ZXing scanner view) or by typing, and
 * sends it to the view model's ScanForSizeAsync once location permission is granted. The scanner
 * sits at the bottom of a black absolute layout. On top of it go a semi-transparent overlay (mode
 * icons, a red line or input box, and scan and history buttons) and a title. TappedCamera and
 * TappedKeyboard switch modes by toggling visibility on fields the overlay builders assign.
 * Analysis pauses after each camera result and resumes on appearing, on location denial or on a
 * load error. A result with stock balances opens a stock info page.
 */
using System;
using System.Threading.Tasks;
using Wallet.ViewModels;
using Xamarin.Forms;
using Wallet.Views.Custom;
using ZXing.Net.Mobile.Forms;
using ZXing;
using Wallet.Helpers;
using Wallet.Utils;

namespace Wallet.Views
{
    /// <summary>
    /// The page returns itself from GetMvvmView, so the view it hands out is this instance with
    /// ScanBarcodeFinish, ShowLoading and DisplayLoadError.
    /// </summary>
    public class ScanForSizePage: HeaderBasePage<IScanForSizeView, ScanForSizeViewModel>, IScanForSizeView
    {
        protected override string pageId { get { return "ScanForSizePage"; } }

        /// <summary>
        /// Stays null unless camera permission leads to CreateZXingScannerView. The three setters
        /// below, TappedCamera and TappedScan all check for null and quietly do nothing without a
        /// scanner.
        /// </summary>
        ZXingScannerView zxing;
        CustomImage cameraImage, keyboardImage;
        CustomStackLayout barcodeInputArea;
        CustomStackLayout scanBtn;
        BoxView redLine;
        CustomEntry codeEntry;

		/// <summary>
		/// Write-only wrapper that assigns only when the value actually changes, and is ignored
		/// when no scanner exists.
		/// </summary>
		bool IsAnalyzing
		{
			set
			{
				if (zxing != null && zxing.IsAnalyzing != value)
				{
					zxing.IsAnalyzing = value;
				}
			}
		}
	
		/// <summary>
		/// Unlike IsAnalyzing, this assigns even when the value is unchanged.
		/// </summary>
		bool IsScanning
		{
			set
			{
                if (zxing != null)
                {
				    zxing.IsScanning = value;
                }
			}
		}

		bool IsVisibleCamera
		{
			set
			{
				if (zxing != null)
				{
					zxing.IsVisible = value;
				}
			}
		}

        protected override bool ShouldShowTopRightButton()
        {
            return false;
        }

        protected override void BuildContentContainer()
        {
            var mainContent = new CustomAbsoluteLayout
            {
                BackgroundColor = Color.Black,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

			var title = new CustomLabel("TopTitle", pageId)
			{
				HeightRequest = 30d,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
			};

            // When IsGrantedCameraPermission returns true, the scanner is created right away
            // below. The callback can still enable the camera once it reports a grant.
            if(Hardware.IsGrantedCameraPermission((isGranted) => 
            {
                if (isGranted)
                {
                    // Clearing is required because the overlay and title were already added below.
                    // In an absolute layout, later children draw on top, so a scanner added after
                    // them would cover the overlay. Rebuilding the overlay also reassigns redLine,
                    // scanBtn, codeEntry and the icon fields to the new views.
                    mainContent.Children.Clear();
                    CreateZXingScannerView(mainContent);
                    mainContent.Children.Add(
                    CreateOverlay(),
                        new Rectangle(0, 0, 1, 1),
                        AbsoluteLayoutFlags.All
                    );
                    mainContent.Children.Add(
                        title,
                            new Rectangle(0, 0, 1, 1),
                            AbsoluteLayoutFlags.All
                    );
                    // Switches to camera mode now that a scanner exists.
                    TappedCamera();
                }
            }))
            {
                CreateZXingScannerView(mainContent);
            }

            // The overlay and title are added after any scanner so they draw above the camera.
            // Each one fills the whole layout through the proportional rectangle (0, 0, 1, 1) with
            // AbsoluteLayoutFlags.All.
            mainContent.Children.Add(
                CreateOverlay(),
                    new Rectangle(0, 0, 1, 1),
                    AbsoluteLayoutFlags.All
                );
            mainContent.Children.Add(
                    title,
                        new Rectangle(0, 0, 1, 1),
                        AbsoluteLayoutFlags.All
            );
                    contentContainer.Children.Add(mainContent);
        }

        void CreateZXingScannerView(CustomAbsoluteLayout mainContent)
        {
            // Create CameraScanner
            zxing = new ZXingScannerView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Set Delegate scan code result
            zxing.OnScanResult += (ZXing.Result result) =>
            {
                // Scan results are marshalled to the main thread because the handler reads view
                // state and then updates the UI through ScanCodeAsync.
                Device.BeginInvokeOnMainThread(async () =>
                {
					// A hidden red line means keyboard mode, so camera results are dropped then,
					// and also while a request is in progress. Otherwise analysis is switched off
					// so one code is submitted per scan. It comes back on through OnAppearing, a
					// location denial or DisplayLoadError.
					if (!redLine.IsVisible || IsProgress)
					{
						return;
					}

                        // Disable analyze
    					IsAnalyzing = false;

                        // Do post search product information
                        await ScanCodeAsync(result.Text);
				});
            };

            // Turns analysis on as soon as the scanner exists; the setter reaches it because zxing
            // was assigned just above.
            IsAnalyzing = true;

            mainContent.Children.Add(
                    zxing,
                        new Rectangle(0, 0, 1, 1),
                        AbsoluteLayoutFlags.All
            );
        }

        View CreateOverlay()
        {
            // Hex colour with the alpha byte first, giving black that is partly transparent so the
            // camera shows through the overlay bands.
            var colorBackground = Color.FromHex("#a0000000");

            // Stacks the top, centre and bottom bands vertically with no spacing. The centre band
            // expands vertically, so it takes the height left between the other two.
            var mainContent = new CustomStackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };

            // Added Menu buttons
            mainContent.Children.Add(
                CreateTopView(colorBackground)
            );

            // Added Red line or barcode input box
            mainContent.Children.Add(
                CreateCenterView(colorBackground)
            );

            // Added Button
            mainContent.Children.Add(
                CreateBottomView(colorBackground)
            );

            return mainContent;
        }

        View CreateTopView(Color bg)
        {
            var mainContent = new CustomStackLayout
            {
                BackgroundColor = bg,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 40, 0, 0),
                Orientation = StackOrientation.Horizontal
            };

            // The two icon images are kept in fields because TappedCamera and TappedKeyboard set
            // their opacity to mark the active mode.
            cameraImage = new CustomImage("ScanForSize_CameraIcon", pageId)
            {
                HeightRequest = 50
            };
            cameraImage.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(TappedCamera)
            });

            keyboardImage = new CustomImage("ScanForSize_KeyboardIcon", pageId)
            {
                HeightRequest = 50
            };
            keyboardImage.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(TappedKeyboard)
            });

            mainContent.Children.Add(
               new CustomStackLayout
               {
                   VerticalOptions = LayoutOptions.FillAndExpand,
                   HorizontalOptions = LayoutOptions.FillAndExpand,
                   Padding = new Thickness(0, 40, 0, 40),
                    Children = {
                        cameraImage
                    }
               }
           );

            mainContent.Children.Add(
              new CustomStackLayout
              {
                  VerticalOptions = LayoutOptions.FillAndExpand,
                  HorizontalOptions = LayoutOptions.FillAndExpand,
                  Padding = new Thickness(0, 40, 0, 40),
                   Children = {
                        keyboardImage
                    }
              }
          );



            return mainContent;
        }

        /// <summary>
        /// The red line and the barcode input area occupy the same full-size area of an absolute
        /// layout. The mode methods keep only one of them visible at a time.
        /// </summary>
        View CreateCenterView(Color bg)
        {
            // Content bg
            var content = new AbsoluteLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // Red line for camera
            redLine = new BoxView
            {
                IsVisible = false,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = Color.Red,
                HeightRequest = 2
            };
            content.Children.Add(
                 redLine,
                     new Rectangle(0, 0, 1, 1),
                     AbsoluteLayoutFlags.All
             );

            // Barcode input box

            // Frame background white border width = 0.5
            var frameBg = new AbsoluteLayout
            {
                Margin = new Thickness(50, 20, 50, 20)
            };
            // White line for bottom frame background
            frameBg.Children.Add(
                 new BoxView
                 {
                     VerticalOptions = LayoutOptions.End,
                     HorizontalOptions = LayoutOptions.FillAndExpand,
                     Color = Color.White,
                     HeightRequest = 0.5,
                     Margin = 5
                 },
                     new Rectangle(0, 0, 1, 1),
                     AbsoluteLayoutFlags.All
                 );

            // Barcode image
            var barcodeImage = new CustomImage("ScanForSize_Barcode", pageId)
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(30, 10, 30, 0)
            };

            // Barcode code input box
            codeEntry = new CustomEntry
            {
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            // Pressing return in the entry and tapping the submit button both send codeEntry.Text
            // as it stands, with no check for empty input.
            codeEntry.Completed += async (sender, e) =>
            {
                // Do post search product information
                await ScanCodeAsync(codeEntry.Text);
            };
            frameBg.Children.Add(
                codeEntry,
                     new Rectangle(0, 0, 1, 1),
                     AbsoluteLayoutFlags.All
             );

            // Button
            var enterButton = new CustomButton("Button_SubmitScan", pageId)
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(25, 40, 25, 0)
            };
            enterButton.Clicked += async (sender, e) => 
            {
                // Do post search product information
                await ScanCodeAsync(codeEntry.Text);
            };

            // Hidden until TappedKeyboard shows it; its background uses the same translucent
            // colour as the other bands.
            barcodeInputArea = new CustomStackLayout
            {
                IsVisible = false,
                // Background
                BackgroundColor = bg,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    barcodeImage,
                    frameBg,
                    enterButton
                }
            };
            content.Children.Add(
                 barcodeInputArea,
                     new Rectangle(0, 0, 1, 1),
                     AbsoluteLayoutFlags.All
             );


            return content;
        }

        /// <summary>
        /// Location permission is checked before every submission, from the camera or the keyboard.
        /// If the check returns true, the code is submitted directly. Otherwise the callback
        /// submits on a grant, or re-enables analysis on a denial, because the scan handler had
        /// turned it off.
        /// </summary>
        public async Task ScanCodeAsync(string code)
        {
            if(Hardware.IsGrantedLocationPermission( async (isGranted) => 
            {
                if (isGranted)
                {
                    await viewModel.ScanForSizeAsync(code);
                }
                else
                {
                    IsAnalyzing = true;
                }
            })) 
            {
                await viewModel.ScanForSizeAsync(code);
            }
         }


        /// <summary>
        /// The scan button and the history entry below it share the translucent bottom band.
        /// </summary>
        View CreateBottomView(Color bg)
        {
            var mainContent = new CustomStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                // Background color
                BackgroundColor = bg
            };

			// Its opacity stays at 0.5 in both modes; only its visibility changes, through
			// TappedCamera and TappedKeyboard.
			scanBtn = new CustomStackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Margin = 20,
                Opacity = 0.5,
                Children = {
                	new CustomImage("ScanForSize_ScanIcon", pageId)
                    {
                        HeightRequest = 40,
                        Margin = new Thickness(0,0,0,5)
                    },
                    new CustomLabel("ScanButton", pageId)
          		}
			};
			// Tapping it only gives focus to the scanner view; submitting still depends on a scan
			// result arriving.
			scanBtn.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(TappedScan)
            });
            mainContent.Children.Add(scanBtn);

            var scanHistoryBtn = new CustomStackLayout
            {
                Padding = new Thickness(25, 10, 25, 10),
                Margin = new Thickness(0, 0, 0, 20),
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.FromHex("#20ffffff"),
                Children =
                {
                    new CustomImage("ScanForSize_ScanHistoryIcon",pageId)
                    {
                        VerticalOptions = LayoutOptions.Center,
                        HeightRequest = 25,
                        Margin = 5,
                    },
                    new CustomLabel("ScanHistoryLabel",pageId)
                    {
                        VerticalOptions = LayoutOptions.Center,
						HorizontalOptions = LayoutOptions.StartAndExpand
                    },
                    new CustomImage("ScanForSize_ArrowIcon",pageId)
                    {
                        VerticalOptions = LayoutOptions.Center,
                        HeightRequest = 25,
                        Margin = 5,
                    }
                }
            };
            // The command wraps the async method so the tap opens the scan history page through
            // the view model.
            scanHistoryBtn.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => 
                {
                    await TappedScanHistoryAsync();
                })
            });
            mainContent.Children.Add(scanHistoryBtn);

            return mainContent;
        }

        /// <summary>
        /// Falls back to keyboard mode when no scanner was created, so a page without camera access
        /// still offers manual entry. It is called on appearing, from the camera permission
        /// callback and from the camera icon.
        /// </summary>
        void TappedCamera()
        {
            if (zxing == null)
            {
                TappedKeyboard();
                return;
            }

            // Camera mode shows the scanner, red line and scan button and hides the input box. The
            // active icon gets full opacity and the other one half.
            scanBtn.IsVisible = true;
            IsVisibleCamera = true;
            barcodeInputArea.IsVisible = false;
            redLine.IsVisible = true;

            cameraImage.Opacity = 1;
            keyboardImage.Opacity = 0.5;
        }

        /// <summary>
        /// The mirror of camera mode; IsVisibleCamera does nothing when there is no scanner.
        /// </summary>
        void TappedKeyboard()
        {
            scanBtn.IsVisible = false;
            IsVisibleCamera = false;
            barcodeInputArea.IsVisible = true;
            redLine.IsVisible = false;

            cameraImage.Opacity = 0.5;
            keyboardImage.Opacity = 1;
        }

        void TappedScan()
        {
            if(zxing != null)
            {
                zxing.Focus();
            }
        }

        async Task TappedScanHistoryAsync()
        {
            await viewModel.OpenPageAsync(new ScanHistoryPage());
        }

		/// <summary>
		/// Each appearance restarts scanning and analysis and resets to camera mode, so keyboard
		/// mode is not kept after returning from another page.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();

            IsScanning = true;

			IsAnalyzing = true;

            TappedCamera();
		}

		/// <summary>
		/// Analysis stops on every platform, but scanning stops only on iOS; elsewhere the camera
		/// keeps running while the page is hidden.
		/// </summary>
		protected override void OnDisappearing()
		{
			IsAnalyzing = false;

            if(Device.RuntimePlatform == Device.iOS)
            {
			    IsScanning = false;
            }
			
			base.OnDisappearing();
		}

        public override IScanForSizeView GetMvvmView()
        {
            return this;
        }

         /// <summary>
         /// Opens StockInfoPage only when the response has at least one stock balance. Nothing in
         /// this method re-enables analysis, so a camera scan with no balances leaves the scanner
         /// paused until the page appears again or a load error occurs.
         /// </summary>
         public async Task ScanBarcodeFinish(ScanForSizeResponse scanForSizeResponse, Plugin.Geolocator.Abstractions.Position current)
        {
            if (scanForSizeResponse.StockBalances != null
                && scanForSizeResponse.StockBalances.Count > 0)
            {
                // Replaces the response ID with the value CommonUtils.GenerateID derives from it
                // before the response is passed on.
                scanForSizeResponse.ID = CommonUtils.GenerateID(scanForSizeResponse.ID);
                // Clears the typed code so it is gone when the user comes back to this page.
                codeEntry.Text = "";
                await viewModel.OpenPageAsync(new StockInfoPage(scanForSizeResponse, current));
            }
        }

        public void ShowLoading(bool isShow)
        {
            // Shows the base page's loading screen with the scan-for-size checking message.
            ShowLoadingScreen(isShow, Message.CheckingAvailScanForSize);
        }

        /// <summary>
        /// After the base error display, the scanner resumes so the user can try again. Scanning is
        /// restarted only on iOS, matching OnDisappearing, which stops it only there.
        /// </summary>
        public override void DisplayLoadError(Error error)
        {
            base.DisplayLoadError(error);

            IsAnalyzing = true;
            if (Device.RuntimePlatform == Device.iOS)
            {
                IsScanning = true;
            }

            
        }

    }
}
