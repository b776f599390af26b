/*
 * Builds the landing screen that offers the sign-in choices and hands each choice to the view
 * model. BuildMainContainer goes through BuildContentContainer, which makes a fresh white absolute
 * layout, skips the header under the new layout, and fills a bottom-pinned vertical stack with the
 * logo, the welcome text and the buttons. Each button starts with built-in text, then takes its
 * text and visibility from a CustomLabel looked up by control id and page id, so configuration
 * decides what shows. The Apple sign-in callback stores its token in ids_token, and the later "not
 * registered" dialog passes that token on to sign-up. The stack must exist before any create
 * method runs, because each of them adds to it.
 */
using System;
using FFImageLoading.Forms;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Collections.Generic;
using Wallet.Scenes.Landing;
using Wallet.Utils;
using Plugin.CrossPlatformTintedImage.Abstractions;
using Plugin.SimpleLogger;
using Wallet.Views.Custom;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Enums;
using Xamarin.Forms.Xaml;
using XLabs;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FFImageLoading.Transformations;

namespace Wallet.Scenes.Login
{
    public class LandingPage : BaseContentPage<ILandingView, LandingViewModel>, ILandingView, Wallet.ViewModels.IHeaderBasePageView
    {
        public static bool ShouldBePushed = false;
        private CustomStackLayout containerLayout;
        /// <summary>
        /// Holds the token from the last Apple sign-in callback. It stays empty until that callback
        /// runs, and ShowAddAppleLinkDialog passes whatever it holds to the sign-up flow.
        /// </summary>
        string ids_token = "";

        public LandingPage() : base()
        {

        }

        /// <summary>
        /// Used as the page key for analytics and for most label lookups here. Some controls are
        /// looked up under PageId.LoginPage instead, so their settings come from that page's entry.
        /// </summary>
        protected override string pageId
        {
            get
            {
                return "BoardingLoginOptionsPage";
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Return true if you don't want to go back.
            // Return false if you want to go back.
            return false;
        }

        protected override void OnAppearing() {
            // Each time the page shows, the sign-up page list is replaced with an empty one, so it
            // starts empty for any sign-up begun from here.
            App.Instance.listSignUpPages = new List<Page>();
            Utils.MyAnalyticsManager.TrackingPage(pageId);
        }

        public override void BuildMainContainer()
        {
			// BuildContentContainer assigns a new layout anyway; clearing it first means nothing
			// from the old layout is reused.
			mainContainerLayout = null;
            BuildContentContainer();
        }

        async Task ReloadUIAsync()
        {
			// Fetches the app config before rebuilding so that every control the rebuild creates
			// reads the newly loaded values.
			await App.Instance.GetAppConfigAsync();

			mainContainerLayout = null;
            BuildMainContainer();
        }

        public override ILandingView GetMvvmView()
        {
            return this;
        }

        private void BuildHeader()
		{
			var header = new SimpleHeader(ControlId.Header, PageId.LoginPage, null, true);
			// BuildContentContainer sets IsNewLayout to true just before calling this, so on that
			// path the header object is created but never added.
			if (!this.IsNewLayout)
			{
				// The header spans the full width (proportional 1) at the top, with a fixed
				// absolute height.
				mainContainerLayout.Children.Add(header
								   , new Rectangle(0, 0, 1, SimpleHeader.FixedHeight)
								   , AbsoluteLayoutFlags.WidthProportional);
			}
        }

        /// <summary>
        /// Reads an integer setting stored as a label's text. Any failure, such as missing,
        /// non-numeric or out-of-range text, yields defVal. For example, text "24" gives 24 and
        /// "abc" gives the default.
        /// </summary>
        int getIntValue(string controlID, string pageID, int defVal)
        {
            int rc = defVal;
            try
            {
                var ctl = new CustomLabel(controlID, pageID);
                rc = Int32.Parse(ctl.Text);
            }
            catch (Exception ex) { };

            return rc;
        }
        
        private void BuildUI_WithNoHeaderLayout()
        {
			CustomLabel tmpCustomlabel = new CustomLabel(ControlId.Margin, PageId.LoginPage);

			// Narrow screens get a fixed margin of 5 on both sides. For example, a width of 320
			// gives 5, while a width of 375 or more uses the configured margin's left value.
			double leftMargin = App.ScreenWidth < 375 ? 5 : tmpCustomlabel.Margin.Left;

            containerLayout = new CustomStackLayout(ControlId.BoardingPageContainer, pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(leftMargin, 0, leftMargin, 20.0),
                Spacing = 22,
            };

            // With position and width proportional, x 0 and y 1 pin the stack to the bottom edge
            // at full width, while its height follows its content.
            mainContainerLayout.Children.Add(this.containerLayout
                                            , new Rectangle(0, 1, 1, AbsoluteLayout.AutoSize)
                                            , AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            mainContainerLayout.BackgroundColor = Color.White;

			// Add Logo
			var logoImage = new CachedImage()
            {
                WidthRequest = 136, HeightRequest = 180,
                Aspect = Aspect.AspectFit,
                Source = ThemeHelper.ImageResourceForImageName("splashscreen.png"),
                Margin = new Thickness(0, 0, 0, 0)
            };
            this.containerLayout.Children.Add(logoImage);

			// Add Description
			CustomLabel welcomeMessage_Content = new CustomLabel(ControlId.WelcomeMessage_Content, pageId);
			welcomeMessage_Content.HorizontalTextAlignment = TextAlignment.Center;
			welcomeMessage_Content.VerticalTextAlignment = TextAlignment.Center;

            // When the welcome text is hidden, an empty stack 100 high takes its place in the
            // layout.
            if (welcomeMessage_Content.IsVisible)
            {
                // Font size and both margins default to 20 each when their settings are absent or
                // unreadable.
                int fontSize = getIntValue(ControlId.WelcomeMessage_FontSize, pageId, 20);
                int fontMarginTop = getIntValue(ControlId.WelcomeMessage_MarginTop, pageId, 20);
                int fontMarginBottom = getIntValue(ControlId.WelcomeMessage_MarginBottom, pageId, 20);

                string tmpStr = welcomeMessage_Content.Text;
                welcomeMessage_Content.Text = tmpStr;
                welcomeMessage_Content.FontSize = fontSize;
                welcomeMessage_Content.Margin = new Thickness(0, fontMarginTop, 0, fontMarginBottom);
                this.containerLayout.Children.Add(welcomeMessage_Content);
            }
            else
            {
                CustomStackLayout stack = new CustomStackLayout();
                stack.HeightRequest = 100;
                this.containerLayout.Children.Add(stack);
            }

            // Only the theme named exactly "Lorretia" (case-sensitive Equals) gets 25-unit side
            // margins on the logo. A null theme name leaves the logo unchanged.
            string themeName = App.Instance.appConfig.ThemeName;
            if (themeName != null)
            {
                if (themeName.Equals("Lorretia"))
                {
                    logoImage.Margin = new Thickness(25, 0, 25, 0);
                }
            }
			CustomLabel tmpLogoImg = new CustomLabel(ControlId.LogoImg, pageId);
            if (tmpLogoImg != null)
            {
                // The logo's visibility follows the visibility of the label configured under
                // LogoImg.
                logoImage.IsVisible = tmpLogoImg.IsVisible;
            }
            
			// The order of these calls sets the top-to-bottom order of the buttons in the stack,
			// with the Apple button first when it is configured.
			createLoginWithAppleID_UI();
            createLoginWithExsitingAccount_UI();
            createSignUpToJoinTheClub_UI();

            createLoginOld_UI();
            createSignUpOld_UI();
            createContinueAsGuest_UI();
        }

        /// <summary>
        /// This button and the old sign-up button are removed again when their hyperlink label has
        /// no text, so they appear only when configured. The newer buttons are instead kept with
        /// their defaults.
        /// </summary>
        void createLoginOld_UI()
        {
            //// Add Sign in button
            CustomButton signInButton = new CustomButton(ControlId.SignInButton, PageId.LoginPage)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Text = "LOG IN WITH EXISTING ACCOUNT",
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3f)
            };
            signInButton.Clicked += async (object sender, EventArgs e) =>
            {
                // The async view-model handler runs inside TapManager's AllowOneAsync, while the
                // newer buttons use AllowOneShortDuration with synchronous handlers.
                await TapManager.GetInstance().AllowOneAsync(async () =>
                {
                    await viewModel.LoginHandlerAsync_V1();
                });
            };
            this.containerLayout.Children.Add(signInButton);

            CustomLabel signIn_HyperLink = new CustomLabel("Login_HyperLink", pageId);
            if ((signIn_HyperLink != null) && (!string.IsNullOrEmpty(signIn_HyperLink.Text)))
            {
                signInButton.IsVisible = signIn_HyperLink.IsVisible;
                signInButton.Text = signIn_HyperLink.Text;
            }
            else
            {
                this.containerLayout.Children.Remove(signInButton);
            }

        }
        void createSignUpOld_UI()
        {
            //// Add Sign up button
            CustomButton signUpButton = new CustomButton(ControlId.SignUpButton, PageId.LoginPage)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Text = "SIGN UP TO JOIN THE CLUB",
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3f)
            };
            signUpButton.Clicked += async (object sender, EventArgs e) =>
            {
                await TapManager.GetInstance().AllowOneAsync(async () =>
                {
                    await viewModel.SignUpHandlerAsync_V1();
                });
            };
            this.containerLayout.Children.Add(signUpButton);

            CustomLabel signUp_HyperLink = new CustomLabel("SignUp_HyperLink", pageId);
            if ((signUp_HyperLink != null) && (!string.IsNullOrEmpty(signUp_HyperLink.Text)))
            {
                signUpButton.IsVisible = signUp_HyperLink.IsVisible;
                signUpButton.Text = signUp_HyperLink.Text;
            }
            else
            {
                this.containerLayout.Children.Remove(signUpButton);
            }
        }
        void createContinueAsGuest_UI()
        {
            //// Add Continue As Guest label
            CustomLabel continueAsGuestLabel = new CustomLabel("Login_ContinueAsGuest", PageId.LoginPage)
            {
                FontSize = 12,
                BackgroundColor = Color.Transparent,
                HeightRequest = 40,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3),
                Text = "CONTINUE AS GUEST"
            };
            this.containerLayout.Children.Add(continueAsGuestLabel);

            TapGestureRecognizer continueAsGuestTapped = new TapGestureRecognizer();
            continueAsGuestTapped.Tapped += (object sender, EventArgs e) =>
            {
                TapManager.GetInstance().AllowOneShortDuration(() =>
                {
                    viewModel.ContinueAsGuestHandler();
                });
            };
            continueAsGuestLabel.GestureRecognizers.Add(continueAsGuestTapped);

            // If the hyperlink label has no text, the guest label stays visible with its default
            // text; it is never removed.
            CustomLabel continueAsGuest_HyperLink = new CustomLabel("ContinueAsGuest_HyperLink", pageId);
            if ((continueAsGuest_HyperLink != null) && (!string.IsNullOrEmpty(continueAsGuest_HyperLink.Text)))
            {
                continueAsGuestLabel.IsVisible = continueAsGuest_HyperLink.IsVisible;
                continueAsGuestLabel.Text = continueAsGuest_HyperLink.Text;
            }
        }

		/// <summary>
		/// The button is created under the SignInButton id, while its text and visibility come from
		/// the label under SignUpButton. With no text there, it keeps its defaults and stays shown.
		/// </summary>
		void createSignUpToJoinTheClub_UI()
		{
			//// Add Sign up to join the club button
			CustomButton signInButton = new CustomButton(ControlId.SignInButton, PageId.LoginPage)
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
                BorderColor = Color.FromHex("#666"),
                BorderWidth = 0.5,
                Text = "SIGN UP TO JOIN THE CLUB",
				CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3f)
			};
			signInButton.Clicked += (object sender, EventArgs e) =>
			{
				TapManager.GetInstance().AllowOneShortDuration(() =>
				{
				    viewModel.SignUpHandler();
				});
			};
			containerLayout.Children.Add(signInButton);

			CustomLabel signInButton_HyperLink = new CustomLabel(ControlId.SignUpButton, pageId);
			if ((signInButton_HyperLink != null) && (!string.IsNullOrEmpty(signInButton_HyperLink.Text)))
			{
				signInButton.IsVisible = signInButton_HyperLink.IsVisible;
				signInButton.Text = signInButton_HyperLink.Text;
			}
		}

		/// <summary>
		/// Follows the same pattern: created under SignInButton, labelled from the
		/// LogInWithExistingAccountButton entry, and kept with its defaults when that entry has no
		/// text.
		/// </summary>
		void createLoginWithExsitingAccount_UI()
		{
			//// Add Log in with existing account button
			CustomButton signUpButton = new CustomButton(ControlId.SignInButton, PageId.LoginPage)
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				Text = "LOG IN WITH EXISTING ACCOUNT",
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3f)
			};
			signUpButton.Clicked += (object sender, EventArgs e) =>
			{
				TapManager.GetInstance().AllowOneShortDuration(() =>
				{
					viewModel.LoginWithExistingAccountHandler();
				});
			};
			containerLayout.Children.Add(signUpButton);

			CustomLabel signUpButton_HyperLink = new CustomLabel(ControlId.LogInWithExistingAccountButton, pageId);
			if ((signUpButton_HyperLink != null) && (!string.IsNullOrEmpty(signUpButton_HyperLink.Text)))
			{
				signUpButton.IsVisible = signUpButton_HyperLink.IsVisible;
				signUpButton.Text = signUpButton_HyperLink.Text;
			}
		}

        void ILandingView.ShowAddAppleLinkDialog()
        {
			// Marshalled to the main thread, since showing a popup is UI work.
			Device.BeginInvokeOnMainThread(() =>
			{
				// Choosing sign-up passes the Apple token saved earlier in ids_token; choosing
				// cancel does nothing.
				ShowPopupMessage_V2(Message.AppleNotRegistered, async () =>
				{
					await App.Instance.ShowSignUpAsync(null, false, ids_token);

				}, () => {
				}, Message.SignUp, Message.Cancel);
			});
		}

        void createLoginWithAppleID_UI()
        {
            // The Apple button is added only when the config declares it for this page id;
            // otherwise nothing is added.
            if (!App.Instance.appConfig.IsControlExist(ControlId.SignInWithAppleButton, pageId)) return;
            CustomAppleButton signiInWithAppleButton = new CustomAppleButton(ControlId.SignInWithAppleButton, pageId, (s, e) =>
            {
                ShowPopup_SignInWithApple((string ids_token) =>
                {
                    // The token is saved before the view model is called, so
                    // ShowAddAppleLinkDialog can later pass the same token to sign-up.
                    this.ids_token = ids_token;
                    viewModel.LoginWithAppleID(ids_token);
                });
            });
            containerLayout.Children.Add(signiInWithAppleButton);
        }

        protected void BuildContentContainer()
        {
            // Set before BuildHeader reads it, so the header is not added under this layout.
            this.IsNewLayout = true;
			this.BindingContext = this;

			// A new layout object replaces any previous one on every build, so each rebuild starts
			// from an empty container.
			this.mainContainerLayout = new CustomAbsoluteLayout(ControlId.Login_Layout, PageId.LoginPage)
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			// The header comes first, then the body, since both add to the layout just created.
			this.BuildHeader();

			this.BuildUI_WithNoHeaderLayout();
		}

		public void ShowWebView(string url, string title = null)
		{
		}

		public void SetBorder(View view)
		{
		}

		public void UpdateTabBarLayout()
		{
		}

		public void UpdateUI_NumberUnreadMsg()
		{
		}
    }
}
