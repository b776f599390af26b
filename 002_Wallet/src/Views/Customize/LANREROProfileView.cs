/*
 * Builds a scrollable profile-editing form and acts as the view bound to a ProfileViewModel. The
 * form covers names, mobile, email, birth date, an optional password change and email/SMS contact
 * preferences. The constructor creates the view model, binds this view to it and builds every
 * control. Appearing loads the profile through HeaderPage.LoadData, and GetProfileFinished fills
 * the controls from a loaded profile. The Save button and ProcessSaveUnchanged both start
 * viewModel.UpdateProfileInfo; the public members below give that flow validation, request bodies,
 * a loading screen and completion handling. Control handlers set the shared
 * App.Instance.Profile_HasChange flag, which loading, saving and discarding clear.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network.Base;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Scenes.MyAccount;
using Wallet.ViewModels;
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
    /// Profile form view whose view model comes from the virtual CreateProfileViewModel, so a
    /// subclass can swap the view model and override ShouldShowChildren14 without rebuilding the
    /// form.
    /// </summary>
    public class LANREROProfileView : BaseProfileView, IDemoProfileView
    {
        /// <summary>
        /// lblBirthDate shows the chosen date as dd-MM-yyyy, and lblCountry mirrors pickerCountry.
        /// lblMobileCountryCode mirrors pickerMobileCode but is hidden right after it is built.
        /// </summary>
        CustomLabel lblBirthDate, lblCountry, lblMobileCountryCode;
        /// <summary>
        /// Set only by SetDateOfBirth, and sent as Dob on update; if no date was ever set it keeps
        /// the DateTime default.
        /// </summary>
        DateTime selectedDoBTime;

        /// <summary>
        /// Becomes true once any date has been applied; the birth-date validation fails while it is
        /// false.
        /// </summary>
        bool isSelectedBirthDay;
        /// <summary>
        /// Set by GetProfileFinished. GetUpdateCustomizeProfileBody edits this same object, so a
        /// profile must have loaded before an update body is built.
        /// </summary>
        CustomizeProfileResponse profileInfoResponse;
        CustomEntryEx entryFN, entryLN, entryEmail, entryMobileNum, entryNRIC, entryOldPassword, entryPassword, entryRePassword;
        DatePicker datePickerDoB;
        /// <summary>
        /// Each gender pair and the NRIC yes/no pair are kept mutually exclusive by the handlers
        /// wired in BuildContentView.
        /// </summary>
        CheckBox chkAgreeMarket, chkMarketEmail, chkMarketSMS, chkMarketMail, chkMarketCall, chkYesNRIC, chkNoNRIC, chkGenderM, chkGenderFM;

        #region controls name for this page only?
        ProfileViewModel viewModel;
        /// <summary>
        /// These containers are where errors are anchored for composite inputs such as gender,
        /// birth date and mobile.
        /// </summary>
        CustomStackLayout boxNRIC, boxGender, boxBirthDate, boxMobile, boxMarketAgree, boxMarketOptions;
        View boxCountry;

        /// <summary>
        /// Produced by BuildProfileForm; it shows field errors and reports CurrentYErrorControl,
        /// which validation uses to scroll.
        /// </summary>
        CustomErrorLayout layoutError;
        CustomMobileCodePicker pickerMobileCode;
        CustomCountryPicker pickerCountry;
        /// <summary>
        /// Root content of the view and the target of the scroll to the first error.
        /// </summary>
        ScrollView scroll;

        public override void Appearing()
        {
            base.Appearing();

            // The fetch delegate and the completion delegate are passed under the "ProfileInfo"
            // key; the loaded data goes to viewModel.FinishLoadData.
            HeaderPage.LoadData<ProfileInfoResponse>("ProfileInfo", async() =>
            {
                return await viewModel.CallGetProfileServiceAsync();
            }, data =>
            {
                viewModel.FinishLoadData(data);
            });

            App.Instance.Profile_View = this;
            // Cleared on every appearance so a redirect stored by an earlier save prompt cannot
            // fire after a later plain Save.
            redirectAfterUpdate = null;
        }
        #endregion

        #region init view
        public LANREROProfileView(MyAccountPage parent, string pageId) : base(parent)
        {
            // pageId must be set before BuildContentView, because every builder call there passes
            // it.
            this.pageId = pageId;
            viewModel = CreateProfileViewModel();
            viewModel.BindView(this);

            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;

            // SECTION 1: PREPARING DATA
            BuildContentView();
        }

        readonly string pageId;

        protected virtual ProfileViewModel CreateProfileViewModel()
        {
            return new DemoProfileViewModel();
        }


        /// <summary>
        /// Handlers created here refer to layoutError, which is only assigned near the end by
        /// BuildProfileForm; this works because those handlers run on later user input, not during
        /// construction.
        /// </summary>
        void BuildContentView()
        {
            // Elements
            entryEmail = UserEntryCell.BuildEntry(null, Keyboard.Email, "EmailEntry", pageId);
            entryFN = UserEntryCell.BuildEntry(null, null, "FirstNameEntry", pageId);
            entryLN = UserEntryCell.BuildEntry(null, null, "LastNameEntry", pageId);

            // Create new picker
             pickerMobileCode = new CustomMobileCodePicker(new Action<object>((sender) =>
            {
                lblMobileCountryCode.Text = pickerMobileCode.Text;
                layoutError.HideErrorWithChange(lblMobileCountryCode);

                App.Instance.Profile_HasChange = true;

                // Index 0 is shown in the grey colour and any other choice in the dark text
                // colour; the country picker below uses the same rule.
                lblMobileCountryCode.TextColor = pickerMobileCode.SelectedIndex == 0 ?
                    Color.FromHex("7d7d7d") : Color.FromHex("383838");
            }), null, null, null, "");

            boxMobile = UserEntryCell.BuildMobileEntry(pickerMobileCode, out lblMobileCountryCode, out entryMobileNum);
            lblMobileCountryCode.IsVisible = false;

            pickerCountry = new CustomCountryPicker(null, null, new EventHandler((s, e) =>
            {
                lblCountry.Text = pickerCountry.Text;
                lblCountry.TextColor = pickerCountry.SelectedIndex == 0 ?
                Color.FromHex("7d7d7d") : Color.FromHex("383838");
                layoutError.HideErrorWithChange(boxCountry);

                App.Instance.Profile_HasChange = true;
            }), true, false);
            boxCountry = UserEntryCell.BuildCountryEntry(pickerCountry, out lblCountry);

            // Each callback unchecks the opposite box. For example, checking female sets male to
            // false, and unchecking female sets male to true.
            boxGender = UserEntryCell.BuildGenderEntry(out chkGenderFM, out chkGenderM, "GenderBox",
                new Action<bool>((value) =>
                {
                    chkGenderM.Checked = !value;
                    layoutError.HideErrorWithChange(boxGender);
                }),
                new Action<bool>((value) =>
                {
                    chkGenderFM.Checked = !value;
                    layoutError.HideErrorWithChange(boxGender);
                }),
                this.pageId);

            // Works like the gender pair, but also swaps the ID entry's role. Checking Yes clears
            // the entry and gives it ControlId "NRICEntry"; checking No gives it "PassportEntry".
            // ApplyDisplayConfig then re-applies the display settings for that id.
            boxNRIC = UserEntryCell.BuildNRICFINEntry(out chkYesNRIC, out chkNoNRIC, out entryNRIC,
                "BoxNRIC",
                new Action<bool>((value) =>
                {
                    chkNoNRIC.Checked = !value;
                    
                    if (chkYesNRIC.Checked)
                    {
                        entryNRIC.Text = "";
                        entryNRIC.ControlId = "NRICEntry";
                        LayoutHelper.ApplyDisplayConfig(entryNRIC);
                    }
                }),
                new Action<bool>((value) =>
                {
                    chkYesNRIC.Checked = !value;

                    if (chkNoNRIC.Checked)
                    {
                        entryNRIC.Text = "";
                        entryNRIC.ControlId = "PassportEntry";
                        LayoutHelper.ApplyDisplayConfig(entryNRIC);
                    }
                }),
                this.pageId);

            // Defining Box Birthday
            var dobSelectedAction = new Action<DateTime>((newDate) =>
            {
                SetDateOfBirth(newDate);
                layoutError.HideErrorWithChange(boxBirthDate);

                App.Instance.Profile_HasChange = true;
            });

            boxBirthDate = UserEntryCell.BuildBirthDateEntry(out datePickerDoB, out lblBirthDate,
                "DOBBox", dobSelectedAction, () =>
                {
                    datePickerDoB.Focus();
                }, "DOBLabel", this.pageId);

            // If the picker closes while the label still holds no parsable date, the picker's
            // current date is committed. This way, confirming the initial date without changing it
            // still counts as a selection.
            datePickerDoB.Unfocused += (sender, e) =>
            {
                bool isDateParsable = DateTime.TryParse(lblBirthDate.Text, out var _);
                if (!isDateParsable)
                {
                    dobSelectedAction.Invoke(datePickerDoB.Date);
                }
            };

            // Entry: Change password
            entryOldPassword = UserEntryCell.BuildEntry(null, null, "OldPasswordEntry", pageId);
            entryOldPassword.IsPassword = true;

            entryPassword = UserEntryCell.BuildEntry(null, null, "NewPasswordEntry", pageId);
            entryPassword.IsPassword = true;

            entryRePassword = UserEntryCell.BuildEntry(null, null, "NewPasswordConfirmEntry", pageId);
            entryRePassword.IsPassword = true;

            // Box: agree to receive market ad
            boxMarketAgree = UserEntryCell.BuildBoxMarketAd(null, out chkAgreeMarket,
                out chkMarketEmail, out chkMarketSMS, out chkMarketMail, out chkMarketCall, out boxMarketOptions,
                null, "MarketAgreeBox", false);

            // Save button
            var submit = new CustomButton("SubmitButton", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 15, 0, 0),
                Text = "Save",
                FontAttributes = FontAttributes.Bold
            };
            submit.Clicked += (s, e) =>
            {
                // Validation, body building and the update call are left to the view model.
                viewModel.UpdateProfileInfo();
            };

            chkMarketEmail.HorizontalOptions = LayoutOptions.FillAndExpand;
            chkMarketSMS.HorizontalOptions = LayoutOptions.FillAndExpand;
            // Only the email and SMS options are visible, but GetUpdateCustomizeProfileBody still
            // sends the Checked state of the hidden mail and call boxes.
            chkMarketMail.IsVisible = false;
            chkMarketCall.IsVisible = false;

            // Submit and the date picker are appended after the fixed sections, so the picker is
            // part of the layout tree behind the Save button.
            var sComponents = Fields_OrderOnUIDisplaying(null, new List<View>
            {
                submit,
                datePickerDoB
            });
            scroll = UserEntryCell.BuildProfileForm(sComponents, out layoutError, "SignUp_Container_Background");

            // Must run after BuildProfileForm has assigned layoutError.
            Fields_OrderOnRegisterErrorEvent(layoutError);

            Content = scroll;
        }

        string fldBirthdayDisplay
        {
            // Returns "" instead of null and drops surrounding spaces.
            get => lblBirthDate.Text?.Trim() ?? "";
            set => lblBirthDate.Text = $"{value}";
        }

        /// <summary>
        /// Keeps the flag, the stored date and the label in step. For example, 7 March 1990 is
        /// shown as "07-03-1990".
        /// </summary>
        void SetDateOfBirth(DateTime time)
        {
            isSelectedBirthDay = true;
            selectedDoBTime = time;
            lblBirthDate.TextColor = Color.FromHex("#383838");

            fldBirthdayDisplay = selectedDoBTime.ToString("dd-MM-yyyy");
        }

        public ChangePasswordBody GetChangePasswordBody()
        {
            // Returns null when all three password fields are blank, so no password change is
            // requested. Otherwise it sends the trimmed old and new passwords; the confirmation is
            // only checked during validation.
            if (string.IsNullOrWhiteSpace(entryOldPassword.Text) && 
                string.IsNullOrWhiteSpace(entryPassword.Text) &&
                string.IsNullOrWhiteSpace(entryRePassword.Text))
            {
                return null;
            }

            return (new ChangePasswordBody
            {
                OldPassword = entryOldPassword.Text?.Trim() ?? "",
                Password = entryPassword.Text?.Trim() ?? "",
            });
        }

        string fldGenderValue
        {
            get {
                // Male wins if both boxes are somehow checked, and "" means neither is checked.
                if (chkGenderM.Checked) return "M";
                if (chkGenderFM.Checked) return "F";
                return "";
            }
            set {
                // Matching is a case-sensitive prefix test: "Male" checks M only, while "m" or "X"
                // leave both boxes unchecked.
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
        #endregion

        public void GetProfileFinished(ProfileResponse result)
        {
            // The cast throws InvalidCastException if the response is not a
            // CustomizeProfileResponse.
            profileInfoResponse = (CustomizeProfileResponse)result;

            entryEmail.Text = result.Email;
            entryFN.Text = result.FirstName;
            entryLN.Text = result.LastName;
            entryMobileNum.Text = result.MobileNumber;
            fldGenderValue = result.GenderCode;

            if (result.Dob.HasValue) {
                // Both the picker and the label are set, so the picker opens on the stored date
                // and validation passes without user input.
                datePickerDoB.Date = result.Dob.Value;
                this.SetDateOfBirth(result.Dob.Value);
            }

            if (result.MemberProperties != null)
            {
                // Only the existence flag is loaded, and No is always the opposite of Yes; the ID
                // text itself is not filled in.
                chkYesNRIC.Checked = result.MemberProperties.NricfinExists;
                chkNoNRIC.Checked = !chkYesNRIC.Checked;
            }

            // Contact preferences exist only on the customized response type, so they are read
            // through the cast field.
            if (profileInfoResponse.ContactPreferences != null) {
                chkMarketEmail.Checked = profileInfoResponse.ContactPreferences.email;
                chkMarketSMS.Checked = profileInfoResponse.ContactPreferences.sms;
            }

            // Cleared last, so the form counts as unchanged however many change handlers the
            // assignments above triggered.
            App.Instance.Profile_HasChange = false;
        }

        #region api: get profile
        public UpdateProfileBody CreateUpdateProfileBody()
        {
            return null;
        }

        public void UpdatePasswordFinished()
        {
            
        }

        public void ShowLoading(bool isShow, string msg = null)
        {
            // A null or blank message falls back to Message.ProfileUpdatingDefaultMsg.
            ShowLoadingScreen(isShow, string.IsNullOrWhiteSpace(msg) ? Message.ProfileUpdatingDefaultMsg : msg);
        }

        /// <summary>
        /// The profile must already be loaded. ProfileInfo is the same object the load produced, so
        /// these assignments change it directly, and ContactPreferences is created when the loaded
        /// profile has none.
        /// </summary>
        public UpdateCustomizeProfileBody GetUpdateCustomizeProfileBody()
        {
            var body = new UpdateCustomizeProfileBody
            {
                ProfileInfo = profileInfoResponse,
                ProfileToken = App.Instance.AppSettings.Token,
            };

            // Uses the stored date, not the label text, so the value sent is whatever
            // SetDateOfBirth last received.
            body.ProfileInfo.Dob = selectedDoBTime;
            body.ProfileInfo.FirstName = entryFN.Text?.Trim() ?? "";
            body.ProfileInfo.LastName = entryLN.Text?.Trim() ?? "";
            body.ProfileInfo.MobileNumber = entryMobileNum.Text?.Trim() ?? "";
            body.ProfileInfo.Email = entryEmail.Text?.Trim() ?? "";
            body.ProfileInfo.GenderCode = fldGenderValue;

            if (body.ProfileInfo.ContactPreferences == null)
            {
                body.ProfileInfo.ContactPreferences = new ContactPreference();
            }
            // Mail and call come from the hidden checkboxes, which GetProfileFinished never sets,
            // so they carry whatever state those boxes were built with.
            body.ProfileInfo.ContactPreferences.call = chkMarketCall.Checked;
            body.ProfileInfo.ContactPreferences.email = chkMarketEmail.Checked;
            body.ProfileInfo.ContactPreferences.mail = chkMarketMail.Checked;
            body.ProfileInfo.ContactPreferences.sms = chkMarketSMS.Checked;

            return body;
        }

        public void UpdateProfileFinished()
        {
            // Cleared before any redirect, so the target page does not see unsaved changes.
            App.Instance.Profile_HasChange = false;

            // A redirect stored by ProcessSaveUnchanged replaces the success message.
            if (redirectAfterUpdate != null)
            {
                redirectAfterUpdate();
                return;
            }

            this.DisplayLoadError(Errors.ProfileUpdateSuccess());
        }
        #endregion

        public bool Validate()
        {
            // Shows an error next to each failing field and scrolls to the first one.
            return Fields_OrderOnDataValidation(layoutError);
        }

        Action redirectAfterUpdate;
        /// <summary>
        /// Prompts with Message.SaveProfileRemind. The first callback stores the redirect and
        /// saves, so UpdateProfileFinished redirects only after a successful update. The second
        /// discards the changes: it unregisters this view, clears the change flag and redirects at
        /// once. A null redirect is allowed in both paths.
        /// </summary>
        public void ProcessSaveUnchanged(Action redirect)
        {
            ShowPopupMessage(Message.SaveProfileRemind, () =>
            {
                redirectAfterUpdate = redirect;
                viewModel.UpdateProfileInfo();
            }, () =>
            {
                App.Instance.Profile_View = null;
                App.Instance.Profile_HasChange = false;

                if (redirect != null)
                {
                    redirect();
                }
            });
        }

        #region Fields Order
        /// <summary>
        /// Result order is beforeElements, then the three fixed sections (profile, password,
        /// contact preference), then afterElements. Either list may be null and is then skipped.
        /// </summary>
        List<View> Fields_OrderOnUIDisplaying(IList<View> beforeElements, IList<View> afterElements)
        {
            List<View> orderOfFields = new List<View>();

            if (beforeElements != null) {
                orderOfFields.AddRange(beforeElements);
            }

            orderOfFields.AddRange(new List<View>
            {
                new CustomLabel() {
                    TextColor =  Color.FromHex("#383838"),
                    VerticalTextAlignment =  TextAlignment.Center,
                    VerticalOptions =  LayoutOptions.Fill,
                    FontSize =  14, Text = "Update profile",
                    FontAttributes =  FontAttributes.Bold, 
                    Margin = new Thickness(0, 10, 0, 0)
                },
                entryFN,
                entryLN,
                boxMobile,
                entryEmail,
                boxBirthDate,

                new CustomLabel() {
                    TextColor =  Color.FromHex("#383838"),
                    VerticalTextAlignment =  TextAlignment.Center,
                    VerticalOptions =  LayoutOptions.Fill,
                    FontSize =  14,
                    Text = "Update password",
                    FontAttributes =  FontAttributes.Bold,
                    Margin = new Thickness(0, 10, 0, 0)
                },
                entryOldPassword,
                entryPassword,
                entryRePassword,
                new CustomLabel() {
                    TextColor =  Color.FromHex("#383838"),
                    VerticalTextAlignment =  TextAlignment.Center, VerticalOptions =  LayoutOptions.Fill,
                    FontSize =  14,
                    Text = "Contact preference",
                    FontAttributes =  FontAttributes.Bold,
                    Margin = new Thickness(0, 10, 0, 0)
                },
                boxMarketOptions
            });

            if (afterElements != null)
            {
                orderOfFields.AddRange(afterElements);
            }

            return orderOfFields;
        }

        /// <summary>
        /// Each step receives the running isValidAll and returns the updated flag, so a single
        /// failure makes the final result false.
        /// </summary>
        bool Fields_OrderOnDataValidation(CustomErrorLayout register)
        {
            bool isValidAll = true;

            // Validation: name
            isValidAll = ValidateHelper.ValidateControl_DataEmpty(isValidAll, entryFN, msg =>
            {
                register.ShowError(entryFN, msg);
            });

            isValidAll = ValidateHelper.ValidateControl_DataEmpty(isValidAll, entryLN, msg =>
            {
                register.ShowError(entryLN, msg);
            });

            // Validation: mobile not needed

            // Validation: email
            isValidAll = ValidateHelper.ValidateControl(isValidAll, () =>
            {
                var isValid = ValidateHelper.ValidateEmail(entryEmail.Text, out string errorMessage);
                return new Error
                {
                    ErrorCode = isValid ? 0 : 1,
                    Message = isValid ? "" : errorMessage
                };
            }, msg =>
            {
                register.ShowError(entryEmail, msg);
            });

            // Validation: dob
            isValidAll = ValidateHelper.ValidateControl(isValidAll, () =>
            {
                return new Error
                {
                    ErrorCode = isSelectedBirthDay ? 0 : 1,
                    Message = isSelectedBirthDay ? "" : Message.FieldRequireError
                };
            }, msg =>
            {
                register.ShowError(boxBirthDate, msg);
            });

            // Validation: password, only when there's something typed
            if (isValidAll &&
                string.IsNullOrWhiteSpace(entryOldPassword.Text) && 
                string.IsNullOrWhiteSpace(entryPassword.Text) &&
                string.IsNullOrWhiteSpace(entryRePassword.Text)) {
                return true;
            }
                
            isValidAll = ValidateHelper.ValidateControl(isValidAll, () =>
            {
                var isValid = ValidateHelper.TryToValidatePassword(entryOldPassword.Text, out string errorMessage);
                return new Error {
                    ErrorCode = isValid ? 0 : 1,
                    Message = isValid ? "" : errorMessage
                };
            }, msg =>
            {
                register.ShowError(entryOldPassword, msg);
            });


            isValidAll = ValidateHelper.ValidateControl(isValidAll, () =>
            {
                var isValid = ValidateHelper.TryToValidatePassword(entryPassword.Text, out string errorMessage);
                return new Error
                {
                    ErrorCode = isValid ? 0 : 1,
                    Message = isValid ? "" : errorMessage
                };
            }, msg =>
            {
                register.ShowError(entryPassword, msg);
            });

            isValidAll = ValidateHelper.ValidateControl(isValidAll, () =>
            {
                // The confirmation is first checked as a password on its own, and only then
                // compared with the new password, so at most one message is shown for it.
                var isValid = ValidateHelper.TryToValidatePassword(entryRePassword.Text, out string errorMessage);
                if (isValid)
                {
                    isValid = ValidateHelper.TryToValidateConfirmPassword(entryPassword.Text, entryRePassword.Text, out errorMessage);
                }

                return new Error
                {
                    ErrorCode = isValid ? 0 : 1,
                    Message = isValid ? "" : errorMessage
                };
            }, msg =>
            {
                register.ShowError(entryRePassword, msg);
            });

            // Validation: done
            if (!isValidAll)
            {
                // Scrolls to 40 units above the error. For example, an error at Y=250 scrolls to
                // 210, and one at Y=30 scrolls to 0. The scroll is not awaited.
                double scrollY = register.CurrentYErrorControl > 40 ? register.CurrentYErrorControl - 40 : 0;
                scroll.ScrollToAsync(0, scrollY, false);
            }

            return isValidAll;
        }

        /// <summary>
        /// Makes any edit to these entries or checkboxes mark the profile as changed. The mobile
        /// code and birth date set the same flag from their own handlers in BuildContentView.
        /// </summary>
        void Fields_OrderOnRegisterErrorEvent(CustomErrorLayout register)
        {
            layoutError.RegisterCheckErrorEntry(entryEmail, () =>
            {
                App.Instance.Profile_HasChange = true;
            });

            layoutError.RegisterCheckErrorEntry(entryFN, () =>
            {
                App.Instance.Profile_HasChange = true;
            });
            layoutError.RegisterCheckErrorEntry(entryLN, () =>
            {
                App.Instance.Profile_HasChange = true;
            });

            layoutError.RegisterCheckErrorCheckBox(chkGenderFM, () =>
            {
                App.Instance.Profile_HasChange = true;
            });
            layoutError.RegisterCheckErrorCheckBox(chkGenderM, () =>
            {
                App.Instance.Profile_HasChange = true;
            });

            layoutError.RegisterCheckErrorEntry(entryMobileNum, () =>
            {
                App.Instance.Profile_HasChange = true;
            });

            layoutError.RegisterCheckErrorEntry(entryOldPassword, () =>
            {
                App.Instance.Profile_HasChange = true;
            });

            layoutError.RegisterCheckErrorEntry(entryPassword, () =>
            {
                App.Instance.Profile_HasChange = true;
            });

            layoutError.RegisterCheckErrorEntry(entryRePassword, () =>
            {
                App.Instance.Profile_HasChange = true;
            });

            layoutError.RegisterCheckErrorCheckBox(chkMarketEmail, () =>
            {
                App.Instance.Profile_HasChange = true;
            });
            layoutError.RegisterCheckErrorCheckBox(chkMarketSMS, () =>
            {
                App.Instance.Profile_HasChange = true;
            });
            layoutError.RegisterCheckErrorCheckBox(chkMarketMail, () =>
            {
                App.Instance.Profile_HasChange = true;
            });
            layoutError.RegisterCheckErrorCheckBox(chkMarketCall, () =>
            {
                App.Instance.Profile_HasChange = true;
            });
        }

        #endregion

        /// <summary>
        /// Virtual so a subclass can return false.
        /// </summary>
        public virtual bool ShouldShowChildren14()
        {
            return true;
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
