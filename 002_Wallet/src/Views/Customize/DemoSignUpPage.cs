/*
 * Builds a themed sign-up form that registers a user either with email and password or with a
 * Facebook profile. On first build it asks the view model for the form content, which it keeps in
 * a static field shared by later instances. It then assembles the header, input fields, consent
 * boxes and footer into a scroll view wrapped by an error layout. Setting a Facebook profile, from
 * the login callback or the view model, fills name, email and gender, hides the password fields
 * and swaps the sign-up buttons. The view model drives submission through ISignupView: Validate
 * checks every field in on-screen order, CreateSignupBody gathers the values into a request, and
 * the finish callbacks open the logged-in home page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using XLabs.Forms.Controls;
using CheckBox = XLabs.Forms.Controls.CheckBox;
using Wallet.Models.Network.Responses;
using Wallet.Models.Network.Requests;
using Wallet.Helpers;
using Wallet.Views.ViewCells;
using Wallet.Views.Custom;
using Wallet.Scenes.Login;
using ZXing;
using Wallet.Views.CustomLayout;
using Wallet.Scenes;
using System.Linq;
using Wallet.Views.CustomControl;
using Wallet.ViewModels.Customize;
using Wallet.ViewModels;
using Wallet.Models;

namespace Wallet.Views.Customize
{
    public class DemoSignUpPage : HeaderBasePage<ISignupView, CustomizeSignUpViewModel>, ISignupView
    {
		/// <summary>
		/// Static, so once one instance has loaded the form content, later instances build the form
		/// at once without a network call.
		/// </summary>
		private static SignUpContentResponse signUpFormContent; //store the response
		private CustomLabel noFbLabel;
		private CustomLabel lblBirthDate;
		private CustomLabel lblCountry;
		private CustomLabel lblMobileCountryCode;
		private DateTime selectedDoBTime;
		private bool isSelectedBirthDay = false;
		private CustomEntryEx entryFN, entryLN, entryEmail;
		private CustomEntryEx entryMobileNum, entryPassword, entryRePassword;
		private CheckBox chkAgreeTnC, chkAgreeMarket, chkMarketEmail, chkMarketSMS, chkMarketMail, chkMarketCall;
		private CheckBox chkGenderM, chkGenderFM;
		private CustomButton btnSignUpFb, btnSignup;
		private CustomStackLayout boxGender, boxBirthDate, boxMobile, boxMarketAgree, boxMarketOptions, boxTnC;
		private View boxCountry;

        private CustomErrorLayout layoutError;
        private ScrollView scroll;

        /// <summary>
        /// Writing the public field directly bypasses the property setter, so the form controls are
        /// not updated.
        /// </summary>
        public FacebookProfile facebookProfile;
        public FacebookProfile FacebookProfile
        {
            get { return facebookProfile; }
            // Before the layout exists (entryFN is null), the profile is only stored.
            // FillContentSectionCheckbox later reassigns the property to push it onto the
            // controls.
            set
            {
                if (entryFN != null)
                {
                    entryFN.Text = value?.FirstName;
                    entryLN.Text = value?.LastName;
                    entryEmail.Text = value?.Email;
                    btnSignUpFb.IsVisible = value != null;
                    btnSignup.IsVisible = value == null;
                    entryRePassword.IsVisible = value == null;
                    entryPassword.IsVisible = value == null;

                    if (value?.Gender != null)
                    {
                        // Only the exact string "male" selects male. Any other non-null gender
                        // checks the female box.
                        var isMale = value.Gender.Equals("male");
                        chkGenderM.Checked = isMale;
                        chkGenderFM.Checked = !isMale;
                    }
                    else
                    {
                        chkGenderM.Checked = false;
                        chkGenderFM.Checked = false;
                    }
                    UpdateRegisterFBButton(value != null);
                }
                facebookProfile = value;
            }
        }

        DatePicker datePickerDoB;
        private CustomMobileCodePicker pickerMobileCode;
        private CustomCountryPicker pickerCountry;
		private CustomImage signUpFbButton;

        protected override string pageId { get { return "SignupPage"; } }

        /// <summary>
        /// Gets the trimmed label text, or "" when the label has no text.
        /// </summary>
        private string fldBirthdayDisplay
        {
            get { return lblBirthDate.Text?.Trim() ?? ""; }
            set { lblBirthDate.Text = String.Format("{0}", value); }
        }
		private string fldGenderValue
		{
			// Returns "F" whenever the male box is unchecked, including when neither box is
			// checked; validation rejects that case before submission.
			get { return chkGenderM.Checked ? "M" : "F";}
			set 
			{ 
				// Any value beginning with "M" selects male; everything else selects female.
				chkGenderM.Checked = value.StartsWith("M"); 
				chkGenderFM.Checked = !chkGenderM.Checked; 
			}
		}
		public string SelectedLanguageCode { get { return AppSettings.Instance.CurrentLanguageCode; }}
       
        protected override bool ShouldShowTopRightButton() { return false; }
        protected override void OnAppearing()
        {
            base.OnAppearing();
		}

		protected override void OnDisappearing()
        {
            base.OnDisappearing();
		}
        /// <summary>
        /// First use: shows the loading overlay and requests the content from the view model. Later
        /// uses: builds straight from the cached response.
        /// </summary>
        protected override void BuildContentContainer()
        {
            if (signUpFormContent == null)
            {
                base.ShowLoadingScreen(true, null);
                viewModel.GetSignupFormContentAsync();
            }else {
                FillContentSectionCheckbox(signUpFormContent);
            }
        }
        /// <summary>
        /// Stores the first response it receives, then builds the whole form from the given result
        /// and adds it to the content container.
        /// </summary>
        public void FillContentSectionCheckbox(SignUpContentResponse result)
        {
            if (signUpFormContent == null)
            {
                signUpFormContent = result;
            }

			AbsoluteLayout absoluteLayout = new AbsoluteLayout()
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.FromHex("#EFEFEF"),
			};
            absoluteLayout.Children.Add(BuildMainLayout(result),
				new Rectangle(0, 0, 1, 1),
				AbsoluteLayoutFlags.All);

            contentContainer.Children.Add(absoluteLayout);

            contentContainer.BackgroundColor = Color.FromHex("#EFEFEF");

            // Raises OnAppearing again after the form is built and hides the loading overlay shown
            // in BuildContentContainer.
            base.OnAppearing();
            base.ShowLoadingScreen(false, null);

            // Self-assignment replays any profile that arrived before the controls existed,
            // because the setter fills controls only once entryFN is non-null.
            FacebookProfile = FacebookProfile;
        }
        /// <summary>
        /// Unsubscribes itself after one callback, so repeated login attempts do not stack handlers
        /// or fetch the profile more than once. An empty token only unsubscribes.
        /// </summary>
        void HandleFbLogin(string accessToken)
        {
            if (!String.IsNullOrEmpty(accessToken))
            {
                viewModel.GetFacebookProfile(accessToken);
            }

            App.Instance.FacebookLoginHandler -= HandleFbLogin;
       }
        void UpdateRegisterFBButton(bool isFBProfileProvided)
        {
            // Switching the control id and then reapplying the theme swaps the header image
            // between the with-Facebook and without-Facebook variants.
            signUpFbButton.ControlId = isFBProfileProvided ? "Signup_WO_Fb" : "Signup_With_Fb";
            ThemeHelper.ApplyTheme(signUpFbButton);
            noFbLabel.IsVisible = !isFBProfileProvided;
            btnSignUpFb.IsVisible = isFBProfileProvided;
            btnSignup.IsVisible = !isFBProfileProvided;
        }
        #region EventHandler
        /// <summary>
        /// The header button toggles mode: with a profile loaded it clears it and returns to plain
        /// registration, otherwise it starts Facebook login.
        /// </summary>
        void SignUpButtonClicked()
        {
            if (facebookProfile != null)
                RegisterWOFBButtonTapped();
            else
                FBLoginTapped();
        }
        bool IsUseFBSDK = true;
        /// <summary>
        /// When IsUseFBSDK is true, the handler is subscribed before the native login is requested
        /// so the token callback cannot be missed. Otherwise a LoginFacebookPage is opened.
        /// </summary>
        void FBLoginTapped()
        {
			if (IsUseFBSDK)
			{
				App.Instance.FacebookLoginHandler += HandleFbLogin;
				Hardware.RequestLoginFacebook();
			}
			else
			{
				viewModel.OpenPageNonBack(new LoginFacebookPage { IsLogin = false });
			}
        }
		void RegisterWOFBButtonTapped()
		{
            try
            {
                // Clearing the profile through the setter restores the password fields and the
                // regular sign-up button. Any exception is reported instead of rethrown.
                FacebookProfile = null;
            }
            catch (Exception e)
            {
                App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                App.Instance.SendExceptionReport();
            }
        }

        #endregion

        /// <summary>
        /// Fills the control fields through out parameters. Several handlers below read fields such
        /// as layoutError, lblMobileCountryCode and boxBirthDate that are assigned later in this
        /// method, so those handlers must only run after it returns.
        /// </summary>
        View BuildMainLayout(SignUpContentResponse result)
        {
            //put facebook login panel
            var fbLoginPanel = UserEntryCell.BuildSignupHeader(out signUpFbButton, out noFbLabel
                                                                , new Action(SignUpButtonClicked), "SignUpFacebook", pageId);

            //put bottom side panel
            var footerPanel = UserEntryCell.BuilldSignupFooter(out btnSignup, out btnSignUpFb, pageId, new Action( async () => { await viewModel.SignupAsync(); })
                , new Action(async () => { await viewModel.SignupWithFacebookAsync(); }), null
            );

            entryEmail = UserEntryCell.BuildEntry(null, Keyboard.Email, "EmailEntry", pageId);
            entryFN = UserEntryCell.BuildEntry(null, null, "FirstNameEntry", pageId);
            entryLN = UserEntryCell.BuildEntry(null, null, "LastNameEntry", pageId);

            pickerMobileCode = new CustomMobileCodePicker(delegate (object sender)
            {
                lblMobileCountryCode.Text = pickerMobileCode.Text;
                layoutError.HideErrorWithChange(lblMobileCountryCode);
                // Index 0 is treated as "nothing chosen": the label stays in the grey placeholder
                // colour, and validation rejects it.
                lblMobileCountryCode.TextColor = pickerMobileCode.SelectedIndex == 0 ? Color.FromHex("7d7d7d") : Color.FromHex("383838");
            });

            boxMobile = UserEntryCell.BuildMobileEntry(pickerMobileCode, out lblMobileCountryCode, out entryMobileNum, null, null);

            pickerCountry = new CustomCountryPicker(null, null, delegate (object sender, EventArgs e)
            {
                lblCountry.Text = pickerCountry.Text;
                lblCountry.TextColor = pickerCountry.SelectedIndex == 0 ? Color.FromHex("7d7d7d") : Color.FromHex("383838");
                layoutError.HideErrorWithChange(boxCountry);
            }, true, false);
            boxCountry = UserEntryCell.BuildCountryEntry(pickerCountry, out lblCountry, null, null);

            entryPassword = UserEntryCell.BuildEntry(null, null, "PasswordEntry", pageId);
            entryPassword.IsPassword = true;
            entryRePassword = UserEntryCell.BuildEntry(null, null, "PasswordConfirm", pageId);
            entryRePassword.IsPassword = true;

			// Each handler clears the opposite box, keeping the two gender boxes mutually
			// exclusive. For example, checking female (value true) sets male to false.
			boxGender = UserEntryCell.BuildGenderEntry(out chkGenderFM, out chkGenderM, "GenderBox", 
													new Action<bool>((bool value) => {
														chkGenderM.Checked = !value;
														layoutError.HideErrorWithChange(boxGender);
													}),
													new Action<bool>((bool value) => {
														chkGenderFM.Checked = !value;
														layoutError.HideErrorWithChange(boxGender);
													}), pageId);

            Action<DateTime> dobSelectedAction = (DateTime newDate) =>
            {
                lblBirthDate.TextColor = Color.FromHex("#383838");
                isSelectedBirthDay = true;
                selectedDoBTime = newDate;
                // Sets isSelectedBirthDay, which is the only check the birthday validation uses.
                // The label shows the date as dd-MM-yyyy, e.g. 05-03-1990.
                fldBirthdayDisplay = newDate.ToString("dd-MM-yyyy");
                layoutError.HideErrorWithChange(boxBirthDate);
            };

            boxBirthDate = UserEntryCell.BuildBirthDateEntry(out datePickerDoB, out lblBirthDate, "DOBBox", dobSelectedAction, new Action(() => { datePickerDoB.Focus(); }), "DOBLabel", pageId, true);
            datePickerDoB.Unfocused += (sender, e) =>
            {
                // If the label does not parse as a date, for example while it still shows its
                // placeholder, closing the picker commits the picker's current date. Parsing uses
                // the current culture.
                if (!DateTime.TryParse(lblBirthDate.Text, out DateTime currentValue))
                {
                    dobSelectedAction.Invoke(datePickerDoB.Date);
                }
            };

            // Toggling the marketing agreement shows or hides the individual channel options.
            // Links in the box open their HTML in a MembershipFAQPage.
            boxMarketAgree = UserEntryCell.BuildBoxMarketAd(result, out chkAgreeMarket, out chkMarketEmail, out chkMarketSMS, out chkMarketMail, out chkMarketCall, out boxMarketOptions,
            new Action<bool>(value => boxMarketOptions.IsVisible = value),
            "MarketBox", true,
            new Action<string>(async (value) => await viewModel.OpenPageAsync(new MembershipFAQPage { HtmlContent = value })),
            1023, pageId);

			// Links in the terms box open their HTML content in a TermAndConditionPage.
			boxTnC = UserEntryCell.BuildBoxTnC(result, out chkAgreeTnC, new Action<string>(async (htmlContent) => await OpenPageAsync(new TermAndConditionPage { HtmlContent = htmlContent })), null);

            // The header comes first and the footer last. The date, country and mobile-code
            // pickers are added after the footer.
            var listViews = Fields_OrderOnUIDisplaying(new List<View>() { fbLoginPanel },
                                                  new List<View>() { footerPanel, datePickerDoB, pickerCountry,pickerMobileCode });

            // Also creates layoutError, which all error display and registration below depends on.
            scroll = UserEntryCell.BuildProfileForm(listViews, out layoutError, "SignUp_Container_Background");

            Fields_OrderOnRegisterErrorEvent(layoutError);

			return scroll; 
        }

        #region call api

        /// <summary>
        /// Text values are trimmed and default to "" when null; the password is not trimmed. Dob is
        /// the picked date, or the DateTime default if none was picked, which Validate prevents.
        /// </summary>
        public SignupBody CreateSignupBody()
        {

			SignupBody req = new SignupBody() { DateJoined = DateTime.Now };

            req.Email = entryEmail.Text?.Trim() ?? "";
            req.FirstName = entryFN.Text?.Trim() ?? "";
            req.LastName = entryLN.Text?.Trim() ?? "";

			req.GenderCode = fldGenderValue;

            req.MobileCountryCode = pickerMobileCode.Value ?? "";
			req.Mobile = entryMobileNum.Text?.Trim() ?? "";

			req.Dob = selectedDoBTime;
			req.Country = pickerCountry.Text ?? "";
			req.Password = entryPassword.Text ?? "";

			req.LocationCode = "WEB";
			req.Interests = new List<Interest>();
			req.Properties = new List<Property>();
			// The title follows the gender value: "M" gives "Mr", and anything else, including no
			// selection, gives "Ms".
			req.Title = fldGenderValue == "M" ? "Mr" : "Ms";

            req.Properties.Add(new Property { Name = "Contact Consent", Value = chkAgreeMarket.Checked ? "YES" : "NO" });
			// Uses the configured term code, or the fixed fallback code when the setting is null.
			req.Interests.Add(new Interest { Code = App.Instance.AppSettings.MobileSettings.TermCode ?? "INTE038", DisplayText = string.Empty, Value = "Y", Checked = true });

            // facebook token come from variable facebookProfile
            req.FacebookToken = facebookProfile?.Token;
            return req;
        }

        /// <summary>
        /// Called with the profile fetched from the access token. Assigning the property updates
        /// the form.
        /// </summary>
        public void GetFacebookProfileFinished(FacebookProfile facebookProfile)
        {
            FacebookProfile = facebookProfile;
        }

        public bool Validate()
        {
            bool isValid = Fields_OrderOnDataValidation(layoutError);
            return isValid;
        }
        #endregion

        /// <summary>
        /// Hides the submitting overlay after the base class shows the error, so a failed request
        /// does not leave the page blocked.
        /// </summary>
        public override void DisplayLoadError(Error err)
        {
            base.DisplayLoadError(err);
            ShowLoading(false);
        }
        public override ISignupView GetMvvmView()
        {
            return this;
        }

        public void ShowLoading(bool isShow)
        {
            ShowLoadingScreen(isShow, Message.SubmittingSignUp);
        }

        public void SignupFinished(LoginResponse signupResponse)
        {
            App.Instance.ShowLoggedInHomePage();
        }

        public void SignupWithFacebookFinished(LoginResponse result)
        {
            App.Instance.ShowLoggedInHomePage();
        }

        #region Fields Methods

        /// <summary>
        /// Builds one list with the before items, then the fixed field order, then the after items.
        /// Null before or after lists are skipped.
        /// </summary>
        private List<View> Fields_OrderOnUIDisplaying(IList<View> beforeElements, IList<View> afterElements)
        {
            List<View> elements = new List<View>();
            if (beforeElements != null)
                elements.AddRange(beforeElements);
            elements.AddRange(new List<View> { entryEmail, entryFN, entryLN, boxGender, boxMobile, boxBirthDate,
                                               boxCountry, entryPassword, entryRePassword, UserEntryCell.BuildBreakSpace(10),
                                               boxMarketAgree, boxMarketOptions, boxTnC
            });
            if (afterElements != null)
                elements.AddRange(afterElements);
            return elements;
        }

        /// <summary>
        /// Each check is chained through isSuccessed, so one failure makes the overall result
        /// false. Each failure shows its message beside the related control.
        /// </summary>
        private bool Fields_OrderOnDataValidation(CustomErrorLayout register)
        {
            //email
			bool isSuccessed = true;
            isSuccessed = ValidateHelper.ValidateControl(isSuccessed, new Func<Error>(() =>
            {
                string error = null;
                var hasError = ValidateHelper.ValidateEmail(entryEmail.Text, out error);
                // A true result from ValidateEmail is mapped to ErrorCode 0 (pass). False maps to
                // ErrorCode 1 with the helper's message.
                return new Error() { ErrorCode = (hasError ? 0 : 1), Message = (hasError ? "" : error) };
            }), delegate (string msg) { register.ShowError(entryEmail, msg); });
            
            //first name
			isSuccessed = ValidateHelper.ValidateControl_DataEmpty(isSuccessed, entryFN, delegate (string msg) { register.ShowError(entryFN, msg); });
            //last name
			isSuccessed = ValidateHelper.ValidateControl_DataEmpty(isSuccessed, entryLN, delegate (string msg) { register.ShowError(entryLN, msg); });

            //sex
            isSuccessed = ValidateHelper.ValidateControl(isSuccessed, new Func<Error>(() =>
            {
                var hasError = !chkGenderM.Checked && !chkGenderFM.Checked;
                return new Error() { ErrorCode = hasError ? 1 : 0, Message = hasError ? Message.FieldRequireError : "" };
            }), delegate (string msg) { register.ShowError(boxGender, msg); });

            //mobile country code
            isSuccessed = ValidateHelper.ValidateControl(isSuccessed, new Func<Error>(() =>
            {
                var hasError = pickerMobileCode.SelectedIndex == 0;
                return new Error() { ErrorCode = hasError ? 1 : 0, Message = hasError ? Message.FieldRequireError : "" };
            }), delegate (string msg) { register.ShowError(lblMobileCountryCode, msg, boxMobile, true, true); });

            //mobile num
            isSuccessed = ValidateHelper.ValidateControl(isSuccessed, new Func<Error>(() =>
            {
                string error = string.Empty;
                // The number is validated together with the selected country code value.
                var hasError = ValidateHelper.ValidatePhoneNumber(entryMobileNum.Text, pickerMobileCode.Value, out error);
                return new Error() { ErrorCode = hasError ? 0 : 1, Message = hasError ? "" : error };
            }), delegate (string msg) { register.ShowError(entryMobileNum, msg, boxMobile, true, false); });

			//Birthday
			isSuccessed = ValidateHelper.ValidateControl(isSuccessed, new Func<Error>(() =>
			{
				var hasError = isSelectedBirthDay;
				return new Error() { ErrorCode = hasError ? 0 : 1, Message = hasError ? "" : Message.FieldRequireError };
			}), delegate (string msg) { register.ShowError(boxBirthDate, msg); });

            //Country choose
            isSuccessed = ValidateHelper.ValidateControl(isSuccessed, new Func<Error>(() =>
            {
                var hasError = pickerCountry.SelectedIndex == 0;
                return new Error() { ErrorCode = hasError ? 1 : 0, Message = hasError ? Message.FieldRequireError : "" };
            }), delegate (string msg) { register.ShowError(boxCountry, msg); });

            //password
            if (FacebookProfile == null)
            {
                isSuccessed = ValidateHelper.ValidateControl(isSuccessed, new Func<Error>(() =>
				{
					string error = null;
					var hasError = ValidateHelper.TryToValidatePassword(entryPassword.Text, out error);
					return new Error() { ErrorCode = hasError ? 0 : 1, Message = hasError ? "" : error };
				}), delegate (string msg) { register.ShowError(entryPassword, msg); });
                //confirm password
                isSuccessed = ValidateHelper.ValidateControl(isSuccessed, new Func<Error>(() =>
				{
					string error = null;
					// The confirmation must first pass the password rules on its own. Only then is
					// it compared with the first password.
					var hasError = ValidateHelper.TryToValidatePassword(entryRePassword.Text, out error);
					if (hasError)
					{
						hasError = ValidateHelper.TryToValidateConfirmPassword(entryPassword.Text, entryRePassword.Text, out error);
					}
					return new Error() { ErrorCode = hasError ? 0 : 1, Message = hasError ? "" : error };
				}), delegate (string msg) { register.ShowError(entryRePassword, msg); });
            }

            //tnc
            isSuccessed = ValidateHelper.ValidateControl(isSuccessed, new Func<Error>(() =>
            {
                var hasError = chkAgreeTnC.Checked;
                return new Error() { ErrorCode = hasError ? 0 : 1, Message = hasError ? "" : Message.PleaseAcceptTnC };
            }), delegate (string msg) { register.ShowError(chkAgreeTnC, msg, boxTnC); });

            if (!isSuccessed)
            {
                // Scrolls to 40 units above the error position reported by the error layout,
                // clamped at 0. For example, 300 scrolls to 260 and 30 scrolls to 0. The scroll is
                // not awaited.
                var mustPoint = register.CurrentYErrorControl > 40 ? register.CurrentYErrorControl - 40 : 0;
                scroll.ScrollToAsync(0, mustPoint, false);
            }

            return isSuccessed;
        }

        /// <summary>
        /// Registers every text entry and checkbox with layoutError. The pickers and the birth date
        /// box get their errors cleared by their own change handlers instead.
        /// </summary>
        private void Fields_OrderOnRegisterErrorEvent(CustomErrorLayout register)
        {
            layoutError.RegisterCheckErrorEntry(entryEmail);
            layoutError.RegisterCheckErrorEntry(entryFN);
            layoutError.RegisterCheckErrorEntry(entryLN);
            layoutError.RegisterCheckErrorCheckBox(chkGenderFM);
            layoutError.RegisterCheckErrorCheckBox(chkGenderM);
            layoutError.RegisterCheckErrorEntry(entryMobileNum);
            layoutError.RegisterCheckErrorEntry(entryPassword);
            layoutError.RegisterCheckErrorEntry(entryRePassword);
            layoutError.RegisterCheckErrorCheckBox(chkAgreeMarket);
            layoutError.RegisterCheckErrorCheckBox(chkMarketEmail);
            layoutError.RegisterCheckErrorCheckBox(chkMarketSMS);
            layoutError.RegisterCheckErrorCheckBox(chkMarketMail);
            layoutError.RegisterCheckErrorCheckBox(chkMarketCall);
            layoutError.RegisterCheckErrorCheckBox(chkAgreeTnC);
        }

        public void SetFacebookProfile(FacebookProfile facebookProfile)
        {
            FacebookProfile = facebookProfile;
        }

        /// <summary>
        /// This page builds only the standard SignupBody, so callers receive null here.
        /// </summary>
        public CustomSignupBody CreateCustomSignupBody()
        {
            return null;
        }

        public bool EnableConfirmPopup()
		{
			// A themed label is built for the "ConfirmPopup_Enable" id, and its visibility is used
			// as the switch for showing the confirmation popup.
			var enabledConfirmPopup = new CustomLabel("ConfirmPopup_Enable", pageId, null, null);
			if (enabledConfirmPopup == null)
				return false;
			
			return enabledConfirmPopup.IsVisible;
		}

        public void ShowConfirmPopup(SignupBody signupBody)
        {
            // Confirming in the popup runs ConfirmSignUpAsync on the view model.
            ShowPopupMessage_ConfirmSignUp(signupBody, new Action(async () => { await viewModel.ConfirmSignUpAsync(); }), null);
        }

        /// <summary>
        /// External-media sign-up bodies are not built by this page; callers receive null.
        /// </summary>
        public ExternalSignupBody CreateEXternalSignupBody(string mediaCode, string token)
        {
            return null;
        }

        public void SetAppleProfile(string ids_token)
        {
        }
        #endregion
    }
}
