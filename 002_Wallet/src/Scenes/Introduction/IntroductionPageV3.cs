/*
 * Shows an animated splash-style introduction with no carousel. When the main container is built,
 * a banner, logo, description text and Enter button are added to it, all hidden. Shortly after the
 * page appears, a timed sequence moves and fades the logo, then reveals the banner, text and
 * button. The button navigates to the logged-out home. The IntroductionView callbacks are no-ops
 * here, and OnAppearing does not ask the view model to load anything.
 */
using System;

using Xamarin.Forms;
using Newtonsoft.Json.Serialization;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Wallet.Helpers;
using Xamarin.Essentials;
using Wallet.Views.Custom;

namespace Wallet.Scenes.Introduction
{	
	public class IntroductionPageV3 : 
		BaseContentPage<IntroductionView, IntroductionViewModel>,
		IntroductionView,
		MvvmView
	{
		protected override string pageId { get { return "IntroductionPage"; } }

		public override IntroductionView GetMvvmView() { return this; }

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Returning false makes this a one-shot timer: StartAnimationAsync runs once on the
			// main thread, about 50 ms after the page appears.
			Device.StartTimer(TimeSpan.FromMilliseconds(50), () =>
			{
				Device.BeginInvokeOnMainThread(async () =>
					{
						await StartAnimationAsync();
					});

				return false;
			});
		}

		FFImageLoading.Forms.CachedImage imgBanner;
		FFImageLoading.Forms.CachedImage imgLogo;
		Xamarin.Forms.Label lbDesc;
		Wallet.Views.Custom.CustomButton btn;
		public override void BuildMainContainer ()
		{
			// StyleProgramming runs after the base call and adds its views to mainContainerLayout.
			base.BuildMainContainer ();
			mainContainerLayout.BackgroundColor = Color.FromHex("#012686");
			StyleProgramming();
		}

		private void StyleProgramming()
		{
			double horizontalMargin = 30;
			// Has no source; only its fade and its height are animated later.
			imgBanner = new CachedImage
			{
				Source = null,
				Aspect = Aspect.Fill,
				IsVisible = false,
				VerticalOptions = LayoutOptions.StartAndExpand
			};

			var stackLayout = new StackLayout { Orientation = StackOrientation.Vertical, Children = { imgBanner } };
			// The banner's stack fills the full width and the top 65% of the page.
			mainContainerLayout.Children.Add(stackLayout, new Rectangle(0, 0, 1, 0.65), AbsoluteLayoutFlags.All);

			imgLogo = new CachedImage
			{
				Source = ThemeHelper.ImageResourceForImageName("splashscreen.png"),
				Aspect = Aspect.AspectFit,
				IsVisible = false
			};
			// Centered horizontally at 75% of the height, 70% wide.
			mainContainerLayout.Children.Add(imgLogo, new Rectangle(0.5, 0.75, 0.7, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

			lbDesc = new Label
			{
				TextColor = Color.White,
				Text = "An exclusive ‘insider’ member club where you get curated rewards & experiences from GARVOLIA Group.",
				FontSize = 15,
				HorizontalTextAlignment = TextAlignment.Start,
				FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
				Margin = new Thickness(horizontalMargin, 0, horizontalMargin, 0),
				IsVisible = false
			};
			mainContainerLayout.Children.Add(lbDesc, new Rectangle(0.5, 0.85, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);

			btn = new Views.Custom.CustomButton
			{
				BackgroundColor = Color.White,
				Text = "ENTER",
				TextColor = Color.FromHex("#003399"),
				FontSize = 13,
				FontFamily = WalletExtension.DeviceFontFamilyValue("Futura PT Heavy"),
				Margin = new Thickness(horizontalMargin, 0, horizontalMargin, horizontalMargin / 2),
				IsVisible = false
			};
			// Pinned to the bottom at full width, with 30-unit side margins and a 15-unit bottom
			// margin (horizontalMargin / 2).
			mainContainerLayout.Children.Add(btn, new Rectangle(0.5, 1, 1, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);


			btn.Clicked += async (s, e) => { await App.Instance.ShowHomeLoggedOutAsync(); };
		}

		private async Task StartAnimationAsync()
		{
			var displayInfo = DeviceDisplay.MainDisplayInfo;

			var orientation = displayInfo.Orientation;
			var rotation = displayInfo.Rotation;
			var deviceWidth = displayInfo.Width / displayInfo.Density;
			var deviceHeight = displayInfo.Height;

			// Converts pixel height to device-independent units, for example 1920 px at density 3
			// gives 640.
			var xamarinHeigjt = deviceHeight / displayInfo.Density;

			var xamarinDensity = displayInfo.Density;

			var screenwidth = App.ScreenWidth;
			var screenHeight = App.ScreenHeight;

			var imgLogo_PosY_Begin = this.imgLogo.TranslationY;
			// Target is a quarter of that height above the start; for 640 the logo rises 160
			// units.
			var imgLogo_PosY_1 = imgLogo_PosY_Begin - (0.25 * xamarinHeigjt);

			var imgBanner_PosY_Begin = xamarinHeigjt * 0.3;


			// Opacity is zeroed before the views are made visible, so they become visible fully
			// transparent and are faded in afterwards.
			imgBanner.Opacity = 0;
			lbDesc.Opacity = 0;
			btn.Opacity = 0;
			imgLogo.Opacity = 0;

			imgBanner.IsVisible = true;
			lbDesc.IsVisible = true;
			btn.IsVisible = true;
			imgLogo.IsVisible = true;

			// These steps are awaited one after another: rise for 800 ms, fade in for 500 ms, hold
			// for 2 s, return for 350 ms, then fade in the banner for 350 ms. The animations
			// committed after them run concurrently.
			await imgLogo.TranslateTo(imgLogo.TranslationX, imgLogo_PosY_1, 800, Easing.CubicIn);
			await imgLogo.FadeTo(1, 500, Easing.Linear);

			await Task.Delay(2000);

			await imgLogo.TranslateTo(imgLogo.TranslationX, imgLogo_PosY_Begin, 350, Easing.Linear);
			await imgBanner.FadeTo(1, 350, Easing.CubicIn);



			// Grows the banner height from 0.3 to 0.65 of the screen height over 350 ms; for 640
			// that is 192 to 416 units, matching its 65% layout box.
			var animationBanner = new Animation(f1 => { imgBanner.HeightRequest = f1 * xamarinHeigjt; }, 0.3, 0.65);
			animationBanner.Commit(imgBanner, "yBannerAnimation", length: 350, easing: null, finished: null, repeat: () => { return false; });

			// The text slides up from 50 units below to its place over 600 ms while fading in over
			// 1500 ms. The two animations have different names, so they run together on the same
			// label.
			var animationLabel = new Animation(f1 => { lbDesc.TranslationY = f1; }, 50, 0, null, null);
			animationLabel.Commit(lbDesc, "yTextAnimation", length: 600, easing: null, finished: null, repeat: () => { return false; });

			var animationLabelFadeLabel = new Animation(f1 => { lbDesc.Opacity = f1; }, 0, 1, null, null);
			animationLabelFadeLabel.Commit(lbDesc, "fadeTextAnimation", length: 1500, easing: null, finished: null, repeat: () => { return false; });

			// The button uses the same 600 ms slide, with a 1000 ms fade.
			var animationButton = new Animation(f1 => { btn.TranslationY = f1; }, 50, 0, null, null);
			animationButton.Commit(btn, "yButtonAnimation", length: 600, easing: null, finished: null, repeat: () => { return false; });

			var animationButtonFade = new Animation(f1 => { btn.Opacity = f1; }, 0, 1, null, null);
			animationButtonFade.Commit(btn, "fadeButtonAnimation", length: 1000, easing: null, finished: null, repeat: () => { return false; });

		}
		/// <summary>
		/// No-op members required by IntroductionView.
		/// </summary>
		public void HandleDataLoaded()
		{
				
		}

		public void UpdateTopUILabels()
		{
			
		}

		void IntroductionView.HandleCellGesture()
		{
		}
	}
}
