/*
 * A profile editing screen that loads a customer profile, fills the entry, checkbox and picker
 * controls from it, and writes the edits back into the same response object to send as an update.
 * The view is bound to CustomizeProfileViewModel in the constructor before the controls exist.
 * Data arrives through GetProfileFinished, and is read back through GetUpdateCustomizeProfileBody
 * and GetChangePasswordBody. Validate and ValidatePassword check the fields and scroll to the
 * first error. Control callbacks set App.Instance.Profile_HasChange. ProcessSaveUnchanged uses
 * that flag to ask whether to save before leaving.
 */
using System;
using System.Collections.Generic;
using Wallet.Helpers;
using Wallet.Models.Network.Base;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.ViewModels.Customize;
using Wallet.Views.Base;
using Wallet.Views.Custom;
using Wallet.Views.CustomControl;
using Wallet.Views.CustomLayout;
using Wallet.Views.ViewCells;
using Xamarin.Forms;
using XLabs.Forms.Controls;
using CheckBox = XLabs.Forms.Controls.CheckBox;

namespace Wallet.Views.Customize
{
    /// <summary>
    /// Đây là 1 trong những View chính của Customer hiển thị giao diện nhập liệu cập nhật thông tin Profile khách hàng.
    /// Là phần show Profile nguyên bản, đi km CustomizeProfileViewModel để xử lý dữ liệu và liên kết giữa View và Model qua VM này.
    /// Bao gồm các loại control nhập liệu: Entry, CheckBox...
    /// Để thêm 1 field cần sửa trên cả View và View Model
    /// </summary>
    public class CustomizeProfileView : BaseProfileView, ICustomizeProfileView
    {
        #region - Control -
        Custom.CustomLabel lblBirthDate;
        Custom.CustomLabel lblCountry;
        Custom.CustomLabel lblMobileCountryCode;
        Custom.CustomLabel lblIncomeLevel;
        Custom.CustomLabel lblStatus;
        /// <summary>
        /// Left at default(DateTime) until a date is picked or loaded, and
        /// GetUpdateCustomizeProfileBody only overwrites Dob when this differs from that default.
        /// </summary>
        DateTime selectedDoBTime;
        /// <summary>
        /// The profile last passed to GetProfileFinished. Child add and remove actions change its
        /// ChildrenPersons list in place, and GetUpdateCustomizeProfileBody writes the form values
        /// into it and sends it as the update. Methods that touch it directly need
        /// GetProfileFinished to have run first.
        /// </summary>
        CustomizeProfileResponse profileInfoResponse;
        //Controls
        Wallet.Views.Custom.CustomEntryEx entryFN, entryLN,
            entryEmail, entryMobileNum,
            entryNRIC, entryOldPassword, entryPassword, entryRePassword, entryMailAddress1, entryMailAddress2, entryUnitNumber, entryPostalCode;

        DatePicker datePickerDoB;
        CheckBox chkAgreeMarket, chkMarketEmail, chkMarketSMS, chkMarketMail, chkMarketCall,
            chkYesNRIC, chkNoNRIC, chkGenderM, chkGenderFM,
        chkYesChildren, chkNoChildren;
        /// <summary>
        /// Created in the constructor and bound to this view; it loads the profile, sends updates
        /// and opens the add-child page.
        /// </summary>
        CustomizeProfileViewModel viewModel;
        ListView listBoxInterest;

        Custom.CustomStackLayout boxNRIC, boxChildren, boxGender, boxBirthDate, boxMobile,
            boxMarketAgree, boxMarketOptions;

        View boxCountry;
        Custom.CustomStackLayout brandPreferencesBox;
        Custom.CustomStackLayout communicationTypeBox;
        Custom.CustomStackLayout boxStatus;
        Custom.CustomStackLayout boxIncomeLevel;

        /// <summary>
        /// Assigned as an out value of BuildProfileForm near the end of BuildContentView. Control
        /// callbacks created earlier read this field only when they fire, so they see the assigned
        /// instance.
        /// </summary>
        CustomErrorLayout layoutError;

        CustomControl.CustomMobileCodePicker pickerMobileCode;
        CustomControl.CustomCountryPicker pickerCountry;
        ScrollView scroll;
        /// <summary>
        /// Set only by the save branch of ProcessSaveUnchanged and cleared on every Appearing. When
        /// set, a successful update runs it instead of showing the success message.
        /// </summary>
        Action redirectAfterUpdate;

        private string pageId;
        #endregion
        CustomControl.CustomContentTypeValuePicker pickerStatus, pickerIncomeLevel;

        ListView brandPreferencesList;
        ListView communicationTypeList;
        Custom.CustomStackLayout passwordBox;
        /// <summary>
        /// Text shown in the birth date label, trimmed on read; an unset label reads as an empty
        /// string.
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
        /// Maps the two gender checkboxes to "M", "F" or "". On set, only the first letter of the
        /// code matters, so "Male" checks M and "Female" checks F; null or empty clears both.
        /// </summary>
        private string fldGenderValue
        {
            get
            {
                return chkGenderM.Checked? "M" : (chkGenderFM.Checked? "F": "");
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    chkGenderM.Checked = value.StartsWith("M");
                    chkGenderFM.Checked = value.StartsWith("F");
                }
                else
                {
                    chkGenderM.Checked = false;
                    chkGenderFM.Checked = false;
                }
            }
        }
        #region - Ctor -
        /// <summary>
        /// Constructor nhận trang cha và pageId, khởi tạo ViewModel và dựng giao diện nhập liệu Profile.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="pageId"></param>
        public CustomizeProfileView(MyAccountPage parent, string pageId) : base(parent)
        {
            // The same pageId is passed to every UserEntryCell builder, together with each
            // control's id.
            this.pageId = pageId;
            viewModel = new CustomizeProfileViewModel();
            // The view model is bound before BuildContentView runs, so the controls do not exist
            // yet at binding time.
            viewModel.BindView(this);
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            BuildContentView();
        }
        #endregion

        /// <summary>
        /// Set just before the add-child page opens. The next Appearing then skips the reload, so
        /// children added on that page are not replaced by server data. The flag is cleared again
        /// after each Appearing.
        /// </summary>
        bool IsFromAddChildPage = false;
        public override void Appearing()
        {
            base.Appearing();
            if (!IsFromAddChildPage)
            {
                // Fetches the profile through the view model; the result goes to FinishLoadData,
                // which is expected to call back into GetProfileFinished.
                HeaderPage.LoadData("ProfileInfo", () => viewModel.LoadData(), (data) =>
                {
                    viewModel.FinishLoadData(data);
                });
            }
            IsFromAddChildPage = false;
            // Registers this view as the active profile view; the discard branch of
            // ProcessSaveUnchanged clears it again.
            App.Instance.Profile_View = this;
            redirectAfterUpdate = null;
        }

        #region - Fields -
        /// <summary>
        /// Holds one row per child followed by one trailing element. AddChildPerson inserts before
        /// that last element, and GetProfileFinished removes everything except it.
        /// </summary>
        Wallet.Views.Custom.CustomStackLayout childList;
        /// <summary>
        /// Builds every control through UserEntryCell and wires the cross-control callbacks. It
        /// then lays the controls out in a fixed order in one scrollable form and registers change
        /// tracking. It must run before any data is loaded, since every other method reads these
        /// fields.
        /// </summary>
        void BuildContentView()
        {
            entryEmail = UserEntryCell.BuildEntry(null, Keyboard.Email, "EmailEntry", pageId);
            entryFN = UserEntryCell.BuildEntry(null, null, "FirstNameEntry", pageId);
            entryLN = UserEntryCell.BuildEntry(null, null, "LastNameEntry", pageId);
            entryMailAddress1 = UserEntryCell.BuildEntry(null, null, null, pageId);
            entryMailAddress1.Placeholder = "Mailing Address Line 1";

            entryMailAddress2 = UserEntryCell.BuildEntry(null, null, null, pageId);
            entryMailAddress2.Placeholder = "Mailing Address Line 1";

            entryUnitNumber = UserEntryCell.BuildEntry(null, null, null, pageId);
            entryUnitNumber.Placeholder = "Unit Number";

            entryPostalCode = UserEntryCell.BuildEntry(null, null, null, pageId);
            entryPostalCode.Placeholder = "Postal Code*";

            // After a mobile code is chosen, the code is copied into its label and any error on it
            // is hidden. Index 0 is shown in grey because validation treats it as no selection,
            // and any other index is shown in dark text.
            pickerMobileCode = new CustomMobileCodePicker(sender =>
            {
                lblMobileCountryCode.Text = pickerMobileCode.Text;
                layoutError.HideErrorWithChange(lblMobileCountryCode);
                App.Instance.Profile_HasChange = true;
                lblMobileCountryCode.TextColor = pickerMobileCode.SelectedIndex == 0 ? Color.FromHex("7d7d7d") : Color.FromHex("383838");
            });
            boxMobile = UserEntryCell.BuildMobileEntry(pickerMobileCode, out lblMobileCountryCode, out entryMobileNum);

            // Same pattern as the mobile code picker: index 0 is grey and counts as unselected in
            // Fields_OrderOnDataValidation.
            pickerCountry = new CustomCountryPicker(null, null, (sender, e) =>
            {
                lblCountry.Text = pickerCountry.Text;
                lblCountry.TextColor = pickerCountry.SelectedIndex == 0 ? Color.FromHex("7d7d7d") : Color.FromHex("383838");
                layoutError.HideErrorWithChange(boxCountry);
                App.Instance.Profile_HasChange = true;
            }, true);
            boxCountry = UserEntryCell.BuildCountryEntry(pickerCountry, out this.lblCountry);

            // The Yes and No children checkboxes are kept opposite to each other. Yes shows the
            // child list and resizes the box, and No hides the list.
            boxChildren = UserEntryCell.BuildChildrenListEntry(out childList, out chkYesChildren, out chkNoChildren, "ChildrenBox",
                value => { chkNoChildren.Checked = !value; childList.IsVisible = !chkNoChildren.Checked; SetHeighBoxChild();},
                value => { chkYesChildren.Checked = !value; childList.IsVisible = chkYesChildren.Checked;},
                async () => {
                    IsFromAddChildPage = true;
                    // AddedChild only runs when a profile with a ChildrenPersons list is loaded.
                    // It then adds the child both to that list and to the visible rows, so both
                    // stay in step.
                    await viewModel.OpenPageAsync(new AddChildPage()
                    {
                        AddedChild = child =>
                        {
                            if (profileInfoResponse != null && profileInfoResponse.ChildrenPersons != null)
                            {
                                profileInfoResponse.ChildrenPersons.Add(child);
                                AddChildPerson(child);
                            }

                        }
                    });
                }, pageId);

            // Starts with an empty source list; the real choices are assigned in
            // GetProfileFinished.
            pickerStatus = new CustomControl.CustomContentTypeValuePicker(sender =>
            {
                lblStatus.Text = pickerStatus.Text;
            }, "Employment Status", new List<ContentTypeValue>());
            boxStatus = UserEntryCell.BuildContentValueType(pickerStatus, out lblStatus, "EmploymentStatusBox", pageId);

            pickerIncomeLevel = new CustomControl.CustomContentTypeValuePicker(sender =>
            {
                lblIncomeLevel.Text = pickerIncomeLevel.Text;
            }, "Monthly Income Level", new List<ContentTypeValue>());
            boxIncomeLevel = UserEntryCell.BuildContentValueType(pickerIncomeLevel, out lblIncomeLevel, "IncomeLevelBox", pageId);
            // Each gender checkbox unchecks the other when set, which gives radio-button
            // behaviour, and clears the gender error.
            boxGender = UserEntryCell.BuildGenderEntry(out chkGenderFM, out chkGenderM, "GenderBox",
                value => { chkGenderM.Checked = !value; layoutError.HideErrorWithChange(boxGender);},
                value => { chkGenderFM.Checked = !value; layoutError.HideErrorWithChange(boxGender);}, pageId);


            //Temp hidden NRIC
            boxNRIC = UserEntryCell.BuildNRICFINEntry(out chkYesNRIC, out chkNoNRIC, out entryNRIC, "BoxNRIC",
                value => {
                    // Yes and No are kept opposite to each other. Switching either way clears the
                    // entry and changes its ControlId between the NRIC and passport ids. It then
                    // reapplies the display configuration so the entry matches the new id.
                    chkNoNRIC.Checked = !value;
                    if (chkYesNRIC.Checked)
                    {
                        entryNRIC.Text = "";
                        entryNRIC.ControlId = "NRICEntry";
                        LayoutHelper.ApplyDisplayConfig(entryNRIC);
                    }
                },
                value => {
                    chkYesNRIC.Checked = !value;
                    if (chkNoNRIC.Checked)
                    {
                        entryNRIC.Text = "";
                        entryNRIC.ControlId = "PassportEntry";
                        LayoutHelper.ApplyDisplayConfig(entryNRIC);
                    }
                }, pageId);
            // Shared by the picker callback and the Unfocused handler below. It stores the date,
            // refreshes the label and marks the profile as changed.
            Action<DateTime> dobSelectedAction = newDate =>
            {
                SetDateOfBirth(newDate);
                layoutError.HideErrorWithChange(boxBirthDate);
                App.Instance.Profile_HasChange = true;
            };
            boxBirthDate =
                UserEntryCell.BuildBirthDateEntry(out datePickerDoB, out lblBirthDate, "DOBBox", dobSelectedAction, () => datePickerDoB.Focus(), "DOBLabel", pageId);
            datePickerDoB.Unfocused += (sender, e) =>
            {
                // If the label does not hold a parseable date, for example before any date was
                // chosen, the picker's current date is applied on close. This way closing without
                // changing the default date still fills the field.
                if (!DateTime.TryParse(lblBirthDate.Text, out var parsedTime))
                {
                    dobSelectedAction(datePickerDoB.Date);
                }
            };
            boxMarketAgree = UserEntryCell.BuildBoxMarketAdVertical(null, out chkAgreeMarket, out chkMarketEmail, out chkMarketSMS, out chkMarketMail, out chkMarketCall, out boxMarketOptions, null,
                "CustomMarketAgreeBox", false, null, pageId);
            //Brand Preferences
            brandPreferencesBox = UserEntryCell.BuilldInterestList(out brandPreferencesList, "SignUp_Layout_Background", pageId, "Brand Preferences");
            communicationTypeBox = UserEntryCell.BuilldInterestList(out communicationTypeList, "SignUp_Layout_Background", pageId, "Communication Type");


            var footerProfile = UserEntryCell.BuilldProfileFooter(out listBoxInterest, () => viewModel.UpdateProfileInfo(), "SignUp_Layout_Background", pageId);

            passwordBox =
                UserEntryCell.BuildPasswordBox(out entryOldPassword,
                out entryPassword, out entryRePassword, async () => await viewModel.UpdatePassword(), pageId);
            // The listed fields come first, then the profile footer, the password box and the
            // picker controls, all passed together to BuildProfileForm.
            var inputs = Fields_OrderOnUIDisplaying(null,
                new List<View> { footerProfile, passwordBox,
                    datePickerDoB, pickerCountry, pickerMobileCode, pickerStatus, pickerIncomeLevel });

            scroll = UserEntryCell.BuildProfileForm(inputs, out layoutError);
            // Must follow BuildProfileForm, because the registrations use layoutError, which only
            // exists after that call.
            Fields_OrderOnRegisterErrorEvent(layoutError);
            Content = scroll;
        }

        private void SetHeighBoxChild()
        {
            // The box height grows by 50 per child on top of a base of 130. For example, 3
            // children give 130 + 3 * 50 = 280. With no profile or no list, the sum falls back to
            // 130.
            boxChildren.HeightRequest = 130 + (profileInfoResponse?.ChildrenPersons?.Count * 50 ?? 0);
        }

        private void AddChildPerson(ChildrenPerson child)
        {
            // Rows go in front of the last element of childList, so that element stays at the end.
            // For example, with only that element present the index is 0, and after one row it is
            // 1.
            int lastIndexOfChild = childList.Children.Count - 1;
            // Declared before it is assigned so the remove callback can capture the row it belongs
            // to and take it out of the layout.
            View childRow = null;
            childRow = UserEntryCell.BuildChildrenRow(child, () =>
            {
                if (profileInfoResponse != null && profileInfoResponse.ChildrenPersons != null)
                {
                    // Removes the child from the response list and its row from the layout, and
                    // then shrinks the box.
                    profileInfoResponse.ChildrenPersons.Remove(child);
                    childList.Children.Remove(childRow);
                    SetHeighBoxChild();
                }
            }, pageId);
            childList.Children.Insert(lastIndexOfChild, childRow);
            SetHeighBoxChild();
        }

        private void SetDateOfBirth(DateTime time)
        {
            selectedDoBTime = time;
            lblBirthDate.TextColor = Color.FromHex("#383838");
            // Formats as day-month-year with zero padding; 5 March 1990 becomes "05-03-1990".
            fldBirthdayDisplay = selectedDoBTime.ToString("dd-MM-yyyy");
        }

        #endregion

        #region - Interfaces impelemntation -

        /// <summary>
        /// Returns null when all three password fields are blank, which means no password change.
        /// Otherwise only the trimmed old and new passwords go into the body; the confirmation is
        /// not sent.
        /// </summary>
        public ChangePasswordBody GetChangePasswordBody()
        {
            if(string.IsNullOrWhiteSpace(entryOldPassword.Text) && string.IsNullOrWhiteSpace(entryPassword.Text)
                && string.IsNullOrWhiteSpace(entryRePassword.Text))
            {
                return null;
            }
            ChangePasswordBody body = new ChangePasswordBody()
            {
                OldPassword = entryOldPassword.Text?.Trim() ?? "",
                Password = entryPassword.Text?.Trim()?? ""
            };
            return body;
        }

        /// <summary>
        /// Fills every control from the loaded profile and keeps the object for later updates. It
        /// then clears the change flag and rebuilds the child rows. The same object is reached as
        /// both result and profileInfoResponse.
        /// </summary>
        public void GetProfileFinished(CustomizeProfileResponse result)
        {
            this.profileInfoResponse = result;
            entryEmail.Text = result.Email;
            entryFN.Text = result.FirstName;
            entryLN.Text = result.LastName;

            entryMobileNum.Text = result.MobileNumber;
            fldGenderValue = result.GenderCode;
            if (result.Dob.HasValue)
            {
                // The picker date is set as well as the label, so the picker opens on the stored
                // date.
                datePickerDoB.Date = (DateTime)result.Dob;
                SetDateOfBirth((DateTime)result.Dob);
            }
            //Context Type
            pickerStatus.Source = new List<ContentTypeValue>(profileInfoResponse.EmploymentStatusList);
            if (!string.IsNullOrEmpty(profileInfoResponse.EmploymentStatusCode))
            {
                pickerStatus.Value = profileInfoResponse.EmploymentStatusCode;

                //Set Display
                string display = pickerStatus.Text;
                if (!string.IsNullOrEmpty(display))
                {
                    lblStatus.Text = display;
                }
                else
                {
                    lblStatus.Text = pickerStatus.Title;
                }
            }

            pickerIncomeLevel.Source = new List<ContentTypeValue>(profileInfoResponse.MonthlyIncomeLevelCodeList);
            if (!string.IsNullOrEmpty(profileInfoResponse.MonthlyIncomeLevelCode))
            {
                pickerIncomeLevel.Value = profileInfoResponse.MonthlyIncomeLevelCode;

                //Set Display
                string display = pickerIncomeLevel.Text;
                if (!string.IsNullOrEmpty(display))
                {
                    lblIncomeLevel.Text = display;
                }
                else
                {
                    lblIncomeLevel.Text = pickerIncomeLevel.Title;
                }
            }

            if (profileInfoResponse.BrandReferences != null)
            {
                // Lists are only replaced when the response carries them, so a null list keeps
                // whatever was bound before.
                brandPreferencesList.ItemsSource = profileInfoResponse.BrandReferences;
            }
            if (profileInfoResponse.CommunicationTypes != null)
            {
                communicationTypeList.ItemsSource = profileInfoResponse.CommunicationTypes;
            }


            if (result.MemberProperties != null)
            {
                chkYesChildren.Checked = result.MemberProperties.ChildrenAgeUnder;
                chkYesNRIC.Checked = result.MemberProperties.NricfinExists;
                chkNoChildren.Checked = !chkYesChildren.Checked;
                chkNoNRIC.Checked = !chkYesNRIC.Checked;
                childList.IsVisible = chkYesNRIC.Checked;
            }
            // Missing address parts become empty strings through the null-conditional chain, so
            // the entries are never left holding old values.
            entryMailAddress1.Text = profileInfoResponse.Address?.Address1?.Trim() ?? "";
            entryMailAddress2.Text = profileInfoResponse.Address?.Address2?.Trim() ?? "";
            entryUnitNumber.Text = profileInfoResponse.Address?.UnitNumber?.Trim() ?? "";
            entryPostalCode.Text = profileInfoResponse.Address?.PostalCode?.Trim() ?? "";
            if (result.ContactPreferences != null)
            {
                chkMarketEmail.Checked = result.ContactPreferences.email;
                chkMarketSMS.Checked = result.ContactPreferences.sms;
                chkMarketMail.Checked = result.ContactPreferences.mail;
                chkMarketCall.Checked = result.ContactPreferences.call;
            }
            //mobile country code set
            if (!string.IsNullOrEmpty(result.MobileCountryCode))
            {
                pickerMobileCode.MobileCodeSelected = result.MobileCountryCode;
                lblMobileCountryCode.Text = pickerMobileCode.Text;
            }

            if (!string.IsNullOrEmpty(result.CountryOfResidence))
            {
                pickerCountry.CountryNameSelected = result.CountryOfResidence;
            }

            listBoxInterest.ItemsSource = result.Interests;
            // Cleared after all controls are filled so the form starts as unchanged. Setting the
            // control values above can fire the change callbacks.
            App.Instance.Profile_HasChange = false;

            // Removes every child row but keeps the trailing last element. For example, 3 rows
            // plus that element leave 1. LoadChildList then adds the current children back.
            while (childList.Children.Count > 1)
            {
                childList.Children.RemoveAt(0);
            }
            LoadChildList();
        }

        public void LoadChildList()
        {
            // Visibility comes from ChildrenAgeUnder, with false when the profile or its
            // properties are missing. This overrides the visibility set earlier in
            // GetProfileFinished.
            childList.IsVisible = profileInfoResponse?.MemberProperties?.ChildrenAgeUnder ?? false;
            if (profileInfoResponse != null && profileInfoResponse.ChildrenPersons != null)
            {
                // Rows are added, not replaced, so calling this without clearing childList first
                // duplicates them. Each add also resizes the box.
                foreach (var item in profileInfoResponse.ChildrenPersons)
                {
                    AddChildPerson(item);
                }
            }
        }

        /// <summary>
        /// Overload for the plain profile response; this view does nothing with it.
        /// </summary>
        public void GetProfileFinished(ProfileResponse result) { }

        /// <summary>
        /// Copies the bound interests into the held profile and returns a body carrying only the
        /// session token. It requires a loaded profile.
        /// </summary>
        public UpdateProfileBody CreateUpdateProfileBody()
        {

            profileInfoResponse.Interests = listBoxInterest.ItemsSource as IList<Interest>;

            UpdateProfileBody body = new UpdateProfileBody()
            {
                ProfileToken = App.Instance.AppSettings.Token
            };
            return body;
        }

        /// <summary>
        /// Falls back to the default updating message when msg is null, empty or whitespace.
        /// </summary>
        public void ShowLoading(bool isShow, string msg = null)
        {
            ShowLoadingScreen(isShow, string.IsNullOrWhiteSpace(msg) ? Message.ProfileUpdatingDefaultMsg : msg);
        }

        public void UpdatePasswordFinished()
        {
        }

        public UpdateCustomizeProfileBody GetUpdateCustomizeProfileBody()
        {
            // This writes the edits back into the same profileInfoResponse object that is sent.
            // The held response then shows the submitted values whether or not the update
            // succeeds. GetProfileFinished must have run first. A missing Address or
            // ContactPreferences is created.
            profileInfoResponse.Interests = listBoxInterest.ItemsSource as IList<Interest>;
            // The as casts give null when an ItemsSource is not an IList of Interest, and that
            // null is then sent.
            profileInfoResponse.BrandReferences = brandPreferencesList.ItemsSource as IList<Interest>;
            profileInfoResponse.CommunicationTypes = communicationTypeList.ItemsSource as IList<Interest>;
            profileInfoResponse.EmploymentStatusCode = pickerStatus.Value;
            profileInfoResponse.MonthlyIncomeLevelCode = pickerIncomeLevel.Value;
            var body = new UpdateCustomizeProfileBody
            {
                ProfileInfo = profileInfoResponse
            };
            body.ProfileToken = App.Instance.AppSettings.Token;
            if (selectedDoBTime != default(DateTime))
            {
                body.ProfileInfo.Dob = selectedDoBTime;
            }
            body.ProfileInfo.FirstName = entryFN.Text?.Trim() ?? "";
            body.ProfileInfo.LastName = entryLN.Text?.Trim() ?? "";
            body.ProfileInfo.MobileNumber = entryMobileNum.Text?.Trim() ?? "";
            body.ProfileInfo.Email = entryEmail.Text?.Trim() ?? "";
            body.ProfileInfo.GenderCode = fldGenderValue;
            if (body.ProfileInfo.ContactPreferences == null)
            {
                body.ProfileInfo.ContactPreferences = new ContactPreference();
            }
            body.ProfileInfo.ContactPreferences.call = chkMarketCall.Checked;
            body.ProfileInfo.ContactPreferences.email = chkMarketEmail.Checked;
            body.ProfileInfo.ContactPreferences.mail = chkMarketMail.Checked;
            body.ProfileInfo.ContactPreferences.sms = chkMarketSMS.Checked;
            // The mobile code is taken from the picker's Value, but the country of residence is
            // taken from its display Text.
            body.ProfileInfo.MobileCountryCode = pickerMobileCode.Value;
            body.ProfileInfo.CountryOfResidence = pickerCountry.Text;
            // A new MemberProperties object is built from the two Yes checkboxes each time and
            // replaces the held one.
            body.ProfileInfo.MemberProperties = new MemberProperties
            {
                ChildrenAgeUnder = chkYesChildren.Checked,
                NricfinExists = chkYesNRIC.Checked
            };
            if (body.ProfileInfo.Address == null)
            {
                body.ProfileInfo.Address = new Address();
            }
            body.ProfileInfo.Address.Address1 = entryMailAddress1.Text?.Trim() ?? "";
            body.ProfileInfo.Address.Address2 = entryMailAddress2.Text?.Trim() ?? "";
            body.ProfileInfo.Address.UnitNumber = entryUnitNumber.Text?.Trim() ?? "";
            body.ProfileInfo.Address.PostalCode = entryPostalCode.Text?.Trim() ?? "";
            return body;
        }

        /// <summary>
        /// Hàm thực hiện khi updateProfile thành công
        /// </summary>
        public void UpdateProfileFinished()
        {
            // Clearing the flag first means a redirect that checks for unsaved changes will not
            // prompt again.
            App.Instance.Profile_HasChange = false;
            if (redirectAfterUpdate != null)
            {
                redirectAfterUpdate();
            }
            else
            {
                DisplayLoadError(Errors.ProfileUpdateSuccess());
            }
        }

        #endregion

        public bool ValidatePassword()
        {
            bool result = true;
            // Three password checks nested so that each ValidateControl takes the outcome of the
            // one inside it, starting from true. They cover the old password, the new password,
            // and the confirmation. Each failing check shows its message under its own entry
            // inside passwordBox.
            result = ValidateHelper.ValidateControl(
                ValidateHelper.ValidateControl(
                ValidateHelper.ValidateControl(true, () =>
                {
                    string err;

                    bool isValid = ValidateHelper.TryToValidatePassword(entryOldPassword.Text, out err);
                    return new Error
                    {
                        ErrorCode = isValid ? (int)Error.ErrorCodeEnum.Ok : (int)Error.ErrorCodeEnum.Generic,
                        Message = isValid ? "" : err
                    };
                }, msg => layoutError.ShowError(entryOldPassword, msg, passwordBox, true))
                , () =>
                {
                    string err;

                    bool isValid = ValidateHelper.TryToValidatePassword(entryPassword.Text, out err);
                    return new Error
                    {
                        ErrorCode = isValid ? (int)Error.ErrorCodeEnum.Ok : (int)Error.ErrorCodeEnum.Generic,
                        Message = isValid ? "" : err
                    };
                }, msg => layoutError.ShowError(entryPassword, msg, passwordBox, true))
                , () =>
                {
                    string err;
                    bool isValid = ValidateHelper.TryToValidatePassword(entryRePassword.Text, out err);
                    // The confirmation is compared with the new password only when it passes the
                    // password rules itself, so the first error shown is the format error.
                    if (isValid)
                    {
                        isValid = ValidateHelper.TryToValidateConfirmPassword(entryPassword.Text, entryRePassword.Text, out err);
                    }
                    return new Error
                    {
                        ErrorCode = isValid ? (int)Error.ErrorCodeEnum.Ok : (int)Error.ErrorCodeEnum.Generic,
                        Message = isValid ? "" : err
                    };
                }, msg => layoutError.ShowError(entryRePassword, msg, passwordBox, true));
            if (!result)
            {
                // Scrolls so the first error sits 40 units below the top. For example, an error at
                // y 300 scrolls to 260, and one at y 30 scrolls to 0 instead of a negative offset.
                double ytoScroll = layoutError.CurrentYErrorControl > 40 ? layoutError.CurrentYErrorControl - 40 : 0;
                scroll.ScrollToAsync(0, ytoScroll, false);
            }
            return result;
        }
        /// <summary>
        /// Validate UI controls
        /// </summary>
        /// <returns></returns>
        public bool Validate()
        {
            // Checks only the profile fields; the password fields are checked separately by
            // ValidatePassword.
            bool result = Fields_OrderOnDataValidation(layoutError);
            return result;
        }
        /// <summary>
        /// Hàm xử lý khi người dùng muốn rời form mà chưa lưu thay đổi: hỏi có lưu hay không.
        /// Nếu lưu thì cập nhật Profile rồi gọi redirect, nếu không thì bỏ thay đổi và gọi redirect.
        /// </summary>
        public void ProcessSaveUnchanged(Action redirect)
        {
            // On save, the redirect is kept and the update is sent, and UpdateProfileFinished runs
            // the redirect once the update succeeds. On discard, the view is unregistered, the
            // change flag is cleared and the redirect runs at once; a null redirect is skipped.
            ShowPopupMessage(Message.SaveProfileRemind, () =>
            {
                redirectAfterUpdate = redirect;
                viewModel.UpdateProfileInfo();

            }, () =>
            {
                //Không save, vậy giữ bên server thôi
                App.Instance.Profile_View = null;
                App.Instance.Profile_HasChange = false;
                if (redirect != null)
                {
                    redirect();
                }
            });
        }
        #region - Common UI Util-
        /// <summary>
        /// Vì code đồ sộ và chồng chéo nên tách ra để dễ quản lý
        /// Hàm này chỉ định 1 View hiển thị trước khi hiển thị theo kiểu vertical
        /// </summary>
        /// <param name="beforeElements"></param>
        /// <param name="afterElements"></param>
        /// <returns></returns>
        List<View> Fields_OrderOnUIDisplaying(IList<View> beforeElements, IList<View> afterElements)
        {
            // The result is the optional leading views, then the fixed profile fields in display
            // order, then the optional trailing views. Null lists on either side are skipped.
            List<View> resultList = new List<View>();
            if (beforeElements != null)
            {
                resultList.AddRange(beforeElements);
            }
            resultList.AddRange(new List<View>() {
                entryEmail, entryFN, entryLN, boxGender,
                boxMobile, boxBirthDate, boxCountry,
                boxChildren, boxStatus, boxIncomeLevel,

                entryMailAddress1, entryMailAddress2, entryUnitNumber, entryPostalCode,
                brandPreferencesBox, boxMarketAgree, boxMarketOptions,
                communicationTypeBox
            });
            if (afterElements != null)
            {
                resultList.AddRange(afterElements);
            }
            return resultList;
        }



        /// <summary>
        /// Vì code đồ sộ và chồng chéo nên tách ra để dễ quản lý
        /// Hàm này định nghĩa tính năng kiểm tra rule field trước khi gửi lên Server
        /// </summary>
        /// <param name="register"></param>
        /// <returns></returns>
        bool Fields_OrderOnDataValidation(CustomErrorLayout register)
        {
            // Nested checks build up one result, starting from true. In order they cover the email
            // format, a non-empty first name, a non-empty last name, a chosen mobile code, and the
            // phone number against that code. The last check is a chosen country. Failing checks
            // show their message at the related control.
            bool result = ValidateHelper.ValidateControl(
            ValidateHelper.ValidateControl(
            ValidateHelper.ValidateControl(
            ValidateHelper.ValidateControl_DataEmpty(
ValidateHelper.ValidateControl_DataEmpty(
ValidateHelper.ValidateControl(true, () =>
                {
                    string err;

                    bool isValid = ValidateHelper.ValidateEmail(entryEmail.Text, out err);
                    return new Error
                    {
                        ErrorCode = isValid ? (int)Error.ErrorCodeEnum.Ok : (int)Error.ErrorCodeEnum.Generic,
                        Message = isValid ? "" : err
                    };

                }, msg => register.ShowError(entryEmail, msg))
                , entryFN, msg => register.ShowError(entryFN, msg)), entryLN, msg => register.ShowError(entryLN, msg))

                , () =>
                {
                    // Index 0 of the mobile code picker is the unselected state, so it fails with
                    // the required-field message.
                    bool isValid = pickerMobileCode.SelectedIndex != 0;
                    Error error = new Error
                    {
                        ErrorCode = isValid ? (int)Error.ErrorCodeEnum.Ok : (int)Error.ErrorCodeEnum.Generic,
                        Message = isValid ? "" : Message.FieldRequireError
                    };
                    return error;
                }, msg => register.ShowError(lblMobileCountryCode, msg, boxMobile, true, true)
                )
                ,
                () =>
                {
                    string err = string.Empty;

                    // The phone number is checked with the currently selected code's Value, so the
                    // result depends on that choice.
                    bool isValid = ValidateHelper.ValidatePhoneNumber(entryMobileNum.Text, pickerMobileCode.Value, out err);
                    return new Error
                    {
                        ErrorCode = isValid ? (int)Error.ErrorCodeEnum.Ok : (int)Error.ErrorCodeEnum.Generic,
                        Message = isValid ? "" : err
                    };

                }, msg => register.ShowError(entryMobileNum, msg, boxMobile, true)
            )
            , () =>
            {
                // Same rule as the mobile code: index 0 means no country was chosen.
                bool isValid = pickerCountry.SelectedIndex != 0;
                Error error = new Error
                {
                    ErrorCode = isValid ? (int)Error.ErrorCodeEnum.Ok : (int)Error.ErrorCodeEnum.Generic,
                    Message = isValid ? "" : Message.FieldRequireError
                };
                return error;
            }, msg => register.ShowError(boxCountry, msg)
            );

            if (!result)
            {
                double ytoScroll = register.CurrentYErrorControl > 40 ? register.CurrentYErrorControl - 40 : 0;
                scroll.ScrollToAsync(0, ytoScroll, false);
            }
            return result;
        }
        /// <summary>
        /// Vì code đồ sộ và chồng chéo nên tách ra để dễ quản lý
        /// Hàm này định nghĩa tính năng cảnh bảo khi apps đăng ký Validation tự động.
        /// Khi datafield thay đổi thì không Validate mà báo để biết là App có sự thay đổi thông tin và xử lý
        /// </summary>
        /// <param name="register"></param>
        void Fields_OrderOnRegisterErrorEvent(CustomErrorLayout register)
        {
            // Each registered entry or checkbox only marks the profile as changed when it changes.
            // The date, country and mobile code pickers set the same flag in their own callbacks
            // in BuildContentView.
            layoutError.RegisterCheckErrorEntry(entryEmail, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorEntry(entryFN, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorEntry(entryLN, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorEntry(entryPostalCode, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorEntry(entryMailAddress1, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorEntry(entryMailAddress2, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorEntry(entryUnitNumber, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorCheckBox(chkGenderFM, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorCheckBox(chkGenderM, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorCheckBox(chkYesNRIC, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorCheckBox(chkNoNRIC, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorEntry(entryMobileNum, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorCheckBox(chkYesChildren, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorCheckBox(chkNoChildren, () => { App.Instance.Profile_HasChange = true; });
            // Typing in any password field also marks the profile as changed, so leaving the page
            // with only a password typed still prompts to save.
            layoutError.RegisterCheckErrorEntry(entryOldPassword, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorEntry(entryPassword, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorEntry(entryRePassword, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorCheckBox(chkMarketEmail, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorCheckBox(chkMarketSMS, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorCheckBox(chkMarketMail, () => { App.Instance.Profile_HasChange = true; });
            layoutError.RegisterCheckErrorCheckBox(chkMarketCall, () => { App.Instance.Profile_HasChange = true; });
        }
        #endregion


        /// <summary>
        /// Interface member with no work to do in this view.
        /// </summary>
        public void UpdateTabBarLayout()
        {
        }

        public void UpdateUI_NumberUnreadMsg()
        {
        }

        /// <summary>
        /// This view builds no feedback body, so it always returns null.
        /// </summary>
        public IList<SubmitFeedbackField> CreateSendFeedbackBody()
        {
            return null;
        }

        /// <summary>
        /// Interface member with no work to do in this view.
        /// </summary>
        public void RequestDeleteAccountFinished()
        {
        }
    }
}
