/*
 * Builds a forgot-password screen with EMAIL and MOBILE tabs, checks the input on the visible tab
 * and hands the request to the view model. BuildContentContainer creates the absolute layout and
 * then adds the header, the body and the footer buttons; the body holds the title, tabs, both
 * forms and an error label. changeTab decides which form is shown and records the choice in
 * mFocusedTabIndex. On CONTINUE, Validate copies the entered email, or the mobile code and number,
 * into App.Instance, and only after that is the view-model method for the tab passed to
 * ReCaptchaServiceManager. The view model then reports back through ForgotPasswordSuccessfully or
 * ShowError, and both branch on the current tab.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wallet;
using Wallet.Models;
using Wallet.Models.Network;
using Xamarin.Forms;
using CarouselView.FormsPlugin.Abstractions;
using Wallet.Helpers;
using Wallet.Utils;
using Wallet.Views.CustomLayout;
using FFImageLoading.Transformations;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using Xamarin.Forms.Xaml;
using Wallet.Scenes.Login;

namespace Wallet.Scenes.NewForgotPassword
{   
    /// <summary>
    /// NewForgotPasswordPage
    /// </summary>
	public class NewForgotPasswordPage : BaseContentPage<INewForgotPasswordView, NewForgotPasswordViewModel>, INewForgotPasswordView
    {
        SimpleHeader header;
        public static bool ShouldBePushed = false;
        private CustomStackLayout containerLayout;
        private CustomStackLayout layoutFooter;
        /// <summary>
        /// Footer's resting Y position, captured on the first size change that finds it still 0.0;
        /// InputUnfocused animates the footer back to this value.
        /// </summary>
        private double yFooter = 0.0;

        /// <summary>
        /// Filled by LayoutHelper with the email form's controls; Validate reads it while the EMAIL
        /// tab is active.
        /// </summary>
        private List<ControlContainer> controls_Email = new List<ControlContainer>();
        private CustomStackLayout layoutLoginByEmail;

        /// <summary>
        /// Filled by LayoutHelper with the mobile form's controls; Validate reads it while the
        /// MOBILE tab is active.
        /// </summary>
        private List<ControlContainer> controls_MobileNumber = new List<ControlContainer>();
        private CustomStackLayout layoutLoginByMobileNumber;
        private CustomLabel errorLb;
        /// <summary>
        /// Reset to empty at the start of each Validate call, then set to the email entry's text.
        /// </summary>
        private string _email = "";


        /// <summary>
        /// Passed with a key to each CustomLabel created here; when such a label comes back with
        /// non-empty text, that text replaces the hard-coded default.
        /// </summary>
        protected override string pageId => "ForgotPasswordOptionsPage";

        /// <summary>
        /// Routes the hardware back button through the header's back command; returning true stops
        /// the platform's own back navigation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            header.BackCommand?.Execute(null);
            return true;
        }

        /// <summary>
        /// Clears mainContainerLayout and rebuilds the whole page through BuildContentContainer.
        /// </summary>
        public override void BuildMainContainer()
        {
            mainContainerLayout = null;
            BuildContentContainer();
        }

        /// <summary>
        /// Awaits the app config request first and only then rebuilds the whole page.
        /// </summary>
        private async Task ReloadUIAsync()
        {
            await App.Instance.GetAppConfigAsync(null);

            mainContainerLayout = null;
            BuildMainContainer();
        }

        public override INewForgotPasswordView GetMvvmView()
        {
            return this;
        }

        /// <summary>
        /// Holds the views from the most recent createLogin_UI call; each call replaces the list.
        /// </summary>
        List<View> views = new List<View>();

        private void BuildHeader()
        {
            // When the flyout's detail stack holds a single page there is nothing to pop, so the
            // command shows the login page; otherwise it pops the current page.
            header = new SimpleHeader("Header", "LoginPage", new Command(() =>
            {
                if (((FlyoutPage)(App.Instance.MainContentPage)).Detail.Navigation.NavigationStack.Count == 1)
                {
                    App.Instance.ShowLoginWithAccountPage();
                }
                else
                {
                    App.Instance.MainPage.Navigation.PopAsync();
                }
            }), true);
            // Pinned at the top, full width (width proportion 1) and SimpleHeader.FixedHeight
            // tall; the body below starts at that same height.
            mainContainerLayout.Children.Add(header, new Rectangle(0, 0, 1, SimpleHeader.FixedHeight), AbsoluteLayoutFlags.WidthProportional);
        }

        //build ui
        private void BuildUI_WithNoHeaderLayout()
        {
            // Screens narrower than 375 units get 5 units of side padding instead of 30; for
            // example a width of 320 gives 5 and a width of 414 gives 30.
            int horizontalPadding = App.ScreenWidth < 375 ? 5 : 30;
            //Content
            containerLayout = new CustomStackLayout("BoardingPageContainer", "LoginPage")
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(horizontalPadding, 0, horizontalPadding, 20),
                Spacing = 22,
            };

            // Placed directly under the header at y = SimpleHeader.FixedHeight, full width, with
            // an auto-sized height.
            mainContainerLayout.Children.Add(containerLayout, new Rectangle(0, SimpleHeader.FixedHeight, 1, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.WidthProportional);

            mainContainerLayout.BackgroundColor = Color.White;

            //Title label
            var label = new CustomLabel("Title_Text", pageId)
            {
                FontSize = 28,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.4),
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000"))
            };
            containerLayout.Children.Add(label);

            // Children are appended in call order, so the body reads title, tabs, email form,
            // mobile form, then the error label.
            createTabs();

            createLoginByEmail_UI();
            createLoginByMobileNumber_UI();
            // CreateErrorLabel must run before changeTab, which hides errorLb, and both form
            // layouts must exist before changeUI toggles them.
            CreateErrorLabel();

            // Starts on the EMAIL tab (index 0).
            changeTab(0);
        }
        private void CreateErrorLabel()
        {
            // One error line serves both tabs; it starts hidden, and Validate, changeTab and
            // ShowError set its text and visibility.
            errorLb = new CustomLabel("Login_Invalid_EmailOrPass", "LoginPage")
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Invalid email / password ( DEMO )",
                IsVisible = false,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTBookOblique"),
                FontSize = 11,
                Margin = new Thickness(0, 3, 0, 0),
                TextColor = Color.FromHex("#e74c3c"),
            };
            containerLayout.Children.Add(errorLb);
        }

        /// <summary>
        /// Called by the view model after a successful request; the EMAIL tab (index 0) leads to
        /// the final page and any other tab to the OTP page.
        /// </summary>
        public void ForgotPasswordSuccessfully()
        {
            if(mFocusedTabIndex == 0)
                App.Instance.ShowForgotPasswordFinalPage();
            else
                App.Instance.ShowOtpPage();
        }

        /// <summary>
        /// Passed to LayoutHelper as the focus callback. It slides the footer up to the bottom edge
        /// of the body over 250 ms and does nothing if the footer has not been built yet.
        /// </summary>
        private void InputFocused() //keyboard appears
        {
            if (layoutFooter == null) return;

            layoutFooter.LayoutTo(new Rectangle(0, containerLayout.Bounds.Bottom, layoutFooter.Bounds.Width, layoutFooter.Bounds.Height), 250, Easing.CubicIn);
        }

        /// <summary>
        /// Passed to LayoutHelper as the unfocus callback; it slides the footer back to yFooter
        /// over 250 ms.
        /// </summary>
        private void InputUnfocused()//keyboard disappears
        {
            if (layoutFooter == null) return;

            layoutFooter.LayoutTo(new Rectangle(0, yFooter, layoutFooter.Bounds.Width, layoutFooter.Bounds.Height), 250, Easing.CubicOut);
        }

        private void createLoginByEmail_UI()
        {
            List<DynamicForm> _formFields = new List<DynamicForm>();
            // Describes a single email field; createLogin_UI turns this description into controls.
            var field = new DynamicForm { ID = "1b45bf29-c59d-057c-8b0d-54fd81eeba83", Field = "email", Caption = "EMAIL", DisplayType = DisplayType.Email, Value = @"[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?", ShowCaption = true, IsEnabled = true };
            _formFields.Add(field);
            CustomLabel lbL = new CustomLabel("Email_Text", pageId);
            // A keyed label with non-empty text overrides the caption, and its IsVisible decides
            // whether the field is enabled; if its text is empty, the defaults above stay.
            if (lbL != null && !String.IsNullOrEmpty(lbL.Text))
            {
                field.IsEnabled = lbL.IsVisible;
                field.Caption = lbL.Text;
            }

            // createLogin_UI also fills controls_Email, which Validate later reads for this tab.
            layoutLoginByEmail = createLogin_UI(_formFields, controls_Email);
        }

        //Validate input: return true if validate success
        public bool Validate(List<ControlContainer> controls)
        {
            bool valid = true;
            errorLb.IsVisible = false;
            _email = "";

            foreach (ControlContainer container in controls)
            {
                if (!container.Container.IsVisible) continue;

                DisplayType type = container.DisplayType;
                if (type == DisplayType.Email)
                {
                    // The email text box is found by the id "entry1" inside the container.
                    var entryEx = LayoutHelper.ControlById("entry1", container) as CustomEntryEx;
                    _email = entryEx.Text;
                    // Stored before the checks below, so App.Instance holds whatever was typed
                    // even when validation then fails.
                    App.Instance.EmailUsingToForgotPassword = _email;

                    string errorStr = "";
                    // An empty box gets the input-your-email message; if the keyed label has text,
                    // that text replaces the English default.
                    if(string.IsNullOrEmpty(_email))
                    {
                        errorLb.IsVisible = true;
                        errorLb.Text = "Please input your email.";

                        CustomLabel lbError_InputYourEmail = new CustomLabel("Error_InputYourEmail", pageId);
                        if(lbError_InputYourEmail !=  null &&
                        !string.IsNullOrEmpty(lbError_InputYourEmail.Text))
                        {
                            errorLb.Text = lbError_InputYourEmail.Text;
                        }
                        return false;
                    }

                    // Format check through ValidateHelper using the container's RegEx; a failure
                    // shows the invalid-email message.
                    if (!ValidateHelper.ValidateEmail(entryEx.Text, out errorStr, container.RegEx))
                    {
                        errorLb.IsVisible = true;
                        errorLb.Text = "Invalid email.";

                        CustomLabel lbError_InvalidEmail = new CustomLabel("Error_InvalidEmail", pageId);
                        if(lbError_InvalidEmail != null &&
                         !string.IsNullOrEmpty(lbError_InvalidEmail.Text))
                        {
                            errorLb.Text = lbError_InvalidEmail.Text;
                        }
                        return false;
                    }
                }
                else if (type == DisplayType.Mobile)
                {
                    // The container is expected to be a MobilePickerView; if it is not, the
                    // as-cast yields null and the null check below fails with the input message.
                    var mobileView = container.Container as MobilePickerView;
                    var mobileEntry = mobileView?.MobileEntry;
                    var codePicker = mobileView?.CodePicker;
                    var codeLabel = mobileView?.CodeLabel;
                    if (mobileEntry == null ||
                        codePicker == null)
                    {
                        errorLb.IsVisible = true;
                        errorLb.Text = "Please input your mobile information.";
                        CustomLabel lbError_InputYourMobile = new CustomLabel("Error_InputYourMobile", pageId);
                        if(lbError_InputYourMobile != null &&
                            !string.IsNullOrEmpty(lbError_InputYourMobile.Text))
                        {
                            errorLb.Text = lbError_InputYourMobile.Text;
                        }
                        return false;
                    }

                    string mobileCode = codePicker.Value;
                    string mobileNumber = mobileEntry.Text; 

                    // Both the dial code from the picker and the number must be non-empty.
                    if (string.IsNullOrEmpty(mobileCode) ||
                        string.IsNullOrEmpty(mobileNumber))
                    {
                        errorLb.IsVisible = true;
                        errorLb.Text = "Please input your mobile information.";
                        CustomLabel lbError_InputYourMobile = new CustomLabel("Error_InputYourMobile", pageId);
                        if (lbError_InputYourMobile != null &&
                            !string.IsNullOrEmpty(lbError_InputYourMobile.Text))
                        {
                            errorLb.Text = lbError_InputYourMobile.Text;
                        }
                        return false;
                    }

                    // Stored only after both checks pass; ForgotPasswordClicked_ByMobile, SendOTP
                    // and ValidateOtp in the view model read these values.
                    App.Instance.MobileCodeUsingToForgotPassword = mobileCode;
                    App.Instance.MobileNumberUsingToForgotPassword = mobileNumber;
                }
            }

            return valid;
        }

        private void createLoginByMobileNumber_UI()
        {
            List<DynamicForm> _formFields = new List<DynamicForm>();
            // Same shape as the email field, but Validate branches on a container's DisplayType,
            // which is Mobile here.
            var field = new DynamicForm { ID = "1b45bf29-c59d-057c-8b0d-54fd81eeba83", Field = "mobile", Caption = "MOBILE NUMBER", DisplayType = DisplayType.Mobile, ShowCaption = true, IsEnabled = true };
            _formFields.Add(field);
            CustomLabel lbL = new CustomLabel("MobileNumber_Text", pageId);
            if (lbL != null && !String.IsNullOrEmpty(lbL.Text))
            {
                field.IsEnabled = lbL.IsVisible;
                field.Caption = lbL.Text;
            }

            // Fills controls_MobileNumber for the MOBILE tab.
            layoutLoginByMobileNumber = createLogin_UI(_formFields, controls_MobileNumber);
        }

        /// <summary>
        /// Builds the controls for one form through LayoutHelper, which also receives the list to
        /// fill and the two focus callbacks. It then stacks the views with a spacing of 22 and
        /// appends the stack to the body.
        /// </summary>
        private CustomStackLayout createLogin_UI(List<DynamicForm> formFields, List<ControlContainer> controls)
        {
            views = LayoutHelper.BuildUILoginWithEmail(formFields, new CustomErrorLayout(), controls, "LoginPage", InputFocused, InputUnfocused);
            CustomStackLayout layout = new CustomStackLayout() { Spacing = 22 };
            foreach (View view in views)
            {
                layout.Children.Add(view);
            }

            containerLayout.Children.Add(layout);

            return layout;
        }

        /// <summary>
        /// Default tab captions: index 0 is EMAIL and index 1 is MOBILE, matching the branches on
        /// mFocusedTabIndex.
        /// </summary>
        string[] nameTabs = new string[] { "EMAIL", "MOBILE" };
        private List<CustomLabel> listTabs = new List<CustomLabel>();
        /// <summary>
        /// Stays -1 until changeTab(0) runs during construction; 0 means EMAIL and any other value
        /// means MOBILE.
        /// </summary>
        private int mFocusedTabIndex = -1;
        /// <summary>
        /// Hides any error left from the previous tab and records the new index. It restyles every
        /// tab label, making the selected one black and bold and the rest light grey at normal
        /// weight, then swaps the visible form.
        /// </summary>
        void changeTab(int focusedTabIndex)
        {
            if (focusedTabIndex < 0 && focusedTabIndex >= listTabs.Count && mFocusedTabIndex == focusedTabIndex)
                return;

            errorLb.IsVisible = false;

            mFocusedTabIndex = focusedTabIndex;
            for (int i = 0; i < listTabs.Count; i++)
            {
                CustomLabel label = listTabs[i];
                if (mFocusedTabIndex != i)
                {
                    label.TextColor = Color.FromHex("#DBDBDB");
                    label.FontAttributes = FontAttributes.None;
                }
                else
                {
                    label.TextColor = Color.Black;
                    label.FontAttributes = FontAttributes.Bold;
                }
            }

            changeUI();
        }

        /// <summary>
        /// Exactly one form layout is visible at a time: index 0 shows the email form and any other
        /// index shows the mobile form.
        /// </summary>
        private void changeUI()
        {
            if(mFocusedTabIndex == 0)
            {
                layoutLoginByEmail.IsVisible = true;
                layoutLoginByMobileNumber.IsVisible = false;

            } else
            {
                layoutLoginByEmail.IsVisible = false;
                layoutLoginByMobileNumber.IsVisible = true;
            }
        }

        /// <summary>
        /// Render label type header
        /// </summary>
        private void createTabs()
        {
            // A horizontal row of tab labels, centred above the forms.
            CustomStackLayout tabLayout = new CustomStackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 20,
                Margin = new Thickness(30,10),
            };
            containerLayout.Children.Add(tabLayout);
            for (int i = 0; i < nameTabs.Length; i++)
            {
                //content
                var label = new CustomLabel($"Tab{i+1}_Text", pageId)
                {
                    Text = nameTabs[i],
                    FontSize = 14,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1),
                    TabIndex = i,
                    Padding = new Thickness(15, 15),
                    FontFamily = WalletExtension.DeviceFontFamilyValue("Futura PT Heavy"),
                };
                tabLayout.Children.Add(label);
                nameTabs[i] = label.Text;

                var tap = new TapGestureRecognizer();
                tap.Tapped += Tab_Tapped;
                label.GestureRecognizers.Add(tap);
                listTabs.Add(label);
            }
        }

        /// <summary>
        /// Handle tap tab event
        /// </summary>
        private void Tab_Tapped(object sender, EventArgs e)
        {
            //if too fast when tapping button, set duration for a short time  
            TapManager.GetInstance().AllowOneShortDuration(() =>
            {
                // The tapped label's TabIndex, set in createTabs, selects the tab.
                changeTab(((CustomLabel)sender).TabIndex);
            });
        }


        private void createLoginWithExsitingAccount_UI()
        {
            int horizontalPadding = App.ScreenWidth < 375 ? 5 : 30;
            // Centred horizontally at the bottom (position proportion 0.5, 1), full width and 2.2
            // header heights tall; for example a 50-unit header gives a 110-unit footer.
            layoutFooter = new CustomStackLayout()
            {
                Padding = new Thickness(horizontalPadding, 0, horizontalPadding, 20),
            };
            mainContainerLayout.Children.Add(layoutFooter, new Rectangle(0.5, 1, 1, SimpleHeader.FixedHeight*2.2), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            var loginButton = new CustomButton("SignInButton", "LoginPage")
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Text = "CONTINUE",
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3f)
            };
            // CONTINUE runs validation and then the request for the current tab.
            loginButton.Clicked += (object s, EventArgs e) => {
                PerformForgetPassword();
            };
            layoutFooter.Children.Add(loginButton);

            // When this keyed label has non-empty text, it replaces the button's text and its
            // IsVisible decides whether the button is shown.
            CustomLabel lbEmailSecLogin = new CustomLabel("ContinueButton", pageId);
            if (lbEmailSecLogin != null &&
                !String.IsNullOrEmpty(lbEmailSecLogin.Text))
            {
                loginButton.IsVisible = lbEmailSecLogin.IsVisible;
                loginButton.Text = lbEmailSecLogin.Text;
            }

            var backButton = new CustomButton("SignInButton", "LoginPage")
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Text = "BACK TO LOGIN",
                TextColor = Color.Black,
                BackgroundColor = Color.White,
                BorderColor = Color.Black,
                BorderWidth = 1,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3f)
            };
            backButton.Clicked += (object s, EventArgs e) => {
                // Navigation is left to the view model, which also handles the case of an active
                // sign-up flow.
                viewModel.BackToLoginClicked();
            };
            layoutFooter.Children.Add(backButton);

            lbEmailSecLogin = new CustomLabel("BackToLoginButton", pageId);
            if (lbEmailSecLogin != null &&
                !String.IsNullOrEmpty(lbEmailSecLogin.Text))
            {
                backButton.IsVisible = lbEmailSecLogin.IsVisible;
                backButton.Text = lbEmailSecLogin.Text;
            }
        }

        /// <summary>
        /// Validate runs first and writes the input into App.Instance. Only if it passes is the
        /// matching view-model method handed to ReCaptchaServiceManager.Excute as a callback.
        /// Exceptions thrown by that call are shown in a popup.
        /// </summary>
        private void PerformForgetPassword()
        {
            if(mFocusedTabIndex == 0)
            {
                if (Validate(controls_Email))
                {
                    try
                    {
                        ReCaptchaServiceManager.GetInstance().Excute(viewModel.ForgotPasswordClicked_ByEmail);
                    }
                    catch (Exception ex)
                    {
                        ShowPopupMessage(ex.Message);
                    }
                }   
            } else
            {
                if (Validate(controls_MobileNumber))
                {
                    try
                    {
                        ReCaptchaServiceManager.GetInstance().Excute(viewModel.ForgotPasswordClicked_ByMobile);
                    }
                    catch (Exception ex)
                    {
                        ShowPopupMessage(ex.Message);
                    }
                }
            }
              
        }

        /// <summary>
        /// The layout must exist before the header, body and footer builders add to it, and the
        /// body must be built before the footer, whose animation uses the body's bounds.
        /// BindingContext is the page itself.
        /// </summary>
        protected void BuildContentContainer()
        {
            BindingContext = this;

            mainContainerLayout = new CustomAbsoluteLayout("Login_Layout", "LoginPage")
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            
            BuildHeader();
            BuildUI_WithNoHeaderLayout();
            createLoginWithExsitingAccount_UI();

            // The footer's resting position is known only after layout, so it is read when the
            // size changes.
            this.SizeChanged += LoginPage_SizeChanged;

        }

        /// <summary>
        /// Captures the footer's Y once; later size changes keep the first non-zero value.
        /// </summary>
        private void LoginPage_SizeChanged(object sender, EventArgs e)
        {
            if (yFooter == 0.0)
            {
                yFooter = layoutFooter.Bounds.Y;
            }
        }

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

        /// <summary>
        /// Called by the view model with an API error message. If the keyed no-account label for
        /// the current tab is visible, the page opens the record-not-found page instead of showing
        /// the text. Otherwise a non-empty message is shown in errorLb and an empty one hides it.
        /// </summary>
        public void ShowError(string message)
        {
            CustomLabel lbNoAccount = new CustomLabel(mFocusedTabIndex == 0 ? "ShowErrorNoAccountNewPage_EmailOption" : "ShowErrorNoAccountNewPage_MobileOption", pageId);
            if (lbNoAccount.IsVisible)
            {
                App.Instance.ShowRecordNotFoundPage();
                return;
            }

            //error: email no exist on system
            if (!String.IsNullOrEmpty(message))
            {
                errorLb.IsVisible = true;
                errorLb.Text = message;
            }
            else
            {
                errorLb.IsVisible = false;
            }
        }
    }
}
