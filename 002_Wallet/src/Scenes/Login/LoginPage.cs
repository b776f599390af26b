/*
 * Builds the sign-in screen entirely in code and forwards user actions (sign in, Facebook, Apple,
 * forgot password, sign up, guest) to the view model, which reads credentials back through the
 * ILoginView members. BuildContentContainer picks one of two layouts from IsNewLayout: a header
 * layout with a scroll view and a footer, or a bottom-anchored layout whose sign-in button is
 * enabled only when both fields hold text. Most controls are created with a control id plus
 * pageId, and several labels are built only to read their configured Text or IsVisible. The view
 * model reports outcomes back through ShowLoginError, HideLoginError and the link dialogs, which
 * branch on the same IsNewLayout flag.
 */
using System;
using System.Linq;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Wallet.Helpers;
using Wallet.Models.Settings;
using Wallet.Utils;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using Wallet.Views.ViewCells;
using Wallet.Helpers;


namespace Wallet.Scenes.Login
{
	/// <summary>
	/// The page is its own MVVM view: GetMvvmView returns this, so the view model talks to it only
	/// through ILoginView.
	/// </summary>
	public class LoginPage : BaseContentPage<ILoginView, LoginViewModel>, ILoginView
	{
        /// <summary>
        /// Always created by BuildHeader, but added to the main layout only in the header layout;
        /// OnBackButtonPressed relies on it being non-null.
        /// </summary>
        SimpleHeader header;

		public static bool ShouldBePushed = false;
        /// <summary>
        /// Passed with every control id on this page, so the same id can be configured separately
        /// per page.
        /// </summary>
        protected override string pageId => "LoginPage";

        /// <summary>
        /// Set only when the user picks the link-account choice in ShowAddLinkDialog, and read back
        /// through ILoginView.FacebookToken.
        /// </summary>
        string facebookToken;


        public bool IsLoginFacebook { get; private set; }

        public string FacebookToken
        {
            get
            {
                return facebookToken;
            }
            set
            {
                facebookToken = value;
            }
        }

        /// <summary>
        /// Hidden until ShowLoginError runs in the header layout; it and loginErrorLabel exist only
        /// in that layout.
        /// </summary>
        CustomStackLayout errorLayout;
        CustomLabel loginErrorLabel;

        /// <summary>
        /// Returning true consumes the hardware back press, so the header's BackCommand decides
        /// what happens; if that command is null the press is still consumed and nothing happens.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            
            header.BackCommand?.Execute(null);
            return true;
        }

        CustomEntryEx passwordEntry;
        CustomEntryEx usernamelEntry;
        CustomButton fbSignInButton;
        CustomButton signInButton;
        /// <summary>
        /// Built only by the header layout; LoginPage_SizeChanged checks it for null because the
        /// handler may run before or without it.
        /// </summary>
        ScrollView scroll;
        CustomStackLayout containerLayout;
        CustomLabel lbInvalidEmailOrPass;
        CustomLabel lbLoginBtn;
        /// <summary>
        /// Never added to the screen; it is built from the same id as lbLoginBtn so its configured
        /// TextColor and DeselectedTextColor can be copied onto lbLoginBtn when the button is
        /// enabled or disabled.
        /// </summary>
        CustomLabel lbTempLoginBtn;
        /// <summary>
        /// Written by BuildUI_WithHeaderLayout and read by BuildFooterGroup to cancel the
        /// container's side padding, so it must be set before the footer is built.
        /// </summary>
        int hPadding;

        public override void BuildMainContainer()
        {
            // Cleared so that BuildContentContainer always starts from a fresh main layout instead
            // of adding children to an old one.
            mainContainerLayout = null;
            BuildContentContainer();
        }

        public override ILoginView GetMvvmView()
        {
            return this;
        }

        /// <summary>
        /// The error strip is built hidden and is shown only by ShowLoginError; the icon and
        /// message sit side by side because the strip is horizontal.
        /// </summary>
        private void BuildErrorLayout(CustomStackLayout containerLayout)
        {
            var imgNotify = new CustomImage("Icon_Notication", pageId)
            {
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 16, WidthRequest = 16,
                Margin = new Thickness(10, 0, 0, 0)
            };

            loginErrorLabel = new CustomLabel("Label_Notication_Login", pageId)
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            errorLayout = new CustomStackLayout("Layout_Error_Background", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0, 10),
                Margin = new Thickness(0, 10, 0, 0),
                IsVisible = false,
                Orientation = StackOrientation.Horizontal
            };
            errorLayout.Children.Add(imgNotify);
            errorLayout.Children.Add(loginErrorLabel);

            // Important Fix for Width shrink when iPad switch between SplitView and FullView >>> (must be last line)
            errorLayout.FixWidthAndroidUI();

            containerLayout.Children.Add(errorLayout);
        }

        private void BuildHeader()
        {
            // This label is created only to read its IsVisible, which tells the header whether to
            // show a back icon.
            CustomLabel lbBackIcon = new CustomLabel("BackIconDisplay", pageId);

            header = new SimpleHeader("Header", pageId, null, lbBackIcon.IsVisible);

            // In the new layout the header object still exists for the back button, but it takes
            // no space on screen.
            if (!IsNewLayout)
            {
                mainContainerLayout.Children.Add(header,
                                     new Rectangle(
                                        0,
                                        0,
                                        1,
                                        SimpleHeader.FixedHeight
                                     ),
                                     AbsoluteLayoutFlags.WidthProportional);
            }
        }

        /// <summary>
        /// Returns the configured control text as an int, or defaultVal when the control is not
        /// configured, its text is empty, or parsing throws; for example "45" gives 45 while "abc"
        /// or an absent control gives defaultVal.
        /// </summary>
        private int GetIntegerValueFromConfig(string controlID, int defaultVal)
        {
            if(!App.Instance.appConfig.IsControlExist(controlID, pageId))
            {
                return defaultVal;
            }

            try 
            {
                var label = new CustomLabel(controlID, pageId);
                if (!String.IsNullOrEmpty(label.Text)) 
                {
                    return Int32.Parse(label.Text);
                }
            }
            catch (Exception ex)
            {
            }
            return defaultVal;
        }

        /// <summary>
        /// Same pattern as GetIntegerValueFromConfig, but parses the text as a hex color, so
        /// "#FF0000" yields red and any text Color.FromHex rejects falls back to defaultVal.
        /// </summary>
        private Color GetColorValueFromConfig(string controlID, Color defaultVal)
        {
            if(!App.Instance.appConfig.IsControlExist(controlID, pageId))
            {
                return defaultVal;
            }

            try
            {
                var label = new CustomLabel(controlID, pageId);
                if (!String.IsNullOrEmpty(label.Text)) 
                {
                    return Color.FromHex(label.Text);
                }
            }
            catch (Exception ex)
            {
            }
            return defaultVal;
        }

        /// <summary>
        /// Header layout: an optional full-size background image, then a scroll view that starts
        /// just below the header and holds the logo, error strip, credential fields, the sign-in,
        /// Facebook and Apple buttons, optional configured text and a footer.
        /// </summary>
        private void BuildUI_WithHeaderLayout()
        {
            CachedImage cachedImage;
            CustomLabel bgNameLabel;

            // (Optional) Background Image
            if(MobileSetting.Instance.LoginScreenBackgroundURL != null)
            {
                // The image starts at the header's height with proportional size 1 by 1, so it
                // covers the area below the header and lies behind the scroll view added later.
                var bgImg = new CachedImage()
                {
                    Aspect = Aspect.Fill,                    
                    Source = MobileSetting.Instance.LoginScreenBackgroundURL
                };
                mainContainerLayout.Children.Add(bgImg,
                     new Rectangle(
                        0,
                        SimpleHeader.FixedHeight,
                        1,
                        1
                     ),
                     AbsoluteLayoutFlags.SizeProportional);
            }

            // Content Screen
			scroll = new ScrollView()
			{				
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
			};

            // Narrow screens get less side padding: a width of 360 is below 375 and gives 5, while
            // 375 or wider keeps 30.
            hPadding = 30;
            // Customize Screen on Emulator: 360, 640
            if(App.ScreenWidth < 375)
            {
                hPadding = 5;
            }

			// Bottom padding adds the device safe area to 30 so the footer stays clear of the
			// bottom inset.
			containerLayout = new CustomStackLayout("BoardingPageContainer", pageId)
			{				
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
                Padding = new Thickness(hPadding, 10, hPadding, App.SafeAreaBottom + 30)
			};

            // Copies the container's configured background onto the header so the two read as one
            // surface; the container must be built first.
            header.BackgroundColor = containerLayout.BackgroundColor;

            bgNameLabel = new CustomLabel("Login_Logo_Boarding", pageId);
            cachedImage = new CachedImage { HeightRequest = 90, WidthRequest = 90, Aspect = Aspect.AspectFit,  Margin = new Thickness(0, 0, 0, 0) };
            // With no configured logo text the image keeps no source, and its visibility still
            // follows the config label.
            if (!string.IsNullOrEmpty(bgNameLabel.Text))
            {
                cachedImage.Source = bgNameLabel.Text;
            }
            cachedImage.IsVisible = bgNameLabel.IsVisible;
            containerLayout.Children.Add(cachedImage);
            // The order of these calls is the top-to-bottom order on screen: logo, error strip,
            // credential fields, then buttons.
            BuildErrorLayout(containerLayout);

            BuildSignInGroup(containerLayout);


            signInButton = new CustomButton("Boarding_SignInButton", pageId);
            signInButton.Clicked += async (s, e) =>
            {
                await viewModel.LoginButtonHandleAsync_Clicked(s, e);
            };
            containerLayout.Children.Add(signInButton);

            fbSignInButton = new CustomButton("Boarding_FbSignInButton", pageId);
            fbSignInButton.Clicked += async (s, e) =>
            {
                await viewModel.FbSignInButtonAsync_Clicked(s, e);
            };
            containerLayout.Children.Add(fbSignInButton);
            // Sign in with Apple button
            var signInAppleButton = new CustomAppleButton("Boarding_AppleSignInButton", pageId, (s, e) =>
            {
                ShowPopup_SignInWithApple((ids_token) =>
                {
                    this.ids_token = ids_token; 
                    viewModel.LoginWithAppleID(ids_token);
                });
            });
            containerLayout.Children.Add(signInAppleButton);

            // - Underneath Text for Sign-in Button
            var lbTextUnderSignInbtn = new CustomLabel("TextUnderSignInBtn_Content", pageId)
            {
                Margin = new Thickness(0, GetIntegerValueFromConfig("TextUnderSignInBtn_MarginTop", 30), 0, 0)
            };
            containerLayout.Children.Add(lbTextUnderSignInbtn);
            // The label is added even when its control is not configured, but is then hidden, so
            // it takes no space.
            if(!App.Instance.appConfig.IsControlExist("TextUnderSignInBtn_Content", pageId))
            {
                lbTextUnderSignInbtn.IsVisible = false;
            }
            // A configured size of 0 or less, or a missing one, keeps the label's own font size.
            var fontSize_TextUnderSignInbtn = GetIntegerValueFromConfig("TextUnderSignInBtn_FontSize", 0);
            if(fontSize_TextUnderSignInbtn > 0)
            {
                lbTextUnderSignInbtn.FontSize = fontSize_TextUnderSignInbtn;
            }
            // The label's current color is the default, so the color changes only when a different
            // valid hex value is configured.
            var textColor_TextUnderSignInbtn = GetColorValueFromConfig("TextUnderSignInBtn_TextColor", lbTextUnderSignInbtn.TextColor);
            if(lbTextUnderSignInbtn.TextColor != textColor_TextUnderSignInbtn)
            {
                lbTextUnderSignInbtn.TextColor = textColor_TextUnderSignInbtn;
            }

            // Forcing the footer part to stick to the bottom
            // Part of UI : Text <Continue as guest> and Text <SignUp>
            containerLayout.Children.Add(new BoxView()
            {
                HeightRequest = 1, Color = Color.Transparent,
                VerticalOptions = LayoutOptions.StartAndExpand
            });

            BuildFooterGroup(containerLayout);


            scroll.Content = containerLayout;
            // The height is AutoSize here and is replaced by LoginPage_SizeChanged, which sizes
            // the scroll view to the space below the header.
            mainContainerLayout.Children.Add(scroll,
                 new Rectangle(
                    0,
                    SimpleHeader.FixedHeight,
                    1,
                    AbsoluteLayout.AutoSize
                    ),
                 AbsoluteLayoutFlags.WidthProportional
            );

            this.SizeChanged += LoginPage_SizeChanged;
        }

        /// <summary>
        /// Layout without a header: a single container pinned to the bottom of the screen holds the
        /// logo, the credential fields, a sign-in button that starts disabled, a forgot-password
        /// link and a continue-as-guest button.
        /// </summary>
        private void BuildUI_WithNoHeaderLayout()
        {
            // Content Screen
            int hPadding = 30;
            // Customize Screen on Emulator: 360, 640
            if (App.ScreenWidth < 375)
            {
                hPadding = 5;
            }

            containerLayout = new CustomStackLayout("BoardingPageContainer", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(hPadding, 0, hPadding, 10),
                Spacing = 0
            };
                
            // Y of 1 with PositionProportional anchors the container to the bottom edge, and
            // AutoSize lets it grow upward with its content.
            this.mainContainerLayout.Children.Add(containerLayout, 
                new Rectangle(
                    0,
                    1,
                    1,
                    AbsoluteLayout.AutoSize
                    ),
                 AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional
            );

            // Set background color for the new layout
            mainContainerLayout.BackgroundColor = containerLayout.BackgroundColor;

            CustomLabel bgNameLabel = new CustomLabel("Login_Logo_Boarding", pageId);
			// The 600 top margin pushes the logo, and everything after it, down inside the
			// container.
			CachedImage cachedImage = new CachedImage { Aspect = Aspect.AspectFit, Margin = new Thickness(15, 600, 15, 40) };
            cachedImage.WidthRequest = 138;
            cachedImage.HeightRequest = 180;

            if (!string.IsNullOrEmpty(bgNameLabel.Text))
            {
                cachedImage.Source = bgNameLabel.Text;
            }
            else
            {
				// Unlike the header layout, a missing logo text falls back to the splash screen
				// image.
				cachedImage.Source = ThemeHelper.ImageResourceForImageName("splashscreen.png");
            }

            cachedImage.IsVisible = bgNameLabel.IsVisible;
            containerLayout.Children.Add(cachedImage);

            BuildSignInGroup_NoHeader(containerLayout);

            // The button and its text label are stacked in this 46-high absolute layout so the
            // label can be drawn centered over the button.
            AbsoluteLayout btnLayout = new AbsoluteLayout() { 
                HorizontalOptions = LayoutOptions.Center, 
                VerticalOptions = LayoutOptions.Center, 
                Margin = new Thickness(10, 20, 10, 5) , 
                HeightRequest = 46 
            };
            containerLayout.Children.Add(btnLayout);

            signInButton = new CustomButton("SignInButton", pageId)
            {
                HorizontalOptions = LayoutOptions.Center, 
                VerticalOptions = LayoutOptions.Center
            };
            signInButton.Clicked += async (s, e) =>
            {
                // A TabIndex of -1 is the disabled marker set by DisableLogInButton, so taps are
                // ignored until both fields have text.
                if(signInButton.TabIndex == -1)
                    return;
                await viewModel.LoginButtonHandleAsync_Clicked(s, e);
            };
            btnLayout.Children.Add(signInButton,
                                     new Rectangle(
                                        0.5,
                                        0.5,
                                        1,
                                        46),
                                     AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            // Remove label in SignInButton
            var tempBtnTxt = signInButton.Text;
            // The button's configured text is moved onto lbLoginBtn and cleared from the button,
            // leaving the label as the visible caption.
            signInButton.Text = "";

            lbTempLoginBtn = new CustomLabel("LoginBtn_label", pageId);

            lbLoginBtn = new CustomLabel("LoginBtn_label", pageId)
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 12,
                FontAttributes = FontAttributes.Bold,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1)
            };
            // Set after construction so the moved button text replaces whatever the LoginBtn_label
            // control supplies.
            lbLoginBtn.Text = tempBtnTxt;

            btnLayout.Children.Add(lbLoginBtn,
                                     new Rectangle(
                                        0.5,
                                        0.5,
                                        AbsoluteLayout.AutoSize,
                                        46),
                                     AbsoluteLayoutFlags.PositionProportional);


            StackLayout stackLb = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                Spacing = 10,
                Margin = new Thickness(0, 10, 0, 0)
            };
            containerLayout.Children.Add(stackLb);


            CustomLabel lbNotLogin = new CustomLabel("NotLogin_label", pageId);
            stackLb.Children.Add(lbNotLogin);
            CustomLabel lbforgotBtn = new CustomLabel("Login_RetreivePass", pageId)
            {
                FontSize = 12,
                TextDecorations = TextDecorations.Underline,
                BackgroundColor = Color.Transparent,
                HeightRequest = 40,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1),
                Text = "FORGOT PASSWORD?"
            };
            stackLb.Children.Add(lbforgotBtn);
            // One recognizer is attached to both the stack and the link label, so a tap anywhere
            // in the stack, including the NotLogin text, opens the forgot-password flow; the call
            // goes through TapManager's AllowOneAsync.
            TapGestureRecognizer forgotTapGesture = new TapGestureRecognizer();
            forgotTapGesture.Tapped += async (s, e) =>
            {
                await TapManager.GetInstance().AllowOneAsync(async () =>
                {
                    await viewModel.ForgotPasswordClickedAsync();
                });
            };
            stackLb.GestureRecognizers.Add(forgotTapGesture);
            lbforgotBtn.GestureRecognizers.Add(forgotTapGesture);

            // Called only after signInButton, lbLoginBtn and lbTempLoginBtn all exist, because
            // DisableLogInButton touches all three.
            DisableLogInButton();

            // - Continue as guest
            var btnGuest = new CustomButton("SignInButton", pageId)
            {
                HorizontalOptions = LayoutOptions.Center, 
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.White,
                TextColor = Color.Black,
                BorderColor = Color.FromHex("#666"),
                BorderWidth = 0.5,
                Margin = new Thickness(10, 0, 10, 20),
                FontSize = 12
            };
            containerLayout.Children.Add(btnGuest);
            btnGuest.Clicked += async (s, e) =>
            {
                // A config flag chooses where the guest goes: the logged-out home when the
                // boarding page may be hidden on first open, otherwise the welcome page.
                if(App.Instance.appConfig.AllowHidingBoardingPageOnFirstAppOpen)
                {
                    await App.Instance.ShowHomeLoggedOutAsync();
                }
                else
                {
                    await App.Instance.ShowWelcomePageAsync();
                }
            };
            CustomLabel lbGuest = new CustomLabel("Login_ContinueAsGuest", pageId);
            // With no configured text the button keeps a built-in caption and its default
            // visibility; otherwise the configured text is upper-cased and the config label's
            // visibility is copied.
            if (string.IsNullOrEmpty(lbGuest.Text))
            {
                btnGuest.Text = "CONTINUE AS GUEST";
            }
            else
            {
                btnGuest.IsVisible = lbGuest.IsVisible;
                btnGuest.Text = lbGuest.Text.ToUpper();
            }
        }

        /// <summary>
        /// Rebuilds the whole page: creates the main absolute layout, builds the header, then one
        /// of the two layouts; BuildHeader must run first because both layouts use header or
        /// mainContainerLayout.
        /// </summary>
        protected void BuildContentContainer()
        {           
            // The page binds to itself, so bindings inside the page resolve against the page
            // rather than the view model.
            this.BindingContext = this;

            // main container
            mainContainerLayout = new CustomAbsoluteLayout("Login_Layout", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            this.BuildHeader();

            if(!IsNewLayout)
            {
                this.BuildUI_WithHeaderLayout();
            }
            else
            {
                this.BuildUI_WithNoHeaderLayout();
            }
        }

        /// <summary>
        /// Marks the button disabled by setting TabIndex to -1, which its Clicked handler checks,
        /// and greys it and the caption label; only Android also clears the button text and sets
        /// IsEnabled false.
        /// </summary>
        private void DisableLogInButton()
        {
            signInButton.TabIndex = -1;
            signInButton.BackgroundColor = Color.FromHex("#e3e3e3");
            signInButton.TextColor = Color.FromHex("#ffffff");
            lbLoginBtn.TextColor = lbTempLoginBtn.DeselectedTextColor;
			if (Device.RuntimePlatform == "Android")
			{
				signInButton.Text = "";
				signInButton.IsEnabled = false;
			}
        }

        /// <summary>
        /// Reverses DisableLogInButton: TabIndex 0 lets clicks through, the caption color comes
        /// back from lbTempLoginBtn, and on Android the caption text, color and font are copied
        /// back onto the button because Disable cleared its text.
        /// </summary>
        private void EnableLogInButton()
        {
            signInButton.TabIndex = 0;
            signInButton.BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000"));
            signInButton.IsEnabled = true;
            signInButton.Opacity = 1;
            lbLoginBtn.TextColor = lbTempLoginBtn.TextColor;
            lbLoginBtn.Opacity = 1;
            if (Device.RuntimePlatform == "Android")
            {
                signInButton.Text = lbLoginBtn.Text;
                signInButton.Text = lbLoginBtn.Text;
                signInButton.TextColor = lbLoginBtn.TextColor;
                signInButton.FontFamily = lbLoginBtn.FontFamily;
            }
        }

		private void LoginPage_SizeChanged(object sender, EventArgs e)
		{
			// Sizes the scroll view to the page height minus the header; for a page 800 high and a
			// header 60 high the scroll view asks for 740.
			var scrollHFix = this.Height - SimpleHeader.FixedHeight;
			if(scroll != null)
			scroll.HeightRequest = scrollHFix;
		}

        /// <summary>
        /// Makes an underlined label that acts as a link: a tap runs cmd through a
        /// TapGestureRecognizer.
        /// </summary>
        Label CreateButton(string id, Command cmd)
        {
            var lb = new CustomLabel(id, pageId)
            {
                VerticalOptions = LayoutOptions.Center,
                TextDecorations = TextDecorations.Underline
            };

            var tapGesture = new TapGestureRecognizer { Command = cmd };
            lb.GestureRecognizers.Add(tapGesture);

            return lb;
        }

        /// <summary>
        /// Unlike GetIntegerValueFromConfig this does not check that the control exists; a missing
        /// or non-numeric text makes int.Parse throw and defVal is returned.
        /// </summary>
        int GetIntegerValue(string controlID, int defVal = 0)
        {
            int value = defVal;
            try
            {
                value = int.Parse(new CustomLabel(controlID, pageId).Text);
            }
            catch (Exception ex)
            {
            }
            return value;
        }

        /// <summary>
        /// Maps a configured number to a horizontal option: 0 gives Start, 1 Center, 2 End; any
        /// other value, including the -1 used when the control is absent, keeps layoutOption.
        /// </summary>
        LayoutOptions GetLayoutOption(string controlID, LayoutOptions layoutOption)
        {
            LayoutOptions ans = layoutOption;
            try
            {
                int value = GetIntegerValue(controlID, -1);
                switch (value)
                {
                    case 0:
                        ans = LayoutOptions.Start;
                        break;
                    case 1:
                        ans = LayoutOptions.Center;
                        break;
                    case 2:
                        ans = LayoutOptions.End;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                
            }
            return ans;
        }
        /// <summary>
        /// Builds the footer row with a register link and a guest link; both stack layouts fill the
        /// whole group and overlap, and each one's configured alignment puts its link on the left,
        /// center or right.
        /// </summary>
        private void BuildFooterGroup(CustomStackLayout containerLayout)
        {
            var signUpGroup = new CustomAbsoluteLayout(null, null)
            {
                VerticalOptions = LayoutOptions.Center, 
                Margin = new Thickness(-hPadding, 0, -hPadding, 0),
                HeightRequest = 40
            };
            containerLayout.Children.Add(signUpGroup);

            var signUpStackLayout = new CustomStackLayout(null, null) 
            { 
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = GetLayoutOption("RegisterButton_Alignment", LayoutOptions.Start)
            };
            signUpGroup.Children.Add(signUpStackLayout, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            var signUpLabel = CreateButton("Boarding_RegisterButton", new Command(async (obj) =>
            {
                await viewModel.SignUpButtonAsync_Clicked(null, null);
            }));
            // Default margins inset the register link 30 from the left and the guest link 30 from
            // the right.
            signUpLabel.Margin = new Thickness(GetIntegerValue("RegisterButton_MarginLeft", 30), 0, GetIntegerValue("RegisterButton_MarginRight", 0), 0);
            signUpStackLayout.Children.Add(signUpLabel);

            var guestStackLayout = new CustomStackLayout(null, null) 
            { 
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = GetLayoutOption("GuestButton_Alignment", LayoutOptions.End)
            };
            signUpGroup.Children.Add(guestStackLayout, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            var guestLabel = CreateButton("Boarding_GuestButton", new Command(async (obj) =>
            {
                await viewModel.GuestButtonAsync_Clicked(null, null);
            }));
            guestLabel.Margin = new Thickness(GetIntegerValue("GuestButton_MarginLeft"), 0, GetIntegerValue("GuestButton_MarginRight", 30), 0);
            guestStackLayout.Children.Add(guestLabel);
        }

        /// <summary>
        /// Builds the email and password fields for the header layout and wires both fields'
        /// TextChanged to Entry_TextChanged; usernamelEntry and passwordEntry are assigned through
        /// the out parameters.
        /// </summary>
        private void BuildSignInGroup(CustomStackLayout containerLayout)
        {
            var signInGroup = new CustomStackLayout("Boarding_SignInGroup", pageId);

            View entryCell;
            // username
            entryCell = UserEntryCell.BuildEntryLayout(out usernamelEntry, 
                                      out _, 
                                      "Boarding_Email", 
                                      "", 
                                      true, 
                                      pageId, 
                                      Keyboard.Email, 
                                      false, 
                                      null, 
                                      false, 
                                      false, 
                                      false);
            signInGroup.Children.Add(entryCell);

            // password
            // Optional Changed Password from Blank to : Password
            string nameID_Password = "Boarding_Password";
            // ClassicalStyle selects a different password control id, so that style can configure
            // the password field separately.
            if (App.Instance.appConfig.ClassicalStyle)
            {
                nameID_Password = "Boarding_Password1";
            }

            // Built only to read IsVisible, which decides whether the password field shows its
            // info icon.
            var showPasswordInfoLabel = new CustomLabel("ShowIconInfo", pageId);

            // password
            entryCell = UserEntryCell.BuildEntryLayout(out passwordEntry, 
            	                      out _, 
            	                      nameID_Password, 
            	                      "", 
            	                      true, 
            	                      pageId, 
            	                      Keyboard.Default, 
            	                      true, 
                                      new Command((obj) => ShowPopupMessage(Message.PasswordCriteria, null, null, "", "", null)),
                                      true,
                                      true,
                                      showPasswordInfoLabel.IsVisible);
            signInGroup.Children.Add(entryCell);

            if (!IsNewLayout)
            {

                // forgot password?
                var forgotPasswordLabel = new CustomLabel("Login_Forgot", pageId)
                {
                    HorizontalTextAlignment = TextAlignment.End
                };
                TapGestureRecognizer forgotTapGesture = new TapGestureRecognizer();
                // Forgot-password taps go through TapManager's AllowOneAsync before asking the
                // view model to open the flow.
                forgotTapGesture.Tapped += async (s, e) =>
                {
                    await TapManager.GetInstance().AllowOneAsync(async () =>
                    {
                        await viewModel.ForgotPasswordClickedAsync();
                    });
                };
                forgotPasswordLabel.GestureRecognizers.Add(forgotTapGesture);
                signInGroup.Children.Add(forgotPasswordLabel);
            }
            else
            {
                // Only this branch creates lbInvalidEmailOrPass, which ShowLoginError writes to in
                // the new layout.
                lbInvalidEmailOrPass = new CustomLabel("Login_Invalid_EmailOrPass", pageId)
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    Text = "Invalid email / password ( DEMO )",
                    IsVisible = false
                };
                signInGroup.Children.Add(lbInvalidEmailOrPass);
            }

            containerLayout.Children.Add(signInGroup);
            // Handlers are attached after both entries exist, because Entry_TextChanged reads
            // both.
            usernamelEntry.TextChanged += Entry_TextChanged;
            passwordEntry.TextChanged += Entry_TextChanged;
        }


        /// <summary>
        /// Slides the page content up by a third of the content height over 250 ms so the focused
        /// field stays above the keyboard; with a content height of 900 the content moves to y =
        /// -300.
        /// </summary>
        void InputFocused()
		{
			var offsetY = (-App.ContentHeight / 3);
			Content.LayoutTo(
				new Rectangle(
					0,
					offsetY,
					Content.Bounds.Width,
					Content.Bounds.Height
				),
				250,
				Easing.CubicIn
			);
		}

		/// <summary>
		/// Slides the content back to y = 0 with the same 250 ms duration, undoing InputFocused.
		/// </summary>
		void InputUnfocused()
		{
			Content.LayoutTo(
				new Rectangle(
					0,
					0,
					Content.Bounds.Width,
					Content.Bounds.Height
				),
				250,
				Easing.CubicOut
			);
		}

        /// <summary>
        /// New-layout version of BuildSignInGroup: uses the entry builder with fixed "Email" and
        /// "Password" strings, styles the inline error label, and also hooks focus changes so the
        /// content slides up while a field is focused.
        /// </summary>
        private void BuildSignInGroup_NoHeader(CustomStackLayout containerLayout)
        {
            var signInGroup = new CustomStackLayout("Boarding_SignInGroup", pageId);

            View entryCell;
            // username
            entryCell = UserEntryCell.BuildEntryLayout_NoConfgi(out usernamelEntry, 
                                  out _, 
                                  "Boarding_Email", 
                                  "Email", 
                                  true, 
                                  pageId, 
                                  Keyboard.Email, 
                                  false, 
                                  null, 
                                  false, 
                                  true, 
                                  false);
            signInGroup.Children.Add(entryCell);

            // password
            // Optional Changed Password from Blank to : Password
            string nameID_Password = "Boarding_Password";

            var showPasswordInfoLabel = new CustomLabel("ShowIconInfo", pageId);

            // password
            entryCell = UserEntryCell.BuildEntryLayout_NoConfgi(out passwordEntry, 
                                  out _, 
                                  nameID_Password, 
                                  "Password", 
                                  true, 
                                  pageId, 
                                  Keyboard.Default, 
                                  true, 
                                  new Command((obj) => ShowPopupMessage(Message.PasswordCriteria, null, null, "", "", null)),
                                  true,
                                  true,
                                  showPasswordInfoLabel.IsVisible);
            signInGroup.Children.Add(entryCell);

            
            if (!IsNewLayout)
            {
                // forgot password?
                var forgotPasswordLabel = new CustomLabel("Login_Forgot", pageId)
                {
                    HorizontalTextAlignment = TextAlignment.End
                };
                TapGestureRecognizer forgotTapGesture = new TapGestureRecognizer();
                forgotTapGesture.Tapped += async (s, e) =>
                {
                    await TapManager.GetInstance().AllowOneAsync(async () =>
                    {
                        await viewModel.ForgotPasswordClickedAsync();
                    });
                };
                forgotPasswordLabel.GestureRecognizers.Add(forgotTapGesture);
                signInGroup.Children.Add(forgotPasswordLabel);
            }
            else
            {
                // Hidden at first; ShowLoginError replaces its text and shows it under the
                // password field.
                lbInvalidEmailOrPass = new CustomLabel("Login_Invalid_EmailOrPass", pageId)
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    Text = "Invalid email / password ( DEMO )",
                    IsVisible = false,
                    FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTBookOblique"),
                    FontSize = 11,
                    Margin = new Thickness(0, 3, 0, 0),
                    TextColor = Color.FromHex("#e74c3c")
                };
                signInGroup.Children.Add(lbInvalidEmailOrPass);
            }

            containerLayout.Children.Add(signInGroup);
            usernamelEntry.TextChanged += Entry_TextChanged;
            passwordEntry.TextChanged += Entry_TextChanged;

			// Both fields share the same handlers, so moving focus from one field to the other
			// runs InputUnfocused and InputFocused in turn.
			usernamelEntry.InputFocused = InputFocused;
			passwordEntry.InputFocused = InputFocused;

			usernamelEntry.InputUnFocused = InputUnfocused;
			passwordEntry.InputUnFocused = InputUnfocused;
        }

        /// <summary>
        /// Enables the sign-in button only when both fields hold text, as judged by
        /// WalletExtension.IsNullOrEmpty, and disables it otherwise; the header layout returns
        /// early because its button has no disabled state and lbLoginBtn does not exist there.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!IsNewLayout)
            {
                return;
            }

            if(!WalletExtension.IsNullOrEmpty(usernamelEntry.Text) && !WalletExtension.IsNullOrEmpty(passwordEntry.Text))
            {
                EnableLogInButton();
            }
            else
            {
                DisableLogInButton();
            }
        }

        /// <summary>
        /// Only the header layout's error strip is cleared; in the new layout the inline error
        /// label stays as it is.
        /// </summary>
        void ILoginView.HideLoginError()
        {
            if(!IsNewLayout)
            {
                loginErrorLabel.Text = "";
                errorLayout.IsVisible = false;
            }
        }

        /// <summary>
        /// Offers sign-up when the Apple account is not registered, passing the ids_token stored by
        /// the Apple button's callback; marshalled to the main thread because the view model may
        /// call it from any thread.
        /// </summary>
        void ILoginView.ShowAddAppleLinkDialog()
		{
            Device.BeginInvokeOnMainThread(() =>
			{
                ShowPopupMessage_V2(Message.AppleNotRegistered, async () =>
				{
					await App.Instance.ShowSignUpAsync(null, false, this.ids_token);
				}, () =>
				{
					
				}, Message.SignUp, Message.Cancel, null, true);
			});
		}

		/// <summary>
		/// Shows the Facebook-not-registered choice on the main thread: linking keeps the token,
		/// relabels the sign-in button and hides the Facebook button, while the sign-up choice asks
		/// the view model for the Facebook profile.
		/// </summary>
		public void ShowAddLinkDialog(string accessToken)
        {

            Device.BeginInvokeOnMainThread(() => {
                ShowPopupMessage(Message.FbNotRegistered, () =>
                {
                    // The token is kept so the view model can read it back through
                    // ILoginView.FacebookToken when the user next taps sign in.
                    FacebookToken = accessToken;
                    this.signInButton.Text = Message.LinkAccount;
                    this.fbSignInButton.IsVisible = false;
                }, async () =>
                  {
                      
                      await viewModel.GetFacebookProfileAsync(accessToken);
                  }, Message.LinkAccount, Message.SignUp, null);

            });
        }

        /// <summary>
        /// Both fields always get their error underline; the message goes to the error strip in the
        /// header layout or to the inline label in the new layout.
        /// </summary>
        void ILoginView.ShowLoginError(string error)
        {
			usernamelEntry.IsShowLineError = true;
			passwordEntry.IsShowLineError = true;

            if(!IsNewLayout)
            {
                loginErrorLabel.Text = error;
                errorLayout.IsVisible = true;
            }
            else
            {
                lbInvalidEmailOrPass.Text = error;
                lbInvalidEmailOrPass.IsVisible = true;
            }
        }

        #region -=IMASTERVIEW IMPLEMENTATION=- : Unimplemented methods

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

        #endregion

        #region -=ILOGINVIEW IMPLEMENTATION=-

        /// <summary>
        /// Read by the view model at login time; the value is the entry's current text.
        /// </summary>
        string ILoginView.Password
        {
            get
            {
                return this.passwordEntry.Text;
            }
        }

        string ILoginView.Username
        {
            get
            {
                return this.usernamelEntry.Text;
            }
        }

        /// <summary>
        /// Exposes the token stored by the link-account choice in ShowAddLinkDialog.
        /// </summary>
        string ILoginView.FacebookToken
        {
            get
            {
                return this.FacebookToken;
            }
        }
		#endregion

        /// <summary>
        /// Written by the Apple sign-in callback before LoginWithAppleID runs and read by
        /// ShowAddAppleLinkDialog; it starts empty.
        /// </summary>
        private string ids_token = "";
	}
}
