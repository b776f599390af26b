/*
 * Shows a promo-code redemption screen. The screen's content comes from the server, while its
 * labels, visibility and colours come from appConfig, keyed by pageId. BuildContentContainer lays
 * out a scrolling stack and a button row, then queues
 * RewardUtilizeViewModel.GetRewardUtilizeContent. That call answers through SetUpLayout, which
 * fills the stack with an image, a description, a caption and the code entry. The verify button
 * sends the trimmed code to VerifyYourCodeAsync, which reports back through OnSuccessed or
 * OnFailed and toggles ShowLoading. The entry exists only after content arrives, so if the content
 * fetch fails the verify button does nothing.
 */
using System;
using Wallet.CustomWebView;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network.Base;
using Wallet.Models.Network;
using Wallet.Utils;
using Wallet.Views;
using Wallet.Views.Custom;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Wallet.Scenes.RewardUtilize
{
	public class RewardUtilizePage : HeaderBasePage<IRewardUtilizeView, RewardUtilizeViewModel>, IRewardUtilizeView
	{
		/// <summary>
		/// Applied to both axes of the content stack: Thickness(10, 10) gives 10 units left and
		/// right and 10 units top and bottom.
		/// </summary>
		private int marginVal = 10;
		/// <summary>
		/// Scrolling content stack. SetUpLayout appends the image, description, caption row and
		/// entry in that order, which is also their top-to-bottom order on screen.
		/// </summary>
		private StackLayout layout;
		/// <summary>
		/// Null until SetUpLayout runs with content, so the verify handler checks it before reading
		/// the code.
		/// </summary>
		private CustomEntryEx promoEntry;
		/// <summary>
		/// Last non-null content response. The create methods read it, so SetUpLayout assigns it
		/// before calling them.
		/// </summary>
		private UtilizeRewardCodeResponse data;
		protected override string pageId { get { return "RewardUtilizePage"; } }
		public override IRewardUtilizeView GetMvvmView()
		{
			return this;
		}

		protected override void BuildContentContainer()
		{
			base.BuildContentContainer();

			contentContainer.ControlId = "ContentContainer";
			contentContainer.PageId = pageId;

			contentContainer.ApplyTheme();
			layout =
				new StackLayout
				{
					BackgroundColor = contentContainer.BackgroundColor,
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill,
					Margin = new Thickness(marginVal, marginVal)
				};

			var scr = new ScrollView
				{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Content = layout
			};

			// The button row is added after the scroll view, so the buttons stay outside the
			// scrolling area.
			contentContainer.Children.Add(scr);
			var buttonLayout = new CustomStackLayout(null,null)
			{
				Margin = new Thickness(20,10,20,30)
			};
			contentContainer.Children.Add(buttonLayout);
			var verifyBtn = new CustomButton("VerifyYourCodeBtn", this.pageId, null)
			{
				HorizontalOptions = LayoutOptions.Fill,
				TextColor = Color.White,
				BackgroundColor= Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
				Text = App.Instance.appConfig.GetControlStringValue ("VerifyYourCodeBtn", this.pageId, "VERIFY YOUR CODE"),
				IsVisible = App.Instance.appConfig.GetControlBooleanValue("VerifyYourCodeBtn", this.pageId, true),
				CharacterSpacing = CommonUtils.Calculate_CharacterSpacing (1.1f)
			};
			// Trims the entry first, so an input of only spaces becomes empty and shows the
			// required-code popup instead of reaching the server.
			verifyBtn.Clicked += async (s, e) => {
				if (promoEntry != null)
				{
					string promoCode = promoEntry.Text?.Trim();
					if (string.IsNullOrEmpty(promoCode)) 
					{
						ShowPopupMessage_V2(App.Instance.appConfig.GetControlStringValue("InputPromoCodeRequire_Text", this.pageId, "Please input the promo code!"));
						return;
					}
					await viewModel.VerifyYourCodeAsync(promoCode);
				}
			};
			buttonLayout.Children.Add(verifyBtn);

			// The scan button is built only when its config flag is on, and the flag defaults to
			// off.
			if (App.Instance.appConfig.GetControlBooleanValue("ScanQrCodeForPromoBtn", this.pageId, false))
			{
				var scanBtn = new CustomButton("ScanQrCodeForPromoBtn", this.pageId, null)
				{
					HorizontalOptions = LayoutOptions.Fill,
					Text = App.Instance.appConfig.GetControlStringValue ("ScanQrCodeForPromoBtn", this.pageId, "SCAN QR CODE FOR PROMO"),
					IsVisible = App.Instance.appConfig.GetControlBooleanValue("ScanQrCodeForPromoBtn", this.pageId, false),
					TextColor = Color.White,
					BackgroundColor= Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
					CharacterSpacing = CommonUtils.Calculate_CharacterSpacing (1.1f)
				};

				scanBtn.Clicked += async (s, e) => {
					// Without connectivity the handler returns before creating or pushing the scan
					// page.
					if (!WalletService.CheckNetworkConnectivity())
					{
						return;
					}
					var qrScanPage = new ScanForSurprisePage();
					qrScanPage.ShowNewStyle();
					await App.Instance.MainPage.Navigation.PushAsync(qrScanPage);
				};

				buttonLayout.Children.Add(scanBtn);
			}

			// Queued only after layout and the buttons exist, because the fetched content is
			// written into layout through SetUpLayout.
			Device.BeginInvokeOnMainThread(async () =>
				{
					await viewModel.GetRewardUtilizeContent();
				});
		}

		public void OnSuccessed()
		{
			ShowPopupMessage_V2(App.Instance.appConfig.GetControlStringValue("RewardCodeUtilizationSuccess", this.pageId, "Promotion Code has been successfully verified and utilised. The rewards (vouchers and/or benefits) is in the process of being issued to your profile and will be available on your account"));
			// With the entry cleared, a second press of verify shows the required-code popup
			// rather than resending the same code.
			promoEntry.Text = "";
		}

		public void OnFailed(Error error)
		{
			ShowPopupMessage_V2 (error.Message);
		}

		public void ShowLoading(bool isShow)
		{
			ShowLoadingScreen(isShow);
		}

		/// <summary>
		/// The view model passes a null response after any fetch failure; null builds nothing and
		/// leaves the stack empty.
		/// </summary>
		public void SetUpLayout(UtilizeRewardCodeResponse data)
		{
			if (data != null)
			{
				this.data = data;
				this.UpdateBackgroundColor();
				this.createImage();
				this.createText();
				this.createPromoCodeEntry();
			}
		}

		/// <summary>
		/// Uses the response's hex colour for both the stack and the container, so the margin area
		/// matches the stack. Without a colour, both fall back to white.
		/// </summary>
		private void UpdateBackgroundColor()
		{
			if (data != null && !string.IsNullOrEmpty(data.BackgroundColor))
			{
				layout.BackgroundColor = Color.FromHex(data.BackgroundColor);
				contentContainer.BackgroundColor = Color.FromHex(data.BackgroundColor);
				return;
			}
			layout.BackgroundColor = Color.White;
			contentContainer.BackgroundColor = Color.White;
		}

		private void createPromoCodeEntry()
		{
			promoEntry = new CustomEntryEx (null, null, null)
			{
				BorderColor = Color.Transparent,
				BackgroundColor = Color.Transparent,
				FontSize = 18
			};
			layout.Children.Add(promoEntry);

			// A one-unit grey line under the borderless, transparent entry, serving as its only
			// visible outline.
			var line = new BoxView { HeightRequest = 1, Color = Color.Gray };
			layout.Children.Add(line);

			// The entry and its line use the same flag and default as the verify button, so the
			// field is hidden whenever the button is.
			if (!App.Instance.appConfig.GetControlBooleanValue ("VerifyYourCodeBtn", pageId, true))
			{
				promoEntry.IsVisible = false;
				line.IsVisible = false;
			}
		}

		private void createText()
		{
			if (!string.IsNullOrEmpty(data.Description))
			{ 
				View label;
				// On iOS the HTML description goes into an HTML label. Elsewhere it is rendered in
				// a web view, with a font size and inline CSS read from config; the font size
				// defaults to 13.
				if (DeviceInfo.Platform == DevicePlatform.iOS)
				{
					label = new CustomHtmlLabel(null, null, null){
						Text = data.Description.WrappedByFontFamilyDiv()
					};
				}
				else
				{ 
					int fontsize = App.Instance.appConfig.GetIntegerValueControl("AndroidWebViewGeneralFontSize", pageId, 13);
					var cssFromConfig = App.Instance.appConfig.GetControlStringValue ("AndroidWebViewInjectInlineCss", pageId, "");
					label = new MyHybridWebView
						{
							HorizontalOptions = LayoutOptions.FillAndExpand,
							Source = new HtmlWebViewSource
							{
							Html = data.Description.WrappedByFontFamilyDiv_WebView_Android(fontsize, cssFromConfig)
							}
						};
				}
				layout.Children.Add(label);
			}

			// Zero spacing places the red asterisk directly after the caption text, marking the
			// code as required.
			var hStack = new StackLayout
				{
				Orientation = StackOrientation.Horizontal,
				Spacing = 0
			};
			layout.Children.Add(hStack);

			CustomLabel label1 = new CustomLabel("CaptionLabel", this.pageId, null, null){
				Opacity = 0.8,
				CharacterSpacing = CommonUtils.Calculate_CharacterSpacing (1.2),
				HorizontalTextAlignment = TextAlignment.Start,
				FontSize = 13,
				Text = App.Instance.appConfig.GetControlStringValue("CaptionLabel", this.pageId, "Enter your promo code to redeem it") 
			};

			hStack.Children.Add (label1);

			CustomLabel label2 = new CustomLabel("CaptionLabel", this.pageId, null, null){
				VerticalTextAlignment = TextAlignment.End,
				VerticalOptions = LayoutOptions.Fill,
				Opacity = 0.8,
				FontSize = 11,
				TextColor = Color.Red,
				Text = "*"
			};

			hStack.Children.Add (label2);
			// Hidden under the same flag as the verify button and the entry.
			if (!App.Instance.appConfig.GetControlBooleanValue ("VerifyYourCodeBtn", pageId, true))
			{
				hStack.IsVisible = false;
			}
		}

		private void createImage()
		{
			// With no image URL no image is added, and the description becomes the first item in
			// the stack.
			if (string.IsNullOrEmpty(data.ImageUrl))
			{
				return;
			}
			var image = new FFImageLoading.Forms.CachedImage
				{
				HorizontalOptions = LayoutOptions.Start,
				Aspect = Aspect.AspectFit,
				Source = data.ImageUrl
			};

			layout.Children.Add(image);
		}
	}
}
