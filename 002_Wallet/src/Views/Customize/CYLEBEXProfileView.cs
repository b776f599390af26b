/*
 * Extends the inherited account profile view with a title picker, a postal code entry, children's
 * age groups and interests. Appearing and ReloadData fetch a CustomizeProfileResponse through the
 * header page. GetProfileFinished stores the response and builds the content on its first call, so
 * the lazily created boxes can read their lists from it. Fields_OrderOnUIDisplaying sets the field
 * order, and Fields_OrderOnDataValidation checks the fields in sequence and scrolls to the error.
 * GetUpdateCustomizeProfileBody then gathers the edited values into the update request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wallet.Helpers;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Scenes.MyAccount;
using Wallet.ViewModels;
using Wallet.ViewModels.Customize;
using Wallet.Views.Custom;
using Wallet.Views.CustomControl;
using Wallet.Views.CustomLayout;
using Wallet.Views.ViewCells;

using Xamarin.Forms;

namespace Wallet.Views.Customize
{
    public class CYLEBEXProfileView : MyAccountProfileView, IWCTProfileView
    {
        #region UI Components

        CustomEntryEx postalCodeEntry;
        MultiSelectBoxView interestBox;
        MultiSelectBoxView childrenAgeBox;
        Xamarin.Forms.View titleBox;
        CustomCountryPicker titlePicker;
        CustomButton submitButton;

        /// <summary>
        /// Created on first access; the lazy getters below follow the same pattern, so each control
        /// is built once and its handlers are attached only once.
        /// </summary>
        CustomButton SubmitButton
        {
            get
            {
                return submitButton ?? (submitButton = CreateSubmitButton());
            }
        }

        MultiSelectBoxView InterestBox
        {
            get { return interestBox ?? (interestBox = CreateInterestBox()); }
        }

        MultiSelectBoxView ChildrenAgeBox
        {
            get { return childrenAgeBox ?? (childrenAgeBox = CreateChildrenAgeBox()); }
        }

        /// <summary>
        /// Returns true for the base view to consult; in this class GetProfileFinished builds the
        /// content itself once the first response is stored.
        /// </summary>
        protected override bool ShouldBuildUIAfterGettingData
        {
            get
            {
                return true;
            }
        }

        CustomEntryEx PostalCodeEntry
        {
            get
            {
                // Uses a numeric keyboard and no label; GetProfileFinished and
                // GetUpdateCustomizeProfileBody read the postalCodeEntry field directly, so they
                // rely on this getter having run first.
                return postalCodeEntry ?? (postalCodeEntry = UserEntryCell.BuildEntry(null, Keyboard.Numeric, "PostalCodeEntry", pageId));
            }
        }
        Xamarin.Forms.View TitleBox
        {
            get
            {
                return titleBox ?? (titleBox = CreateTitleBox());
            }
        }
        public override bool ShouldShowChildren14()
        {
            return false;
        }

        #endregion

        #region Constructor

        public CYLEBEXProfileView(MyAccountPage parent, string pageId) : base(parent, pageId)
        {
        }

        /// <summary>
        /// Guards against building the content again when the profile is reloaded.
        /// </summary>
        bool didBuildUI = false;

        protected override ProfileViewModel CreateProfileViewModel()
        {
            return new CYLEBEXProfileViewModel();
        }

        public override void Appearing()
        {
            // The response is fetched through the view model under the ProfileInfo key and then
            // passed to FinishLoadData; the view also registers itself on the app instance.
            HeaderPage.LoadData<CustomizeProfileResponse>("ProfileInfo", async () =>
            {
                return await (viewModel as CYLEBEXProfileViewModel).GetData();
            }, data =>
            {
                viewModel.FinishLoadData(data);
            });
            App.Instance.Profile_View = this;
        }
        #endregion

        #region API callback
        public override void GetProfileFinished(ProfileResponse result)
        {
            // Stored before building, because CreateTitleBox, CreateInterestBox and
            // CreateChildrenAgeBox read their lists from this field when first created.
            profileInfoResponse = result;
            if (!didBuildUI)
            {
                BuildContentView();            
                didBuildUI = true;
            }

            base.GetProfileFinished(result);

            // The cast result is used without a null check, so the response must be a
            // CustomizeProfileResponse.
            var customizeResult = result as CustomizeProfileResponse;

            InterestBox.ItemsSource = customizeResult.Interests;
            // titlePicker and postalCodeEntry are read through their fields, which are set only
            // once the TitleBox and PostalCodeEntry getters have run.
            titlePicker.SelectedItem = customizeResult.Title;
            postalCodeEntry.Text = customizeResult.PostalCode;
            ChildrenAgeBox.ItemsSource = customizeResult.AgeGroups;

            // Filling the controls with loaded values is not a user edit, so the change flag is
            // reset afterwards.
            App.Instance.Profile_HasChange = false;
        }
        #endregion

        

        /// <summary>
        /// Overridden with an empty body, so the base implementation does not run for this view.
        /// </summary>
        public override void UpdateMemberProperties(ProfileResponse result)
        {
        }


        protected override List<Xamarin.Forms.View> Fields_OrderOnUIDisplaying(IList<Xamarin.Forms.View> beforeElements, IList<Xamarin.Forms.View> afterElements)
        {
            // Resulting order: the caller's leading elements, the profile fields, the password and
            // marketing fields, the save button, the trailing elements, and the title picker last.
            var fields = new List<Xamarin.Forms.View>();

            if (beforeElements != null)
            {
                fields.AddRange(beforeElements);
            }

            UserEntryCell.BuilldInterestList(out listBoxInterest, null, "SignUp_Container_Background", pageId);
            // The footer's action saves the profile through the view model, the same as the save
            // button.
            UserEntryCell.BuilldProfileFooter(out listBoxInterest, () =>
                {
                    viewModel.UpdateProfileInfo();
                }, "SignUp_Container_Background", pageId);

            // Reading each getter here creates that control on first use.
            fields.AddRange(new List<Xamarin.Forms.View>
                            {
                                TitleBox,
                                FirstNameEntry,
                                LastNameEntry,
                                EmailEntry,
                                MobileBox,
                                GenderBox,
                                CountryBox,
                                PostalCodeEntry,
                                ChildrenAgeBox,
                                InterestBox
                            });


            fields.AddRange(new List<Xamarin.Forms.View>
                            {
                                OldPasswordEntry,
                                PasswordEntry,
                                PasswordConfirmEntry,
                                MarketAgreeBox,
                                boxMarketOptions
                            });

            fields.Add(SubmitButton);

            if (afterElements != null)
            {
                fields.AddRange(afterElements);
            }

            // titlePicker was set when TitleBox was read in the list above, so it is not null
            // here.
            fields.Add(titlePicker);
            return fields;
        }

        CustomButton CreateSubmitButton()
        {
            // Stretches across the row with a 15-unit top margin; clicking sends the profile
            // update through the view model.
            var back = new CustomButton("SubmitButton", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 15, 0, 0),
                Text = "Save",
                FontAttributes = FontAttributes.Bold
            };


            back.Clicked += (s, e) =>
            {
                viewModel.UpdateProfileInfo();
            };

            return back;
        }

        protected override void Fields_OrderOnRegisterErrorEvent(CustomErrorLayout register)
        {
            // Each registered control marks the profile as changed through its callback;
            // registration goes to layoutError, which CreateTitleBox creates if it is still null.
            layoutError.RegisterCheckErrorEntry(EmailEntry, () => { App.Instance.Profile_HasChange = true; });

            layoutError.RegisterCheckErrorEntry(FirstNameEntry, () => { App.Instance.Profile_HasChange = true; });

            layoutError.RegisterCheckErrorEntry(LastNameEntry, () => { App.Instance.Profile_HasChange = true; });

            layoutError.RegisterCheckErrorCheckBox(chkGenderFM, () => { App.Instance.Profile_HasChange = true; });

            layoutError.RegisterCheckErrorCheckBox(chkGenderM, () => { App.Instance.Profile_HasChange = true; });

            layoutError.RegisterCheckErrorEntry(entryMobileNum, () => { App.Instance.Profile_HasChange = true; });

            layoutError.RegisterCheckErrorEntry(OldPasswordEntry, () => { App.Instance.Profile_HasChange = true; });

            layoutError.RegisterCheckErrorEntry(PostalCodeEntry, () => { App.Instance.Profile_HasChange = true; });

            layoutError.RegisterCheckErrorEntry(PasswordEntry, () => { App.Instance.Profile_HasChange = true; });

            layoutError.RegisterCheckErrorEntry(PasswordConfirmEntry, () => { App.Instance.Profile_HasChange = true; });

            // Marketing checkboxes may not exist, depending on what the market box built, so each
            // is registered only when present.
            if (chkMarketEmail != null)
            {
                layoutError.RegisterCheckErrorCheckBox(chkMarketEmail, () => { App.Instance.Profile_HasChange = true; });
            }

            if (chkMarketSMS != null)
            {
                layoutError.RegisterCheckErrorCheckBox(chkMarketSMS, () => { App.Instance.Profile_HasChange = true; });
            }

            if (chkMarketMail != null)
            {
                layoutError.RegisterCheckErrorCheckBox(chkMarketMail, () => { App.Instance.Profile_HasChange = true; });
            }

            if (chkMarketCall != null)
            {
                layoutError.RegisterCheckErrorCheckBox(chkMarketCall, () => { App.Instance.Profile_HasChange = true; });
            }
        }

        public UpdateCustomizeProfileBody CreateUpdateProfileBody()
        {
            // profileInfoResponse itself becomes the body's ProfileInfo, so every assignment below
            // also changes the stored response.
            profileInfoResponse.Interests = listBoxInterest.ItemsSource as IList<Interest>;
            var body = new UpdateCustomizeProfileBody { ProfileInfo = (CustomizeProfileResponse)profileInfoResponse, ProfileToken = App.Instance.AppSettings.Token};

            // The date of birth is overwritten only when one was picked; the default DateTime
            // means none was.
            if (selectedDoBTime != default(DateTime))
                body.ProfileInfo.Dob = selectedDoBTime;
            // Null text becomes an empty string, and surrounding spaces are trimmed; for example "
            // Ann " becomes "Ann".
            body.ProfileInfo.FirstName = FirstNameEntry.Text?.Trim() ?? string.Empty;
            body.ProfileInfo.LastName = LastNameEntry.Text?.Trim() ?? string.Empty;
            body.ProfileInfo.MobileNumber = entryMobileNum.Text?.Trim() ?? string.Empty;
            body.ProfileInfo.Email = EmailEntry.Text?.Trim() ?? string.Empty;
            body.ProfileInfo.GenderCode = fldGenderValue;
            // Each preference is written only for a checkbox that exists, so absent ones keep the
            // value from the loaded profile.
            if (chkMarketCall != null)
            {
                body.ProfileInfo.ContactPreferences.call = chkMarketCall.Checked ;
            }
            if (chkMarketEmail != null)
            {
                body.ProfileInfo.ContactPreferences.email = chkMarketEmail.Checked ;
            }
            if (chkMarketMail != null)
            {
                body.ProfileInfo.ContactPreferences.mail = chkMarketMail.Checked ;
            }
            if (chkMarketSMS != null)
            {
                body.ProfileInfo.ContactPreferences.sms = chkMarketSMS.Checked ;
            }
            // The mobile code comes from the picker's Value, while the country uses the picker's
            // displayed Text.
            body.ProfileInfo.MobileCountryCode = (string)pickerMobileCode.Value;
            body.ProfileInfo.CountryOfResidence = (string)pickerCountry.Text;

            return body;
        }

        protected override bool Fields_OrderOnDataValidation(CustomErrorLayout register)
        {
            // validate
            bool valid = true;
            // Each validator receives the running result and returns the new one, so the checks
            // chain in this order.
            valid = ValidateName(valid, register, FirstNameEntry);

            valid = ValidateName(valid, register, LastNameEntry);

            valid = ValidateEmail(valid, register);

            valid = ValidateHelper.ValidateControl_DataEmpty(valid, FirstNameEntry, msg =>
            {
                register.ShowError(FirstNameEntry, msg);
            });

            valid = ValidateHelper.ValidateControl_DataEmpty(valid, LastNameEntry, msg =>
            {
                register.ShowError(LastNameEntry, msg);
            });

            valid = ValidateMobilePhone(valid, register);

            valid = ValidateCountry(valid, register);

            valid = ValidatePostalCode(valid, register);

            valid = ValidatePassword(valid, register);

            // On failure the view scrolls to 40 units above the error control, clamped at the top:
            // an error at 250 scrolls to 210, and one at 30 scrolls to 0.
            if(valid == false)
            {
                var toDeviceView = register.CurrentYErrorControl > 40d ? register.CurrentYErrorControl - 40d : 0d;
                // The scroll is started without awaiting, so the result is returned at once.
                scroll.ScrollToAsync(0, toDeviceView, false);
            }

            return valid;
        }

        bool ValidatePostalCode(bool valid, CustomErrorLayout register)
        {
            // Skips the postal code check when an earlier field already failed, so no postal code
            // error is added on top.
            if (!valid)
            {
                return valid;
            }

            // The && short-circuit runs the format check only when the field is not empty.
            return ValidateHelper.ValidateControl_DataEmpty(valid, PostalCodeEntry, msg =>
            {
                register.ShowError(PostalCodeEntry, msg);
            })
            && ValidateHelper.ValidateControl(valid, () =>
                {
                    bool rs = true;
                    string msg = string.Empty;
                    rs = ValidateHelper.ValidatePostalCode(PostalCodeEntry.Text, out msg);

                    // ErrorCode 0 marks a pass and carries no message; 1 carries the message from
                    // ValidatePostalCode.
                    return new Error
                    {
                        ErrorCode = rs ? 0 : 1,
                        Message = (!rs) ? msg : ""
                    };
                }, msg =>
                {
                    register.ShowError(PostalCodeEntry, msg);
                });
        }


        protected override void ReloadData()
        {
            HeaderPage.LoadData<CustomizeProfileResponse>("ProfileInfo", async () =>
            {
                // The pull-to-refresh indicator is hidden and the full loading screen is shown
                // while fetching; the completion hides the loading screen again.
                refreshView.IsRefreshing = false;
                ShowLoadingScreen(true);
                return await (viewModel as CYLEBEXProfileViewModel).GetData();
            }, data =>
            {
                viewModel.FinishLoadData(data);
                ShowLoadingScreen(false);
            }, true);

        }

        protected override CustomStackLayout CreateMarketAgreeBox()
        {
            // Ticking the agreement shows or hides the options box, the link action opens an FAQ
            // page with the HTML it receives, and the flags request call, SMS and email options.
            boxMarketAgree = UserEntryCell.BuildBoxMarketAd(null, out chkAgreeMarket, out chkMarketEmail, out chkMarketSMS, out chkMarketMail, out chkMarketCall, out boxMarketOptions,
                (value) =>
                {
                    boxMarketOptions.IsVisible = value;
                }, "MarketAgreeBox", false,
                async (value) =>
                {
                    await viewModel.OpenPageAsync(new MembershipFAQPage
                    {
                        HtmlContent = value
                    });
                }, ContactOption.Call | ContactOption.SMS | ContactOption.Email, pageId);
            return boxMarketAgree;

        }

        MultiSelectBoxView CreateInterestBox()
        {
            // The label comes from the InterestLabel text; the list stays null until a
            // CustomizeProfileResponse is stored.
            var box = LayoutHelper.CreateMultiSelectrBoxView(LayoutHelper.TextForId("InterestLabel", pageId), "InterestBox", pageId, 3.5);
            var cmtResult = profileInfoResponse as CustomizeProfileResponse;
            box.ItemsSource = cmtResult?.Interests;
            return box;
        }

        MultiSelectBoxView CreateChildrenAgeBox()
        {
            var title = LayoutHelper.TextForId("AgeGroupTitle", pageId);
            // Falls back to a fixed English question when no text is defined for AgeGroupTitle.
            if (string.IsNullOrEmpty(title)) { title = "How old are your children?"; }
            var box = LayoutHelper.CreateMultiSelectrBoxView(title, "AgeGroupBox", pageId, 3);
            var cmtResult = profileInfoResponse as CustomizeProfileResponse;
            box.ItemsSource = cmtResult?.AgeGroups;
            return box;
        }

        Xamarin.Forms.View CreateTitleBox()
        {
            var cmtResult = profileInfoResponse as CustomizeProfileResponse;
            // Display texts are joined with commas, so Mr, Ms and Dr give "Mr,Ms,Dr"; with no
            // salutations the string stays empty.
            string salutations = "";
            if (cmtResult?.Salutations != null)
            {
                var arrSalutation = cmtResult.Salutations.Select(sal => sal.DisplayText).ToArray();
                for (int i = 0; i < arrSalutation.Length; i++)
                {
                    salutations += arrSalutation[i];
                    if(i < arrSalutation.Length - 1)
                    {
                        salutations += ",";
                    }
                }
            }

            var titlePlaceHolder = LayoutHelper.TextForId("TitlePlaceholder", pageId);
            if (string.IsNullOrEmpty(titlePlaceHolder)) { titlePlaceHolder = "Title"; }
            // layoutError is created here if it is still null, so the select view always gets an
            // error layout.
            var titleItem = LayoutHelper.BuildSelectView(new Models.DynamicForm { Value = salutations }, layoutError ?? (layoutError = new CustomErrorLayout()), titlePlaceHolder);
            // The builder returns the container view and the picker; the picker is kept for
            // reading and setting the selected title.
            titlePicker = titleItem.Item2;
            return titleItem.Item1;
        }

        public UpdateCustomizeProfileBody GetUpdateCustomizeProfileBody()
        {
            // The base body is extended with values only this view holds; the interests set here
            // replace those taken from listBoxInterest.
            var body = CreateUpdateProfileBody();
            body.ProfileInfo.AgeGroups = ChildrenAgeBox.ItemsSource as IList<Interest>;
            body.ProfileInfo.Interests = InterestBox.ItemsSource as IList<Interest>;
            body.ProfileInfo.Title = titlePicker.SelectedItem as string;
            body.ProfileInfo.PostalCode = postalCodeEntry.Text;
            return body;
        }
    }
}
