/*
 * Builds the editable profile form of the account screen, fills it from a loaded ProfileResponse,
 * validates it and turns it back into the bodies sent to save the profile or change the password.
 * Most controls are created lazily: a getter returns the cached field or calls a Create method,
 * which also assigns further fields through out parameters. BuildContentView forces the pickers
 * into existence, lays out the form inside a pull-to-refresh scroll view, creates layoutError and
 * hooks change listeners, so it must run before GetProfileFinished, CreateUpdateProfileBody or
 * validation touch those fields. App.Instance.Profile_HasChange is shared state: control callbacks
 * set it when the user edits, and loading or saving clears it.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Forms;
using Wallet.Helpers;
using Wallet.Models.Network.Base;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Utils;
using Wallet.ViewModels;
using Wallet.Views;
using Wallet.Views.Base;
using Wallet.Views.Custom;
using Wallet.Views.CustomControl;
using Wallet.Views.CustomLayout;
using Wallet.Views.ViewCells;
using XLabs.Forms.Controls;
using Refractored.XamForms.PullToRefresh;
using CheckBox = XLabs.Forms.Controls.CheckBox;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using Image = FFImageLoading.Forms.CachedImage;

namespace Wallet.Scenes.MyAccount
{
    /// <summary>
    /// Profile screen bound to a ProfileViewModel; it implements IProfileView, and several members
    /// exist only to satisfy that interface.
    /// </summary>
    public class MyAccountProfileView : BaseProfileView, IProfileView
    {
        /// <summary>
        /// Passed to the UserEntryCell builders, so it has to be set before any lazy control
        /// property is first read.
        /// </summary>
        protected string pageId = null;

        #region Boxes

        /// <summary>
        /// Gets the mobile code picker.
        /// </summary>
        /// <value>The mobile code picker.</value>
        protected CustomMobileCodePicker PickerMobileCode
        {
            get
            {
                // CreatePickerMobileCode stores the picker in the field it returns, so later reads
                // get the same instance.
                return pickerMobileCode ?? CreatePickerMobileCode();
            }
        }

        /// <summary>
        /// The selection callback copies the picker text into lblMobileCountryCode, clears any
        /// error shown on that label and marks the profile as changed. lblMobileCountryCode is
        /// assigned only by CreateMobileBox, so a selection must not be raised before the mobile
        /// box has been built.
        /// </summary>
        CustomMobileCodePicker CreatePickerMobileCode() {
            return pickerMobileCode = new CustomMobileCodePicker ((sender) => {
                lblMobileCountryCode.Text = pickerMobileCode.Text;
                layoutError.HideErrorWithChange(lblMobileCountryCode);
                App.Instance.Profile_HasChange = true;
                // Index 0 is treated as the placeholder entry: grey text for it, dark text for a
                // real code. ValidateMobilePhone uses the same index 0 test to report the field as
                // not chosen.
                lblMobileCountryCode.TextColor = pickerMobileCode.SelectedIndex == 0 ? Color.FromHex("7d7d7d") : Color.FromHex("383838");
            });
        }

        /// <summary>
        /// Gets the market agree box.
        /// </summary>
        /// <value>The market agree box.</value>
        protected CustomStackLayout MarketAgreeBox
        {
            get
            {
                // Creating this box also assigns chkAgreeMarket, the four contact checkboxes and
                // boxMarketOptions, so those fields stay null until this getter has run.
                return boxMarketAgree ?? CreateMarketAgreeBox();
            }
        }

        /// <summary>
        /// These labels and the old-password field are assigned through out parameters of the
        /// builders, not at declaration.
        /// </summary>
        CustomLabel lblBirthDate;
        CustomLabel lblCountry;
        CustomLabel lblMobileCountryCode;
        CustomEntryEx entryOldPassword;

        /// <summary>
        /// Gets the old password entry.
        /// </summary>
        /// <value>The old password entry.</value>
        protected CustomEntryEx OldPasswordEntry
        {
            get
            {
                // CreatePasswordEntry writes the new entry to the field through its out parameter
                // and also returns it, so the null-coalescing expression both caches and returns
                // it.
                return entryOldPassword ?? CreatePasswordEntry (out entryOldPassword, "OldPasswordEntry");
            }
        } 

        CustomEntryEx entryPassword;

        /// <summary>
        /// Gets the password entry.
        /// </summary>
        /// <value>The password entry.</value>
        protected CustomEntryEx PasswordEntry
        {
            get
            {
                return entryPassword ?? CreatePasswordEntry(out entryPassword, "PasswordEntry");
            }
        }

        CustomEntryEx entryRePassword;

        /// <summary>
        /// Gets the re password entry.
        /// </summary>
        /// <value>The re password entry.</value>
        protected CustomEntryEx PasswordConfirmEntry
        {
            get
            {
                return entryRePassword ?? CreatePasswordEntry(out entryRePassword, "PasswordConfirm");
            }
        }

        CustomEntryEx entryFN;

        CustomEntryEx entryLN;

        /// <summary>
        /// The entry email.
        /// </summary>
        CustomEntryEx entryEmail;
        /// <summary>
        /// One entry is shared for NRIC and passport input; CreateNricBox changes its ControlId and
        /// empties it when the user switches between the two checkboxes.
        /// </summary>
        protected CustomEntryEx entryNRIC;
        /// <summary>
        /// The date picker, the checkbox pairs and the boxes below are assigned by the Create
        /// methods through out parameters and stay null until the matching getter is read.
        /// </summary>
        DatePicker datePickerDoB;
        CheckBox chkYesNRIC;
        CheckBox chkNoNRIC;
        CheckBox chkYesChildren;
        CheckBox chkNoChildren;
        CustomStackLayout boxNRIC;
        CustomStackLayout boxChildren;
        CustomStackLayout boxGender;
        CustomStackLayout boxBirthDate;
        CustomStackLayout boxMobile;
        View boxCountry;

        /// <summary>
        /// Gets the children info box.
        /// </summary>
        protected CustomStackLayout ChildrenInfoBox
        {
            get
            {
                // Only read from Fields_OrderOnUIDisplaying when ShouldShowChildren14 returns
                // true, so the children checkboxes can stay null in overrides that hide the box.
                return boxChildren ?? CreateChildrenInfoBox();
            }
        }

        /// <summary>
        /// Gets the country box.
        /// </summary>
        protected View CountryBox
        {
            get
            {
                // CreateCountryBox also creates pickerCountry and lblCountry and hooks the
                // picker's change handler.
                return boxCountry ?? CreateCountryBox();
            }
        }

        /// <summary>
        /// Gets the birthday box.
        /// </summary>
        /// <value>The birthday box.</value>
        protected CustomStackLayout BirthdayBox
        {
            get
            {
                return boxBirthDate ?? CreateBirthdayBox();
            }
        }

        /// <summary>
        /// Gets the gender box.
        /// </summary>
        protected CustomStackLayout GenderBox
        {
            get
            {
                return boxGender ?? CreateGenderBox();
            }
        }

        /// <summary>
        /// Gets the NRIC box.
        /// </summary>
        protected CustomStackLayout NricBox
        {
            get
            {
                return boxNRIC ?? CreateNricBox();
            }
        }

        /// <summary>
        /// Gets the mobile box.
        /// </summary>
        /// <value>The mobile box.</value>
        protected CustomStackLayout MobileBox
        {
            get
            {
                return boxMobile ?? CreateMobileBox();
            }
        }
        #endregion

        #region Entries

        /// <summary>
        /// Gets the entry email.
        /// </summary>
        protected CustomEntryEx EmailEntry
        {
            get
            {
                // The assignment inside the parentheses caches the entry; the email keyboard is
                // requested for this field only.
                return entryEmail ?? (entryEmail = UserEntryCell.BuildEntry(null, Keyboard.Email, "EmailEntry", pageId));
            }
        }

        /// <summary>
        /// Gets the first name entry.
        /// </summary>
        protected CustomEntryEx FirstNameEntry
        {
            get
            {
                return entryFN ?? (entryFN = UserEntryCell.BuildEntry(null, null, "FirstNameEntry", pageId));
            }
        }

        /// <summary>
        /// Gets the last name entry.
        /// </summary>
        protected CustomEntryEx LastNameEntry
        {
            get
            {
                return entryLN ?? (entryLN = UserEntryCell.BuildEntry(null, null, "LastNameEntry", pageId));
            }
        }
        #endregion

        /// <summary>
        /// The layout error.
        /// </summary>
        protected CustomErrorLayout layoutError;

        /// <summary>
        /// Created by BuildContentView; Fields_OrderOnDataValidation scrolls it so the first
        /// failing control is visible.
        /// </summary>
        protected ScrollView scroll;

        /// <summary>
        /// Wraps the scroll view; its refresh command is ReloadData, which resets IsRefreshing
        /// itself.
        /// </summary>
        protected PullToRefreshLayout refreshView;

        /// <summary>
        /// Both pickers are null until CreateCountryBox and CreatePickerMobileCode run;
        /// GetProfileFinished, CreateUpdateProfileBody and the validators read them without null
        /// checks.
        /// </summary>
        protected CustomCountryPicker pickerCountry;
        protected CustomMobileCodePicker pickerMobileCode;

        /// <summary>
        /// The selected do b time.
        /// </summary>
        protected DateTime selectedDoBTime;

        /// <summary>
        /// Reads the birth date label trimmed, giving "" when its text is null; the interpolated
        /// setter also turns a null value into "".
        /// </summary>
        string fldBirthdayDisplay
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
        /// Maps the two gender checkboxes to a code: "M" wins if both are checked, and "" means
        /// neither is checked.
        /// </summary>
        protected string fldGenderValue
        {
            get
            {
                if (chkGenderM.Checked)
                    return "M";
                if (chkGenderFM.Checked)
                    return "F";
                return "";
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {

                    chkGenderM.Checked = false;
                    chkGenderFM.Checked = false;
                    return;
                }
                    
                // Matching is by first letter, so "Male" checks the male box and "Female" the
                // female box; a non-empty value starting with neither letter leaves both
                // unchecked.
                chkGenderM.Checked = value.StartsWith("M");
                chkGenderFM.Checked = value.StartsWith("F");
            }
        }

        /// <summary>
        /// Gets or sets the list box interest.
        /// </summary>
        /// <value>The list box interest.</value>
        protected ListView listBoxInterest;

        /// <summary>
        /// Gets the box market options.
        /// </summary>
        /// <value>The box market options.</value>
        protected CustomStackLayout boxMarketOptions;

        /// <summary>
        /// Gets or sets the box market.
        /// </summary>
        /// <value>The box market box.</value>
        protected CustomStackLayout boxMarketAgree;

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>The view model.</value>
        protected ProfileViewModel viewModel;
        /// <summary>
        /// The marketing checkboxes come from CreateMarketAgreeBox and the gender pair from
        /// CreateGenderBox; code that runs before those may see nulls.
        /// </summary>
        protected CheckBox chkAgreeMarket;
        protected CheckBox chkMarketEmail;
        protected CheckBox chkMarketSMS;
        protected CheckBox chkMarketMail;
        protected CheckBox chkMarketCall;
        protected CheckBox chkGenderM;
        protected CheckBox chkGenderFM;

        /// <summary>
        /// Gets or sets the profile info.
        /// </summary>
        /// <value>The profile info.</value>
        protected ProfileResponse profileInfoResponse;

        /// <summary>
        /// Gets or sets the entry mobile number.
        /// </summary>
        /// <value>The entry mobile number.</value>
        protected CustomEntryEx entryMobileNum;

        /// <summary>
        /// When an override returns true, the constructor skips BuildContentView, so the controls
        /// and layoutError stay null until it is called. It is a virtual call made from the base
        /// constructor, so the override runs before the subclass constructor body and cannot rely
        /// on fields that body sets.
        /// </summary>
        protected virtual bool ShouldBuildUIAfterGettingData { get { return false; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="Wallet.Scenes.MyAccount.MyAccountProfileView"/> class.
        /// </summary>
        /// <param name="parent">Parent.</param>
        /// <param name="pageId">Identifier.</param>
        public MyAccountProfileView(MyAccountPage parent, string pageId) : base(parent)
        {
            // Set first because both the view model and the form builders read it.
            this.pageId = pageId;
            // Virtual call from the constructor, letting a subclass supply a different view model
            // before it is bound to this view.
            viewModel = CreateProfileViewModel();
            viewModel.BindView(this);

            //control config
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            // The content is built synchronously here unless the subclass defers it.
            if (!ShouldBuildUIAfterGettingData)
                BuildContentView();
        }

        /// <summary>
        /// Choose which view model
        /// </summary>
        protected virtual ProfileViewModel CreateProfileViewModel()
        {
            return new ProfileViewModel();
        }

        /// <summary>
        /// Appearing this instance.
        /// </summary>
        public override void Appearing()
        {
            // On every appearance a tracking event is recorded and the profile is fetched through
            // HeaderPage.LoadData under the "ProfileInfo" key; the fetched data is handed to
            // viewModel.FinishLoadData.
            base.Appearing();
            TrackingManager.GetInstance().Access_Profile();
            HeaderPage.LoadData("ProfileInfo", async () =>
            {
                return await viewModel.CallGetProfileServiceAsync();
            }, (data) =>
            {
                viewModel.FinishLoadData(data);
            });
            // Registers this view on the app instance and drops any redirect left by an earlier
            // ProcessSaveUnchanged, so a later ordinary save shows the success message instead of
            // navigating.
            App.Instance.Profile_View = this;
            redirectAfterUpdate = null;
        }

        protected virtual void ReloadData()
        {
            // Runs as the pull-to-refresh command: the pull spinner is stopped at once and the
            // full loading screen is shown while the profile is fetched again.
            HeaderPage.LoadData("ProfileInfo", async() => {
                refreshView.IsRefreshing = false;
                this.ShowLoadingScreen(true);
                return await viewModel.CallGetProfileServiceAsync();
            }, (data) =>
            {
                viewModel.FinishLoadData(data);
                // The loading screen is hidden only in the completion callback, after
                // FinishLoadData has run.
                this.ShowLoadingScreen(false);
            }, true);
        }

        /// <summary>
        /// Builds the content view.
        /// </summary>
        protected void BuildContentView()
        {
            //x init
            _ = BirthdayBox;
            _ = CountryBox;
            _ = MobileBox;

            //add boxes
            List<View> elements = Fields_OrderOnUIDisplaying(null, new List<View>() { datePickerDoB, pickerCountry, pickerMobileCode });

            // BuildProfileForm returns the scroll view and creates layoutError, which every
            // validator and most change callbacks use; nothing touching layoutError may run before
            // this line.
            scroll = UserEntryCell.BuildProfileForm(elements, out layoutError, "ContentContainer", pageId);

            // The pull-to-refresh layout becomes the page content, with the form's scroll view
            // inside it.
            refreshView = new PullToRefreshLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = scroll,
                RefreshColor = Color.FromHex("#3498db"),
                RefreshCommand = new Command(ReloadData),
            };

            // Called after the form is built, because it needs layoutError and the controls
            // created by Fields_OrderOnUIDisplaying.
            Fields_OrderOnRegisterErrorEvent(layoutError);

            //add to content
            Content = refreshView;
        }

        /// <summary>
        /// Stores the date and shows it as day-month-year, e.g. 5 March 1990 becomes "05-03-1990",
        /// switching the label from placeholder grey to dark text.
        /// </summary>
        void SetDateOfBirth(DateTime time)
        {
            selectedDoBTime = time;
            lblBirthDate.TextColor = Color.FromHex("#383838");
            fldBirthdayDisplay = selectedDoBTime.ToString("dd-MM-yyyy");
        }

        CustomStackLayout CreateMobileBox()
        {
            // Reading PickerMobileCode here creates the picker if needed; the builder outputs the
            // country code label and the number entry.
            boxMobile = UserEntryCell.BuildMobileEntry(PickerMobileCode, out lblMobileCountryCode, out entryMobileNum, "MobileControl", pageId);
            return boxMobile;
        }

        View CreateCountryBox()
        {
            pickerCountry = new CustomCountryPicker("", null, null, true);
            boxCountry = UserEntryCell.BuildCountryEntry(pickerCountry, out lblCountry);
            // Keeps the country label in step with the picker, using the same placeholder colour
            // rule as the mobile code picker, then clears the box's error and marks the profile
            // changed.
            pickerCountry.SelectedIndexChanged += (sender, e) =>
            {
                lblCountry.Text = pickerCountry.Text;
                lblCountry.TextColor = pickerCountry.SelectedIndex == 0
                    ? Color.FromHex("7d7d7d")
                    : Color.FromHex("383838");

                layoutError.HideErrorWithChange(boxCountry);
                App.Instance.Profile_HasChange = true;
            };
            return boxCountry;
        }


        CustomStackLayout CreateNricBox()
        {
            // The yes and no checkboxes act as a pair: each callback sets the other to the
            // opposite of the value it receives. Choosing yes or no also empties the shared entry,
            // gives it the "NRICEntry" or "PassportEntry" id and reapplies its display settings.
            boxNRIC = UserEntryCell.BuildNRICFINEntry(out chkYesNRIC, out chkNoNRIC, out entryNRIC, "BoxNRIC", (value) =>
            {
                chkNoNRIC.Checked = !value;
                if (chkYesNRIC.Checked)
                {
                    entryNRIC.Text = "";
                    entryNRIC.ControlId = "NRICEntry";
                    LayoutHelper.ApplyDisplayConfig(entryNRIC);
                }
            }, (value) =>
            {
                chkYesNRIC.Checked = !value;
                if (chkNoNRIC.Checked)
                {
                    entryNRIC.Text = "";
                    entryNRIC.ControlId = "PassportEntry";
                    LayoutHelper.ApplyDisplayConfig(entryNRIC);
                }
            }, pageId);
            return boxNRIC;
        }

        CustomStackLayout CreateGenderBox()
        {
            // The two gender checkboxes act as a pair: each callback sets the other box to the
            // opposite of its value and clears the error shown on the gender box.
            boxGender = UserEntryCell.BuildGenderEntry(out chkGenderFM, out chkGenderM, "GenderBox",
                (value) =>
                {
                    chkGenderM.Checked = !value;
                    layoutError.HideErrorWithChange(boxGender);
                },
                (value) =>
                {
                    chkGenderFM.Checked = !value;
                    layoutError.HideErrorWithChange(boxGender);
                }, 
                pageId);
            return boxGender;
        }

        CustomStackLayout CreateBirthdayBox()
        {
            // The getter already checks the field, so this guard only matters when the method is
            // called directly.
            if (boxBirthDate != null)
            {
                return boxBirthDate;
            }
            // Shared by the picker's date selection and the Unfocused handler below, so both paths
            // store the date, clear the error and mark a change.
            Action<DateTime> dobSelectedAction = (newDate) =>
            {
                SetDateOfBirth(newDate);
                layoutError.HideErrorWithChange(boxBirthDate);
                App.Instance.Profile_HasChange = true;
            };
            // Tapping the label calls Focus on the hidden date picker so the user can pick a date.
            boxBirthDate = UserEntryCell.BuildBirthDateEntry(out datePickerDoB, out lblBirthDate, "DOBBox", dobSelectedAction, () =>
            {
                datePickerDoB.Focus();
            }, "DOBLabel", pageId, false);

            // When the picker closes while the label holds no parseable date, such as placeholder
            // text, the picker's current Date is applied. Once the label holds a parseable date,
            // closing the picker changes nothing here.
            datePickerDoB.Unfocused += delegate {
                DateTime time = default(DateTime);
                var canParse = DateTime.TryParse(lblBirthDate.Text, out time);
                if (!canParse)
                {
                    dobSelectedAction(datePickerDoB.Date);
                }
            };

            return boxBirthDate;
        }

        CustomStackLayout CreateChildrenInfoBox()
        {
            // The children yes and no checkboxes act as a pair; these callbacks do not clear
            // errors or set the change flag, which Fields_OrderOnRegisterErrorEvent handles for
            // this box.
            boxChildren = UserEntryCell.BuildChildrenEntry(out chkYesChildren, out chkNoChildren, "ChildrenBox", (value) =>
            {
                chkNoChildren.Checked = !value;
            }, (value) =>
            {
                chkYesChildren.Checked = !value;
            }, pageId);
            return boxChildren;
        }

        /// <summary>
        /// Returns the same entry it assigns to the out parameter, so a getter can cache and return
        /// it in one expression.
        /// </summary>
        CustomEntryEx CreatePasswordEntry(out CustomEntryEx passwordEntry, string id)
        {
            passwordEntry = UserEntryCell.BuildEntry(null, null, id, pageId);
            passwordEntry.IsPassword = true;
            return passwordEntry;
        }

        /// <summary>
        /// Gets the change password body.
        /// </summary>
        /// <returns>The change password body.</returns>
        public ChangePasswordBody GetChangePasswordBody()
        {
            // A null result means no password change: all three fields are blank. Otherwise the
            // body carries only the trimmed old and new passwords, with null text becoming "".
            if (string.IsNullOrWhiteSpace(OldPasswordEntry.Text) && string.IsNullOrWhiteSpace(PasswordEntry.Text) && string.IsNullOrWhiteSpace(PasswordConfirmEntry.Text))
                return null;

            ChangePasswordBody cpb = new ChangePasswordBody()
            {
                OldPassword = OldPasswordEntry.Text?.Trim() ?? "",
                Password = PasswordEntry.Text?.Trim() ?? "",
            };
            return cpb;
        }

        protected virtual CustomStackLayout CreateMarketAgreeBox() {
            // Virtual so a subclass can build a different marketing box; the contact checkboxes
            // are null-checked wherever this class reads them.
            boxMarketAgree = UserEntryCell.BuildBoxMarketAd(null, out chkAgreeMarket, out chkMarketEmail, out chkMarketSMS, out chkMarketMail, out chkMarketCall, out boxMarketOptions, showCheckBoxAd: true);
            return boxMarketAgree;
        }

        /// <summary>
        /// Does nothing when the response has no member properties. Each checkbox is checked for
        /// null because the NRIC box is not placed by Fields_OrderOnUIDisplaying and the children
        /// box can be hidden. The "no" boxes are derived from the "yes" boxes, not read from the
        /// response.
        /// </summary>
        public virtual void UpdateMemberProperties(ProfileResponse result) {
            if (result.MemberProperties != null)
            {
                if (this.chkYesChildren != null)
                    this.chkYesChildren.Checked = result.MemberProperties.ChildrenAgeUnder;
                if (this.chkYesNRIC != null)
                    this.chkYesNRIC.Checked = result.MemberProperties.NricfinExists;
                if (this.chkNoChildren != null && this.chkYesChildren != null)
                    this.chkNoChildren.Checked = !chkYesChildren.Checked;
                if (this.chkNoNRIC != null && this.chkYesNRIC != null)
                    this.chkNoNRIC.Checked = !chkYesNRIC.Checked;
            }
        }

        /// <summary>
        /// Gets the profile finished.
        /// </summary>
        /// <param name="result">Result.</param>
        public virtual void GetProfileFinished(ProfileResponse result)
        {
            // Kept so CreateUpdateProfileBody can write the edited values back into this same
            // object; a save before a load finds it null.
            profileInfoResponse = result;

            // These fields are read without null checks, so BuildContentView must have run before
            // a profile is applied.
            entryEmail.Text = result.Email;
            entryFN.Text = result.FirstName;
            entryLN.Text = result.LastName;
            entryMobileNum.Text = result.MobileNumber;

            //gender
            fldGenderValue = result.GenderCode;
            //dob
            if (result.Dob != null)
            {
                // Sets both the picker and the label; SetDateOfBirth also sets selectedDoBTime, so
                // an unchanged loaded date is sent back as it was.
                datePickerDoB.Date = result.Dob.Value;
                SetDateOfBirth(result.Dob.Value);
            }
            //others
            UpdateMemberProperties(result);
            // Contact preferences are only present on the CustomizeProfileResponse subtype; for a
            // plain ProfileResponse the marketing checkboxes keep their state.
            if (result is CustomizeProfileResponse cResult)
            {
                if (chkMarketEmail != null)
                    chkMarketEmail.Checked = cResult.ContactPreferences.email;
                if (chkMarketSMS != null)
                    chkMarketSMS.Checked = cResult.ContactPreferences.sms;
                if (chkMarketMail != null)
                    chkMarketMail.Checked = cResult.ContactPreferences.mail;
                if (chkMarketCall != null)
                    chkMarketCall.Checked = cResult.ContactPreferences.call;
            }
            //mobile country code
            if (!string.IsNullOrEmpty(result.MobileCountryCode))
            {
                // The picker is selected by code, and its resulting text is copied into the label
                // shown to the user.
                pickerMobileCode.MobileCodeSelected = result.MobileCountryCode;
                this.lblMobileCountryCode.Text = pickerMobileCode.Text;
            }
            //country
            if (!string.IsNullOrEmpty(result.CountryOfResidence))
            {
                pickerCountry.CountryNameSelected = result.CountryOfResidence;
            }
            //interest
            listBoxInterest.ItemsSource = result.Interests;

            // Cleared after every control is filled, so the form counts as unchanged right after
            // loading whatever the callbacks above did.
            App.Instance.Profile_HasChange = false;
        }

        /// <summary>
        /// Creates the update profile body.
        /// </summary>
        /// <returns>The update profile body.</returns>
        public virtual UpdateProfileBody CreateUpdateProfileBody()
        {
            // The as cast gives null when the list view holds something other than an IList of
            // Interest.
            profileInfoResponse.Interests = listBoxInterest.ItemsSource as IList<Interest>;
            var result = new UpdateProfileBody
            {
                ProfileInfo = profileInfoResponse,
                ProfileToken = App.Instance.AppSettings.Token,
            };

            // If no date was ever set or loaded, selectedDoBTime is still default(DateTime), and
            // the loaded value is kept.
            if (selectedDoBTime != default(DateTime))
                result.ProfileInfo.Dob = selectedDoBTime;
            // Text is trimmed and null becomes "", so the body never carries null for these
            // fields.
            result.ProfileInfo.FirstName = entryFN.Text?.Trim() ?? "";
            result.ProfileInfo.LastName = entryLN.Text?.Trim() ?? "";
            result.ProfileInfo.MobileNumber = entryMobileNum.Text?.Trim() ?? "";
            result.ProfileInfo.Email = entryEmail.Text?.Trim() ?? "";
            result.ProfileInfo.GenderCode = fldGenderValue;
            // The mobile code is sent as the picker's Value, while the country is sent as the
            // picker's display Text, trimmed.
            result.ProfileInfo.MobileCountryCode = pickerMobileCode.Value;
            result.ProfileInfo.CountryOfResidence = pickerCountry.Text.Trim();
            // A fresh MemberProperties replaces the loaded one; a flag whose checkbox was never
            // created keeps its default.
            var memPropr = new Models.Network.Responses.MemberProperties();
            if (chkYesChildren != null)
            {
                memPropr.ChildrenAgeUnder = chkYesChildren.Checked;
            }

            if (chkYesNRIC != null)
            {
                memPropr.NricfinExists = chkYesNRIC.Checked;
            }

            result.ProfileInfo.MemberProperties = memPropr;

            return result;
        }

        /// <summary>
        /// Shows the loading.
        /// </summary>
        /// <param name="isShow">If set to <c>true</c> is show.</param>
        public void ShowLoading(bool isShow, string msg = null)
        {
            // A null or blank message falls back to the default profile-updating text.
            ShowLoadingScreen(isShow, string.IsNullOrWhiteSpace(msg) ? Message.ProfileUpdatingDefaultMsg : msg);
        }

        /// <summary>
        /// Updates the password finished.
        /// </summary>
        public void UpdatePasswordFinished()
        {
        }

        /// <summary>
        /// Updates the profile finished.
        /// </summary>
        public void UpdateProfileFinished()
        {
            // After a successful save the change flag is cleared; a redirect stored by
            // ProcessSaveUnchanged runs instead of the success message. The redirect is not
            // cleared here, only by the next Appearing.
            App.Instance.Profile_HasChange = false;
            if (redirectAfterUpdate != null)
            {
                redirectAfterUpdate();
                return;
            }
            else
                DisplayLoadError(Errors.ProfileUpdateSuccess());
        }

        /// <summary>
        /// Validate
        /// </summary>
        /// <returns><c>true</c>, if was validated, <c>false</c> otherwise.</returns>
        public bool Validate()
        {
            // Returns the combined result of the ordered validators and shows errors through
            // layoutError.
            bool valid = Fields_OrderOnDataValidation(layoutError);
            return valid;
        }

        #region Override

        /// <summary>
        /// Fieldses the order on ui displaying.
        /// </summary>
        /// <returns>The order on ui displaying.</returns>
        protected virtual List<View> Fields_OrderOnUIDisplaying(IList<View> beforeElements, IList<View> afterElements)
        {
            // Order on screen: beforeElements, the core fields, the optional children box, the
            // password entries, the marketing boxes, the footer and then afterElements.
            var result = new List<View>();            
            if (beforeElements != null)
                result.AddRange(beforeElements);
            //normal process
            result.AddRange(new List<View>()
            {
                EmailEntry,
                FirstNameEntry,
                LastNameEntry,
                GenderBox,
                MobileBox,
                BirthdayBox,
                CountryBox,
            });
            if (ShouldShowChildren14())
                result.Add(ChildrenInfoBox);
            // The initializer evaluates items in order, so reading MarketAgreeBox creates
            // boxMarketOptions before that field is read on the following item.
            result.AddRange(new List<View>() { 
                OldPasswordEntry, 
                PasswordEntry, 
                PasswordConfirmEntry,  
                MarketAgreeBox,
                boxMarketOptions,
            });
            // The footer's submit action starts viewModel.UpdateProfileInfo, and the builder
            // outputs the interest list view used for saving.
            var footer = UserEntryCell.BuilldProfileFooter(out listBoxInterest, () => viewModel.UpdateProfileInfo(), "SignUp_Container_Background", pageId);
            result.Add(footer);
            //end normal process
            if (afterElements != null)
                result.AddRange(afterElements);
            return result;
        }

        /// <summary>
        /// Validates the email.
        /// </summary>
        /// <returns><c>true</c>, if email was validated, <c>false</c> otherwise.</returns>
        /// <param name="valid">If set to <c>true</c> previous valid.</param>
        /// <param name="register">Register.</param>
        protected virtual bool ValidateEmail(bool valid, CustomErrorLayout register)
        {
            // Each validator returns at once after an earlier failure, so only the first failing
            // field shows an error.
            if (!valid)
                return valid;
            // The check returns an Error with code 0 on success or code 1 with the helper's
            // message on failure; the second delegate shows that message on EmailEntry.
            return ValidateHelper.ValidateControl(valid, () =>
                {
                    string errorMessage = null;
                    var isValid = ValidateHelper.ValidateEmail(EmailEntry.Text, out errorMessage);
                    var err = new Error()
                    {
                        ErrorCode = isValid ? 0 : 1,
                        Message = isValid ? "" : errorMessage,
                    };
                    return err;
                },
                (msg) =>
                {
                    register.ShowError(EmailEntry, msg);
                });
        }

        /// <summary>
        /// Validates the mobile phone.
        /// </summary>
        /// <returns><c>true</c>, if mobile phone was validated, <c>false</c> otherwise.</returns>
        /// <param name="valid">If set to <c>true</c> previous valid.</param>
        /// <param name="register">Register.</param>
        protected virtual bool ValidateMobilePhone(bool valid, CustomErrorLayout register)
        {
            if (!valid)
                return valid;
            valid = ValidateHelper.ValidateControl(valid, () =>
            {
                // Index 0 is the placeholder, so leaving it means no code was chosen and a
                // required-field error is shown on the code label inside the mobile box.
                var notSelected = pickerMobileCode.SelectedIndex == 0;
                var err = new Error
                {
                    ErrorCode = notSelected ? 1 : 0,
                    Message = notSelected ? Message.FieldRequireError : "",
                };
                return err;
            },
            (msg) =>
            {
                register.ShowError(lblMobileCountryCode, msg, MobileBox, true, true);
            });
            if (!valid)
                return valid;
            valid = ValidateHelper.ValidateControl(valid, () =>
            {
                string errorMessage = string.Empty;
                // Only reached once a code is chosen; the number is checked against the selected
                // code's Value.
                var isValid = ValidateHelper.ValidatePhoneNumber(entryMobileNum.Text, pickerMobileCode.Value, out errorMessage);
                var err = new Error()
                {
                    ErrorCode = isValid ? 0 : 1,
                    Message = isValid ? "" : errorMessage,
                };
                return err;
            },
            (msg) =>
            {
                register.ShowError(entryMobileNum, msg, MobileBox, true);
            });
            return valid;
        }

        /// <summary>
        /// Validates the country.
        /// </summary>
        /// <returns><c>true</c>, if country was validated, <c>false</c> otherwise.</returns>
        /// <param name="valid">If set to <c>true</c> previous valid.</param>
        /// <param name="register">Register.</param>
        protected virtual bool ValidateCountry(bool valid, CustomErrorLayout register)
        {
            if (!valid)
                return valid;
            valid = ValidateHelper.ValidateControl(valid, () =>
            {
                // As with the mobile code, index 0 is the placeholder and counts as no country
                // chosen.
                var notSelected = pickerCountry.SelectedIndex == 0;
                var err = new Error
                {
                    ErrorCode = notSelected ? 1 : 0,
                    Message = notSelected ? Message.FieldRequireError : "",
                };
                return err;
            },
            (msg) =>
            {
                register.ShowError(CountryBox, msg);
            });
            return valid;
        }

        /// <summary>
        /// Fieldses the order on data validation.
        /// </summary>
        protected virtual bool Fields_OrderOnDataValidation(CustomErrorLayout register)
        {
            // Order matters: names, email, empty checks, mobile, country, then password. The first
            // failure stops the later checks, so only one error is shown at a time.
            bool valid = true;
            valid = ValidateName(valid, register, FirstNameEntry);
            valid = ValidateName(valid, register, LastNameEntry);
            valid = ValidateEmail(valid, register);
            //firstname
            valid = ValidateHelper.ValidateControl_DataEmpty(valid, FirstNameEntry, (msg) =>
            {
                register.ShowError(FirstNameEntry, msg);
            });
            //lastname
            valid = ValidateHelper.ValidateControl_DataEmpty(valid, LastNameEntry, (msg) =>
            {
                register.ShowError(LastNameEntry, msg);
            });
            //mobile phone
            valid = ValidateMobilePhone(valid, register);
            //country
            valid = ValidateCountry(valid, register);
            //password
            valid = ValidatePassword(valid, register);
            if (!valid)
            {
                // Scrolls to 40 units above the failing control, clamped at the top: an error at
                // 300 scrolls to 260, one at 25 scrolls to 0. The scroll task is not awaited.
                var scrollPos = register.CurrentYErrorControl > 40 ? register.CurrentYErrorControl - 40 : 0;
                scroll.ScrollToAsync(0, scrollPos, false);
            }
            return valid;
        }

        /// <summary>
        /// Checks a name for empty input first, then for a maximum length of 50 characters.
        /// </summary>
        protected bool ValidateName(bool valid, CustomErrorLayout register, CustomEntryEx entry)
        {
            if (!valid)
                return valid;
            //data emppty
            valid = ValidateHelper.ValidateControl_DataEmpty(valid, entry, (msg) =>
            {
                register.ShowError(entry, msg);
            });
            //length
            return ValidateHelper.ValidateTextLength(valid, register, entry, 50);
        }

        /// <summary>
        /// Validates the password.
        /// </summary>
        /// <returns><c>true</c>, if password was validated, <c>false</c> otherwise.</returns>
        /// <param name="prevValid">If set to <c>true</c> previous valid.</param>
        /// <param name="register">Register.</param>
        protected virtual bool ValidatePassword(bool prevValid, CustomErrorLayout register)
        {
            // Changing the password is optional: with earlier checks passed and all three fields
            // blank, the password checks are skipped.
            if(prevValid && string.IsNullOrWhiteSpace(OldPasswordEntry.Text) && string.IsNullOrWhiteSpace(PasswordEntry.Text) && string.IsNullOrWhiteSpace(PasswordConfirmEntry.Text))
            {
                return true;
            }
            // The calls are nested, so the innermost old-password check runs first, then the new
            // password, then the confirmation; each outer call receives the inner result.
            return ValidateHelper.ValidateControl(ValidateHelper.ValidateControl(ValidateHelper.ValidateControl(prevValid, () =>
            {
                string errorMessage = null;
                // Despite its name this is true when the old password has text, which is the
                // passing case.
                var isEmpty = !string.IsNullOrWhiteSpace(OldPasswordEntry.Text);
                if (!isEmpty)
                    errorMessage = Message.FieldRequireError;
                var err = new Error()
                {
                    ErrorCode = isEmpty ? 0 : 1,
                    Message = isEmpty ? "" : errorMessage,
                };
                return err;
            },
            (msg) =>
            {
                register.ShowError(OldPasswordEntry, msg);
            }), () =>
            {
                string errorMessage = null;
                var isValid = ValidateHelper.TryToValidatePassword(PasswordEntry.Text, out errorMessage);
                var err = new Error()
                {
                    ErrorCode = isValid ? 0 : 1,
                    Message = isValid ? "" : errorMessage,
                };
                return err;
            },
            (msg) =>
            {
                register.ShowError(PasswordEntry, msg);
            }), () =>
            {
                string errorMessage = null;
                // The confirmation must pass the same password rules as the new password before it
                // is compared with it.
                var isValid = ValidateHelper.TryToValidatePassword(PasswordConfirmEntry.Text, out errorMessage);
                if (isValid)
                    isValid = ValidateHelper.TryToValidateConfirmPassword(PasswordEntry.Text, PasswordConfirmEntry.Text, out errorMessage);
                var err = new Error()
                {
                    ErrorCode = isValid ? 0 : 1,
                    Message = isValid ? "" : errorMessage,
                };
                return err;
            },
            (msg) =>
            {
                register.ShowError(PasswordConfirmEntry, msg);
            });
        }

        /// <summary>
        /// Fieldses the order on register error event.
        /// </summary>
        /// <param name="register">Register.</param>
        protected virtual void Fields_OrderOnRegisterErrorEvent(CustomErrorLayout register)
        {
            // Each registered control sets the change flag when the user edits it.
            layoutError.RegisterCheckErrorEntry(EmailEntry, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorEntry(FirstNameEntry, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorEntry(LastNameEntry, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorCheckBox(chkGenderFM, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorCheckBox(chkGenderM, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorCheckBox(chkYesNRIC, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorCheckBox(chkNoNRIC, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorEntry(entryMobileNum, () => { App.Instance.Profile_HasChange = true; });
            // Registration follows the same ShouldShowChildren14 test as the layout, so an
            // override must give the same answer at both times.
            if (ShouldShowChildren14())
            {
                layoutError.RegisterCheckErrorCheckBox(chkYesChildren, () => { App.Instance.Profile_HasChange = true; });
                layoutError.RegisterCheckErrorCheckBox(chkNoChildren, () => { App.Instance.Profile_HasChange = true; });
            }


            layoutError.RegisterCheckErrorEntry(OldPasswordEntry, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorEntry(PasswordEntry, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorEntry(PasswordConfirmEntry, () => { App.Instance.Profile_HasChange = true; });

            // The contact checkboxes are registered only if the marketing box created them.
            if (chkMarketEmail != null)
                layoutError.RegisterCheckErrorCheckBox(chkMarketEmail, () => { App.Instance.Profile_HasChange = true; });
            if (chkMarketSMS != null)
                layoutError.RegisterCheckErrorCheckBox(chkMarketSMS, () => { App.Instance.Profile_HasChange = true; });
            if (chkMarketMail != null)
                layoutError.RegisterCheckErrorCheckBox(chkMarketMail, () => { App.Instance.Profile_HasChange = true; });
            if (chkMarketCall != null)
                layoutError.RegisterCheckErrorCheckBox(chkMarketCall, () => { App.Instance.Profile_HasChange = true; });
        }

        /// <summary>
        /// Virtual switch that both shows the children box and registers its checkboxes.
        /// </summary>
        public virtual bool ShouldShowChildren14() {
            return true;
        }
        #endregion

        /// <summary>
        /// Set only by ProcessSaveUnchanged, run by UpdateProfileFinished after a save, and cleared
        /// on Appearing.
        /// </summary>
        Action redirectAfterUpdate = null;

        public void ProcessSaveUnchanged(Action redirect) {
            
            // Shows the save reminder popup. The first action stores the redirect and starts a
            // save, so navigation happens only after UpdateProfileFinished. The second action
            // drops the pending changes, unregisters this view and redirects at once.
            ShowPopupMessage(Message.SaveProfileRemind, () => {
                redirectAfterUpdate = redirect;
                viewModel.UpdateProfileInfo();
            }, () => {
                App.Instance.Profile_View = null;
                App.Instance.Profile_HasChange = false;
                redirect?.Invoke();
            });
        }

        /// <summary>
        /// These members satisfy IProfileView and have no behaviour on this screen;
        /// CreateSendFeedbackBody returns null.
        /// </summary>
        public void UpdateTabBarLayout()
        {
        }

        public void UpdateUI_NumberUnreadMsg()
        {
        }

        public IList<SubmitFeedbackField> CreateSendFeedbackBody()
        {
            return null;
        }

        public void RequestDeleteAccountFinished()
        {
        }
    }
}
