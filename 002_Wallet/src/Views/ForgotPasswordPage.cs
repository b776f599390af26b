/*
 * Builds a password-reset screen that takes an email address, checks it locally, and submits it
 * through the view model inside a reCAPTCHA wrapper. BuildMainContainer runs
 * BuildContentContainer, which picks one of two layouts from IsNewLayout. The older layout uses a
 * header and an error banner, and the newer one has no header and shows an inline error label. In
 * both, the submit button starts disabled and Entry_TextChanged enables it as the entry gains
 * text. The view model then drives the page through the IForgotPasswordView methods: it can show
 * or hide the loading screen, overlay a success panel, or show a failure message.
 */
#region

using System;
using System.Threading.Tasks;
using Wallet.Utils;
using ZXing.Net.Mobile.Forms;
using Wallet.ViewModels;
using Xamarin.Forms;
using Wallet.Views.Custom;
using System.Linq;
using FFImageLoading.Forms;
using Wallet.Scenes.Login;
using Wallet.Helpers;
using Wallet.Views.ViewCells;

#endregion

namespace Wallet.Views
{
    /// <summary>
    /// The page serves as its own IForgotPasswordView, and GetMvvmView hands this instance to the
    /// generic base page.
    /// </summary>
    public class ForgotPasswordPage : BaseContentPage<IForgotPasswordView, ForgotPasswordViewModel>, IForgotPasswordView
    {
        #region Variables
        /// <summary>
        /// Holds the error text inside errorLayout. It is created in both layouts but is only
        /// placed on screen in the header layout.
        /// </summary>
        CustomLabel forgotPasswordErrorLabel;
        CustomEntryEx usernamelEntry;
        CustomStackLayout errorLayout;
        SimpleHeader header;
        CustomStackLayout contentContainerLayout;
        /// <summary>
        /// lbTempSendPassBtn is never added to any layout; it only supplies the configured colours
        /// that DisableButton and EnableButton copy onto lbSendPassBtn.
        /// </summary>
        CustomLabel lbTempSendPassBtn, lbSendPassBtn;
        CustomButton forgotPasswordButton;
        /// <summary>
        /// Created only by BuildUI_WithNoHeaderLayout, so it stays null in the header layout;
        /// ShowError and HideLoginError branch on IsNewLayout so each layout touches only its own
        /// error controls.
        /// </summary>
        CustomLabel lbInvalidEmailOrPass;
        #endregion

        #region Constructors

        /// <summary>
        /// Used as the configuration key that every CustomLabel, CustomButton and CustomImage on
        /// this page receives together with its own element name.
        /// </summary>
        protected override String pageId { get { return "ForgotPasswordPage"; } }

        public ForgotPasswordPage()
        {
            // The platform navigation bar is hidden because the page draws its own SimpleHeader in
            // the older layout and no bar at all in the newer one.
            NavigationPage.SetHasNavigationBar(this, false);

            // Resizing keeps the content area filling the space below the fixed-height header.
            SizeChanged += ForgotPasswordPage_SizeChanged;
        }

        private void ForgotPasswordPage_SizeChanged(object sender, EventArgs e)
        {
            // For a page 700 units tall, the content container is asked for 700 minus
            // SimpleHeader.FixedHeight.
            var contentContainerHeight = this.Height - SimpleHeader.FixedHeight;
            // SizeChanged can fire before BuildMainContainer has created the content layout, so
            // the height is only applied once the layout exists.
            if (contentContainerLayout != null)
            {
                contentContainerLayout.HeightRequest = contentContainerHeight;
            }
        }

        #endregion

        #region Building layout

        public override void BuildMainContainer()
        {
            // Cleared so that BuildContentContainer always creates a fresh main layout and
            // rebuilds every control field.
            mainContainerLayout = null;
            BuildContentContainer();
        }

        private void BuildHeader(CustomAbsoluteLayout containerLayout)
        {
            // The back command calls ShowLoginAsync_OLD when the detail page's navigation stack
            // holds a single page; otherwise it pops the main page's navigation stack.
            header = new SimpleHeader("Header", pageId, new Command(async () =>
            {
                if (App.Instance.MainContentPage.Detail.Navigation.NavigationStack.Count == 1)
                {
                    await App.Instance.ShowLoginAsync_OLD(false);
                }
                else
                {
                    await App.Instance.MainPage.Navigation.PopAsync();
                }
            }), IsNewLayout ? false : true);

            // The header object is built in both layouts because BuildContentContainer reads its
            // BackgroundColor, but it is only attached to the page in the older layout.
            if (!IsNewLayout)
                containerLayout.Children.Add(
                    header,
                    new Rectangle(0, 0, 1, SimpleHeader.FixedHeight),
                    AbsoluteLayoutFlags.WidthProportional
                );
        }

        private void BuildUI_WithHeaderLayout()
        {            
            // The instruction text is taken from configuration under "InstructionLabel" for this
            // page.
            CustomLabel instructionLbl = new CustomLabel("InstructionLabel", pageId);
            contentContainerLayout.Children.Add(instructionLbl);

            var iconErrorImg = new CustomImage("Icon_Notication", pageId)
            {
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 16,
                WidthRequest = 16,
                Margin = new Thickness(10, 0, 0, 0),
            };

            // The text is empty until ShowError fills it in.
            forgotPasswordErrorLabel = new CustomLabel()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,

                TextColor = Color.FromHex("#ac6657"),
                FontSize = 12
            };

            // The banner is hidden at first and becomes visible only through ShowError.
            errorLayout = new CustomStackLayout()
            {
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0, 10),
                IsVisible = false,
                BackgroundColor = Color.FromHex("#d0f2dedf"),
                Orientation = StackOrientation.Horizontal,

                Children = {
                    iconErrorImg,
                    forgotPasswordErrorLabel
                }
            };
            errorLayout.FixWidthAndroidUI();

            contentContainerLayout.Children.Add(errorLayout);

            //Userame
            CustomStackLayout usenameEntryLayout = UserEntryCell.BuildEntryLayout(
                                                                                out usernamelEntry,
                                                                                out View viewUsernameUnderLine,
                                                                                "UsernameEntry",
                                                                                "",
                                                                                true,
                                                                                pageId,
                                                                                Keyboard.Email,
                                                                                false,
                                                                                null,
                                                                                false,
                                                                                false);

            // The 20-unit top margin is set first so that the Android branch below can reuse its
            // Top and Bottom values.
            usenameEntryLayout.Margin = new Thickness(0, 20, 0, 0);
            usenameEntryLayout.HorizontalOptions = LayoutOptions.Fill;
            usenameEntryLayout.VerticalOptions = LayoutOptions.Center;
            usenameEntryLayout.Spacing = 0;
            // On Android, the banner and the entry get 5-unit side margins, while the entry's
            // vertical margins from the line above are kept.
            if (Device.RuntimePlatform == Device.Android)
            {
                errorLayout.Margin = new Thickness(5,0);
                usenameEntryLayout.Margin = new Thickness(5, usenameEntryLayout.Margin.Top, 5, usenameEntryLayout.Margin.Bottom);
            }            
            contentContainerLayout.Children.Add(usenameEntryLayout);            

            //Send Password
            AbsoluteLayout containerForgotPassButtonLayout = new AbsoluteLayout() { Margin = new Thickness(5, 30, 5, 0), HeightRequest = 46 };
            // The button and its text label share this AbsoluteLayout, so the label can sit
            // centred on top of the button.
            var forgotPassButtonLayout = containerForgotPassButtonLayout;
            contentContainerLayout.Children.Add(forgotPassButtonLayout);

            // The button's text comes from the "SubmitButton" configuration; it is captured below
            // before the button is blanked.
            forgotPasswordButton = new CustomButton("SubmitButton", pageId);
            forgotPasswordButton.Clicked += (s, e) =>
            {
                // The click is routed through TapManager.AllowOneShortDuration, the same wrapper
                // used by the back button in this layout and by the success panel's button.
                Utils.TapManager.GetInstance().AllowOneShortDuration(async () =>
                {
                    await SubmitButtonHandle_Clicked(s, e);
                });
            };
            
            // The button is centred and spans the full width, with a fixed height of 46, because
            // only position and width are proportional.
            forgotPassButtonLayout.Children.Add(
                forgotPasswordButton,
                new Rectangle(0.5, 0.5, 1, 46),
                AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional
            );

            // The configured caption moves from the button to lbSendPassBtn. DisableButton, which
            // runs at the end of the build, hides that label and writes the caption back onto the
            // button, and nothing in this file shows the label again.
            var tempBttText = forgotPasswordButton.Text;
            forgotPasswordButton.Text = "";

            // This label is only a colour source: its DeselectedTextColor and TextColor are read
            // by DisableButton and EnableButton.
            lbTempSendPassBtn = new CustomLabel("SendPassBtn_label", pageId);
            lbSendPassBtn = new CustomLabel("SendPassBtn_label", pageId)
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 12,
                FontAttributes = FontAttributes.Bold,
            };
            
            lbSendPassBtn.Text = tempBttText;
            // The label is centred over the button at its natural width and at the button's height
            // of 46.
            forgotPassButtonLayout.Children.Add(
                lbSendPassBtn,
                new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, 46),
                AbsoluteLayoutFlags.PositionProportional
            );

            //Back to Login Link
            var backLbl = new CustomButton("BackToLoginLabel", pageId)
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.Transparent,
                HeightRequest = 46,
                FontSize = 12,
            };            
            // In the older layout, the back link is a transparent button rather than a label.
            contentContainerLayout.Children.Add(backLbl);

            // Going back to login pops the main page's navigation stack.
            backLbl.Clicked += (s, e) =>
            {
                Utils.TapManager.GetInstance().AllowOneShortDuration(() =>
                {
                    App.Instance.MainPage.Navigation.PopAsync();
                });
            };
            
            // The content sits directly below the header at y = SimpleHeader.FixedHeight at full
            // width; its height is then set by the SizeChanged handler.
            mainContainerLayout.Children.Add(
                contentContainerLayout,
                new Rectangle(0, SimpleHeader.FixedHeight, 1, AbsoluteLayout.AutoSize),
                AbsoluteLayoutFlags.WidthProportional
            );

            // The handler is subscribed only after both buttons and labels exist, because
            // EnableButton and DisableButton use all of them.
            this.usernamelEntry.TextChanged += Entry_TextChanged;

            // The entry starts empty, so the button starts in its disabled state.
            DisableButton();
        }

        /// <summary>
        /// This layout has no header; it adds a title, uses an inline red error label under the
        /// entry, and borrows the login page's button styling.
        /// </summary>
        private void BuildUI_WithNoHeaderLayout()
        {
            //Normal UI without header like Mockup P2
            contentContainerLayout.Spacing = 0;
           
            // The title appears only in this layout.
            CustomLabel titleLbl = new CustomLabel("TitleLabel", pageId)
            {                
                FontSize = 25.5,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(2.2),
                Margin = new Thickness(0,0, 0, 10)
            };
            contentContainerLayout.Children.Add(titleLbl);

            var instructionLbl = new CustomLabel("InstructionLabel", pageId)
            {                
                Margin = new Thickness(0, 0, 0, 20)
            };
            contentContainerLayout.Children.Add(instructionLbl);

            var iconErrorImg = new CustomImage("Icon_Notication", pageId)
            {
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 16,
                WidthRequest = 16,
                Margin = new Thickness(10, 0, 0, 0),
            };

            // This label is created here but not added to any layout; in this layout, ShowError
            // writes to lbInvalidEmailOrPass instead.
            forgotPasswordErrorLabel = new CustomLabel()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,

                TextColor = Color.FromHex("#e74c3c"),
                FontSize = 12
            };

            //Username entry
            CustomStackLayout usenameEntryLayout = UserEntryCell.BuildEntryLayout_NoConfgi(
                                                                                out usernamelEntry,
                                                                                out View viewUsernameUnderLine,
                                                                                "UsernameEntry",
                                                                                "",
                                                                                true,
                                                                                pageId,
                                                                                Keyboard.Email,
                                                                                false,
                                                                                null,
                                                                                false,
                                                                                true,
                                                                                false);
            
            // Unlike the header layout, no errorLayout is created here, so errorLayout stays null
            // while IsNewLayout is true.
            contentContainerLayout.Children.Add(usenameEntryLayout);

            //Invalid Password label
            lbInvalidEmailOrPass = new CustomLabel("Login_Invalid_EmailOrPass", pageId)
            {                
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Invalid email / password ( DEMO )",
                IsVisible = false,
                Margin = new Thickness(0, 4, 0, 0),
                TextColor = Color.FromRgb(233, 95, 80),
                FontSize = 11,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTBookOblique")
            };
            // The label's initial text is never seen, because ShowError sets the real message
            // before making the label visible.
            contentContainerLayout.Children.Add(lbInvalidEmailOrPass);
            
            //Send Password button
            AbsoluteLayout containerForgotPassButtonLayout = new AbsoluteLayout() { Margin = new Thickness(0, 30, 0, 10), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, HeightRequest = 46 };
            var forgotPassButtonLayout = containerForgotPassButtonLayout;
            contentContainerLayout.Children.Add(forgotPassButtonLayout);

            // The button uses the "SignInButton" configuration from "LoginPage", so it matches the
            // login screen's button rather than this page's "SubmitButton".
            forgotPasswordButton = new CustomButton("SignInButton", "LoginPage")
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            forgotPasswordButton.Clicked += (s, e) =>
            {
                Utils.TapManager.GetInstance().AllowOneShortDuration(async () =>
                {
                    await SubmitButtonHandle_Clicked(s, e);
                });
            };

            // The button is centred horizontally and placed at 0.6 of the container height; it
            // spans the full width with a height of 46.
            forgotPassButtonLayout.Children.Add(
                forgotPasswordButton,
                new Rectangle(0.5, 0.6, 1, 46),
                AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional
            );

            // This layout uses a fixed caption instead of reading the configured button text.
            var tempBttText = "SEND PASSWORD";
            forgotPasswordButton.Text = "";

            // Both labels use the login page's "LoginBtn_label" configuration, keeping the caption
            // colours consistent with the borrowed button style.
            lbTempSendPassBtn = new CustomLabel("LoginBtn_label", "LoginPage");
            lbSendPassBtn = new CustomLabel("LoginBtn_label", "LoginPage")
            {                
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12,
                FontAttributes = FontAttributes.Bold,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(0.9),
            };

            lbSendPassBtn.Text = tempBttText;
            forgotPassButtonLayout.Children.Add(
                lbSendPassBtn,
                new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, 46),
                AbsoluteLayoutFlags.PositionProportional
            );

            //Back to Login Link
            var backLbl = new CustomLabel("BackToLoginLabel", pageId)
            {
                FontSize = 12,
                TextDecorations = TextDecorations.Underline,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
                HeightRequest = 40,
                WidthRequest = 200,
                Margin = new Thickness(0, 0),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1),
            };

            contentContainerLayout.Children.Add(backLbl);

            // The underlined back label uses a tap gesture because a label has no Clicked event;
            // this tap is not wrapped in TapManager.
            TapGestureRecognizer recog = new TapGestureRecognizer();
            recog.Tapped += (s, e) =>
            {      
                App.Instance.MainPage.Navigation.PopAsync();
            };

            backLbl.GestureRecognizers.Add(recog);

            // The content block is centred in the page at full width with a fixed height of 350.
            mainContainerLayout.Children.Add(
                contentContainerLayout,
                new Rectangle(0.5, 0.5, 1, 350),               
                AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional
            );

            this.usernamelEntry.TextChanged += Entry_TextChanged;

            DisableButton();
        }

        /// <summary>
        /// The main layout and content layout must exist before BuildHeader runs and before either
        /// builder adds the content layout into the main layout.
        /// </summary>
        protected void BuildContentContainer()
        {
            mainContainerLayout = new CustomAbsoluteLayout("MainContainer", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentContainerLayout = new CustomStackLayout("ContainerLayout", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
            };

            BuildHeader(mainContainerLayout);
            // The header and main layout take the content layout's configured background colour,
            // so the page reads as one surface; this happens even when the header is not attached.
            header.BackgroundColor = contentContainerLayout.BackgroundColor;
            mainContainerLayout.BackgroundColor = contentContainerLayout.BackgroundColor;

            if (!IsNewLayout)
            {
                BuildUI_WithHeaderLayout();
            }
            else
            {
                BuildUI_WithNoHeaderLayout();
            }
        }

        /// <summary>
        /// Reuses the inherited confirmLayout as a full-page white overlay. Its earlier children
        /// are cleared first, so repeated successes do not stack panels.
        /// </summary>
        protected void CreateSuccessLayout()
        {
            this.confirmLayout.Children.Clear();
            this.confirmLayout.IsVisible = true;
            this.confirmLayout.BackgroundColor = Color.White;

            StackLayout resentLayout = new StackLayout()
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(32, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0
            };
            // With AbsoluteLayoutFlags.All, the bounds (0.5, 0.5, 1, 1) centre the panel and make
            // it fill the whole overlay.
            this.confirmLayout.Children.Add(resentLayout, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);

            CachedImage checkImage = new CachedImage()
            {
                Source = ThemeHelper.ImageResourceForImageName("check_transparent.png"),
                WidthRequest = 65,
                HeightRequest = 65,
                Margin = new Thickness(0, 0, 0, 28)
            };

            resentLayout.Children.Add(checkImage);

            // This label is built only to read the configured "SuccessTitle" text. For example, a
            // configured "Done" becomes "DONE", and an empty value falls back to "SUCCESS".
            CustomLabel successTitle = new CustomLabel("SuccessTitle", pageId);

            CustomLabel titleLabel = new CustomLabel
            {
                Text = String.IsNullOrEmpty(successTitle.Text) ? "SUCCESS" : successTitle.Text.ToUpper(),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                FontSize = 28,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(2.63),
            };
            resentLayout.Children.Add(titleLabel);

            CustomLabel successContent = new CustomLabel("SuccessContent", pageId);

            // The configured "SuccessContent" text is used when present, with a fixed fallback
            // sentence otherwise.
            string content = String.IsNullOrEmpty(successContent.Text) ? "Password has been sent to your email." : successContent.Text;

            CustomLabel sentContentLabel = new CustomLabel
            {
                Text = content,
                TextColor = Color.FromHex("#323232"),
                FontSize = 17,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                Opacity = 0.8,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 10, 0, 52)
            };

            resentLayout.Children.Add(sentContentLabel);

            // Only the "BackToLoginLabel" text is read from this label, as the button caption,
            // with "Back to login" used when it is empty.
            var loginSuccessLabel = new CustomLabel("BackToLoginLabel", pageId);
            CustomButton continueButton = new CustomButton("SignInButton", "LoginPage")
            {// For old logic, this button is hardcode customized
                Text = String.IsNullOrEmpty(loginSuccessLabel.Text) ? "Back to login" : loginSuccessLabel.Text,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 48,
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1)
            };

            resentLayout.Children.Add(continueButton);

            // Continuing pops the main navigation stack, which leaves both this page and its
            // success overlay.
            continueButton.Clicked += (s, e) =>
            {
                Utils.TapManager.GetInstance().AllowOneShortDuration(() =>
                {                    
                    App.Instance.MainPage.Navigation.PopAsync();
                });
            };
        }

        #endregion
        #region Common Interface
        /// <summary>
        /// TabIndex -1 does more than remove the button from tab order: SubmitButtonHandle_Clicked
        /// reads it as the disabled flag and returns early.
        /// </summary>
        private void DisableButton()
        {
            // Must stay -1 here, because SubmitButtonHandle_Clicked compares against exactly this
            // value.
            forgotPasswordButton.TabIndex = -1;
            forgotPasswordButton.BackgroundColor = Color.FromHex("#e3e3e3");
            lbSendPassBtn.TextColor = lbTempSendPassBtn.DeselectedTextColor;
            lbSendPassBtn.IsVisible = false;
            forgotPasswordButton.IsEnabled = false;
            forgotPasswordButton.Text = lbSendPassBtn.Text;
            forgotPasswordButton.TextColor = Color.FromHex("#000000");
        }

        /// <summary>
        /// Restoring TabIndex to 0 is what lets SubmitButtonHandle_Clicked proceed. The button
        /// takes the caption and colour that the overlay label would have shown.
        /// </summary>
        private void EnableButton()
        {
            forgotPasswordButton.TabIndex = 0;
            forgotPasswordButton.BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000"));
            forgotPasswordButton.Opacity = 1;
            lbSendPassBtn.TextColor = lbTempSendPassBtn.TextColor;
            lbSendPassBtn.Opacity = 1;
            forgotPasswordButton.IsEnabled = true;
            forgotPasswordButton.Text = lbSendPassBtn.Text;
            forgotPasswordButton.TextColor = lbSendPassBtn.TextColor;
        }

        /// <summary>
        /// The button depends only on whether the entry has text; the email format is checked
        /// later, on submit, by validate.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.usernamelEntry.Text.IsNullOrEmpty())
            {
                EnableButton();
            }
            else
            {
                DisableButton();
            }
        }

        /// <summary>
        /// The submit flow runs in this order: check the disabled flag, clear any old error,
        /// validate the email, then run ForgotPassword through the reCAPTCHA manager. Any exception
        /// from that last step is shown in a popup with its message.
        /// </summary>
        private async Task SubmitButtonHandle_Clicked(object sender, EventArgs e)
        {
            // This guards against a click reaching the handler while the button is in its
            // DisableButton state.
            if (forgotPasswordButton.TabIndex == -1) return;
            // The previous error is cleared first, so a failed validation below replaces it with a
            // fresh message.
            HideLoginError();
            if (!validate(this.usernamelEntry.Text))
            {
                return;
            }
            try
            {
                // ForgotPassword is passed as a delegate, so the view model call happens inside
                // ReCaptchaServiceManager.ExcuteWithAsync rather than directly here.
                await ReCaptchaServiceManager.GetInstance().ExcuteWithAsync(ForgotPassword);
            }
            catch (Exception ex)
            {
                ShowPopupMessage(ex.Message, null);
            }
        }

        private async Task ForgotPassword()
        {
            // The email is trimmed only here, after validate has already checked the untrimmed
            // entry text.
            await this.viewModel.ForgotPassword(this.usernamelEntry.Text.Trim());
        }
        public override void DisplayLoadError(Error error)
        {
            base.DisplayLoadError(error);
        }
        /// <summary>
        /// The view model can call this, and so can validate and submitFailure. It writes into
        /// whichever error control the current layout created.
        /// </summary>
        public void ShowError(string error)
        {
            if (IsNewLayout)
            {
                lbInvalidEmailOrPass.Text = error;
                lbInvalidEmailOrPass.IsVisible = true;
                // In the newer layout, the entry is also marked with its error line;
                // HideLoginError hides only the label and leaves this flag set.
                usernamelEntry.IsShowLineError = true;
            }
            else
            {
                forgotPasswordErrorLabel.Text = error;
                errorLayout.IsVisible = true;
            }

            
        }
        /// <summary>
        /// This runs at the start of every submit, so a stale message never stays visible alongside
        /// a new attempt.
        /// </summary>
        private void HideLoginError()
        {            
            if (IsNewLayout)
            {
                lbInvalidEmailOrPass.IsVisible = false;
            }
            else
            {
                forgotPasswordErrorLabel.Text = "";
                errorLayout.IsVisible = false;
            }
            
        }
        public void showLoading()
        {
            // Shows the base page's loading screen with the fixed forgot-password submitting
            // message.
            ShowLoadingScreen(true, Message.SubmittingForgotPass);
        }

        public void hideLoading()
        {
            ShowLoadingScreen(false, null);
        }

        public void submitSuccess()
        {
            // On success, the form stays in place underneath and the confirmLayout overlay is
            // rebuilt on top of it.
            CreateSuccessLayout();
        }

        public void submitFailure()
        {
            // A failed submission reuses the inline error path with a fixed message instead of a
            // popup.
            ShowError(Message.ForgotPassSubmitFailed);
        }
        #endregion

        /// <summary>
        /// ValidateHelper's own message is discarded; on failure, the user always sees
        /// Message.ForgotPassEmailValidationFailed.
        /// </summary>
        public bool validate(string email)
        {
            string message;
            bool isValidEmail = ValidateHelper.ValidateEmail(email, out message);

            if (!isValidEmail)
            {
                ShowError(Message.ForgotPassEmailValidationFailed);
            }

            return isValidEmail;
        }

        /// <summary>
        /// The generic base page receives this same instance as its IForgotPasswordView.
        /// </summary>
        public override IForgotPasswordView GetMvvmView()
        {
            return this;
        }

        public void ShowWebView(string url, string title = null)
        {
        }


        public void SetBorder(View view)
        {
            return;
        }

        public void UpdateTabBarLayout()
        {
        }

        public void UpdateUI_NumberUnreadMsg()
        {
        }
    }
}
