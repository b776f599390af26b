/*
 * Builds a sign-up form from the field definitions in App.Instance.SignUpFields and the content in
 * a SignUpContentResponse, lets the user prefill it from a Facebook profile or an Apple identity
 * token, and turns the filled controls back into a request body. BuildMainContainer adds the
 * header. If content is already present, FillContentSectionCheckbox builds the form at once;
 * otherwise the page shows a loading screen and asks the view model to fetch it. The shared
 * controls list is filled by LayoutHelper.BuildUIElements, and every later lookup, state update,
 * validation and body-building step walks that list by control id or APIFieldName.
 * CreateSignupBody and CreateEXternalSignupBody copy each control's value onto the body property
 * whose name matches the control's API field name. When sign-up finishes, SignUpCompletionHandler
 * either offers an app reload for a newly chosen language or opens the logged-in home page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CarouselView.FormsPlugin.Abstractions;
using FFImageLoading.Forms;
using FFImageLoading.Work;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.ViewModels;
using Wallet.ViewModels.Customize;
using Wallet.Helpers;
using Wallet.Scenes.Login;
using Wallet.Views.CustomLayout;
using Wallet.Views.CustomControl;
using Wallet.Views.Custom;
using Wallet.Views.ViewCells;
using Xamarin.Forms;

namespace Wallet.Views.Customize
{
    /// <summary>
    /// The page is its own MVVM view: it implements ISignupView, and GetMvvmView returns this, so
    /// the view model calls back into the public methods below.
    /// </summary>
    public class DynamicDemoSignUpPage : BaseContentPage<ISignupView, CustomizeSignUpViewModel>, ISignupView
    {
        #region Layout view
        /// <summary>
        /// Created in BuildMainLayout and shared with BuildUIElements and
        /// LayoutHelper.ValidateData; Validate reads its CurrentYErrorControl to scroll to the
        /// first error.
        /// </summary>
        CustomErrorLayout errorLayout;
        /// <summary>
        /// The scroll view returned by BuildMainLayout, kept so that Validate can scroll it.
        /// </summary>
        ScrollView scroll;
        #endregion

        #region Route
        /// <summary>
        /// Backing field of FacebookProfile. Writing it directly skips the UI updates in the
        /// property setter. Null means no Facebook link, and ToggleFacebookMode branches on that.
        /// </summary>
        public FacebookProfile facebookProfile;
        #endregion

        /// <summary>
        /// Taken from App.Instance.SignUpContent when the page is constructed; a null value makes
        /// BuildContentContainer fetch the content before building the form.
        /// </summary>
        private SignUpContentResponse signUpFormContent = App.Instance.SignUpContent;
        protected override string pageId { get { return "SignupPage"; } }
        protected CustomLabel versionLabel;
        /// <summary>
        /// Created on first access and reused, so the same label is appended after the form fields.
        /// </summary>
        protected CustomLabel VersionLabel { get { return versionLabel ?? (versionLabel = CreateVersionLabel()); } }

        /// <summary>
        /// Starts empty and is filled by LayoutHelper.BuildUIElements in BuildMainLayout; every
        /// lookup made before that returns null.
        /// </summary>
        List<ControlContainer> controls = new List<ControlContainer>();
        /// <summary>
        /// Replaced by App.Instance.SignUpFields in BuildMainLayout;
        /// FormFieldsContainsLanguageField reads it after sign-up.
        /// </summary>
        IList<DynamicForm> formFields = new List<DynamicForm>();
        /// <summary>
        /// Set only while a body is built and a LanguagePreference select has a value;
        /// SignUpCompletionHandler compares it with the current app language.
        /// </summary>
        private string selectedLanguageCode;

        /// <summary>
        /// Picks the Facebook login route in HandleFBLogin: the native SDK request when true,
        /// LoginFacebookPage when false. Nothing in this class changes it.
        /// </summary>
        bool IsUseFBSDK = true;
        SimpleHeader header;
        CustomAbsoluteLayout contentLayout;

        public delegate View ViewBuilderDelegate();

        /// <summary>
        /// Finds the entry whose control is linked to the given Facebook profile field (for example
        /// "email"). It returns whatever TryGetEntryByFBLinkedField writes to the out value, and
        /// entry starts as null.
        /// </summary>
        private CustomEntryEx EntryByFBLinkedId(string fbLinkedFieldId)
        {
            CustomEntryEx entry = null;
            controls.TryGetEntryByFBLinkedField(fbLinkedFieldId, out entry);
            return entry;
        }

        /// <summary>
        /// The plain and the Facebook sign-up buttons live in the same "SignUpButton" container, a
        /// SignUpButtonView. Both getters return null when that container is missing or has another
        /// type.
        /// </summary>
        CustomButton SignUpButton()
        {
            WalletExtension.TryGetValue(controls, "SignUpButton", out ControlContainer controlContainer);
            return ((controlContainer?.Container as SignUpButtonView)?.SignUpButton);
        }

        CustomButton SignUpFBButton()
        {
            WalletExtension.TryGetValue(controls, "SignUpButton", out ControlContainer controlContainer);
            return ((controlContainer?.Container as SignUpButtonView)?.SignUpFbButton);
        }

        /// <summary>
        /// Returns null when there is no "GenderBox" control or its container is not a
        /// GenderChooserView.
        /// </summary>
        GenderChooserView GetGenderBoxView()
        {
            WalletExtension.TryGetValue(controls, "GenderBox", out ControlContainer controlContainer);
            if (controlContainer != null)
            {
                return (controlContainer.Container as GenderChooserView);
            }
            return null;
        }

        void UpdateAppleAccount(string email)
        {
            // The email field is found by control id "EmailEntry" and subview key "entry1", not by
            // its Facebook link as in the FacebookProfile setter.
            CustomEntryEx emailEntry = controls?.EntryById("EmailEntry", "entry1");
            emailEntry.Text = email;

            WalletExtension.TryGetValue(controls, "PasswordEntry", out ControlContainer passControlContainer);
            WalletExtension.TryGetValue(controls, "PasswordConfirm", out ControlContainer passConfirmControlContainer);

            if (passControlContainer?.Container != null)
            {
                passControlContainer.Container.IsVisible = string.IsNullOrEmpty(email);
            }
            if (passConfirmControlContainer?.Container != null)
            {
                passConfirmControlContainer.Container.IsVisible = string.IsNullOrEmpty(email);
            }
            // The Apple button is the "button1" subview of the "AppleSignupButton" control.
            WalletExtension.TryGetSubview(controls, "AppleSignupButton", "button1", out var subview1);
            CustomAppleButton appleSignupButton = (CustomAppleButton)subview1;
            if (string.IsNullOrEmpty(email))
            {
                appleSignupButton.ApplyTheme_SignUpWithApple();
            }
            else
            {
                appleSignupButton.ApplyTheme_SignUpWithoutApple();
            }
        }

        /// <summary>
        /// The setter pushes a profile into the form, and passing null undoes it. It fills the
        /// Facebook-linked name and email entries, hides the password fields and the plain sign-up
        /// button while a profile is set, shows the Facebook sign-up button, swaps the Facebook
        /// image theme and maps the gender. FillContentSectionCheckbox assigns the property to
        /// itself so these steps run again on freshly built controls.
        /// </summary>
        public FacebookProfile FacebookProfile
        {
            get
            {
                return facebookProfile;
            }
            set
            {
                facebookProfile = value;

                // Entries are matched by the Facebook field they are linked to, not by control id,
                // so forms that have no such link are left untouched.
                var firstNameEntry = EntryByFBLinkedId("firstName");
                var lastNameEntry = EntryByFBLinkedId("lastName");
                var emailEntry = EntryByFBLinkedId("email");

                var facebookButton = SignUpFBButton();
                var signupButton = SignUpButton();

                WalletExtension.TryGetValue(controls, "PasswordEntry", out ControlContainer passControlContainer);
                WalletExtension.TryGetValue(controls, "PasswordConfirm", out ControlContainer passConfirmControlContainer);

                if (firstNameEntry != null)
                {
                    firstNameEntry.Text = value?.FirstName;
                }
                if (lastNameEntry != null)
                {
                    lastNameEntry.Text = value?.LastName;
                }
                if (emailEntry != null)
                {
                    emailEntry.Text = value?.Email;
                }
                if (lastNameEntry != null)
                {
                    lastNameEntry.Text = value?.LastName;
                }

                // The visibility of these controls flips with the profile: the password fields and
                // the plain button are shown only when the value is null, and the Facebook button
                // only when it is not.
                if (passControlContainer?.Container != null)
                {
                    passControlContainer.Container.IsVisible = (value == null);
                }
                if(passConfirmControlContainer?.Container != null)
                {
                    passConfirmControlContainer.Container.IsVisible = (value == null);
                }
                if (signupButton != null)
                {
                    signupButton.IsVisible = (value == null);
                }
                if (facebookButton != null)
                {
                    facebookButton.IsVisible = (value != null);
                }

                UpdateRegisterFBButton(value != null);

                GenderChooserView genderBoxView = GetGenderBoxView();

                if (genderBoxView != null)
                {
                    // Maps Facebook gender strings with a case-sensitive Equals: "male" becomes
                    // "M", "female" becomes "F", and any other non-null text, including "Male",
                    // becomes "O". A null profile or a null gender clears the selection.
                    if (value?.Gender != null)
                    {
                        if (value.Gender.Equals("male"))
                        {
                            genderBoxView.SelectedValue = "M";
                        }
                        else if (value.Gender.Equals("female"))
                        {
                            genderBoxView.SelectedValue = "F";
                        }
                        else
                        {
                            genderBoxView.SelectedValue = "O";
                        }
                    }
                    else
                    {
                        genderBoxView.SelectedValue = null;
                    }
                }
            }
        }

        /// <summary>
        /// Stays null until CreateSignupBody or CreateEXternalSignupBody reads a LanguagePreference
        /// selection.
        /// </summary>
        public string SelectedLanguageCode { get { return selectedLanguageCode; } }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Clears any previous main container and rebuilds it. Each call adds another SizeChanged
        /// subscription.
        /// </summary>
        public override void BuildMainContainer()
        {
            mainContainerLayout = null;

            this.SizeChanged += DynamicDemoSignUpPage_SizeChanged;
            BuildContentContainer();
        }

        /// <summary>
        /// Keeps the content area as tall as the page minus the fixed header. For a page height of
        /// 800, the content gets 800 minus SimpleHeader.FixedHeight. Before
        /// FillContentSectionCheckbox has run, contentLayout is null and nothing happens.
        /// </summary>
        private void DynamicDemoSignUpPage_SizeChanged(object sender, EventArgs e)
        {
            var h = this.Height - SimpleHeader.FixedHeight;
            if (contentLayout != null)
                contentLayout.HeightRequest = h;
        }

        private void BuildHeader(CustomAbsoluteLayout containerLayout)
        {
            header = new SimpleHeader("Header", pageId);
            // The header spans the full width (proportional width 1) and has a fixed absolute
            // height at the top.
            containerLayout.Children.Add(header, new Rectangle(0, 0, 1, SimpleHeader.FixedHeight), AbsoluteLayoutFlags.WidthProportional);
        }

        protected void BuildContentContainer()
        {
            mainContainerLayout = new CustomAbsoluteLayout("MainContainer", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            BuildHeader(mainContainerLayout);

            // Without content, the fetch is started but not awaited, and the loading screen stays
            // until FillContentSectionCheckbox hides it. With content, the form is built right
            // away.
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
        /// Builds the form section from the content. The first content received is kept in
        /// signUpFormContent. Interests without display text are dropped, and the rest are reset to
        /// unchecked. The built layout is placed below the header, the loading screen is hidden,
        /// and the Facebook state is applied again.
        /// </summary>
        public void FillContentSectionCheckbox(SignUpContentResponse result)
        {
            if (signUpFormContent == null)
            {
                signUpFormContent = result;
            }
            int index = -1;
            // Each interest with empty DisplayText is removed from signUpFormContent.Interests,
            // which is the same list as result.Interests when signUpFormContent was just taken
            // from result. A null Interests list makes the comparison false, so the loop does not
            // run.
            for (int i = 0; i < result.Interests?.Count; ++i)
            {
                Interest item = result.Interests[i];
                if (string.IsNullOrEmpty(item.DisplayText))
                {
                    index = i;
                    signUpFormContent.Interests.RemoveAt(index);
                }
                else
                {
                    item.Checked = false;
                }
            }
            contentLayout = new CustomAbsoluteLayout("ContentContainer", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };


            // The header gets the content background colour so that the two areas look joined.
            header.BackgroundColor = contentLayout.BackgroundColor;

            contentLayout.Children.Add(BuildMainLayout(result), new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            // The content sits right under the header at y = FixedHeight with full width and
            // automatic height; the SizeChanged handler later sets its HeightRequest.
            mainContainerLayout.Children.Add(contentLayout, new Rectangle(0, SimpleHeader.FixedHeight, 1, AbsoluteLayout.AutoSize),
                AbsoluteLayoutFlags.WidthProportional);
            // Runs the appearing logic again now that the content exists; in this class that is
            // only the base implementation.
            OnAppearing();
            ShowLoadingScreen(false);

            // Assigning the property to itself runs the setter, which applies any Facebook profile
            // already set to the newly built controls.
            FacebookProfile = FacebookProfile;
        }

        /// <summary>
        /// The text is Message.VersionText formatted with the app version from
        /// Hardware.GetAppVersion().
        /// </summary>
        private CustomLabel CreateVersionLabel()
        {
            CustomLabel versionLabel = new CustomLabel("SignUpPage_VersionLabel", pageId)
            {
                Text = string.Format(Message.VersionText, Hardware.GetAppVersion()),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 10)
            };
            return versionLabel;
        }

        /// <summary>
        /// A one-shot handler for the native Facebook login. It asks the view model for the profile
        /// only when the token is non-empty, and it always unsubscribes itself so that a later
        /// login elsewhere does not reach this page.
        /// </summary>
        void HandleFbLogin(string accessToken)
        {
            if (!string.IsNullOrEmpty(accessToken) == true)
            {
                viewModel.GetFacebookProfile(accessToken);
            }
            // Stop handle "click Login with Facebook" action
            App.Instance.FacebookLoginHandler -= HandleFbLogin;
        }

        FacebookSignUpView GetFBSignUpView()
        {
            WalletExtension.TryGetValue(controls, "SignUpFacebook", out ControlContainer controlContainer);
            return controlContainer?.Container as FacebookSignUpView;
        }

        /// <summary>
        /// Swaps the image's ControlId between "Signup_WO_Fb" and "Signup_With_Fb" and then
        /// reapplies the theme, so the image follows whether a profile is linked. It does nothing
        /// when the "SignUpFacebook" control or its image is missing.
        /// </summary>
        void UpdateRegisterFBButton(bool isFBProfileProvided)
        {
            FacebookSignUpView fbSignUpView = GetFBSignUpView();
            if (fbSignUpView != null)
            {
                CustomImage buttonImage = fbSignUpView.ButtonImage;
                if (buttonImage != null)
                {
                    buttonImage.ControlId = isFBProfileProvided ?
                        "Signup_WO_Fb" :
                        "Signup_With_Fb";
                    ThemeHelper.ApplyTheme(buttonImage);
                }
                var noFBLabel = fbSignUpView.NoFBLabel;
            }
        }

        /// <summary>
        /// Acts as a toggle. When Apple data is already linked, it clears the email, which shows
        /// the password fields again, and tells the view model the link is off. Otherwise it opens
        /// the Apple sign-in popup, whose callback resolves the returned token.
        /// </summary>
        void ToogleAppleAccount(object s, EventArgs e)
        {
            if (viewModel.IsEnabledAppleAccount())
            {
                UpdateAppleAccount("");
                viewModel.DisabledAppleDataSynced();
            }
            else
            {
                ShowPopup_SignInWithApple(async (string ids_token) =>
                {
                    await UpdateUI_AppleAccount(ids_token);
                });
            }
        }

        /// <summary>
        /// Exchanges the identity token for an email through WalletService. Only on success does it
        /// mark the Apple data as synced with the token and then update the form. If the call
        /// throws, neither step runs: an API error shows the message that GetErrorCode extracts,
        /// and any other exception shows its raw message.
        /// </summary>
        async Task UpdateUI_AppleAccount(string ids_token)
        {
            string email = "";
            try
            {
                var result = await WalletService.GetEmailFromApple(ids_token);
                email = result.Email;
                viewModel.EnabledAppleDataSynced(ids_token);
                UpdateAppleAccount(email);
            }
            catch (Refit.ApiException currentException)
            {
                var myErr = WalletService.GetErrorCode(currentException);
                ShowPopupMessage_V2(myErr.Message);
            }
            catch (Exception e)
            {
                ShowPopupMessage_V2(e.Message);
            }
        }

        /// <summary>
        /// The same control links or unlinks Facebook: with a profile set it clears the data, and
        /// without one it starts a login.
        /// </summary>
        void ToggleFacebookMode(object sender, EventArgs e)
        {
            if (facebookProfile != null)
            {
                ClearFBData();
            }
            else
            {
                HandleFBLogin();
            }
        }

        private void HandleFBLogin()
        {
            if (IsUseFBSDK)
            {
                // The handler is subscribed before the login request so that the callback
                // delivered through App.Instance.FacebookLoginHandler is caught.
                App.Instance.FacebookLoginHandler += HandleFbLogin;
                Hardware.RequestLoginFacebook();
            }
            else
            {
                viewModel.OpenPageNonBack(new LoginFacebookPage
                {
                    IsLogin = false
                });
            }
        }

        /// <summary>
        /// Setting FacebookProfile to null runs the setter, which empties the linked entries and
        /// restores the password fields and buttons. Exceptions are reported through App.Instance
        /// and not rethrown.
        /// </summary>
        void ClearFBData()
        {
            try
            {
                this.FacebookProfile = null;
            }
            catch (Exception e)
            {
                App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                App.Instance.SendExceptionReport();
            }
        }

        /// <summary>
        /// Builds the scrollable form. A password-criteria popup command is attached to each
        /// Password field, the tap handler for consent links is defined, and LayoutHelper creates
        /// the views and fills controls. The version label is appended, the multi-select boxes are
        /// filled, and everything is wrapped in a scroll view with the error layout.
        /// </summary>
        View BuildMainLayout(SignUpContentResponse result)
        {
            errorLayout = new CustomErrorLayout();
            // The DynamicForm objects come from App.Instance, so the extraCommand set below is
            // stored on those shared objects.
            formFields = App.Instance.SignUpFields;

            foreach (DynamicForm dynamicForm in formFields)
            {
                if (dynamicForm.DisplayType == DisplayType.Password)
                {
                    dynamicForm.extraCommand = new Command((obj) => ShowPopupMessage(Message.PasswordCriteria));
                }
            }

            // Handles taps on consent text for two view ids. "MarketAdBoxView" opens the
            // contact-consent page as a web view when it is embedded, and otherwise shows the
            // tapped HTML in MembershipFAQPage. "TncCheckBox" uses the first UserConsents entry:
            // if it is embedded, it converts the HTML to a URL and does nothing when the URL is
            // empty; otherwise it shows the entry's LinkContent in TermAndConditionPage.
            Action<string, string> UIElement_OnTapped = async (viewId, htmlContent) =>
            {
                if (string.Compare("MarketAdBoxView", viewId) == 0)
                {
                    ContentConsent bodyCommPrefContent = App.Instance.SignUpContent.ContactConsent;
                    if (bodyCommPrefContent.IsEmbeddedPage)
                    {
                        var page = new WebViewPage(bodyCommPrefContent.EmbeddedPageUrl);
                        page.ShowLogo(false);
                        await OpenPageAsync(page);
                    }
                    else
                    {
                        await viewModel.OpenPageAsync(new MembershipFAQPage { HtmlContent = htmlContent });
                    }
                }
                else if (string.Compare("TncCheckBox", viewId) == 0)
                {
                    SectionContent tncContent = App.Instance.SignUpContent.UserConsents[0];
                    if (tncContent.IsEmbeddedPage)
                    {
                        string urlContent = tncContent?.ConvertHtmlContent(htmlContent) ?? "";
                        if (string.IsNullOrEmpty(urlContent))
                            return;
                        var page = new WebViewPage(urlContent);
                        page.ShowLogo(false);
                        await OpenPageAsync(page);
                    }
                    else
                    {
                        await OpenPageAsync(new TermAndConditionPage { HtmlContent = tncContent?.LinkContent ?? "" });
                    }
                }
            };

            // Only this layout's IsVisible is used, passed as one of BuildUIElements' flags.
            StackLayout ChildView = new CustomStackLayout("ContactConsent_ShowCheckBox", pageId);
            // BuildUIElements receives, in order, the Facebook toggle, the Facebook sign-up and
            // plain sign-up actions, the Apple toggle, the consent tap handler and
            // UpdateStateField as the country-change callback. It adds one ControlContainer per
            // field to controls.
            List<View> elementCellsList = LayoutHelper.BuildUIElements(formFields, errorLayout, controls, pageId,
                ToggleFacebookMode, async (sender, e) => await viewModel.SignupWithFacebookAsync(), async (sender, e) => await viewModel.SignupAsync(),
                ToogleAppleAccount, result, UIElement_OnTapped, true, false, ChildView.IsVisible, false, null, UpdateStateField);
            List<View> DisplayedUIElements = Fields_OrderOnUIDisplaying(elementCellsList);
            // Runs after BuildUIElements because it needs the multi-select controls to exist. It
            // reads signUpFormContent, which on the first build is the same object as result.
            UpdateSignUpContentForm(signUpFormContent);

            scroll = UserEntryCell.BuildProfileFormNonCreateLayoutError(DisplayedUIElements, errorLayout, "SignUp_Container_Background", null);

            return scroll;
        }

        /// <summary>
        /// Update views by country code base on UI
        /// </summary>
        /// <param name="countryCode"></param>
        void UpdateStateField(string countryCode)
        {
            // For each control with an API field name, only the first name of a comma list counts,
            // so "X,Y" is treated as "X". A "StateCode" select is refilled with the states of the
            // given country, filtered by the field's RegEx. Every MarketAdGroup control rebuilds
            // its contact options for that country.
            foreach (ControlContainer control in controls)
            {
                string apiFieldName = control.APIFieldName;
                if (!string.IsNullOrEmpty(control.APIFieldName))
                {
                    if (control.APIFieldName.Contains(","))
                    {
                        apiFieldName = control.APIFieldName.Split(',').First();
                    }
                    switch (control.DisplayType)
                    {
                        case DisplayType.Select:
                            CustomCountryPicker statePicker = control.Subviews["picker1"] as CustomCountryPicker;
                            if (apiFieldName.Equals("StateCode"))
                            {
                                var listItems = App.Instance.AppSettings.MobileSettings.GetStateFromCountryCode(countryCode, control.FormObject.RegEx);
                                control.FormObject.ListLookupData = listItems;
                                // Each state's display text maps to a two-item list: an empty
                                // placeholder first (the offset noted below), then the state
                                // value. A null display or value becomes "". A duplicate display
                                // text makes Dictionary.Add throw.
                                Dictionary<string, IList<string>> ValueAndExtraLanguage_list = new Dictionary<string, IList<string>>();
                                foreach (var item in listItems)
                                {
                                    ValueAndExtraLanguage_list.Add(item.Display ?? "", new List<string> {
                                        "",         // Offset: for "extra languages" reason
                                        item.Value ?? ""
                                    });
                                }
                                statePicker.UpdateDataSource(ValueAndExtraLanguage_list);
                            }
                            break;
                        case DisplayType.MarketAdGroup:
                            MarketAdBoxView marketAdBox = control.Container as MarketAdBoxView;
                            // The app config picks between the third-party contact types and the
                            // regular contact types for the country. A null ContactConsent passes
                            // null to BuildContactOptions.
                            if (App.Instance.appConfig.IsSignUpGroupShow)
                                marketAdBox.ContactPreferencesView.BuildContactOptions(signUpFormContent.ContactConsent?.GetContact3rdTypeFromCountryCode(countryCode),
                                    "MyAccountPage");
                            else
                                marketAdBox.ContactPreferencesView.BuildContactOptions(signUpFormContent.ContactConsent?.GetContactTypeFromCountryCode(countryCode),
                                    "MyAccountPage");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the multi-select boxes after the form is built. The "Interests" box shows the
        /// content's interest list itself, and a "GroupCheckListCustomField" box shows the
        /// interests converted from the control's own items. Other multi-selects are left alone.
        /// Profile_HasChange is cleared after the boxes are filled.
        /// </summary>
        public void UpdateSignUpContentForm(SignUpContentResponse result)
        {
            foreach (ControlContainer control in controls)
            {
                string apiFieldName = control.APIFieldName;
                if (!string.IsNullOrEmpty(control.APIFieldName))
                {
                    if (control.APIFieldName.Contains(","))
                    {
                        apiFieldName = control.APIFieldName.Split(',').First();
                    }
                    if (control.DisplayType == DisplayType.MultiSelect)
                    {
                        MultiSelectBoxView pickerView = control.Container as MultiSelectBoxView;
                        if (pickerView != null)
                        {
                            if (apiFieldName.Equals("Interests"))
                            {
                                pickerView.ItemsSource = result.Interests;
                            }
                            else if(apiFieldName.Equals("GroupCheckListCustomField"))
                            {
                                List<Interest> interests = control.ConvertItemsToInterests();
                                pickerView.ItemsSource = interests;
                            }
                        }
                    }
                }
            }
            App.Instance.Profile_HasChange = false;
        }

        /// <summary>
        /// Reads every control into a new SignupBody. The first name in a control's API field list
        /// is looked up as a SignupBody property by reflection, and controls with no matching
        /// property are skipped. An exception while reading one control is reported and the loop
        /// goes on to the next. Afterwards LocationCode gets a platform default, Interests is
        /// copied, and the terms interest is appended.
        /// </summary>
        public SignupBody CreateSignupBody()
        {
            SignupBody signupBody = new SignupBody();

            signupBody.Properties = new List<Property>();
            // DateJoined is the device's local time at the moment the body is built.
            signupBody.DateJoined = DateTime.Now;

            foreach (ControlContainer control in controls)
            {
                string apiFieldName = control.APIFieldName;
                if (!string.IsNullOrEmpty(control.APIFieldName))
                {
                    if (control.APIFieldName.Contains(","))
                    {
                        apiFieldName = control.APIFieldName.Split(',').First();
                    }
                    Type t = signupBody.GetType();
                    PropertyInfo propateInfo = t.GetRuntimeProperty(apiFieldName);
                    if (propateInfo != null)
                    {
                        try
                        {
                            switch (control.DisplayType)
                            {
                                case DisplayType.Text:
                                case DisplayType.Email:
                                case DisplayType.Password:
                                    
                                    View subView = null; 
                                    control.Subviews.TryGetValue("entry1", out subView);

                                    CustomEntryEx customEntryEx = subView as CustomEntryEx;
                                    // Inside the switch, continue moves to the next control; it
                                    // leaves the property unset.
                                    if (customEntryEx == null)
                                        continue;                                 
                                    // FirstName, LastName, Email, Passsword                                
                                    propateInfo.SetValue(signupBody, customEntryEx.Text);
                                    break;
                                // A mobile field uses two properties: the first name of the API
                                // field list receives the dial code and the last name receives the
                                // number. For "X,Y", X gets the code and Y gets the number. With a
                                // single name both are the same property, so the number overwrites
                                // the code. A null code or number leaves its property unchanged.
                                case DisplayType.Mobile:
                                    MobilePickerView mobilePicker = control.Container as MobilePickerView;
                                    string code = mobilePicker?.CodePicker.Value;
                                    string number = mobilePicker?.MobileEntry?.Text;

                                    if (mobilePicker == null)
                                        continue;
                                    PropertyInfo propateInfo2 = t.GetRuntimeProperty(control.APIFieldName.Split(',').Last());
                                    if (code != null)
                                        propateInfo.SetValue(signupBody, code);
                                    if (number != null)
                                        propateInfo2.SetValue(signupBody, number); // Phone number
                                    break;
                                // The month and year picker values are parsed as an en-US date on
                                // the first of the month: month "3" and year "1990" give
                                // "3/01/1990", which is 1 March 1990. DateOfBirthString is set to
                                // the two pickers' display texts joined by a space.
                                case DisplayType.BODMonthYear:
                                    BirthdayView dobPicker = control.Container as BirthdayView;
                                    string month = dobPicker?.MonthPicker.Value;
                                    string year = dobPicker?.YearPicker?.Value;

                                    if (dobPicker == null)
                                        continue;

                                    CultureInfo cInfo = new CultureInfo("en-US");
                                    propateInfo.SetValue(signupBody, DateTime.Parse(month + "/01/" + year, cInfo));
                                    signupBody.DateOfBirthString = dobPicker?.MonthPicker.Text.Trim() + " " + dobPicker?.YearPicker.Text.Trim();
                                    break;
                                case DisplayType.Gender:
                                    GenderChooserView genderChooserView = control.Container as GenderChooserView;
                                    if (genderChooserView == null)
                                        continue;
                                    string gender = genderChooserView.SelectedValue;
                                    propateInfo.SetValue(signupBody, gender);
                                    break;
                                // Written only when the user picked a date. DateOfBirthString is
                                // Dob formatted as dd-MM-yyyy, so 5 March 1990 becomes
                                // "05-03-1990".
                                case DisplayType.Date:
                                    DatePickerBoxView datePickerBoxView = control.Container as DatePickerBoxView;
                                    if (datePickerBoxView == null)
                                        continue;
                                    if (datePickerBoxView.IsDateSelected)
                                    {
                                        propateInfo.SetValue(signupBody, datePickerBoxView.Picker.Date);
                                        signupBody.DateOfBirthString = signupBody.Dob?.ToString("dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                    break;
                                // The country is sent as the picker's text.
                                case DisplayType.Country:
                                    CountryBoxView countryBoxView = control.Container as CountryBoxView;
                                    string pickerText = countryBoxView.PickerText;
                                    if (countryBoxView == null || pickerText == null)
                                        continue;
                                    propateInfo.SetValue(signupBody, pickerText);
                                    break;
                                // Each contact preference becomes an Interest whose code falls
                                // back to the name when Code is null, with both trimmed. Code null
                                // and Name " Email " give Code "Email" and DisplayText "Email".
                                case DisplayType.MarketAdGroup:
                                    ContactPreferencesView marketAdGroup = (control.Container as MarketAdBoxView)?.ContactPreferencesView;
                                    List<Interest> contactList = new List<Models.Network.Requests.Interest>();
                                    foreach (var item in marketAdGroup.GetContactPrefItems())
                                    {
                                        var Code = item.Code != null ? item.Code : item.Name;
                                        contactList.Add(new Interest { Code = Code.Trim(), DisplayText = item.Name.Trim(), Checked = item.Checked });
                                    }
                                    propateInfo.SetValue(signupBody, contactList);
                                    break;
                                // The shown text is mapped back to its value through the field's
                                // ListLookupData. An empty selection leaves the property unset,
                                // and a null lookup list gives "". A LanguagePreference value is
                                // also kept in selectedLanguageCode for SignUpCompletionHandler.
                                case DisplayType.Select:
                                    Picker picker = control.Subviews["picker1"] as Picker;
                                    string selectedText = picker.SelectedItem as string;
                                    if (!string.IsNullOrEmpty(selectedText))
                                    {
                                        string fieldVal = control.FormObject.ListLookupData?.FirstOrDefault(x => string.Equals(x.Display, selectedText)).Value ?? "";
                                        propateInfo.SetValue(signupBody, fieldVal);

                                        if (apiFieldName.Equals("LanguagePreference"))
                                        {
                                            selectedLanguageCode = fieldVal;
                                        }
                                    }
                                    break;
                                // For "Interests", the box's ItemsSource list itself is assigned
                                // to the property. For "GroupCheckListCustomField", each item is
                                // appended to the list the body already holds.
                                case DisplayType.MultiSelect:
                                    MultiSelectBoxView multiSelectBoxView = control.Container as MultiSelectBoxView;
                                    if (multiSelectBoxView != null)
                                    {
                                        var source = multiSelectBoxView?.ItemsSource;
                                        if (source != null)
                                        {
                                            if (apiFieldName.Equals("Interests"))
                                            {
                                                propateInfo.SetValue(signupBody, source);
                                            } else
                                            if (apiFieldName.Equals("GroupCheckListCustomField"))
                                            {
                                                foreach (var item in source as List<Interest>)
                                                {
                                                    signupBody.GroupCheckListCustomField.Add(item);
                                                }
                                            }
                                        }
                                    }
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                            App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                            App.Instance.SendExceptionReport();
                        }
                    }
                }
            }

            // When no control supplied a location, the platform decides: "LANDROID" on Android and
            // "LIPHONE" on any other platform.
            if (signupBody.LocationCode == null)
            {
                signupBody.LocationCode = (Xamarin.Forms.Device.RuntimePlatform == Device.Android) ? "LANDROID" : "LIPHONE";
            }

            // The list is copied because the multi-select case may have stored the box's own
            // ItemsSource here. Without the copy, the terms interest added below would also appear
            // in the on-screen list.
            if (signupBody.Interests == null)
            {
                signupBody.Interests = new List<Interest>();
            }
            else
            {
                signupBody.Interests = new List<Interest>(signupBody.Interests);
            }
            // Null when no Facebook profile is linked.
            signupBody.FacebookToken = facebookProfile?.Token;
            // Every body ends with a checked terms interest whose value is "Y"; its code is
            // MobileSettings.TermCode, or "INTE038" when that is null.
            signupBody.Interests.Add(new Interest { Code = App.Instance.AppSettings.MobileSettings.TermCode ?? "INTE038", DisplayText = string.Empty, Value = "Y", Checked = true });
            return signupBody;
        }


        /// <summary>
        /// Mirrors CreateSignupBody step for step, but fills an ExternalSignupBody that carries the
        /// given media code and token. A change to the field mapping in one method needs the same
        /// change in the other to keep the two bodies alike.
        /// </summary>
        public ExternalSignupBody CreateEXternalSignupBody(string mediaCode, string token)
        {
            ExternalSignupBody signupBody = new ExternalSignupBody();
            signupBody.MediaCode = mediaCode;
            signupBody.Token = token;

            signupBody.Properties = new List<Property>();
            signupBody.DateJoined = DateTime.Now;

            foreach (ControlContainer control in controls)
            {
                string apiFieldName = control.APIFieldName;
                if (!string.IsNullOrEmpty(control.APIFieldName))
                {
                    if (control.APIFieldName.Contains(","))
                    {
                        apiFieldName = control.APIFieldName.Split(',').First();
                    }
                    Type t = signupBody.GetType();
                    PropertyInfo propateInfo = t.GetRuntimeProperty(apiFieldName);
                    if (propateInfo != null)
                    {
                        try
                        {
                            switch (control.DisplayType)
                            {
                                case DisplayType.Text:
                                case DisplayType.Email:
                                case DisplayType.Password:

                                    View subView = null;
                                    control.Subviews.TryGetValue("entry1", out subView);

                                    CustomEntryEx customEntryEx = subView as CustomEntryEx;
                                    if (customEntryEx == null)
                                        continue;
                                    // FirstName, LastName, Email, Passsword                                
                                    propateInfo.SetValue(signupBody, customEntryEx.Text);
                                    break;
                                case DisplayType.Mobile:
                                    MobilePickerView mobilePicker = control.Container as MobilePickerView;
                                    string code = mobilePicker?.CodePicker.Value;
                                    string number = mobilePicker?.MobileEntry?.Text;

                                    if (mobilePicker == null)
                                        continue;
                                    // As in CreateSignupBody, the last name of the API field list
                                    // receives the phone number.
                                    PropertyInfo propateInfo2 = t.GetRuntimeProperty(control.APIFieldName.Split(',').Last());
                                    if (code != null)
                                        propateInfo.SetValue(signupBody, code);
                                    if (number != null)
                                        propateInfo2.SetValue(signupBody, number); // Phone number
                                    break;
                                case DisplayType.BODMonthYear:
                                    BirthdayView dobPicker = control.Container as BirthdayView;
                                    string month = dobPicker?.MonthPicker.Value;
                                    string year = dobPicker?.YearPicker?.Value;

                                    if (dobPicker == null)
                                        continue;

                                    CultureInfo cInfo = new CultureInfo("en-US");
                                    // Same en-US parse of "month/01/year" as in CreateSignupBody.
                                    propateInfo.SetValue(signupBody, DateTime.Parse(month + "/01/" + year, cInfo));
                                    signupBody.DateOfBirthString = dobPicker?.MonthPicker.Text.Trim() + " " + dobPicker?.YearPicker.Text.Trim();
                                    break;
                                case DisplayType.Gender:
                                    GenderChooserView genderChooserView = control.Container as GenderChooserView;
                                    if (genderChooserView == null)
                                        continue;
                                    string gender = genderChooserView.SelectedValue;
                                    propateInfo.SetValue(signupBody, gender);
                                    break;
                                case DisplayType.Date:
                                    DatePickerBoxView datePickerBoxView = control.Container as DatePickerBoxView;
                                    if (datePickerBoxView == null)
                                        continue;
                                    if (datePickerBoxView.IsDateSelected)
                                    {
                                        propateInfo.SetValue(signupBody, datePickerBoxView.Picker.Date);
                                        signupBody.DateOfBirthString = signupBody.Dob?.ToString("dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                    break;
                                case DisplayType.Country:
                                    CountryBoxView countryBoxView = control.Container as CountryBoxView;
                                    string pickerText = countryBoxView.PickerText;
                                    if (countryBoxView == null || pickerText == null)
                                        continue;
                                    propateInfo.SetValue(signupBody, pickerText);
                                    break;
                                case DisplayType.MarketAdGroup:
                                    ContactPreferencesView marketAdGroup = (control.Container as MarketAdBoxView)?.ContactPreferencesView;
                                    List<Interest> contactList = new List<Models.Network.Requests.Interest>();
                                    foreach (var item in marketAdGroup.GetContactPrefItems())
                                    {
                                        var Code = item.Code != null ? item.Code : item.Name;
                                        contactList.Add(new Interest { Code = Code.Trim(), DisplayText = item.Name.Trim(), Checked = item.Checked });
                                    }
                                    propateInfo.SetValue(signupBody, contactList);
                                    break;
                                case DisplayType.Select:
                                    Picker picker = control.Subviews["picker1"] as Picker;
                                    string selectedText = picker.SelectedItem as string;
                                    if (!string.IsNullOrEmpty(selectedText))
                                    {
                                        string fieldVal = control.FormObject.ListLookupData?.FirstOrDefault(x => string.Equals(x.Display, selectedText)).Value ?? "";
                                        propateInfo.SetValue(signupBody, fieldVal);

                                        if (apiFieldName.Equals("LanguagePreference"))
                                        {
                                            selectedLanguageCode = fieldVal;
                                        }
                                    }
                                    break;
                                case DisplayType.MultiSelect:
                                    MultiSelectBoxView multiSelectBoxView = control.Container as MultiSelectBoxView;
                                    if (multiSelectBoxView != null)
                                    {
                                        var source = multiSelectBoxView?.ItemsSource;
                                        if (source != null)
                                        {
                                            if (apiFieldName.Equals("Interests"))
                                            {
                                                propateInfo.SetValue(signupBody, source);
                                            }
                                            else
                                        if (apiFieldName.Equals("GroupCheckListCustomField"))
                                            {
                                                foreach (var item in source as List<Interest>)
                                                {
                                                    signupBody.GroupCheckListCustomField.Add(item);
                                                }
                                            }
                                        }
                                    }
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                            App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                            App.Instance.SendExceptionReport();
                        }
                    }
                }
            }

            if (signupBody.LocationCode == null)
            {
                signupBody.LocationCode = (Xamarin.Forms.Device.RuntimePlatform == Device.Android) ? "LANDROID" : "LIPHONE";
            }

            if (signupBody.Interests == null)
            {
                signupBody.Interests = new List<Interest>();
            }
            else
            {
                // Copied so the terms interest added below does not reach a multi-select box's
                // ItemsSource.
                signupBody.Interests = new List<Interest>(signupBody.Interests);
            }
            signupBody.FacebookToken = facebookProfile?.Token;
            signupBody.Interests.Add(new Interest { Code = App.Instance.AppSettings.MobileSettings.TermCode ?? "INTE038", DisplayText = string.Empty, Value = "Y", Checked = true });
            return signupBody;
        }

        /// <summary>
        /// Goes through the property setter so that the form refreshes with the fetched profile.
        /// </summary>
        public void GetFacebookProfileFinished(FacebookProfile facebookProfile)
        {
            this.FacebookProfile = facebookProfile;
        }

        /// <summary>
        /// Validates every control, telling LayoutHelper whether a Facebook profile is linked. On
        /// failure it scrolls, without waiting, to 40 units above the first error, clamped at 0: an
        /// error at Y 300 scrolls to 260, and one at Y 25 scrolls to 0.
        /// </summary>
        public bool Validate()
        {
            bool finalResult = LayoutHelper.ValidateData(controls, errorLayout, FacebookProfile != null);
            if (!finalResult)
            {
                var h = errorLayout.CurrentYErrorControl > 40.0 ? errorLayout.CurrentYErrorControl - 40.0 : 0;
                scroll.ScrollToAsync(0, h, false);
            }
            return finalResult;
        }

        /// <summary>
        /// Also hides the submitting overlay that ShowLoading may have shown.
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

        /// <summary>
        /// The overlay shows the Message.SubmittingSignUp text.
        /// </summary>
        public void ShowLoading(bool isShow)
        {
            ShowLoadingScreen(isShow, Message.SubmittingSignUp);
        }

        /// <summary>
        /// True only when a field is a Select whose APIFieldName is "LanguagePreference", the same
        /// field CreateSignupBody reads selectedLanguageCode from.
        /// </summary>
        private bool FormFieldsContainsLanguageField()
        {
            foreach (DynamicForm formField in formFields)
            {
                if (formField.DisplayType == DisplayType.Select && formField.APIFieldName.Equals("LanguagePreference"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// When the form chose a language different from the app's current one, the language is
        /// saved and a prompt offers a later reload (which does nothing) or an immediate app
        /// reload. The home page is not opened on that path. Otherwise the logged-in home page is
        /// shown.
        /// </summary>
        private void SignUpCompletionHandler()
        {
            if (!string.IsNullOrEmpty(selectedLanguageCode) &&                                    // A language has been selected
                    !AppSettings.Instance.CurrentLanguageCode.Equals(selectedLanguageCode) &&     // but it doesn't match the "currently selected language"
                    FormFieldsContainsLanguageField()== true)                                     // and it was part of the form field 
            {
                AppSettings.Instance.CurrentLanguageCode = selectedLanguageCode;
                ShowPopupMessage(Message.ProfileUpdateSuccess + "\n" + Message.ReloadAppConfirm,
                                 () => { },
                                 () => { App.Instance.ReloadApp(); },
                                 Message.ReloadLater, Message.ReloadNow);
            }
            else
            {
                App.Instance.ShowLoggedInHomePage();
            }
        }
        /// <summary>
        /// Plain and Facebook sign-up finish the same way.
        /// </summary>
        public void SignupFinished(LoginResponse signupResponse)
        {
            SignUpCompletionHandler();
        }

        public void SignupWithFacebookFinished(LoginResponse result)
        {
            SignUpCompletionHandler();
        }

        /// <summary>
        /// Returns a new list holding the built elements followed by the version label; a null
        /// input gives a list with only the label.
        /// </summary>
        List<View> Fields_OrderOnUIDisplaying(IList<View> beforeElements)
        {
            List<View> newElements = new List<View>();
            if (beforeElements != null)
            {
                newElements.AddRange(beforeElements);
            }
            newElements.Add(VersionLabel);
            return newElements;
        }

        /// <summary>
        /// Same as assigning FacebookProfile, so the form updates.
        /// </summary>
        public void SetFacebookProfile(FacebookProfile facebookProfile)
        {
            this.FacebookProfile = facebookProfile;
        }

        /// <summary>
        /// Ignores an empty token. Otherwise it runs the async Apple lookup on the main thread,
        /// because it changes views.
        /// </summary>
        public void SetAppleProfile(string ids_token)
        {
            if (string.IsNullOrEmpty(ids_token))
                return;
            Device.BeginInvokeOnMainThread(async () =>
            {
                await UpdateUI_AppleAccount(ids_token);
            });
        }

        public CustomSignupBody CreateCustomSignupBody()
        {
            return null;
        }

        public void ShowWebView(string url, string title = null)
        {
            // NOT APPLY FOR DYNAMIC SIGNUP PAGE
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

        /// <summary>
        /// Returns the visibility that a new CustomLabel created with the "ConfirmPopup_Enable" id
        /// has, so the answer comes from whatever CustomLabel applies for that id. The label is
        /// never added to the page.
        /// </summary>
        public bool EnableConfirmPopup()
        {
            CustomLabel confirmPopupLabel = new CustomLabel("ConfirmPopup_Enable", pageId);
            return confirmPopupLabel.IsVisible;
        }

        /// <summary>
        /// Shows the body for confirmation: confirming runs the view model's ConfirmSignUpAsync,
        /// and cancelling does nothing.
        /// </summary>
        public void ShowConfirmPopup(SignupBody signupBody)
        {
            ShowPopupMessage_ConfirmSignUp(signupBody,
                                           async () => { await viewModel.ConfirmSignUpAsync(); },
                                           () => { });
        }
    }
}
