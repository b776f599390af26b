/*
 * A registration page that builds its form only once sign-up content is available, lets the user
 * type their details or prefill them from a Facebook profile, checks the fields in a fixed order
 * and turns them into a SignupBody. BuildContentContainer either builds the form at once from the
 * content kept in a static field, or shows a loading overlay and asks the view model to fetch it,
 * after which FillContentSectionCheckbox builds the layout. BuildMainLayout creates every control
 * through the UserEntryCell builders and stores them in fields, so the FacebookProfile setter,
 * validation and CreateSignupBody only work after it has run. Errors are reported through the
 * CustomErrorLayout returned by the form builder, and the scroll view is moved towards the failing
 * control.
 */
using System;
using CocosSharp;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Views.Custom;
using Wallet.Views.CustomControl;
using Wallet.Views.CustomLayout;
using Wallet.Views.ViewCells;
using Wallet.ViewModels;
using Wallet.ViewModels.Customize;
using System.Collections.Generic;
using Wallet.Scenes.Login;
using Xamarin.Forms;


namespace Wallet.Views.Customize
{
    /// <summary>
    /// Implements ISignupView so the view model can call back into the page, for example with
    /// GetFacebookProfileFinished or SignupFinished, and GetMvvmView hands out this same instance.
    /// </summary>
    public class LANREROSignupPage : HeaderBasePage<ISignupView, CustomizeSignUpViewModel>, ISignupView
    {
        /// <summary>
        /// Passed with each control id to the builders and labels, which use the pair to look up
        /// their display settings.
        /// </summary>
        protected override string pageId => "SignupPage";

        //ui
        CustomLabel noFbLabel;
        CustomLabel lblBirthDate;
        CustomLabel lblCountry;
        CustomLabel lblMobileCountryCode;

        /// <summary>
        /// All entries, checkboxes and boxes below stay null until BuildMainLayout assigns them
        /// through out parameters.
        /// </summary>
        CustomEntryEx entryFN;
        CustomEntryEx entryLN;
        CustomEntryEx entryNRIC;
        CustomEntryEx entryEmail;
        CustomEntryEx entryMobileNum;
        CustomEntryEx entryPassword;
        CustomEntryEx entryRePassword;

        /// <summary>
        /// The gender pair and the NRIC yes/no pair act as radio buttons, because their change
        /// handlers always set the partner to the opposite state.
        /// </summary>
        XLabs.Forms.Controls.CheckBox chkAgreeTnC;
        XLabs.Forms.Controls.CheckBox chkAgreeMarket;
        XLabs.Forms.Controls.CheckBox chkMarketEmail;
        XLabs.Forms.Controls.CheckBox chkMarketSMS;
        XLabs.Forms.Controls.CheckBox chkMarketMail;
        XLabs.Forms.Controls.CheckBox chkMarketCall;
        XLabs.Forms.Controls.CheckBox chkYesNRIC;
        XLabs.Forms.Controls.CheckBox chkNoNRIC;
        XLabs.Forms.Controls.CheckBox chkGenderM;
        XLabs.Forms.Controls.CheckBox chkGenderFM;

        CustomButton btnSave;
        CustomButton btnSignup;

        CustomStackLayout boxNRIC;

        CustomStackLayout boxGender;
        CustomStackLayout boxBirthDate;
        CustomStackLayout boxMobile;
        CustomStackLayout boxMarketAgree;
        CustomStackLayout boxMarketOptions;
        CustomStackLayout boxTnC;

        View boxCountry;
        CustomErrorLayout layoutError;
        ScrollView scroll;
        public Models.FacebookProfile facebookProfile;
        /// <summary>
        /// Static, so it is shared by every instance of the page: once one instance has filled it,
        /// later instances build the form without fetching again.
        /// </summary>
        static Models.Network.Responses.SignUpContentResponse signUpFormContent;

        DatePicker datePickerDoB;
        CustomMobileCodePicker pickerMobileCode;
        CustomCountryPicker pickerCountry;

        public FacebookProfile FacebookProfile
        {
            get => facebookProfile;
            // Before the form exists the value is only stored; FillContentSectionCheckbox
            // reassigns the property afterwards so a stored profile is applied to the new
            // controls.
            set
            {
                if (entryFN != null)
                {
                    entryFN.Text = value?.FirstName;
                    entryLN.Text = value?.LastName;
                    entryEmail.Text = value?.Email;
                    btnSave.IsVisible = value != null;
                    btnSignup.IsVisible = value == null;
                    // With a profile the password fields are hidden and the Facebook save button
                    // replaces the normal sign-up button; a null value reverses this and clears
                    // the name and email entries.
                    entryRePassword.IsVisible = value == null;
                    entryPassword.IsVisible = value == null;

                    if (value?.Gender != null)
                    {
                        // The comparison is ordinal and case-sensitive, so only "male" checks the
                        // male box; any other non-null value, such as "Male" or "female", checks
                        // the female box.
                        bool IsMale = value.Gender.Equals("male");
                        chkGenderM.Checked = IsMale;
                        chkGenderFM.Checked = !IsMale;
                    }
                    else
                    {
                        chkGenderM.Checked = false;
                        chkGenderFM.Checked = false;
                    }

                    // Besides repeating the button visibility, this swaps the Facebook header
                    // image and shows or hides the label beside it.
                    UpdateRegisterFBButton(value != null);
                }

                facebookProfile = value;
            }
        }

        string fldBirthdayDisplay
        {
            // A null label text reads as an empty string, and surrounding spaces are dropped.
            get => (lblBirthDate.Text ?? string.Empty).Trim();
            set => lblBirthDate.Text = $"{value}";
        }

        string fldGenderValue
        {
            // Returns "F" whenever the male box is unchecked, including when neither box is
            // checked.
            get => (chkGenderM.Checked ? "M" : "F");
            set
            {
                chkGenderM.Checked = value.StartsWith("M");
                chkGenderFM.Checked = !chkGenderM.Checked;
            }
        }

        public string SelectedLanguageCode => AppSettings.Instance.CurrentLanguageCode;

        protected CustomLabel versionLabel;

        protected CustomLabel VersionLabel
        {
            get
            {
                // Created on first access and then reused, so the same label instance is returned
                // every time.
                return this.versionLabel ?? (this.versionLabel = CreateVersionLabel());
            }
        }

        /// <summary>
        /// When true, the Facebook login runs through the hardware call and the HandleFbLogin
        /// callback; when false, a separate LoginFacebookPage is opened.
        /// </summary>
        private bool IsUseFBSDK = true;

        protected override bool ShouldShowTopRightButton()
        {
            return false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override void BuildContentContainer()
        {
            // The fetch is started without awaiting it and the container is left empty for now;
            // the loading overlay stays up until FillContentSectionCheckbox hides it.
            if (signUpFormContent == null)
            {
                ShowLoadingScreen(true);
                viewModel.GetSignupFormContentAsync();
                return;
            }
            FillContentSectionCheckbox(signUpFormContent);
        }

        private CustomLabel CreateVersionLabel()
        {
            return new CustomLabel("SignUpPage_VersionLabel", pageId)
            {
                Text = "Version " + Hardware.GetAppVersion(),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 10),
            };
        }

        public void FillContentSectionCheckbox(SignUpContentResponse result)
        {
            // The first result is kept for later instances, but the layout below is always built
            // from the result passed in.
            if (signUpFormContent == null)
            {
                signUpFormContent = result;
            }

            var absolute = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#EFEFEF")
            };

            // The proportional rectangle with AbsoluteLayoutFlags.All makes the form fill the
            // whole absolute layout.
            absolute.Children.Add(BuildMainLayout(result), new Rectangle(0, 0, 1.0, 1.0), AbsoluteLayoutFlags.All);

            contentContainer.Children.Add(absolute);

            contentContainer.BackgroundColor = Color.FromHex("#EFEFEF");
            // Called by hand because the form is added after the page has already appeared.
            OnAppearing();

            ShowLoadingScreen(false);
            // Reapplies any profile set before the controls existed; see the FacebookProfile
            // setter.
            FacebookProfile = FacebookProfile;
        }

        void HandleFbLogin(string accessToken)
        {
            // An empty or null token skips the profile request, but the handler still unsubscribes
            // below.
            if (!string.IsNullOrEmpty(accessToken))
                viewModel.GetFacebookProfile(accessToken);
            // Removing itself means each tap subscribes once and receives one callback, so
            // repeated taps do not pile up handlers.
            App.Instance.FacebookLoginHandler -= HandleFbLogin;
        }

        CustomImage signUpFbButton;

        void UpdateRegisterFBButton(bool isFBProfileProvided)
        {
            // The image is restyled by switching its ControlId and reapplying the theme: with a
            // profile it becomes "Signup_WO_Fb", without one "Signup_With_Fb".
            signUpFbButton.ControlId = isFBProfileProvided ? "Signup_WO_Fb" : "Signup_With_Fb";
            ThemeHelper.ApplyTheme(signUpFbButton);
            noFbLabel.IsVisible = !isFBProfileProvided;
            btnSave.IsVisible = isFBProfileProvided;
            btnSignup.IsVisible = !isFBProfileProvided;
        }

        /// <summary>
        /// Starts the Facebook login if no profile is set, otherwise clears the Facebook profile.
        /// </summary>
        void SignUpButtonClicked()
        {
            if (facebookProfile == null)
                FBLoginTapped();
            else
                RegisterWOFBButtonTapped();
        }

        void FBLoginTapped()
        {
            if (IsUseFBSDK == true)
            {
                App.Instance.FacebookLoginHandler += HandleFbLogin;

                Hardware.RequestLoginFacebook();
            }
            else
            {
                viewModel.OpenPageNonBack(new LoginFacebookPage() { IsLogin = false });
            }
        }

        /// <summary>
        /// Setting the property to null already clears the name and email entries and calls
        /// UpdateRegisterFBButton(false) once the form exists; the explicit call repeats that last
        /// step.
        /// </summary>
        void RegisterWOFBButtonTapped()
        {
            FacebookProfile = null;
            UpdateRegisterFBButton(false);
        }

        /// <summary>
        /// The lambdas below use fields such as layoutError, boxCountry and lblCountry that are
        /// assigned later in this method, so they rely on running only after the method has
        /// finished, on user events or on the final default selection.
        /// </summary>
        View BuildMainLayout(SignUpContentResponse result)
        {
            // Facebook
            var facebookLayout = UserEntryCell.BuildSignupHeader(out signUpFbButton, out noFbLabel, SignUpButtonClicked, "SignUpFacebook", pageId);

            // The two actions start the plain sign-up and the sign-up with Facebook on the view
            // model.
            var buttonLayout = UserEntryCell.BuilldSignupFooter(out btnSignup, out btnSave, pageId, async () => await viewModel.SignupAsync(), async () => await viewModel.SignupWithFacebookAsync(), null);

            entryEmail = UserEntryCell.BuildEntry(null, Keyboard.Email, "EmailEntry", pageId);
            entryFN = UserEntryCell.BuildEntry(null, null, "FirstNameEntry", pageId);
            entryLN = UserEntryCell.BuildEntry(null, null, "LastNameEntry", pageId);

            pickerMobileCode = new CustomMobileCodePicker( (sender) => { });
            boxMobile = UserEntryCell.BuildMobileEntry(pickerMobileCode, out lblMobileCountryCode, out entryMobileNum);
            // The picker keeps a no-op handler and its code label is hidden, so only the number
            // typed into entryMobileNum is sent.
            lblMobileCountryCode.IsVisible = false;

            pickerCountry = new CustomCountryPicker( null, null, (sender, arg) =>
              {
                  lblCountry.Text = pickerCountry.Text;
                  // Index 0 is shown in grey and counts as no country chosen, which the country
                  // check in Fields_OrderOnDataValidation rejects.
                  lblCountry.TextColor = pickerCountry.SelectedIndex == 0 ? Color.FromHex("7d7d7d") : Color.FromHex("383838");
                  layoutError.HideErrorWithChange(boxCountry);
              }, true);

            boxCountry = UserEntryCell.BuildCountryEntry(pickerCountry, out lblCountry);

            entryPassword = UserEntryCell.BuildEntry(null, null, "PasswordEntry", pageId);
            entryPassword.IsPassword = true;

            entryRePassword = UserEntryCell.BuildEntry(null, null, "PasswordConfirm", pageId);
            entryRePassword.IsPassword = true;

            // The first handler belongs to the female box and the second to the male box; value is
            // the tapped box's new state, so unchecking female also checks male, and the pair
            // always ends up opposite.
            boxGender = UserEntryCell.BuildGenderEntry(out chkGenderFM, out chkGenderM, "GenderBox",
                                                            (value) =>
                                                               {
                                                                   chkGenderM.Checked = (!value);
                                                                   layoutError.HideErrorWithChange(boxGender);
                                                               },
                                                            (value) => {
                                                                   chkGenderFM.Checked = (!value);
                                                                   layoutError.HideErrorWithChange(boxGender);
                                                               }, pageId
                                                       );

            // Answering yes clears the entry, restyles it as an NRIC field and selects country
            // index 1; answering no restyles it for a passport and selects index 0, which fails
            // the country check until the user chooses a country.
            boxNRIC = UserEntryCell.BuildNRICFINEntry(out chkYesNRIC, out chkNoNRIC, out entryNRIC, "BoxNRIC", (value) =>
                {
                    chkNoNRIC.Checked = !value;

                    if (chkYesNRIC.Checked)
                    {
                        entryNRIC.Text = "";
                        entryNRIC.ControlId = "NRICEntry";
                        entryNRIC.ApplyDisplayConfig();

                        pickerCountry.SelectedIndex = 1;
                    }
                },
                (value) => {
                    chkYesNRIC.Checked = !value;

                    if (chkNoNRIC.Checked)
                    {
                        entryNRIC.Text = "";
                        entryNRIC.ControlId = "PassportEntry";
                        entryNRIC.ApplyDisplayConfig();

                        pickerCountry.SelectedIndex = 0;
                    }
                }, pageId);

            Action<DateTime> dobSelectedAction = (newDate) =>
            {
                lblBirthDate.TextColor = Color.FromHex("#383838");
                // For example, 5 March 1990 is shown as "05-03-1990".
                fldBirthdayDisplay = newDate.ToString("dd-MM-yyyy");
                layoutError.HideErrorWithChange(boxBirthDate);
            };

            boxBirthDate = UserEntryCell.BuildBirthDateEntry(out datePickerDoB, out lblBirthDate, "DOBBox", dobSelectedAction, () => { datePickerDoB.Focus(); }, "DOBLabel", pageId);

            datePickerDoB.Unfocused += (sender, e) =>
            {
                // If the label does not yet hold a parseable date, closing the picker applies the
                // picker's current date, so closing it without choosing still shows a date.
                if (!DateTime.TryParse(lblBirthDate.Text, out DateTime parsedDate))
                {
                    dobSelectedAction(datePickerDoB.Date);
                }
            };

            // The change handler is empty; the link handler opens the membership FAQ page with the
            // HTML it receives.
            boxMarketAgree = UserEntryCell.BuildBoxMarketAd(result, out chkAgreeMarket, out chkMarketEmail, out chkMarketSMS, out chkMarketMail, out chkMarketCall, out boxMarketOptions,
                (value) =>
                {
                },
                "MarketAgreeBox", true, (value) => viewModel.OpenPageAsync(new MembershipFAQPage { HtmlContent = value })
            );

            boxTnC = UserEntryCell.BuildBoxTnC(result, out chkAgreeTnC, (linkContent) => OpenPageAsync(new TermAndConditionPage { HtmlContent = linkContent }));

            // The Facebook header comes first and the footer buttons, country picker and version
            // label last, around the fixed list of form fields.
            var fieldContainer = Fields_OrderOnUIDisplaying(new List<View>() { facebookLayout }, new List<View>() { buttonLayout, pickerCountry, VersionLabel });
            scroll = UserEntryCell.BuildProfileForm(fieldContainer, out layoutError, "SignUp_Container_Background");
            // Must run after BuildProfileForm, because that call is what assigns layoutError.
            Fields_OrderOnRegisterErrorEvent(layoutError);

            //default value

            pickerCountry.SelectedIndex = 1;

            return scroll;
        }

        public SignupBody CreateSignupBody()
        {
            var request = new SignupBody()
            {
                DateJoined = DateTime.Now
            };

            // Text fields are trimmed and null becomes an empty string; the NRIC value is
            // upper-cased but not trimmed.
            request.Email = entryEmail.Text?.Trim() ?? "";
            request.FirstName = entryFN.Text?.Trim() ?? "";
            request.LastName = entryLN.Text?.Trim() ?? "";
            request.GenderCode = fldGenderValue;
            request.Ic = entryNRIC.Text?.ToUpper() ?? "";
            request.Mobile = entryMobileNum.Text?.Trim() ?? "";
            // The birth date is never sent; Dob is always null.
            request.Dob = null;
            request.Country = pickerCountry.Text ?? "";
            request.LocationCode = Device.RuntimePlatform == Device.Android ? "LANDROID" : "LIPHONE";
            request.Interests = new List<Interest>();
            request.Properties = new List<Property>();

            // Follows fldGenderValue, so an unchecked pair gives "F" and the title "Ms".
            request.Title = fldGenderValue == "M" ? "Mr" : "Ms";
            request.Properties.Add(new Property() { Name = "NRIC/FIN NO.", Value = chkYesNRIC.Checked ? "YES" : "NO" });
            request.Properties.Add(new Property() { Name = "Contact Consent", Value = chkAgreeMarket.Checked ? "YES" : "NO" });
            // The interest code comes from the mobile settings, falling back to "INTE038" when
            // that setting is null.
            request.Interests.Add(new Interest() { Code = App.Instance.AppSettings.MobileSettings.TermCode ?? "INTE038", DisplayText = string.Empty, Value = "Y", Checked = true });

            // Null when no Facebook profile is set.
            request.FacebookToken = facebookProfile?.Token;
            return request;
        }

        public void GetFacebookProfileFinished(FacebookProfile facebookProfile)
        {
            FacebookProfile = facebookProfile;
        }

        #region Validate

        public bool Validate()
        {
            // Shows an error on each failing field and scrolls towards the error.
            return Fields_OrderOnDataValidation(layoutError);
        }

        public override void DisplayLoadError(Error err)
        {
            base.DisplayLoadError(err);
            // The overlay is hidden as well, so a failed load does not leave the submitting
            // overlay on screen.
            ShowLoading(false);
        }

        public override ISignupView GetMvvmView()
        {
            return this;
        }

		public void ShowLoading(bool isShow)
		{
			// The overlay shows the sign-up submission message.
			ShowLoadingScreen(isShow, Message.SubmittingSignUp);
		}

        public void SignupFinished(LoginResponse signupResponse)
        {
            // Both sign-up paths end on the logged-in home page.
            App.Instance.ShowLoggedInHomePage();
        }

        public void SignupWithFacebookFinished(LoginResponse result)
        {
            App.Instance.ShowLoggedInHomePage();
        }

        #endregion

        #region Fields Config in this Page

        List<View> Fields_OrderOnUIDisplaying(IList<View> beforeElements, IList<View> afterElements)
        {
            List<View> fieldWithOrder = new List<View>();

            // Either list may be null and is then skipped.
            if (beforeElements != null)
                fieldWithOrder.AddRange(beforeElements);

            fieldWithOrder.AddRange(
                new List<View> { entryFN, entryLN, boxNRIC, boxGender, entryEmail, boxCountry, boxMobile, UserEntryCell.BuildBreakSpace(10), boxMarketAgree, boxMarketOptions, boxTnC }
            );

            if (afterElements != null)
                fieldWithOrder.AddRange(afterElements);

            return fieldWithOrder;
        }

        /// <summary>
        /// The running result is passed into each helper call and replaced by its return value;
        /// each check reports ErrorCode 0 for valid and 1 for invalid, and its handler shows the
        /// message on the matching control.
        /// </summary>
        bool Fields_OrderOnDataValidation(CustomErrorLayout register)
        {
            bool isAllValid = true;

            isAllValid = ValidateHelper.ValidateControl_DataEmpty(isAllValid, entryFN, (msg) => { register.ShowError(entryFN, msg); });
            isAllValid = ValidateHelper.ValidateControl_DataEmpty(isAllValid, entryLN, (msg) => { register.ShowError(entryLN, msg); });
            // The entry must be filled whether it holds an NRIC or a passport number; the format
            // check below only applies when the yes box is checked.
            isAllValid = ValidateHelper.ValidateControl_DataEmpty(isAllValid, entryNRIC, (msg) => { register.ShowError(entryNRIC, msg, boxNRIC); });

            isAllValid = ValidateHelper.ValidateControl(isAllValid, () =>
            {
                bool isValid = true;
                string message = String.Empty;
                if (chkYesNRIC.Checked)
                    isValid = ValidateHelper.ValidateNRIC(entryNRIC.Text, out message);
                return (new Error { ErrorCode = isValid ? 0 : 1, Message = !isValid ? message : "" });
            }, (msg) => { register.ShowError(entryNRIC, msg, boxNRIC); });

            isAllValid = ValidateHelper.ValidateControl(isAllValid, () =>
              {
                  // Here the local flag is true in the failing case: neither gender box checked
                  // gives ErrorCode 1 with the required-field message.
                  bool isValid = !chkGenderM.Checked && !chkGenderFM.Checked;
                  return new Error { ErrorCode = (isValid ? 1 : 0), Message = (isValid ? Message.FieldRequireError : "") };
              }, (msg) => { register.ShowError(boxGender, msg); });

            isAllValid = ValidateHelper.ValidateControl(isAllValid, () =>
                {
                    String message = null;
                    bool isValid = ValidateHelper.ValidateEmail(entryEmail.Text, out message);
                    return (new Error { ErrorCode = isValid ? 0 : 1, Message = (!isValid ? message : "") });
                }, (msg) => { register.ShowError(entryEmail, msg); });

            // The mobile number is checked against code "65" only when the NRIC yes box is
            // checked; otherwise any value passes.
            if (chkYesNRIC.Checked)
                isAllValid = ValidateHelper.ValidateControl(isAllValid, () =>
                {
                    string message = string.Empty;
                    bool isValid = ValidateHelper.ValidatePhoneNumber(entryMobileNum.Text, "65", out message);
                    return (new Error { ErrorCode = isValid ? 0 : 1, Message = (!isValid ? message : "") });
                }, (msg) => { register.ShowError(entryMobileNum, msg, boxMobile, true); });

            isAllValid = ValidateHelper.ValidateControl(isAllValid, () =>
                {
                    // As with gender, the flag is true when the field is missing: index 0 gives
                    // ErrorCode 1.
                    bool isValid = pickerCountry.SelectedIndex == 0;
                    return new Error { ErrorCode = (isValid ? 1 : 0), Message = (isValid ? Message.FieldRequireError : "") };
                }, (msg) => { register.ShowError(boxCountry, msg); });

            isAllValid = ValidateHelper.ValidateControl(isAllValid, () =>
                {
                    Error mesg = new Error();
                    mesg.ErrorCode = chkAgreeTnC.Checked ? 0 : 1;
                    mesg.Message = (chkAgreeTnC.Checked ? "" : Message.PleaseAcceptTnC);
                    return mesg;
                }, (msg) => { register.ShowError(chkAgreeTnC, msg, boxTnC); }
            );

            // Error
            if (!isAllValid)
            {
                // Scrolls to 40 units above the error control, clamped at the top; for example, y
                // = 25 gives -15 and scrolls to 0.
                var yOfErrorControl = register.CurrentYErrorControl - 40;
                yOfErrorControl = (yOfErrorControl > 0) ? yOfErrorControl : 0;
                scroll.ScrollToAsync(0, yOfErrorControl, false);
            }

            return isAllValid;
        }

        /// <summary>
        /// Registers the entries and checkboxes with the error layout; the country and birth date
        /// boxes clear their errors through HideErrorWithChange in their own handlers instead.
        /// </summary>
        void Fields_OrderOnRegisterErrorEvent(CustomErrorLayout register)
        {
            layoutError.RegisterCheckErrorEntry(entryEmail);
            layoutError.RegisterCheckErrorEntry(entryFN);
            layoutError.RegisterCheckErrorEntry(entryLN);
            layoutError.RegisterCheckErrorCheckBox(chkGenderFM);
            layoutError.RegisterCheckErrorCheckBox(chkGenderM);
            layoutError.RegisterCheckErrorCheckBox(chkYesNRIC);
            layoutError.RegisterCheckErrorCheckBox(chkNoNRIC);
            layoutError.RegisterCheckErrorEntry(entryNRIC);
            layoutError.RegisterCheckErrorEntry(entryMobileNum);
            layoutError.RegisterCheckErrorCheckBox(chkAgreeMarket);
            layoutError.RegisterCheckErrorCheckBox(chkMarketEmail);
            layoutError.RegisterCheckErrorCheckBox(chkMarketSMS);
            layoutError.RegisterCheckErrorCheckBox(chkMarketMail);
            layoutError.RegisterCheckErrorCheckBox(chkMarketCall);
            layoutError.RegisterCheckErrorCheckBox(chkAgreeTnC);
        }

        #endregion

        public void SetFacebookProfile(FacebookProfile facebookProfile)
        {
            FacebookProfile = facebookProfile;
        }

        public CustomSignupBody CreateCustomSignupBody()
        {
            // Always returns null; this page only builds a plain SignupBody.
            return null;
        }

        public bool EnableConfirmPopup()
        {
            // A fresh label is created with the id "ConfirmPopup_Enable", and its visibility after
            // construction decides whether the confirmation popup is used.
            CustomLabel label = new CustomLabel("ConfirmPopup_Enable", pageId);
            return label?.IsVisible ?? false;
        }

        public void ShowConfirmPopup(SignupBody signupBody)
        {
            // Confirming the popup starts ConfirmSignUpAsync on the view model.
            ShowPopupMessage_ConfirmSignUp(signupBody, async () => await viewModel.ConfirmSignUpAsync());
        }

        public ExternalSignupBody CreateEXternalSignupBody(string mediaCode, string token)
        {
            // Sign-up through an external media token is not offered on this page.
            throw new NotSupportedException();
        }

        public void SetAppleProfile(string ids_token)
        {
            // Sign-up with an Apple identity token is not offered on this page.
            throw new NotSupportedException();
        }
    }
}
