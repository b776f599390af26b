/*
 * Builds, fills and validates a Xamarin.Forms sign-up form and turns its values into a SignupBody
 * for the view model. BuildContentContainer either asks the view model for form content or passes
 * stored content to FillContentSectionCheckbox, which hosts the scroll view from BuildMainLayout.
 * Most controls are created lazily by getters whose Create helpers also set backing fields, so
 * those getters must run before fields such as entryNRIC or chkGenderM are read. A Facebook
 * profile prefills name, email and gender, and swaps the password fields and signup button for a
 * save button. Validate chains per-field checks and scrolls to the error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Scenes.Login;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using Wallet.Views.CustomControl;
using Wallet.Views.CustomLayout;
using Wallet.Views.Customize;
using Wallet.Views.ViewCells;
using XLabs.Forms.Controls;
using CheckBox = XLabs.Forms.Controls.CheckBox;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace Wallet.Views
{
    /// <summary>
    /// The page is its own ISignupView (GetMvvmView returns this), so the view model drives it
    /// through the ISignupView callbacks below; CreateSignUpPage picks this class or a subclass,
    /// and the virtual members are where subclasses change layout, order and validation.
    /// </summary>
    public class SignupPage : HeaderBasePage<ISignupView, SignupViewModel>, ISignupView
    {
        /// <summary>
        /// When true, FBLoginTapped uses the native login through Hardware and a one-shot
        /// App.Instance.FacebookLoginHandler subscription; when false it opens LoginFacebookPage
        /// instead. Nothing in this class changes it.
        /// </summary>
        private bool IsUseFBSDK = true;

        #region Fields, Properties, Accessors
        /// <summary>
        /// Passed with each control id to the UserEntryCell builders, CustomLabel and the themed
        /// header button, so every control built here is tied to this page id.
        /// </summary>
        protected override string pageId => "SignupPage";
        /// <summary>
        /// Cached on the first FillContentSectionCheckbox call and read later by CreateTncBox and
        /// CreateMarketAgreeBox, so those must not run before it is set.
        /// </summary>
        protected SignUpContentResponse signUpFormContent;
        /// <summary>
        /// Both dates stay default(DateTime) until a picker's selected action runs, which is why
        /// isSelectedBirthDay and isSelectedTranDate record separately whether a choice was made.
        /// </summary>
        protected DateTime selectedDoBTime;
        protected DateTime selectedTranDateTime;
        protected CustomLabel versionLabel;

        /// <summary>
        /// Several of these are assigned only as out parameters of the Create helpers (entryNRIC,
        /// entryMobileNum) or of BuildMainLayout (entryAmount), so they are null until those have
        /// run.
        /// </summary>
        protected CustomEntryEx entryFN, entryLN, entryNRIC, entryEmail, entryMobileNum;
        protected CustomEntryEx entryPassword, entryRePassword;
        protected CheckBox chkAcknowledge, chkAgreeTnC;
        protected CheckBox chkAgreeMarket;
        protected CheckBox chkMarketEmail, chkMarketSMS, chkMarketMail, chkMarketCall;

        /// <summary>
        /// Each pair works as a two-way choice: the change callbacks in the Create helpers set each
        /// box to the opposite of its partner's new value.
        /// </summary>
        protected CheckBox chkYesNRIC, chkNoNRIC;
        protected CheckBox chkGenderM, chkGenderFM;
        protected CheckBox chkYesChildren, chkNoChildren;

        protected CustomEntryEx entryReceipt, entryAmount;
        /// <summary>
        /// Set to true only by the date-selected actions; ValidateBirthDay and ValidateReceipt test
        /// these flags instead of the DateTime values.
        /// </summary>
        private bool isSelectedBirthDay = false;
        private bool isSelectedTranDate = false;
        protected DatePicker datePickerDoB;
        private DatePicker datePickerTranDate;
        private CustomLabel noFbLabel;
        protected CustomCountryPicker pickerCountry;
        private CustomLabel lblBirthDate;
        private CustomLabel lblCountry;
        private CustomLabel lblMobileCountryCode;
        private CustomLabel lblTranDate;
        private CustomMobileCodePicker pickerMobileCode;
        /// <summary>
        /// CreatePickerMobileCode assigns pickerMobileCode inside its expression body, so every
        /// later read returns the same picker.
        /// </summary>
        protected CustomMobileCodePicker PickerMobileCode => this.pickerMobileCode ?? CreatePickerMobileCode();
        private CustomButton btnSave;
        private CustomButton btnSignup;
        private CustomImage signUpFbButton;

        protected CustomStackLayout boxMarketOptions;
        protected CustomStackLayout boxMarketAgree;

        protected CustomErrorLayout layoutError;
        protected ScrollView scroll;
        private CustomStackLayout boxNRIC;
        private CustomStackLayout boxChildren;
        private CustomStackLayout boxGender;
        private CustomStackLayout boxBirthDate;
        private CustomStackLayout boxMobile;
        private CustomStackLayout boxTranAmount;
        private CustomStackLayout boxTnC;
        private CustomStackLayout boxAcknowledge;
        private CustomStackLayout boxScannerReceipt;
        private View boxCountry;
        private ZXingScannerView scannerReceiptNo;
        /// <summary>
        /// Each lazy getter returns its backing field or calls a Create helper that assigns that
        /// field itself, so a control is built once and the checkboxes, entries and labels it fills
        /// through out parameters appear at the same moment.
        /// </summary>
        protected CustomStackLayout TncBox => this.boxTnC ?? CreateTncBox();
        protected CustomStackLayout MarketAgreeBox => this.boxMarketAgree ?? CreateMarketAgreeBox();
        protected CustomEntryEx PasswordEntry => this.entryPassword ?? CreatePasswordEntry(out this.entryPassword, "PasswordEntry");
        protected CustomEntryEx PasswordConfirmEntry => this.entryRePassword ?? CreatePasswordEntry(out this.entryRePassword, "PasswordConfirm");
        protected CustomStackLayout ChildrenInfoBox => this.boxChildren ?? CreateChildrenInfoBox();
        protected View CountryBox => this.boxCountry ?? CreateCountryBox();
        protected CustomStackLayout BirthdayBox => this.boxBirthDate ?? CreateBirthdayBox();
        protected CustomStackLayout GenderBox => this.boxGender ?? CreateGenderBox();
        protected CustomStackLayout NricBox => this.boxNRIC ?? CreateNricBox();
        protected CustomStackLayout MobileBox => this.boxMobile ?? CreateMobileBox();
        protected CustomEntryEx EmailEntry => this.entryEmail ?? (this.entryEmail = UserEntryCell.BuildEntry(null, Keyboard.Email, "EmailEntry", pageId));
        protected CustomEntryEx FirstNameEntry => this.entryFN ?? (this.entryFN = UserEntryCell.BuildEntry(null, null, "FirstNameEntry", pageId));
        protected CustomEntryEx LastNameEntry => this.entryLN ?? (this.entryLN = UserEntryCell.BuildEntry(null, null, "LastNameEntry", pageId));
        protected CustomLabel VersionLabel => this.versionLabel ?? (this.versionLabel = CreateVersionLabel());
        /// <summary>
        /// Prefers the scanner assigned by BuildReceiptScanBox; if that is null it tries the first
        /// child of boxScannerReceipt. An exception is reported through App.Instance and leaves the
        /// field null, and a null result is retried on the next read.
        /// </summary>
        private ZXingScannerView ScannerReceiptNo
        {
            get
            {
                if (null == this.scannerReceiptNo)
                {
                    try
                    {
                        this.scannerReceiptNo = this.boxScannerReceipt?.Children.FirstOrDefault() as ZXingScannerView;
                    }
                    catch (Exception ex)
                    {
                        App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                        App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                        App.Instance.SendExceptionReport();
                        this.scannerReceiptNo = null;
                    }
                }
                return this.scannerReceiptNo;
            }
        }
        /// <summary>
        /// These setters do nothing while no scanner exists, so OnAppearing and OnDisappearing can
        /// run before the form is built. IsAnalyzing is written only when the value actually
        /// changes.
        /// </summary>
        private bool IsAnalyzing { set { if (null != this.ScannerReceiptNo && this.ScannerReceiptNo.IsAnalyzing != value) { this.ScannerReceiptNo.IsAnalyzing = value; } } }
        private bool IsScanning { set { if (null != this.ScannerReceiptNo) { this.ScannerReceiptNo.IsScanning = value; } } }
        private bool IsVisibleCamera { set { if (null != this.ScannerReceiptNo) { this.ScannerReceiptNo.IsVisible = value; } } }

        protected Models.FacebookProfile facebookProfile;
        /// <summary>
        /// The setter touches the controls only once entryFN exists, that is after FirstNameEntry
        /// has been built; before then only the field is stored. FillContentSectionCheckbox
        /// reassigns the property to itself so a profile set early, as CreateSignUpPage does,
        /// reaches the controls after layout.
        /// </summary>
        public Models.FacebookProfile FacebookProfile
        {
            get { return facebookProfile; }
            set
            {
                if (null != entryFN)
                {
                    FirstNameEntry.Text = value?.FirstName;

                    LastNameEntry.Text = value?.LastName;

                    EmailEntry.Text = value?.Email;

                    // With a profile, Save replaces Signup and both password entries are hidden;
                    // ValidatePassword likewise skips its checks whenever FacebookProfile is set.
                    btnSave.IsVisible = value != null;
                    btnSignup.IsVisible = value == null;
                    PasswordConfirmEntry.IsVisible = value == null;
                    PasswordEntry.IsVisible = value == null;

                    // Gender is compared case-sensitively with "male"; any other non-null value
                    // checks female, and null clears both boxes so ValidateGender will ask for a
                    // choice.
                    if (value?.Gender != null)
                    {
                        var isMale = value.Gender.Equals("male");
                        chkGenderM.Checked = isMale;
                        chkGenderFM.Checked = !isMale;
                    }
                    else
                    {
                        chkGenderM.Checked = false;
                        chkGenderFM.Checked = false;
                    }

                    // Runs before facebookProfile is updated, which is fine because it only uses
                    // the flag passed in.
                    UpdateRegisterFBButton(value != null);
                }

                facebookProfile = value;
            }
        }

        /// <summary>
        /// Reads and writes the label beside the birth date picker; the selected action writes the
        /// date in dd-MM-yyyy form.
        /// </summary>
        private string fldBirthdayDisplay
        {
            get
            {
                return lblBirthDate.Text?.Trim() ?? "";
            }

            set
            {
                lblBirthDate.Text = $"{value}";
            }
        }

        /// <summary>
        /// The setter adds two leading spaces to the displayed date and the getter trims them off
        /// again.
        /// </summary>
        private string fldTransactionDisplay
        {
            get
            {
                return lblTranDate.Text?.Trim() ?? "";
            }

            set
            {
                lblTranDate.Text = $"  {value}";
            }
        }

        /// <summary>
        /// Any state other than male checked reads as "F", including neither box checked, so
        /// ValidateGender must run before the value means anything. The setter checks male for any
        /// value starting with "M" and female otherwise; a null value throws a
        /// NullReferenceException.
        /// </summary>
        protected string fldGenderValue
        {
            get
            {
                if (chkGenderM.Checked) return "M";
                else return "F";
            }
            set
            {
                chkGenderM.Checked = value.StartsWith("M");
                chkGenderFM.Checked = !chkGenderM.Checked;
            }
        }

        public string SelectedLanguageCode => AppSettings.Instance.CurrentLanguageCode;

        #endregion

        #region BasePage Methods
        protected override bool ShouldShowTopRightButton()
        {
            return false;
        }

        /// <summary>
        /// Turns scanning and analysis on each time the page appears; before the form exists the
        /// setters see no scanner and do nothing.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.IsScanning = true;
            this.IsAnalyzing = true;
        }
        protected override void OnDisappearing()
        {
            //Turning off the camera right after the ScanSuccess event was fired 
            //will cause crach in iOS, but we still need to check this flag in camera.
            if (Device.RuntimePlatform == Device.iOS) this.IsScanning = false;
            // Analysis is switched off on every platform, while on platforms other than iOS the
            // camera itself keeps scanning.
            this.IsAnalyzing = false;
            base.OnDisappearing();
        }
        #endregion

        /// <summary>
        /// On the first build only the content request starts and the page stays behind the loading
        /// screen; FillContentSectionCheckbox builds the form and hides that screen. Later builds
        /// reuse the cached content.
        /// </summary>
        protected override void BuildContentContainer()
        {
            if (signUpFormContent == null)
            {
                ShowLoadingScreen(true);
                viewModel.GetSignupFormContentAsync();
            }
            else
            {
                FillContentSectionCheckbox(signUpFormContent);
            }
        }

        /// <summary>
        /// Only the first result is cached, but the layout is built from the result passed in, and
        /// each call adds another panel to contentContainer.
        /// </summary>
        public virtual void FillContentSectionCheckbox(SignUpContentResponse result)
        {
            if (signUpFormContent == null) signUpFormContent = result;
            var panel = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#EFEFEF")
            };

            // Rectangle(0, 0, 1, 1) with AbsoluteLayoutFlags.All is proportional, so the form
            // fills the whole panel.
            panel.Children.Add(BuildMainLayout(result), new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            contentContainer.Children.Add(panel);


            contentContainer.BackgroundColor = Color.FromHex("#EFEFEF");
            // Calls the base OnAppearing rather than this class's override, so the scanner flags
            // are not touched here.
            base.OnAppearing();
            ShowLoadingScreen(false);
            // Self-assignment re-runs the FacebookProfile setter now that entryFN exists, applying
            // a profile stored before the layout was built.
            FacebookProfile = FacebookProfile;
        }

        /// <summary>
        /// The change callback copies the picker text into the visible label, clears any error on
        /// it, and colours it one way while index 0 is selected (the state ValidateMobileNumber
        /// rejects) and another once a real code is chosen.
        /// </summary>
        private CustomMobileCodePicker CreatePickerMobileCode() => this.pickerMobileCode = new CustomMobileCodePicker(sender =>
        {
            this.lblMobileCountryCode.Text = this.pickerMobileCode.Text;
            this.layoutError.HideErrorWithChange(this.lblMobileCountryCode);
            this.lblMobileCountryCode.TextColor = this.pickerMobileCode.SelectedIndex == 0 ? Color.FromHex("7d7d7d") : Color.FromHex("383838");
        });

        /// <summary>
        /// A non-empty token makes the view model fetch the profile, which comes back through
        /// GetFacebookProfileFinished. The handler removes itself on every call, empty token
        /// included, so each FBLoginTapped subscription fires once.
        /// </summary>
        private void HandleFbLogin(string accessToken)
        {
            if (!string.IsNullOrEmpty(accessToken))
            {
                viewModel.GetFacebookProfile(accessToken);
            }
            App.Instance.FacebookLoginHandler -= HandleFbLogin;
        }

        /// <summary>
        /// Switches the header image between its two ControlIds and reapplies the theme for the new
        /// id, then toggles the no-Facebook label and the Save and Signup buttons to match.
        /// </summary>
        private void UpdateRegisterFBButton(bool isFBProfileProvided)
        {
            signUpFbButton.ControlId = isFBProfileProvided ?
                "Signup_WO_Fb" :
                "Signup_With_Fb";
            signUpFbButton.PageId = pageId;
            ThemeHelper.ApplyTheme(signUpFbButton);

            noFbLabel.IsVisible = !isFBProfileProvided;
            btnSave.IsVisible = isFBProfileProvided;
            btnSignup.IsVisible = !isFBProfileProvided;
        }

        /// <summary>
        /// The header button toggles: with a profile loaded it returns to plain signup, otherwise
        /// it starts a Facebook login.
        /// </summary>
        private void SignUpButtonClicked()
        {
            if (this.facebookProfile != null)
            {
                RegisterWOFBButtonTapped();
            }
            else
            {
                FBLoginTapped();
            }
        }

        private void FBLoginTapped()
        {
            if (IsUseFBSDK)
            {
                App.Instance.FacebookLoginHandler += HandleFbLogin;
                Hardware.RequestLoginFacebook();
            }
            else
            {
                this.viewModel.OpenPageNonBack(new LoginFacebookPage
                {
                    IsLogin = false,
                });
            }
        }

        /// <summary>
        /// Clearing the profile empties name, email and gender and shows the passwords again
        /// through the setter; the explicit UpdateRegisterFBButton call also updates the header
        /// when entryFN is still null and the setter skipped the controls.
        /// </summary>
        private void RegisterWOFBButtonTapped()
        {
            this.FacebookProfile = null;
            UpdateRegisterFBButton(false);
        }

        /// <summary>
        /// Fills signUpFbButton and noFbLabel, which UpdateRegisterFBButton needs, so the header
        /// must be built before any profile is applied.
        /// </summary>
        protected CustomStackLayout CreateHeader()
        {
            return UserEntryCell.BuildSignupHeader(out this.signUpFbButton, out this.noFbLabel, SignUpButtonClicked, "SignUpFacebook", pageId);
        }

        /// <summary>
        /// Fills btnSignup and btnSave; the first callback runs the plain SignupAsync and the
        /// second SignupWithFacebookAsync in the view model.
        /// </summary>
        protected virtual CustomStackLayout CreateFooter()
        {
            return UserEntryCell.BuilldSignupFooter(out this.btnSignup, out this.btnSave, pageId, async () =>
            {
                await this.viewModel.SignupAsync();
            }, async () =>
            {
                await this.viewModel.SignupWithFacebookAsync();
            });
        }

        /// <summary>
        /// The market box, receipt scanner, receipt entry and transaction box are built up front
        /// because Fields_OrderOnUIDisplaying adds their backing fields directly, while the other
        /// fields are created by their getters as that list is assembled. Error registration runs
        /// last, once layoutError exists and every control it registers has been built.
        /// </summary>
        public virtual View BuildMainLayout(SignUpContentResponse result)
        {
            CreateMarketAgreeBox();
            // A successful scan writes the decoded text into entryReceipt, which is assigned by
            // the next statement.
            boxScannerReceipt = UserEntryCell.BuildReceiptScanBox(
                result,
                out scannerReceiptNo, 
                scanResult => 
                {
                    this.entryReceipt.Text = scanResult.Text;
                });

            this.entryReceipt = UserEntryCell.BuildEntry(null, null, "ReceiptEntry", pageId);

            // Shared by the picker's date callback and the Unfocused handler below: it marks the
            // date as chosen, keeps the DateTime, shows it as dd-MM-yyyy and clears the date
            // error.
            var transDateSelectedAction = new Action<DateTime>(newDate =>
            {
                this.lblTranDate.TextColor = Color.FromHex("#383838");
                this.isSelectedTranDate = true;
                this.selectedTranDateTime = newDate;
                this.fldTransactionDisplay = newDate.ToString("dd-MM-yyyy");
                this.layoutError.HideErrorWithChange(lblTranDate);
            });

            this.boxTranAmount = UserEntryCell.BuildTransactionAmountEntry(out this.datePickerTranDate, out this.lblTranDate, out this.entryAmount,
                 null, transDateSelectedAction, () => { this.datePickerTranDate.Focus(); }, "TransactionDateLabel", pageId);

            // When the picker closes and the label text still fails DateTime.TryParse, as the
            // label's initial text does, the picker's current Date is applied, so closing the
            // picker leaves a chosen date.
            datePickerTranDate.Unfocused += (sender, e) =>
            {
                DateTime date;
                if (!DateTime.TryParse(this.lblTranDate.Text, out date))
                {
                    transDateSelectedAction.Invoke(datePickerTranDate.Date);
                }
            };

            // Fills chkAcknowledge; the box is later shown or hidden by the receipt action
            // registered in Fields_OrderOnRegisterErrorEvent.
            this.boxAcknowledge = UserEntryCell.BuildBoxAcknowledge(result, out this.chkAcknowledge, "");


            var beforeElements = new List<View>()
            {
                CreateHeader()
            };

            // Fields_OrderOnUIDisplaying places these after the main fields, so the footer and
            // these controls come last in the list given to BuildProfileForm.
            var afterElements = new List<View>
            {
                CreateFooter(),
                this.datePickerDoB,
                this.datePickerTranDate,
                this.pickerCountry,
                this.PickerMobileCode,
                this.VersionLabel                
            };


            // The result runs header first, then the fields in display order, then the footer
            // group.
            var orderFields = Fields_OrderOnUIDisplaying(beforeElements, afterElements);

            // Also assigns layoutError, which the change callbacks of the lazily built fields use
            // whenever they run.
            this.scroll = UserEntryCell.BuildProfileForm(orderFields, out this.layoutError, "SignUp_Container_Background");

            // Receives the same layoutError that the method also reads through the field.
            Fields_OrderOnRegisterErrorEvent(this.layoutError);
            return scroll;
        }

        /// <summary>
        /// Reads values straight from the controls and does no validation itself: email, names and
        /// mobile are trimmed, NRIC is upper-cased but not trimmed, and missing text becomes an
        /// empty string. Dates come from the stored selections, so an unpicked transaction date
        /// stays default(DateTime).
        /// </summary>
        public virtual SignupBody CreateSignupBody()
        {
            var signupBody = new SignupBody()
            {
                DateJoined = DateTime.Now
            };

            signupBody.Email = EmailEntry.Text?.Trim() ?? "";
            signupBody.FirstName = FirstNameEntry.Text?.Trim() ?? "";
            signupBody.LastName = LastNameEntry.Text?.Trim() ?? "";
            signupBody.GenderCode = fldGenderValue;
            signupBody.Ic = entryNRIC.Text?.ToUpper() ?? "";
            signupBody.MobileCountryCode = this.PickerMobileCode.Value ?? "";
            signupBody.Mobile = entryMobileNum.Text?.Trim() ?? "";
            // Stays default(DateTime) unless a birth date was picked, a case ValidateBirthDay
            // rejects.
            signupBody.Dob = selectedDoBTime;
            signupBody.Country = pickerCountry.Text ?? "";
            signupBody.Password = PasswordEntry.Text ?? "";
            signupBody.Receipt = new Receipt
            {
                ReceiptNumber = entryReceipt.Text ?? "",
                TransactionAmount = entryAmount.Text ?? "",
                TransactionDate = this.selectedTranDateTime,
            };

            // Any platform other than Android gets the second location code.
            signupBody.LocationCode = Device.RuntimePlatform == Device.Android ? "LANDROID" : "LIPHONE";


            signupBody.Interests = new List<Interest>();

            signupBody.Properties = new List<Property>();

            // fldGenderValue returns "F" when neither box is checked, so an unset gender still
            // yields "Ms".
            signupBody.Title = fldGenderValue == "M" ? "Mr" : "Ms";

            // Three yes/no properties are sent under fixed names; the NRIC one records which
            // checkbox was ticked, not whether a number was entered.
            signupBody.Properties.Add(new Property
            {
                Name = "NRIC/FIN NO.",
                Value = chkYesNRIC.Checked ? "YES" : "NO"
            });

            signupBody.Properties.Add(new Property
            {
                Name = "Children Age 14",
                Value = chkYesChildren.Checked ? "YES" : "NO"
            });

            signupBody.Properties.Add(new Property
            {
                Name = "Contact Consent",
                Value = chkAgreeMarket.Checked ? "YES" : "NO"
            });

            // One interest is always added with Checked true; its code comes from the mobile
            // settings, or the literal fallback when that setting is null.
            signupBody.Interests.Add(new Interest()
            {
                Code = App.Instance.AppSettings.MobileSettings.TermCode ?? "INTE038",
                DisplayText = string.Empty,
                Value = "Y",
                Checked = true,
            });

            // Null when signing up without Facebook.
            signupBody.FacebookToken = this.facebookProfile?.Token;

            return signupBody;
        }

        #region ISignupView
        /// <summary>
        /// Reached after the profile fetch started in HandleFbLogin; the setter then refreshes the
        /// form.
        /// </summary>
        public void GetFacebookProfileFinished(FacebookProfile facebookProfile)
        {
            this.FacebookProfile = facebookProfile;
        }

        /// <summary>
        /// Also drops the submitting overlay, so a failed request does not leave the page behind
        /// the loading screen.
        /// </summary>
        public override void DisplayLoadError(Error err)
        {
            base.DisplayLoadError(err);

            this.ShowLoading(false);
        }

        public override ISignupView GetMvvmView()
        {
            return this;
        }

        /// <summary>
        /// Uses the SubmittingSignUp message, unlike the plain loading screen shown in
        /// BuildContentContainer.
        /// </summary>
        public void ShowLoading(bool isShow)
        {
            this.ShowLoadingScreen(isShow, Message.SubmittingSignUp);
        }

        /// <summary>
        /// Both signup paths end the same way, with App switching to the logged-in home page; the
        /// response is not read here.
        /// </summary>
        public void SignupFinished(LoginResponse signupResponse)
        {
            App.Instance.ShowLoggedInHomePage();
        }

        public void SignupWithFacebookFinished(LoginResponse result)
        {
            App.Instance.ShowLoggedInHomePage();
        }
        #endregion

        /// <summary>
        /// The getters in this list also create their controls, so an override that leaves a getter
        /// out leaves its backing fields null for error registration, validation and
        /// CreateSignupBody.
        /// </summary>
        protected virtual List<View> Fields_OrderOnUIDisplaying(IList<View> beforeElements,  IList<View> afterElements)
        {
            var orderFields = new List<View>();

            if (beforeElements != null)
            {
                orderFields.AddRange(beforeElements);
            }

            orderFields.AddRange(new List<View>
            {
                EmailEntry,
                FirstNameEntry,
                LastNameEntry,
                GenderBox,
                NricBox,
                MobileBox,
                BirthdayBox,
                CountryBox,
                ChildrenInfoBox,
                PasswordEntry,
                PasswordConfirmEntry,
                boxScannerReceipt,
                entryReceipt,
                this.boxTranAmount,
                UserEntryCell.BuildBreakSpace(10),
                MarketAgreeBox,
                boxMarketOptions,
                TncBox,
                boxAcknowledge
            });

            if (afterElements != null)
            {
                orderFields.AddRange(afterElements);
            }

            return orderFields;
        }

        /// <summary>
        /// Every control listed must already exist, which BuildMainLayout ensures by calling this
        /// after the field list has been built.
        /// </summary>
        protected virtual void Fields_OrderOnRegisterErrorEvent(CustomErrorLayout register)
        {
            this.layoutError.RegisterCheckErrorEntry(EmailEntry);
            this.layoutError.RegisterCheckErrorEntry(FirstNameEntry);
            this.layoutError.RegisterCheckErrorEntry(LastNameEntry);
            this.layoutError.RegisterCheckErrorCheckBox(chkGenderFM);
            this.layoutError.RegisterCheckErrorCheckBox(chkGenderM);
            this.layoutError.RegisterCheckErrorCheckBox(chkYesNRIC);
            this.layoutError.RegisterCheckErrorCheckBox(chkNoNRIC);
            this.layoutError.RegisterCheckErrorEntry(entryNRIC);
            this.layoutError.RegisterCheckErrorEntry(entryMobileNum);
            this.layoutError.RegisterCheckErrorCheckBox(chkYesChildren);
            this.layoutError.RegisterCheckErrorCheckBox(chkNoChildren);
            this.layoutError.RegisterCheckErrorEntry(PasswordEntry);
            this.layoutError.RegisterCheckErrorEntry(PasswordConfirmEntry);

            // The extra action hides boxAcknowledge once a receipt number is present, matching
            // ValidateReceiptAcknowlege, which asks for acknowledgement only when there is no
            // receipt.
            this.layoutError.RegisterCheckErrorEntry(entryReceipt, () =>
            {
                boxAcknowledge.IsVisible = string.IsNullOrWhiteSpace(this.entryReceipt.Text);
            });

            this.layoutError.RegisterCheckErrorEntry(entryReceipt);
            this.layoutError.RegisterCheckErrorEntry(entryAmount);
            this.layoutError.RegisterCheckErrorCheckBox(chkAgreeMarket);
            this.layoutError.RegisterCheckErrorCheckBox(chkMarketEmail);
            this.layoutError.RegisterCheckErrorCheckBox(chkMarketSMS);
            this.layoutError.RegisterCheckErrorCheckBox(chkMarketMail);
            this.layoutError.RegisterCheckErrorCheckBox(chkMarketCall);
            this.layoutError.RegisterCheckErrorCheckBox(chkAgreeTnC);
            this.layoutError.RegisterCheckErrorCheckBox(chkAcknowledge);
        }

        /// <summary>
        /// Called by CreateSignUpPage before any layout exists; the setter then only stores the
        /// profile until FillContentSectionCheckbox applies it.
        /// </summary>
        public void SetFacebookProfile(FacebookProfile facebookProfile)
        {
            this.FacebookProfile = facebookProfile;
        }

        /// <summary>
        /// Returns false and scrolls to the reported error when any check fails.
        /// </summary>
        public bool Validate()
        {
            return Fields_OrderOnDataValidation(this.layoutError);
        }

        /// <summary>
        /// Runs the same email check as ValidateEmail but has no early return of its own, so the
        /// incoming flag is handled only by ValidateControl.
        /// </summary>
        protected bool ValidateTextLength(bool valid, CustomErrorLayout register)
        {
            return ValidateHelper.ValidateControl(valid, () => {
                string message = null;
                var valid_pass = ValidateHelper.ValidateEmail(EmailEntry.Text, out message);
                return new Error()
                {
                    ErrorCode = valid_pass ? 0 : 1,
                    Message = valid_pass ? "" : message
                };
            }, msg => 
            {
                register.ShowError(EmailEntry, msg);
            });
        }

        /// <summary>
        /// ValidateControl takes the incoming flag, a check returning an Error whose ErrorCode is 0
        /// on success, and an action that shows the message; the same Error pattern repeats for
        /// every field below.
        /// </summary>
        protected virtual bool ValidateEmail(bool valid, CustomErrorLayout register)
        {
            if (!valid) return valid;
            return ValidateHelper.ValidateControl(valid, () =>
            {
                string message = null;
                var valid_pass = ValidateHelper.ValidateEmail(EmailEntry.Text, out message);
                return new Error()
                {
                    ErrorCode = valid_pass ? 0 : 1,
                    Message = valid_pass ? "" : message
                };
            }, msg =>
            {
                register.ShowError(EmailEntry, msg);
            });
        }

        /// <summary>
        /// Fails only when neither box is checked, and the error is anchored to the whole gender
        /// box.
        /// </summary>
        protected bool ValidateGender(bool valid, CustomErrorLayout register)
        {
            if (!valid) return valid;
            else
            {
                return ValidateHelper.ValidateControl(valid, () =>
                {
                    var invalid = !chkGenderM.Checked && !chkGenderFM.Checked;
                    return new Error()
                    {
                        ErrorCode = invalid ? 1 : 0,
                        Message = invalid ? Message.FieldRequireError : ""
                    };
                }, msg =>
                {
                    register.ShowError(GenderBox, msg);
                });
            }
        }

        /// <summary>
        /// Two steps joined by &amp;&amp;: the entry must be non-empty, then the NRIC format is
        /// checked only when the yes box is ticked, so with the passport option any non-empty text
        /// passes. The second step is skipped when the first fails.
        /// </summary>
        protected virtual bool ValidateNric(bool valid, CustomErrorLayout register)
        {
            if (!valid) return valid;
            else
                return ValidateHelper.ValidateControl_DataEmpty(valid, this.entryNRIC, msg =>
                {
                    register.ShowError(this.entryNRIC, msg, NricBox);
                }) &&
                ValidateHelper.ValidateControl(valid, () =>
                {
                    var valid_pass = true;
                    var message = string.Empty;
                    if (chkYesNRIC.Checked) valid_pass = ValidateHelper.ValidateNRIC(entryNRIC.Text, out message);
                    return new Error()
                    {
                        ErrorCode = valid_pass ? 0 : 1,
                        Message = valid_pass ? "" : message
                    };
                }, msg =>
                {
                    register.ShowError(this.entryNRIC, msg, NricBox);
                });
        }

        /// <summary>
        /// The inner call fails while the code picker is still on index 0, and its result becomes
        /// the flag of the outer call, which checks the number against the chosen code. The two
        /// errors land on different targets: the code label and the number entry.
        /// </summary>
        protected bool ValidateMobileNumber(bool valid, CustomErrorLayout register)
        {
            if (!valid) return valid;
            else
                return
                ValidateHelper.ValidateControl(
                    ValidateHelper.ValidateControl(valid,
                    () =>
                    {
                        var invalid = this.PickerMobileCode.SelectedIndex == 0;
                        return new Error()
                        {
                            ErrorCode = invalid ? 1 : 0,
                            Message = invalid ? Message.FieldRequireError : ""
                        };
                    }, msg =>
                    {
                        register.ShowError(this.lblMobileCountryCode, msg, MobileBox, true, true);
                    }),
                    () =>
                    {
                        string message = string.Empty;
                        var valid_pass = ValidateHelper.ValidatePhoneNumber(entryMobileNum.Text, this.PickerMobileCode.Value, out message);

                        return new Error()
                        {
                            ErrorCode = valid_pass ? 0 : 1,
                            Message = valid_pass ? "" : message
                        };
                    }, msg =>
                    {
                        register.ShowError(this.entryMobileNum, msg, MobileBox, true, false);
                    });
        }

        /// <summary>
        /// Uses isSelectedBirthDay rather than the label text.
        /// </summary>
        protected bool ValidateBirthDay(bool valid, CustomErrorLayout register)
        {
            if (!valid) return valid;
            else
            {
                return ValidateHelper.ValidateControl(valid, () =>
                {
                    return new Error()
                    {
                        ErrorCode = this.isSelectedBirthDay ? 0 : 1,
                        Message = this.isSelectedBirthDay ? "" : Message.FieldRequireError
                    };
                }, msg =>
                {
                    register.ShowError(BirthdayBox, msg);
                });
            }
        }

        /// <summary>
        /// Index 0 of the country picker counts as no choice.
        /// </summary>
        protected bool ValidateCountryBox(bool valid, CustomErrorLayout register)
        {
            if (!valid) return valid;
            else
            {
                return ValidateHelper.ValidateControl(valid, () =>
                {
                    var invalid = this.pickerCountry.SelectedIndex == 0;
                    return new Error()
                    {
                        ErrorCode = invalid ? 1 : 0,
                        Message = invalid ? Message.FieldRequireError : ""
                    };
                }, msg =>
                {
                    register.ShowError(CountryBox, msg);
                });
            }
        }

        /// <summary>
        /// Returns true when a Facebook profile is set, which is also when the password entries are
        /// hidden. Otherwise the password is checked, then the confirmation is checked on its own
        /// and, if that passes, against the password; the second ValidateControl receives the flag
        /// the first returned.
        /// </summary>
        protected bool ValidatePassword(bool valid, CustomErrorLayout register)
        {
            if (!valid) return valid;
            else if (FacebookProfile == null)
            {
                valid = ValidateHelper.ValidateControl(valid, () =>
                {
                    string message = null;
                    var valid_pass = ValidateHelper.TryToValidatePassword(PasswordEntry.Text, out message);
                    return new Error()
                    {
                        ErrorCode = valid_pass ? 0 : 1,
                        Message = valid_pass ? "" : message
                    };
                }, msg =>
                {
                    register.ShowError(PasswordEntry, msg);
                });

                valid = ValidateHelper.ValidateControl(valid, () =>
                {
                    string message = null;
                    var valid_pass = ValidateHelper.TryToValidatePassword(PasswordConfirmEntry.Text, out message);

                    if (valid_pass)
                    {
                        valid_pass = ValidateHelper.TryToValidateConfirmPassword(PasswordEntry.Text, PasswordConfirmEntry.Text, out message);
                    }

                    return new Error()
                    {
                        ErrorCode = valid_pass ? 0 : 1,
                        Message = valid_pass ? "" : message
                    };
                }, msg =>
                {
                    register.ShowError(PasswordConfirmEntry, msg);
                });

                return valid;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Both receipt checks pass while the receipt number is blank; with a number entered, a
        /// transaction date must have been picked and an amount typed. The date check runs first
        /// and &amp;&amp; skips the amount check when it fails.
        /// </summary>
        protected virtual bool ValidateReceipt(bool valid, CustomErrorLayout register)
        {
            return ValidateHelper.ValidateControl(valid, () =>
            {
                var invalid = !string.IsNullOrWhiteSpace(this.entryReceipt.Text) && !isSelectedTranDate;
                return new Error()
                {
                    ErrorCode = invalid ? 1 : 0,
                    Message = invalid ? Message.FieldRequireError : ""
                };
            }, msg =>
            {
                register.ShowError(this.lblTranDate, msg, this.boxTranAmount, true, true);
            })
            &&
            ValidateHelper.ValidateControl(valid, () =>
            {
                var invalid = !string.IsNullOrWhiteSpace(this.entryReceipt.Text) && String.IsNullOrWhiteSpace(this.entryAmount.Text);
                return new Error()
                {
                    ErrorCode = invalid ? 1 : 0,
                    Message = invalid ? Message.FieldRequireError : ""
                };
            }, msg =>
            {
                register.ShowError(this.entryAmount, msg, this.boxTranAmount, true);
            });
        }

        /// <summary>
        /// Fails unless the terms checkbox is ticked, with its own PleaseAcceptTnC message.
        /// </summary>
        protected bool ValidateTnc(bool valid, CustomErrorLayout register)
        {
            if (!valid) return valid;
            return ValidateHelper.ValidateControl(valid, () =>
            {
                return new Error()
                {
                    ErrorCode = this.chkAgreeTnC.Checked ? 0 : 1,
                    Message = this.chkAgreeTnC.Checked ? "" : Message.PleaseAcceptTnC
                };
            }, msg =>
            {
                register.ShowError(chkAgreeTnC, msg, boxTnC);
            });
        }

        /// <summary>
        /// Acknowledgement is required only when no receipt number was entered; with a receipt the
        /// check passes whatever chkAcknowledge holds.
        /// </summary>
        protected bool ValidateReceiptAcknowlege(bool valid, CustomErrorLayout register)
        {
            return ValidateHelper.ValidateControl(valid, () =>
            {
                var invalid = !this.chkAcknowledge.Checked && string.IsNullOrWhiteSpace(this.entryReceipt.Text);
                return new Error()
                {
                    ErrorCode = invalid ? 1 : 0,
                    Message = invalid ? Message.PleaseAcknowledge : ""
                };
            }, msg =>
            {
                register.ShowError(this.chkAcknowledge, msg, this.boxAcknowledge);
            });
        }
        /// <summary>
        /// Runs the checks in display order, passing valid through each step; most steps return at
        /// once when valid is already false. The scroll target sits 40 units above the error's Y
        /// and is clamped at 0: an error at Y 300 scrolls to 260, one at Y 25 scrolls to 0.
        /// </summary>
        protected virtual bool Fields_OrderOnDataValidation(CustomErrorLayout register)
        {
            bool valid = true;

            valid = ValidateEmail(valid, register);

            valid = ValidateHelper.ValidateControl_DataEmpty(valid, this.FirstNameEntry, msg =>
            {
                register.ShowError(FirstNameEntry, msg);
            });

            valid = ValidateHelper.ValidateControl_DataEmpty(valid, this.LastNameEntry, msg =>
            {
                register.ShowError(LastNameEntry, msg);
            });

            valid = ValidateGender(valid, register);
            valid = ValidateNric(valid, register);
            valid = ValidateMobileNumber(valid, register);
            valid = ValidateBirthDay(valid, register);
            valid = ValidateCountryBox(valid, register);
            valid = ValidatePassword(valid, register);
            valid = ValidateReceipt(valid, register);
            valid = ValidateTnc(valid, register);
            valid = ValidateReceiptAcknowlege(valid, register);

            if (!valid)
            {
                var scrollY = register.CurrentYErrorControl > 40 ? register.CurrentYErrorControl - 40 : 0;
                // Not awaited, and with animation off the scroll jumps straight to the target
                // while the result is returned.
                scroll.ScrollToAsync(0, scrollY, false);
            }

            return valid;
        }

        /// <summary>
        /// Shows "Version " followed by the value from Hardware.GetAppVersion.
        /// </summary>
        private CustomLabel CreateVersionLabel()
        {
            return new CustomLabel("SignUpPage_VersionLabel", pageId)
            {
                Text = "Version " + Hardware.GetAppVersion(),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 10)
            };
        }

        /// <summary>
        /// Each callback sets the other box to the opposite of the new value, so checking one
        /// unchecks the other and unchecking one checks the other.
        /// </summary>
        private CustomStackLayout CreateChildrenInfoBox()
        {
            this.boxChildren = UserEntryCell.BuildChildrenEntry(out this.chkYesChildren, out this.chkNoChildren,
                                             "ChildrenBox", value => { this.chkNoChildren.Checked = !value; },
                                             value => { this.chkYesChildren.Checked = !value; }, pageId);

            return this.boxChildren;
        }

        /// <summary>
        /// Reads signUpFormContent, so it must run after FillContentSectionCheckbox has cached the
        /// content; a tapped link opens its HTML in a TermAndConditionPage.
        /// </summary>
        private CustomStackLayout CreateTncBox()
        {
            this.boxTnC = UserEntryCell.BuildBoxTnC(signUpFormContent, out this.chkAgreeTnC, async (linkContent) =>
            {
                await OpenPageAsync(new TermAndConditionPage() { HtmlContent = linkContent });
            });

            return this.boxTnC;
        }

        /// <summary>
        /// The toggle callback shows the options panel only while consent is on; the link opens the
        /// ContactConsent content, or null when the form content or that section is missing.
        /// </summary>
        protected virtual CustomStackLayout CreateMarketAgreeBox()
        {
            boxMarketAgree = UserEntryCell.BuildBoxMarketAd(signUpFormContent, out chkAgreeMarket, out chkMarketEmail,
                                      out chkMarketSMS, out chkMarketMail, out chkMarketCall, out boxMarketOptions, (bool value) =>
            {
                boxMarketOptions.IsVisible = value;
            },
                    "MarketAgreeBox", true, async (value) =>
            {
                await viewModel.OpenPageAsync(new WebViewPage(signUpFormContent?.ContactConsent?.LinkContent, null));
            }, 1023, pageId); 

            return boxMarketAgree;
        }

        /// <summary>
        /// Shared by both password getters; the caller's backing field is filled through out, so
        /// the getter's ?? check finds it on the next read.
        /// </summary>
        private CustomEntryEx CreatePasswordEntry(out CustomEntryEx passwordEntry, string id)
        {
            passwordEntry = UserEntryCell.BuildEntry(null, null, id, pageId);
            passwordEntry.IsPassword = true;

            return passwordEntry;
        }

        /// <summary>
        /// Each callback sets the other box to the opposite value and clears the gender error.
        /// </summary>
        private CustomStackLayout CreateGenderBox()
        {
            this.boxGender = UserEntryCell.BuildGenderEntry(out this.chkGenderFM, out this.chkGenderM, "GenderBox",
                                   value => {
                                       this.chkGenderM.Checked = !value;
                                       layoutError.HideErrorWithChange(this.boxGender);
                                   },
                                   value => { 
                                       this.chkGenderFM.Checked = !value;
                                       layoutError.HideErrorWithChange(this.boxGender);
                                   }, pageId);

            return this.boxGender;
        }

        /// <summary>
        /// Switching to yes or no clears the entry and swaps its ControlId between the NRIC and
        /// passport ids, then reapplies the display config for the new id.
        /// </summary>
        private CustomStackLayout CreateNricBox()
        {
            this.boxNRIC = UserEntryCell.BuildNRICFINEntry(out this.chkYesNRIC, out this.chkNoNRIC,
                               out this.entryNRIC, "BoxNRIC",
                               (value) =>
            {
                this.chkNoNRIC.Checked = !value;
                if (this.chkYesNRIC.Checked)
                {
                    this.entryNRIC.Text = "";
                    entryNRIC.ControlId = "NRICEntry";
                    LayoutHelper.ApplyDisplayConfig(entryNRIC);
                }
            },
            (value) =>
            {
                this.chkYesNRIC.Checked = !value;
                if (this.chkNoNRIC.Checked)
                {
                    this.entryNRIC.Text = "";
                    entryNRIC.ControlId = "PassportEntry";
                    LayoutHelper.ApplyDisplayConfig(entryNRIC);
                }
            }, pageId);
            return this.boxNRIC;
        }

        /// <summary>
        /// Reading PickerMobileCode creates the code picker first if needed; the builder fills
        /// lblMobileCountryCode and entryMobileNum.
        /// </summary>
        private CustomStackLayout CreateMobileBox()
        {
            this.boxMobile = UserEntryCell.BuildMobileEntry(this.PickerMobileCode, out this.lblMobileCountryCode,
                                out this.entryMobileNum, "MobileControl", pageId);

            return this.boxMobile;
        }

        /// <summary>
        /// Unlike the other helpers, the change handler is attached here: it copies the picker text
        /// to lblCountry, colours it by whether index 0 is selected, and clears the country error.
        /// </summary>
        private View CreateCountryBox()
        {
            pickerCountry = new CustomCountryPicker("");
            boxCountry = UserEntryCell.BuildCountryEntry(pickerCountry, out lblCountry);

            pickerCountry.SelectedIndexChanged += (sender, e) =>
            {
                lblCountry.Text = pickerCountry.Text;
                lblCountry.TextColor = pickerCountry.SelectedIndex == 0 ? Color.FromHex("7d7d7d") : Color.FromHex("383838");
                layoutError.HideErrorWithChange(boxCountry);
            };

            return boxCountry;
        }

        /// <summary>
        /// The guard prevents a rebuild when this is called directly; the action below is shared by
        /// the picker callback and the Unfocused handler, as with the transaction date in
        /// BuildMainLayout.
        /// </summary>
        private CustomStackLayout CreateBirthdayBox()
        {
            if (null != this.boxBirthDate) return this.boxBirthDate;

            var dobSelectedAction = new Action<DateTime>(newDate =>
            {
                this.lblBirthDate.TextColor = Color.FromHex("#383838");
                this.isSelectedBirthDay = true;
                this.selectedDoBTime = newDate;
                this.fldBirthdayDisplay = newDate.ToString("dd-MM-yyyy");
                layoutError.HideErrorWithChange(this.boxBirthDate);
            });

            this.boxBirthDate = UserEntryCell.BuildBirthDateEntry(out this.datePickerDoB, out this.lblBirthDate,
                                                                   "DOBBox", dobSelectedAction,
                                                                   () => { this.datePickerDoB.Focus(); }, "DOBLabel", pageId, true);

            datePickerDoB.Unfocused += (sender, e) =>
            {
                DateTime date;
                if (!DateTime.TryParse(this.lblBirthDate.Text, out date))
                {
                    dobSelectedAction.Invoke(datePickerDoB.Date);
                }
            };

            return this.boxBirthDate;
        }

        /// <summary>
        /// The page type follows App.Instance.ProfileFormType, and any other value falls back to
        /// this class. The profile and ids_token are handed over before any layout exists, so the
        /// profile reaches the controls only when FillContentSectionCheckbox runs.
        /// </summary>
        public static ISignupView CreateSignUpPage(FacebookProfile facebookProfile = null, string ids_token = "")
        {
            ISignupView signUpPage = null;

            switch (App.Instance.ProfileFormType)
            {
                case (ProfileFormStatus.Standard):
                    signUpPage = new SignupPage();
                    break;

                case (ProfileFormStatus.Customize):
                    signUpPage = new CustomizeSignUpPage();
                    break;

                case (ProfileFormStatus.Demo):
                    signUpPage = new DynamicDemoSignUpPage();
                    break;

                case (ProfileFormStatus.LANRERO):
                    signUpPage = new LANREROSignupPage();
                    break;
                case (ProfileFormStatus.CYLEBEX):
                    signUpPage = new CYLEBEXSignUpPage();
                    break;

                default:
                    signUpPage = new SignupPage();
                    break;
            }

            signUpPage.SetFacebookProfile(facebookProfile);
            signUpPage.SetAppleProfile(ids_token);

            return signUpPage;
        }

        /// <summary>
        /// Virtual, so a subclass page can return a CustomSignupBody; this class returns null.
        /// </summary>
        public virtual CustomSignupBody CreateCustomSignupBody()
        {
            return null;
        }

        /// <summary>
        /// The result depends on the IsVisible that a newly built CustomLabel gets for the
        /// ConfirmPopup_Enable id on this page.
        /// </summary>
        public bool EnableConfirmPopup()
        {
            return new CustomLabel("ConfirmPopup_Enable", pageId)?.IsVisible ?? false;
        }

        /// <summary>
        /// Confirming the popup runs the view model's ConfirmSignUpAsync; signupBody is passed on
        /// to ShowPopupMessage_ConfirmSignUp.
        /// </summary>
        public void ShowConfirmPopup(SignupBody signupBody)
        {
            ShowPopupMessage_ConfirmSignUp(signupBody, async () =>
            {
                await viewModel.ConfirmSignUpAsync();
            });
        }

        /// <summary>
        /// Returns null for any media code and token.
        /// </summary>
        public ExternalSignupBody CreateEXternalSignupBody(string mediaCode, string token)
        {
            return null;
        }

        /// <summary>
        /// Takes the token passed by CreateSignUpPage; this class does nothing with it.
        /// </summary>
        public void SetAppleProfile(string ids_token)
        {
        }
    }
}
