/*
 * Builds a change-password screen with two masked entries, a submit button with a label drawn over
 * it, an error line and a success screen that replaces the form. Each keystroke in either entry
 * clears the error underlines and switches the button between an enabled and a disabled look, with
 * TabIndex -1 marking the disabled state that the click handler checks. On a valid click the view
 * model is asked to change OldPassword to the entered password, and the IChangePasswordView
 * members below are how loading, errors, success and failure reach the screen. Showing the page
 * sets NeedToChangePassword, and only SubmitSuccess clears it before showing the success layout.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Wallet.Helpers;
using Wallet.Views.Custom;
using Wallet.Utils;
using Wallet.Views.ViewCells;
using Wallet.ViewModels;
using Wallet.Models;

namespace Wallet.Views
{
	public class ChangePasswordPage : BaseContentPage<IChangePasswordView, ChangePasswordViewModel>, IChangePasswordView, IHeaderBasePageView
    {
		#region 1. Class properties

		/// <summary>
		/// usernamelEntry holds the new password and passwordEntry holds its confirmation, as
		/// assigned in BuildSignInGroup_NoHeader.
		/// </summary>
		CustomEntryEx passwordEntry, usernamelEntry;

        CustomButton signInButton;

        
        CustomStackLayout containerLayout;
        CustomLabel lbInvalidEmailOrPass;
		/// <summary>
		/// lbLoginBtn draws the button caption on top of signInButton.
		/// </summary>
		CustomLabel lbLoginBtn;
		/// <summary>
		/// lbTempLoginBtn is never added to a layout; it only supplies the styled TextColor and
		/// DeselectedTextColor for the enabled and disabled states.
		/// </summary>
		CustomLabel lbTempLoginBtn;
		protected override string pageId
		{
			get
			{
				return "ChangePasswordPage";
			}
		}

        public string Email { get; set; }
        /// <summary>
        /// OldPassword is not assigned in this class and is sent as the current password when the
        /// change is submitted.
        /// </summary>
        public string OldPassword { get; set; }
		/// <summary>
		/// The explicit interface member returns the same public Email property.
		/// </summary>
		string IChangePasswordView.Email
        {
			get { return Email; }
        }
        #endregion

		#region 2. OnAppearing
        public override void BuildMainContainer()
        {
			// Clearing the reference lets BuildContentContainer create a new layout tree on each
			// build.
			mainContainerLayout = null;
            BuildContentContainer();
        }
		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Set on every appearance; only SubmitSuccess resets it to false.
			AppSettings.Instance.NeedToChangePassword = true;
		}
        #endregion

        #region 3. Unused methods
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

        #region 4. Build UI
        protected void BuildContentContainer()
        {
           
            // MAIN LAYOUTS
            mainContainerLayout = new CustomAbsoluteLayout("Login_Layout", "LoginPage")
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
           
			// A 320-wide screen gets 5 units of side padding, while 375 or wider gets 25.
			int sidePadding = App.ScreenWidth < 375 
                ? 5 
                : 25;

			containerLayout = new CustomStackLayout("BoardingPageContainer", "LoginPage")
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(sidePadding,0, sidePadding, 0),
				Spacing = 0
			};
            
			// The stack spans the full width and is centred vertically, with its height sized to
			// its content.
			mainContainerLayout.Children.Add(containerLayout, new Rectangle(0, 0.5, 1, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.PositionProportional);
			// Copying the stack's colour keeps the area around the centred stack the same colour.
			mainContainerLayout.BackgroundColor = containerLayout.BackgroundColor;
            var titleLabel = new CustomLabel("TitleLabel", pageId)
			{
                FontSize = 25,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(2),
				Margin = new Thickness(10, 0, 10, 8),
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi")
            };
            containerLayout.Children.Add(titleLabel);
            var instructionLabel = new CustomLabel("InstructionLabel", pageId)
			{
                Margin = new Thickness(10, 0, 10, 38),
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                FontSize = 14
			};
            containerLayout.Children.Add(instructionLabel);
            
            BuildSignInGroup_NoHeader(containerLayout);


            var container = new AbsoluteLayout()
            {
                Margin = new Thickness(10, 20, 10, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
                
                HeightRequest = 46,
            };
            containerLayout.Children.Add(container);

			signInButton = new CustomButton("SubmitButton", pageId)
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
			};

			// The click runs only when TabIndex is not -1, then hands the new and confirmation
			// texts to Validate before submitting.
			signInButton.Clicked += (s, e) =>
			{
				// Off Android the disabled state leaves IsEnabled unchanged, so this TabIndex
				// check is what stops a submit while either entry is empty.
				if (signInButton.TabIndex == -1)
					return;

                if (viewModel.Validate(usernamelEntry.Text, passwordEntry.Text))
                {
                    // The confirmation entry's text is the value sent as the new password.
                    viewModel.ChangePassword(OldPassword, passwordEntry.Text);
                }
			};

			container.Children.Add(signInButton, new Rectangle(0.5, 0.5, 1, 46), AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.PositionProportional);


			// The button's caption is moved onto lbLoginBtn and cleared from the button so the
			// label, sharing the same centre, shows it instead.
			var lbTempText = signInButton.Text;
			signInButton.Text = "";
			lbTempLoginBtn = new CustomLabel("LoginBtn_label", "LoginPage");

			lbLoginBtn = new CustomLabel("LoginBtn_label", "LoginPage")
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				FontSize = 12,
				FontAttributes = FontAttributes.Bold,
				CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1),
			};
			lbLoginBtn.Text = lbTempText;
			// Auto width at height 46 with proportional position centres the label over the
			// 46-high button.
			container.Children.Add(lbLoginBtn, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, 46), AbsoluteLayoutFlags.PositionProportional);

			// Both entries start empty, so the button begins disabled.
			DisableLogInButton();
        }

		void DisableLogInButton()
		{
			// TabIndex -1 is the disabled marker read by the click handler; Android also blanks
			// the text and sets IsEnabled false.
			signInButton.TabIndex = -1;
			signInButton.BackgroundColor = Color.FromHex("#e3e3e3"); // HARD CODE
			lbLoginBtn.TextColor = lbTempLoginBtn.DeselectedTextColor;
			if (Device.RuntimePlatform == Device.Android)
			{
				signInButton.Text = "";
				signInButton.IsEnabled = false;
			}
		}
		void EnableLogInButton()
		{
			signInButton.TabIndex = 0;
			signInButton.BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000"));
			signInButton.IsEnabled = true;
			signInButton.Opacity = 1;
			lbLoginBtn.TextColor = lbTempLoginBtn.TextColor;
			lbLoginBtn.Opacity = 1;
			if (Device.RuntimePlatform == Device.Android)
			{
				// On Android the caption, colour and font of the label are copied onto the button
				// itself, undoing the blanking done when disabled.
				signInButton.Text = lbLoginBtn.Text;
				signInButton.Text = lbLoginBtn.Text;
				signInButton.TextColor = lbLoginBtn.TextColor;
				signInButton.FontFamily = lbLoginBtn.FontFamily;
			}
		}
        void BuildSignInGroup_NoHeader(CustomStackLayout containerLayout)
        {
            var SignInGroup = new CustomStackLayout("Boarding_SignInGroup", "LoginPage");

            // New password
            string emailLabelName = "Boarding_NewPassword";
            // The discarded out value is not used by this page; isPassword masks the typed text.
            SignInGroup.Children.Add(UserEntryCell.BuildEntryLayout_NoConfgi(out usernamelEntry, out _, emailLabelName, "NEW PASSWORD",

                                                                                  true, pageId, Keyboard.Default,
                                                                                  isPassword: true));

            // Password
            string passwordLabelName = "Boarding_ConfirmNewPassword"; 
            SignInGroup.Children.Add(UserEntryCell.BuildEntryLayout_NoConfgi(out passwordEntry, out _, passwordLabelName, "CONFIRM NEW PASSWORD",

                                                                                  true, pageId, Keyboard.Default,
                                                                                  extraCommand: new Command((obj) =>
                                                                                  {
                                                                                      ShowPopupMessage(Message.PasswordCriteria);
                                                                                  }),
                                                                                  isPassword: true
                                                                                 )
                            );

            // ERROR
            lbInvalidEmailOrPass = new CustomLabel("Login_Invalid_EmailOrPass", pageId)
			{
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Invalid email / password ( DEMO )", IsVisible = false,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTBookOblique"), FontSize = 11, Margin = new Thickness(0, 3, 0, 0),
                TextColor = Color.FromHex("#e74c3c") // HARD CODE
            };
            // The error label stays hidden until ShowError replaces its demo text and shows it.
            SignInGroup.Children.Add(lbInvalidEmailOrPass);

            containerLayout.Children.Add(SignInGroup);

			// Both handlers are attached only after both entries exist, because Entry_TextChanged
			// reads both.
			usernamelEntry.TextChanged += Entry_TextChanged;
			passwordEntry.TextChanged += Entry_TextChanged;
        }

		void IChangePasswordView.ShowError(string errMsg)
        {
			// Both entries get error underlines; the next keystroke removes them in
			// Entry_TextChanged, which does not hide the label.
			usernamelEntry.IsShowLineError = true;
			passwordEntry.IsShowLineError = true;
            lbInvalidEmailOrPass.Text = errMsg;
			lbInvalidEmailOrPass.IsVisible = true;
			
        }
		void Entry_TextChanged(object sender, TextChangedEventArgs e)
		{
            usernamelEntry.IsShowLineError = false;
            passwordEntry.IsShowLineError = false;

			// For example "abc" and an empty confirmation keeps the button disabled; whether the
			// two texts match is left to Validate.
			if(!usernamelEntry.Text.IsNullOrEmpty() && !passwordEntry.Text.IsNullOrEmpty())
                EnableLogInButton();
			else 
				DisableLogInButton();
		}
        #endregion

        #region 5. IChangePasswordView

		/// <summary>
		/// The base page receives this page as its view.
		/// </summary>
		public override IChangePasswordView GetMvvmView()
		{
			return this;
		}

		public void ShowLoading()
		{
            // Shows the loading screen with the submitting message; HideLoading removes it.
            ShowLoadingScreen(show:true, Message.SubmittingChangePass);
		}

		public void HideLoading()
		{
            ShowLoadingScreen(show: false);
		}

		public void SubmitSuccess()
		{
            // Cleared before the success layout is built, so leaving from the success screen no
            // longer marks a pending password change.
            AppSettings.Instance.NeedToChangePassword = false;
            CreateSuccessLayout(); 
		}

        public void SubmitFailure()
		{
            ShowPopupMessage(Message.ChangePassFailed);
		}

        #endregion
        #region 5. Confirm Success and Goto member page
		protected void CreateSuccessLayout()
		{
            // Clearing first keeps a repeated call from stacking a second success view in
            // confirmLayout.
            confirmLayout.Children.Clear();
            confirmLayout.IsVisible = true;
			confirmLayout.BackgroundColor = Color.White;

            var container = new StackLayout { BackgroundColor = Color.White, Padding = new Thickness(16, 0), VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, Spacing = 0 };
			// With all flags proportional, the white container fills confirmLayout and is centred
			// in it.
			confirmLayout.Children.Add(container, new Rectangle(.5, .5, 1, 1), AbsoluteLayoutFlags.All);

            //-Build Header-
            var successImage = new FFImageLoading.Forms.CachedImage { Source = ThemeHelper.ImageResourceForImageName("check_transparent.png") ,  WidthRequest = 65, HeightRequest = 65, Margin = new Thickness(0,0,0,32)};
            container.Children.Add(successImage);

            //-Title-
            var titleLabel = new CustomLabel("SuccessTitle", pageId);
            // The keyed label is built only to read its text; if that is empty the title falls
            // back to "SUCCESS", otherwise the text is upper-cased.
            var titleSuccessLabel = new CustomLabel(null, null) { Text = string.IsNullOrEmpty(titleLabel.Text) ? "SUCCESS" : titleLabel.Text.ToUpper(),  HorizontalOptions = LayoutOptions.CenterAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
				FontSize = 28,
			CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(2.63)
            }; // HARD CODE
            container.Children.Add(titleSuccessLabel);

            //-Content-
            var ContentLabel = new CustomLabel("SuccessContent", pageId);

            // Uses the keyed text when present, else the built-in success sentence.
            string content = string.IsNullOrEmpty(ContentLabel.Text) ? "You have successfully updated your password. You can change your password again in My Profile." : ContentLabel.Text;
            var ContentSuccessLabel = new CustomLabel(null, null)
			{
                Text = content,
                TextColor = Color.FromHex("#323232"), FontSize = 17,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"), Opacity = 0.8,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0,10,0,48)
			};
            container.Children.Add(ContentSuccessLabel);

            //- Button -
            var ViewRewardText = new CustomLabel("ViewAllRewardText", pageId);

			// The caption comes from the ViewAllRewardText key in upper case, falling back to
			// "VIEW ALL REWARDS".
			var btn_UnLock = new CustomButton("SignInButton", "LoginPage")
			{
                Text = (string.IsNullOrEmpty(ViewRewardText.Text) ? "View all rewards".ToUpper() : ViewRewardText.Text.ToUpper()),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 46,
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1)
			};

            container.Children.Add(btn_UnLock);

            // EVENTS
            btn_UnLock.Clicked += async (s, e) =>
            {
                // gotoHomePage is passed as the callback to the consent check, which decides
                // whether it runs.
                await App.Instance.CheckContactConsentAcceptationToPermitMemberAccess(gotoHomePage, isCheckOnlyAndSuccessWithoutGotopage: true);

            };
		}

        private void gotoHomePage()
        {
            // Opens the home page shown to a signed-in member.
            App.Instance.ShowLoggedInHomePage();
        }

        #endregion
    }
}
