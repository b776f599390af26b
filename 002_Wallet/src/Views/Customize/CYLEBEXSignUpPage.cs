/*
 * Builds a sign-up form with extra fields for title, NRIC, postal code, interests and children's
 * age groups, then validates it and turns it into a CustomSignupBody. The extra fields are created
 * lazily through properties, and the interest, age and title boxes read their choices from
 * signUpFormContent when first built, so FillContentSectionCheckbox must store the content
 * response before BuildMainLayout asks for them. BuildMainLayout orders the fields between a
 * header and a footer, builds the scrollable form and registers the controls with layoutError.
 * Fields_OrderOnDataValidation then runs a chain of validators, and CreateCustomSignupBody reads
 * the same controls back into the request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.ViewModels;
using Wallet.ViewModels.Customize;
using Wallet.Views.Custom;
using Wallet.Views.CustomControl;
using Wallet.Views.CustomLayout;
using Wallet.Views.ViewCells;
using Xamarin.Forms;

namespace Wallet.Views.Customize
{
    public class CYLEBEXSignUpPage : SignupPage
    {
        CustomEntryEx postalCodeEntry;
        MultiSelectBoxView interestBox;
        MultiSelectBoxView childrenAgeBox;
        View titleBox;
        CustomCountryPicker titlePicker;

        /// <summary>
        /// Built once on first access and cached, so its items come from whatever signUpFormContent
        /// holds at that moment.
        /// </summary>
        MultiSelectBoxView InterestBox
        {
            get
            {
                return interestBox ?? (interestBox = CreateInterestBox());
            }
        }

        MultiSelectBoxView ChildrenAgeBox
        {
            get
            {
                return childrenAgeBox ?? (childrenAgeBox = CreateChildrenAgeBox());
            }
        }

        /// <summary>
        /// Stores into the inherited entryNRIC field, so code that reads entryNRIC directly sees
        /// this same entry once the property has been read.
        /// </summary>
        CustomEntryEx NricEntry
        {
            get
            {
                return entryNRIC ?? (entryNRIC = UserEntryCell.BuildEntry(null, Keyboard.Text, "NRICEntry", pageId, false, false));
            }
        }

        CustomEntryEx PostalCodeEntry
        {
            get
            {
                // Uses a numeric keyboard, but only ValidatePostalCode limits what the text may
                // contain.
                return postalCodeEntry ?? (postalCodeEntry = UserEntryCell.BuildEntry(null, Keyboard.Numeric, "PostalCodeEntry", pageId, false, false));
            }
        }


        View TitleBox
        {
            get
            {
                return titleBox ?? (titleBox = CreateTitleBox());
            }
        }

        protected override void CreateNewVM()
        {
            viewModel = new CYLEBEXSignUpViewModel();
        }

        /// <summary>
        /// signUpFormContent is set only when still null, so a later call keeps the first response
        /// while the layout is still built from the new result.
        /// </summary>
        public override void FillContentSectionCheckbox(SignUpContentResponse result)
        {
            if (signUpFormContent == null)
                signUpFormContent = result;
            var rootLayout = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#EFEFEF")
            };
            rootLayout.Children.Add(BuildMainLayout(result), new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            contentContainer.Children.Add(rootLayout);
            contentContainer.BackgroundColor = Color.FromHex("#EFEFEF");

            // Called by hand so appearance logic runs again now that the form controls exist.
            OnAppearing();

            ShowLoadingScreen(false);
            // Assigning the property to itself runs its setter again, now against the freshly
            // built controls.
            FacebookProfile = FacebookProfile;
        }

        public override View BuildMainLayout(SignUpContentResponse result)
        {
            var birthdayBox = BirthdayBox;
            var countryBox = CountryBox;
            // Reading TitleBox here runs CreateTitleBox, which assigns titlePicker; without this
            // line titlePicker would still be null when afterElements is built below.
            var titleBox = TitleBox;
            var beforeElements = new List<View>() { CreateHeader() };
            var afterElements = new List<View>() { CreateFooter(), datePickerDoB, pickerCountry, PickerMobileCode, titlePicker, VersionLabel };
            var fieldsFinalOrder = Fields_OrderOnUIDisplaying(beforeElements, afterElements);
            // BuildProfileForm hands back a new layoutError through its out parameter, replacing
            // any instance CreateTitleBox created earlier.
            scroll = UserEntryCell.BuildProfileForm(
                fieldsFinalOrder,
                out layoutError,
                "ContentContainer", pageId);

            // Registration must come after BuildProfileForm, since it uses the layoutError that
            // call produced.
            Fields_OrderOnRegisterErrorEvent(layoutError);

            return scroll;
        }

        /// <summary>
        /// The result is beforeElements, then the fixed field order below, then afterElements; a
        /// null list is skipped rather than added.
        /// </summary>
        protected override List<View> Fields_OrderOnUIDisplaying(IList<View> beforeElements, IList<View> afterElements)
        {
            var listFinal = new List<View>();

            //add first element
            if (beforeElements != null)
            {
                listFinal.AddRange(beforeElements);
            }

            //add default element

            var listOrderElement = new List<View>()
            {
                TitleBox,
                FirstNameEntry,
                LastNameEntry,
                EmailEntry,
                MobileBox,
                NricEntry,
                GenderBox,
                BirthdayBox,
                CountryBox,
                PostalCodeEntry,
                InterestBox,
                ChildrenAgeBox,
                PasswordEntry,
                PasswordConfirmEntry,

                UserEntryCell.BuildBreakSpace(10),
                MarketAgreeBox,
                boxMarketOptions,
                TncBox
            };

            listFinal.AddRange(listOrderElement);

            //add last element
            if (afterElements != null)
            {
                listFinal.AddRange(afterElements);
            }
            return listFinal;
        }

        /// <summary>
        /// The register argument is not used; every control is registered on the layoutError field.
        /// </summary>
        protected override void Fields_OrderOnRegisterErrorEvent(CustomErrorLayout register)
        {
            layoutError.RegisterCheckErrorEntry(EmailEntry);
            layoutError.RegisterCheckErrorEntry(FirstNameEntry);
            layoutError.RegisterCheckErrorEntry(LastNameEntry);
            layoutError.RegisterCheckErrorEntry(PostalCodeEntry);

            layoutError.RegisterCheckErrorCheckBox(chkGenderFM);
            layoutError.RegisterCheckErrorCheckBox(chkGenderM);

            layoutError.RegisterCheckErrorEntry(NricEntry);
            layoutError.RegisterCheckErrorEntry(entryMobileNum);
            layoutError.RegisterCheckErrorEntry(PasswordEntry);
            layoutError.RegisterCheckErrorEntry(PasswordConfirmEntry);

            layoutError.RegisterCheckErrorCheckBox(chkAgreeMarket);
            layoutError.RegisterCheckErrorCheckBox(chkMarketEmail);
            layoutError.RegisterCheckErrorCheckBox(chkMarketSMS);
            layoutError.RegisterCheckErrorCheckBox(chkMarketCall);
            layoutError.RegisterCheckErrorCheckBox(chkAgreeTnC);
        }

        /// <summary>
        /// When valid is already false the check is skipped and false is passed on. Otherwise an
        /// empty entry fails the pre-check, and then the text must pass the helper's format check
        /// and be at most 20 characters.
        /// </summary>
        bool ValidatePostalCode(bool valid, CustomErrorLayout register) =>
                valid ? ValidateHelper.ValidateControl(
                    preCheck: ValidateHelper.ValidateControl_DataEmpty(valid, PostalCodeEntry, msg => register.ShowError(PostalCodeEntry, msg)),
                    funcCheck: () =>
                    {
                        var isValid = true;
                        string message = string.Empty;
                        // A format failure returns ErrorCode 1 with the helper's message straight
                        // away, so the length check only runs on text that is already well formed.
                        isValid = ValidateHelper.ValidatePostalCode(PostalCodeEntry.Text, out message);
                        if (!isValid)
                        {
                            return new Error()
                            {
                                ErrorCode = isValid ? 0 : 1,
                                Message = isValid ? "" : message
                            };
                        }
                        // ValidateTextLength takes the register itself, so the message shown for a
                        // too-long postal code comes from that helper.
                        isValid = ValidateHelper.ValidateTextLength(isValid, register, PostalCodeEntry, 20);
                        return new Error()
                        {
                            ErrorCode = isValid ? 0 : 1,
                            Message = isValid ? "" : message
                        };
                    },
                    displayErr: msg => register.ShowError(PostalCodeEntry, msg)) : valid;

        public override CustomSignupBody CreateCustomSignupBody()
        {
            var createSignUpBody = new CustomSignupBody
            {
                DateJoined = DateTime.Now
            };
            //required
            createSignUpBody.Email = EmailEntry.Text?.Trim() ?? "";
            createSignUpBody.FirstName = FirstNameEntry.Text?.Trim() ?? "";
            createSignUpBody.LastName = LastNameEntry.Text?.Trim() ?? "";
            createSignUpBody.GenderCode = fldGenderValue;
            // NRIC is upper-cased but, unlike the names and email, not trimmed.
            createSignUpBody.Ic = entryNRIC.Text?.ToUpper() ?? "";
            createSignUpBody.MobileCountryCode = PickerMobileCode.Value ?? "";
            createSignUpBody.Mobile = entryMobileNum.Text?.Trim() ?? "";
            createSignUpBody.Dob = selectedDoBTime;
            createSignUpBody.Country = pickerCountry.Text ?? "";
            createSignUpBody.Password = PasswordEntry.Text ?? "";
            createSignUpBody.ContactPreferences = new ContactPreferences()
            {
                call = chkMarketCall.Checked,
                email = chkMarketEmail.Checked,
                sms = chkMarketSMS.Checked
            };
            // Any runtime platform other than Android is reported as "LIPHONE".
            createSignUpBody.LocationCode = Device.RuntimePlatform == Device.Android ? "LANDROID" : "LIPHONE";
            // ToList makes a copy, so the Add below leaves the box's own list unchanged. The
            // result is null if ItemsSource is not an IList<Interest>.
            createSignUpBody.Interests = (InterestBox.ItemsSource as IList<Interest>)?.ToList();

            createSignUpBody.Properties = new List<Property>();
            createSignUpBody.Title = titlePicker.Value;
            createSignUpBody.PostalCode = PostalCodeEntry.Text;
            // Reads the childrenAgeBox field, not the ChildrenAgeBox property, so it depends on
            // the box having been built during layout. The `as` cast passes the box's own list,
            // not a copy.
            createSignUpBody.AgeGroups = childrenAgeBox.ItemsSource as IList<Interest>;

            // Interests is a copy of the InterestBox ItemsSource list, so this entry is not
            // appended to the box's list. When TermCode is null, the code falls back to "INTE038".
            createSignUpBody.Interests.Add(new Interest()
            {
                Code = App.Instance.AppSettings.MobileSettings.TermCode ?? "INTE038",
                DisplayText = string.Empty,
                Value = "Y",
                Checked = true
            });
            createSignUpBody.FacebookToken = facebookProfile?.Token;
            return createSignUpBody;
        }

        /// <summary>
        /// Scrolls so the first error control sits 40 units below the top, clamped at 0. For
        /// example, Y 300 scrolls to 260 and Y 25 scrolls to 0. The scroll is neither awaited nor
        /// animated.
        /// </summary>
        void ScrollToValidation()
        {
            var scrollY = layoutError.CurrentYErrorControl > 40 ?
                layoutError.CurrentYErrorControl - 40 :
                0;

            scroll.ScrollToAsync(0, scrollY, false);
        }

        /// <summary>
        /// Each validator receives the result of the one before it. The shown validators return
        /// false untouched once an earlier field has failed, so only the first failing field shows
        /// its error. Interests and age groups are not checked.
        /// </summary>
        protected override bool Fields_OrderOnDataValidation(CustomErrorLayout register)
        {
            var valid = true;

            valid = ValidateName(valid, register, FirstNameEntry);
            valid = ValidateName(valid, register, LastNameEntry);
            valid = ValidateEmail(valid, register);
            valid = ValidateMobileNumber(valid, register);
            valid = ValidateNric(valid, register);
            valid = ValidateGender(valid, register);
            valid = ValidateBirthDay(valid, register);
            valid = ValidateCountryBox(valid, register);
            valid = ValidatePostalCode(valid, register);
            valid = ValidatePassword(valid, register);

            valid = ValidateTnc(valid, register);

            if (!valid)
            {
                ScrollToValidation();
            }

            return valid;
        }

        /// <summary>
        /// An empty NRIC fails first. A non-empty one must be at most 30 characters.
        /// </summary>
        protected override bool ValidateNric(bool valid, CustomErrorLayout register) =>
           valid ? ValidateHelper.ValidateTextLength(
                   ValidateHelper.ValidateControl_DataEmpty(valid, entryNRIC, msg => register.ShowError(entryNRIC, msg)),
                   register, NricEntry, 30) : valid;

        bool ValidateName(bool valid, CustomErrorLayout register, CustomEntryEx entry)
        {
            // An earlier failure is passed through, so this field shows no error of its own.
            if (!valid)
                return valid;

            // Names must be non-empty and at most 50 characters.
            valid = ValidateHelper.ValidateTextLength(
                   valid && ValidateHelper.ValidateControl_DataEmpty(true, entry, msg => register.ShowError(entry, msg)),
                   register, entry, 50);
            return valid;
        }

        protected override CustomStackLayout CreateMarketAgreeBox()
        {
            // The out parameters assign the base class's marketing checkboxes and options box.
            // Ticking the agreement toggles the options box's visibility, and the link opens the
            // consent page in a WebViewPage. Only Call, SMS and Email are offered, so
            // chkMarketMail is assigned but not among the listed options.
            boxMarketAgree = UserEntryCell.BuildBoxMarketAd(signUpFormContent, out chkAgreeMarket, out chkMarketEmail, out chkMarketSMS, out chkMarketMail, out chkMarketCall, out boxMarketOptions,
                isMarketOptionVisible => boxMarketOptions.IsVisible = isMarketOptionVisible,
                "MarketAgreeBox", true, async (value) => { await viewModel.OpenPageAsync(new WebViewPage(signUpFormContent?.ContactConsent?.LinkContent)); },
                ContactOption.Call | ContactOption.SMS | ContactOption.Email, pageId);
            return boxMarketAgree;
        }

        MultiSelectBoxView CreateInterestBox()
        {
            var box = LayoutHelper.CreateMultiSelectrBoxView(LayoutHelper.TextForId("InterestTitle", pageId), "InterestBox", pageId, 3.5);

            // If the stored response is not a CYLEBEXSignUpContentResponse, content is null and
            // the box gets no items.
            var content = signUpFormContent as CYLEBEXSignUpContentResponse;

            box.ItemsSource = content?.Interests;

            return box;
        }

        MultiSelectBoxView CreateChildrenAgeBox()
        {
            // Shares the "InterestBox" id with the interest box.
            var box = LayoutHelper.CreateMultiSelectrBoxView(LayoutHelper.TextForId("AgeGroupTitle", pageId), "InterestBox", pageId, 3);

            var content = signUpFormContent as CYLEBEXSignUpContentResponse;

            box.ItemsSource = content?.AgeGroups;

            return box;
        }

        View CreateTitleBox()
        {
            var content = signUpFormContent as CYLEBEXSignUpContentResponse;
            // Salutation display texts are joined with commas, for example "Mr" and "Ms" become
            // "Mr,Ms". This string is the select view's option list.
            var list = "";
            if (content?.Salutations != null)
            {
                var array = content.Salutations.Select(sal => sal.DisplayText).ToArray();

                for (int i = 0; i < array.Length; i++)
                {
                    list += array[i];
                    if (i < array.Length - 1)
                    {
                        list += ",";
                    }
                }
            }
            var selectPlaceholder = LayoutHelper.TextForId("TitlePlaceholder", pageId);
            // If layoutError is not set yet, a new one is created and stored here. BuildSelectView
            // returns the view to place in the form together with the picker that holds the chosen
            // value.
            var datePickerPopUp = LayoutHelper.BuildSelectView(new DynamicForm() { Value = list }, layoutError ?? (layoutError = new CustomErrorLayout()), selectPlaceholder);
            titlePicker = datePickerPopUp.Item2;
            return datePickerPopUp.Item1;
        }
    }
}
