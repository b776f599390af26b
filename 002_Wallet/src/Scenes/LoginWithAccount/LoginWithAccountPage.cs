/*
 * Builds a login screen with two modes, email or mobile number, each with a password field. The
 * page is an absolute layout holding a back header, a content stack and a footer log-in button.
 * BuildContentContainer builds these in a fixed order, and changeTab shows only the active mode's
 * form. The log-in button passes the active tab's controls to the view model. Validate reads those
 * controls into the private email, password and mobile fields and reports the first problem in one
 * shared error label; HandleLoginAsync and the UserName and Password properties read those fields
 * back. Texts and sizes come from CustomLabel settings keyed by control and page id, with
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Scenes.Login;
using Wallet.Utils;
using Wallet.ViewModels;
using Wallet.Views;
using Wallet.Views.Custom;
using Wallet.Views.CustomControl;
using Wallet.Views.CustomLayout;
using Xamarin.Forms;

namespace Wallet.Scenes.LoginWithAccount
{
    public class LoginWithAccountPage : BaseContentPage<ILoginWithAccountView, LoginWithAccountViewModel>, ILoginWithAccountView, IHeaderBasePageView, MvvmView
    {
        #region Declare Variables
        /// <summary>
        /// Control containers that LayoutHelper fills for the email form; the log-in button passes
        /// this list when tab 0 is active.
        /// </summary>
        private List<ControlContainer> controls_Tab1 = new List<ControlContainer>();
        /// <summary>
        /// Control containers for the mobile form, passed by the log-in button for any tab index
        /// other than 0.
        /// </summary>
        private List<ControlContainer> controls_Tab2 = new List<ControlContainer>();

        /// <summary>
        /// Reassigned by every createLogin_UI call, so after building it holds the mobile form's
        /// views.
        /// </summary>
        List<View> views = new List<View>();

        /// <summary>
        /// Only its length (two) drives the tab loop; createTabs overwrites each entry with the
        /// configured tab label text.
        /// </summary>
        private string[] nameTabs = new string[] { "EMAIL", "MOBILE" };
        /// <summary>
        /// Tab labels in index order; each label's TabIndex equals its position here, and changeTab
        /// restyles them by that position.
        /// </summary>
        List<CustomLabel> listTabs = new List<CustomLabel>();

        /// <summary>
        /// Stays -1 until BuildUI_WithNoHeaderLayout ends with changeTab(0). Index 0 means email
        /// mode; changeUI, the log-in button and HandleLoginAsync treat every other value as mobile
        /// mode.
        /// </summary>
        private int mFocusedTabIndex = -1;

        private SimpleHeader header;
        public static bool ShouldBePushed = false;

        CustomStackLayout containerLayout;
        CustomStackLayout layoutFooter;
        /// <summary>
        /// Footer's resting Y, captured on the first SizeChanged that still finds it 0;
        /// InputUnfocused animates the footer back to it.
        /// </summary>
        double yFooter = 0;

        CustomStackLayout layoutLoginByEmail, layoutLoginByMobileNumber;
        CustomLabel errorLb;
        protected override string pageId => "LoginOptionsPage";

        /// <summary>
        /// These four values are written only by Validate and read by HandleLoginAsync and the
        /// interface properties; _mobileNumber starts empty, the others start null.
        /// </summary>
        string _email;
        string _password;

        string _mobileCode;
        string _mobileNumber = "";
        #endregion

        #region Override Method

        /// <summary>
        /// Runs the header's back command, and returning true tells Xamarin.Forms the press was
        /// handled so the system does not pop the page itself.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            header.BackCommand?.Execute(null);
            return true;
        }

        /// <summary>
        /// Discards the current root so that BuildContentContainer creates a fresh one.
        /// </summary>
        public override void BuildMainContainer()
        {
            mainContainerLayout = null;
            BuildContentContainer();
        }

        /// <summary>
        /// Awaits App.Instance.GetAppConfigAsync before rebuilding, so the rebuild starts only
        /// after that call completes.
        /// </summary>
        private async Task ReloadUIAsync()
        {
            await App.Instance.GetAppConfigAsync(null);

            mainContainerLayout = null;

            BuildMainContainer();
        }
        #endregion

        #region Implement IView

        public override ILoginWithAccountView GetMvvmView()
        {
            return this;
        }
        #endregion

        #region UI

        /// <summary>
        /// Creates the header and pins it at the top at full width and SimpleHeader.FixedHeight
        /// tall; its back command calls ShowLogin(false) and is also what OnBackButtonPressed runs.
        /// </summary>
        void BuildHeader()
        {
            //Back Command
            header = new SimpleHeader("Header", "LoginPage", new Command(() =>
            {
                App.Instance.ShowLogin(false);//Di chuyển tới màn hình Login
            }), true);

            mainContainerLayout.Children.Add(header, new Rectangle(0, 0, 1, SimpleHeader.FixedHeight), AbsoluteLayoutFlags.WidthProportional);

        }

        /// <summary>
        /// Reports the page id to analytics each time the page appears.
        /// </summary>
        protected override void OnAppearing()
        {
            MyAnalyticsManager.TrackingPage(pageId);
        }

        /// <summary>
        /// Reads an integer setting from the Text of a CustomLabel built from the given ids. A
        /// parse failure, missing text or a value of zero or less returns defVal. For example, text
        /// "120" gives 120, while "abc" or "-5" with defVal 80 give 80.
        /// </summary>
        int getIntValue(string controlID, string pageID, int defVal)
        {
            int value = defVal;

            try
            {
                CustomLabel labelSetting = new CustomLabel(controlID, pageID);
                value = Int32.Parse(labelSetting.Text);

                if (value <= 0)
                {
                    value = defVal;
                }
            }
            catch (Exception)
            {
            }

            return value;
        }

        /// <summary>
        /// Fills the content stack top to bottom with the optional logo, title, tabs, both forms,
        /// error label and forgot-password link. CreateErrorLabel must run before changeTab(0),
        /// because changeTab hides errorLb. Both forms must also exist before changeUI toggles
        /// them.
        /// </summary>
        void BuildUI_WithNoHeaderLayout()
        {


            int spacingValue = 16;

            // Margin - left - right
            CustomLabel marginLabel = new CustomLabel("Margin", "LoginPage");
            // Screens narrower than 375 units get a fixed side padding of 5; wider ones take the
            // left margin configured on the Margin label.
            double marleftvalue = App.ScreenWidth < 375 ? 5 : marginLabel.Margin.Left;

            containerLayout = new CustomStackLayout("BoardingPageContainer", "LoginPage")
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(left: marleftvalue, top: 0, right: marleftvalue, bottom: 20),
                Spacing = spacingValue,
            };

            // Placed directly under the header at Y = SimpleHeader.FixedHeight, at proportional
            // full width and auto height.
            mainContainerLayout.Children.Add(containerLayout, new Rectangle(0, SimpleHeader.FixedHeight, 1, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.WidthProportional);
            mainContainerLayout.BackgroundColor = Color.White;


            //Header Logo
            CustomLabel logoImage = new CustomLabel("HeaderLogo_Url", pageId);
            // The logo is added only when its setting is visible and has text; that text becomes
            // the image source.
            if (logoImage.IsVisible && !string.IsNullOrEmpty(logoImage.Text))
            {
                int logoHeight = getIntValue("HeaderLogo_Height", pageId, 80);

                int logonBottomValue = getIntValue("HeaderLogo_MarginBottom", pageId, 10);
                // Adjusts the configured bottom margin by the stack spacing of 16. A value of 24
                // gives 24 − 16 = 8, while the default 10 gives 16 − 10 = 6.
                if (logonBottomValue > spacingValue)
                {
                    logonBottomValue = logonBottomValue - spacingValue;
                }
                else
                {
                    logonBottomValue = spacingValue - logonBottomValue;
                }

                CachedImage logoheaderIMG = new CachedImage
                {
                    Aspect = Aspect.AspectFit,
                    Margin = new Thickness(left: 0, top: 0, right: 0, bottom: logonBottomValue),
                    WidthRequest = 136,
                    HeightRequest = logoHeight,
                    Source = logoImage.Text
                };
                containerLayout.Children.Add(logoheaderIMG);
            }

            //Login Title
            CustomLabel loginTittle = new CustomLabel("Title_Text", pageId)
            {
                FontSize = 24,
                Margin = new Thickness(0, 0, 0, getIntValue("Title_Text_MarginBottom", pageId, 0)),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.4),
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000"))
            };
            // The title's bottom margin comes from Title_Text_MarginBottom, and a missing or
            // non-positive setting falls back to 0.
            containerLayout.Children.Add(loginTittle);

            // Each of these calls appends to containerLayout, so this order fixes the on-screen
            // order of tabs, email form and mobile form.
            createTabs();


            createLoginByEmail_UI();

            createLoginByMobileNumber_UI();



            CreateErrorLabel();


            //Forgot Password
            CreateForgotPasswordLabel();

            // Starting state: the email tab is highlighted, the email form is shown and the mobile
            // form is hidden.
            changeTab(0);
        }

        /// <summary>
        /// Creates the shared error label, hidden at first. Validate and ShowLoginError set its
        /// text before showing it, and changeTab and the log-in button hide it.
        /// </summary>
        void CreateErrorLabel()
        {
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
        /// Adds the underlined forgot-password link. A tap goes through
        /// TapManager.AllowOneShortDuration before calling the view model, and nothing happens if
        /// TapManager.GetInstance returns null.
        /// </summary>
        void CreateForgotPasswordLabel()
        {

            CustomLabel forgotPassLabel = new CustomLabel("Login_RetreivePass", "LoginPage")
            {
                FontSize = 12,
                TextDecorations = TextDecorations.Underline,
                HeightRequest = 20,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.Start,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1),
                Text = "FORGOT PASSWORD",
                Padding = new Thickness(0, 0, 0, 0),
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000"))
            };
            containerLayout.Children.Add(forgotPassLabel);
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                TapManager.GetInstance()?.AllowOneShortDuration(() =>
                {
                    viewModel.ForgotPasswordClicked();
                });
            };
            forgotPassLabel.GestureRecognizers.Add(tap);

            //Forgot Password
            CustomLabel forgotlabel = new CustomLabel("ForgotPass_Text", pageId);
            // When ForgotPass_Text has text, that text and its visibility override the defaults;
            // otherwise the link keeps FORGOT PASSWORD and stays visible.
            if (forgotlabel != null && !string.IsNullOrEmpty(forgotlabel.Text))
            {
                forgotPassLabel.IsVisible = forgotlabel.IsVisible;
                forgotPassLabel.Text = forgotlabel.Text;
            }
        }

        /// <summary>
        /// Passed to LayoutHelper as the focus callback; it slides the footer up to the bottom edge
        /// of the content stack over 250 ms. It returns early if a field gains focus before the
        /// footer exists.
        /// </summary>
        void InputFocused()
        {
            if (layoutFooter == null)
            {
                return;
            }

            layoutFooter.LayoutTo(new Rectangle(0, containerLayout.Bounds.Bottom, layoutFooter.Bounds.Width, layoutFooter.Bounds.Height),
                250, Easing.CubicIn);
        }

        /// <summary>
        /// Slides the footer back to yFooter over 250 ms; if no SizeChanged has set yFooter yet,
        /// the target Y is 0.
        /// </summary>
        void InputUnfocused()
        {
            if (layoutFooter == null)
            {
                return;
            }

            layoutFooter.LayoutTo(new Rectangle(0, yFooter, layoutFooter.Bounds.Width, layoutFooter.Bounds.Height),
                250, Easing.CubicOut);
        }


        /// <summary>
        /// Defines the email and password fields for tab 0 and builds them into controls_Tab1. A
        /// configured Email_Text or Password_Text replaces the caption, and its visibility decides
        /// whether the field is enabled.
        /// </summary>
        void createLoginByEmail_UI()
        {
            List<DynamicForm> formFields = new List<DynamicForm>();

            //Email
            DynamicForm inputEmail = new DynamicForm
            {
                ID = "1b45bf29-c59d-057c-8b0d-54fd81eeba83",
                Field = "email",
                Caption = "EMAIL",
                DisplayType = DisplayType.Email,
                RegEx = @"^[a-zA-Z0-9_.+-]+@[a-zA-Z0-9-]+\.[a-zA-Z0-9-.]+$",
                Value = @"[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?",
                ShowCaption = true,
                IsEnabled = true
            };
            formFields.Add(inputEmail);

            CustomLabel labelSetting = new CustomLabel("Email_Text", pageId);
            if (labelSetting != null && !string.IsNullOrEmpty(labelSetting.Text))
            {
                inputEmail.IsEnabled = labelSetting.IsVisible;
                inputEmail.Caption = labelSetting.Text;
            }

            //Password
            DynamicForm inputPass = new DynamicForm
            {
                ID = "1b45bf29-c59d-057c-8b0d-54fd81eeba83",
                Field = "PasswordEntry",
                Caption = "PASSWORD",
                DisplayType = DisplayType.Password,
                ShowCaption = true,
                IsEnabled = true
            };
            formFields.Add(inputPass);

            labelSetting = new CustomLabel("Password_Text", pageId);
            if (labelSetting != null && !string.IsNullOrEmpty(labelSetting.Text))
            {
                inputPass.IsEnabled = labelSetting.IsVisible;
                inputPass.Caption = labelSetting.Text;
            }

            layoutLoginByEmail = createLogin_UI(formFields, controls_Tab1);
        }

        /// <summary>
        /// Mirrors createLoginByEmail_UI for the mobile tab. It uses a Mobile field in place of the
        /// email field and fills controls_Tab2.
        /// </summary>
        void createLoginByMobileNumber_UI()
        {
            List<DynamicForm> formFields = new List<DynamicForm>();

            //Mobile Number
            DynamicForm inputEmail = new DynamicForm
            {
                ID = "1b45bf29-c59d-057c-8b0d-54fd81eeba83",
                Field = "mobile",
                Caption = "MOBILE NUMBER",
                DisplayType = DisplayType.Mobile,
                ShowCaption = true,
                IsEnabled = true
            };
            formFields.Add(inputEmail);

            CustomLabel labelSetting = new CustomLabel("MobileNumber_Text", pageId);
            if (labelSetting != null && !string.IsNullOrEmpty(labelSetting.Text))
            {
                inputEmail.IsEnabled = labelSetting.IsVisible;
                inputEmail.Caption = labelSetting.Text;
            }

            //Password
            DynamicForm inputPass = new DynamicForm
            {
                ID = "1b45bf29-c59d-057c-8b0d-54fd81eeba83",
                Field = "PasswordEntry",
                Caption = "PASSWORD",
                DisplayType = DisplayType.Password,
                ShowCaption = true,
                IsEnabled = true
            };
            formFields.Add(inputPass);

            labelSetting = new CustomLabel("Password_Text", pageId);
            if (labelSetting != null && !string.IsNullOrEmpty(labelSetting.Text))
            {
                inputPass.IsEnabled = labelSetting.IsVisible;
                inputPass.Caption = labelSetting.Text;
            }
            
            layoutLoginByMobileNumber = createLogin_UI(formFields, controls_Tab2);
        }

        /// <summary>
        /// Asks LayoutHelper to turn the field definitions into views, filling the given control
        /// list and wiring the focus callbacks. It then wraps the views in a stack, appends the
        /// stack to containerLayout and returns it so changeUI can toggle it.
        /// </summary>
        CustomStackLayout createLogin_UI(List<DynamicForm> formFields, List<ControlContainer> controls)
        {
            var errorLayout = new CustomErrorLayout();

            views = LayoutHelper.BuildUILoginWithEmail(formFields, errorLayout, controls, "LoginPage",
                InputFocused, InputUnfocused);

            CustomStackLayout layoutAccountInfo = new CustomStackLayout()
            {
                Spacing = 22,
            };


            foreach (var item in views)
            {
                layoutAccountInfo.Children.Add(item);
            }

            containerLayout.Children.Add(layoutAccountInfo);

            return layoutAccountInfo;
        }

        /// <summary>
        /// Hides any error and records the new index. It then bolds the matching tab, greys the
        /// others and lets changeUI swap the forms. It is called with 0 at build time and with a
        /// label's TabIndex on tap.
        /// </summary>
        void changeTab(int focusedTabIndex)
        {

            if (focusedTabIndex < 0 && focusedTabIndex >= listTabs.Count && mFocusedTabIndex == focusedTabIndex)
            {
                return;
            }

            errorLb.IsVisible = false;

            mFocusedTabIndex = focusedTabIndex;


            for (int idx = 0; idx < listTabs.Count; idx++)
            {
                CustomLabel labelTabItem = listTabs[idx];


                if (mFocusedTabIndex != idx)
                {
                    labelTabItem.TextColor = Color.FromHex("#DBDBDB");
                    labelTabItem.FontAttributes = FontAttributes.None;
                }
                else
                {
                    labelTabItem.TextColor = Color.Black;
                    labelTabItem.FontAttributes = FontAttributes.Bold;

                }
            }

            changeUI();
        }

        /// <summary>
        /// Only index 0 shows the email form; any other index shows the mobile form.
        /// </summary>
        void changeUI()
        {
            if (mFocusedTabIndex == 0)//Login by email
            {
                layoutLoginByEmail.IsVisible = true;

                layoutLoginByMobileNumber.IsVisible = false;
            }
            else //Login by mobile number
            {
                layoutLoginByMobileNumber.IsVisible = true;

                layoutLoginByEmail.IsVisible = false;
            }


        }

        /// <summary>
        /// Creates one label per nameTabs entry, reading the setting ids Tab1_Text and Tab2_Text,
        /// and centres them in a horizontal row appended to containerLayout.
        /// </summary>
        void createTabs()
        {
            //Tab
            CustomStackLayout layoutTab = new CustomStackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 20,
                Margin = new Thickness(30, 10)
            };
            containerLayout.Children.Add(layoutTab);

            for (int idx = 0; idx < nameTabs.Length; idx++)
            {
                CustomLabel labelTab1 = new CustomLabel($"Tab{idx + 1}_Text", pageId)
                {
                    FontSize = 14,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1),
                    TabIndex = idx,
                    Padding = new Thickness(15, 15),
                    FontFamily = WalletExtension.DeviceFontFamilyValue("Futura PT Heavy"),
                };
                layoutTab.Children.Add(labelTab1);
                nameTabs[idx] = labelTab1.Text;
                //tab click
                TapGestureRecognizer tapTab1 = new TapGestureRecognizer();
                tapTab1.Tapped += (s, e) =>
                {
                    TapManager.GetInstance()?.AllowOneShortDuration(() =>
                    {
                        // The sender's TabIndex was set to its loop index, so it identifies which
                        // tab was tapped.
                        changeTab((s as CustomLabel).TabIndex);
                    });
                };
                labelTab1.GestureRecognizers.Add(tapTab1);


                listTabs.Add(labelTab1);
            }
        }

        /// <summary>
        /// Builds the footer holding the log-in button at proportional X 0.5 and Y 0.97 of the
        /// page, full width, SimpleHeader.FixedHeight tall. It is created after the content, so
        /// InputFocused and InputUnfocused do nothing until this has run.
        /// </summary>
        private void createLoginWithExsitingAccount_UI()
        {
            //Margin - left - right
            CustomLabel marginLabel = new CustomLabel("Margin", "LoginPage");
            double marleftvalue = App.ScreenWidth < 375 ? 5 : marginLabel.Margin.Left;

            layoutFooter = new CustomStackLayout()
            {
                Padding = new Thickness(left: marleftvalue, top: 0, right: marleftvalue, bottom: 20)
            };
            mainContainerLayout.Children.Add(layoutFooter, new Rectangle(0.5, .97, 1, SimpleHeader.FixedHeight), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            CustomButton btnSetupAccount = new CustomButton("SignInButton", "LoginPage")
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Text = "LOG IN",
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3f),
            };

            // Clears the previous error, then hands the active tab's controls to the view model:
            // controls_Tab1 for tab 0, controls_Tab2 otherwise.
            btnSetupAccount.Clicked += async (s, e) =>
             {
                 errorLb.IsVisible = false;
                 await viewModel.LoginWithExistingAccountHandlerAsync(mFocusedTabIndex == 0 ? controls_Tab1 : controls_Tab2);
             };
            layoutFooter.Children.Add(btnSetupAccount);

            //Login Label

            CustomLabel buttonLabel = new CustomLabel("LogInButton", pageId);
            // A configured LogInButton text overrides both the button text and its visibility.
            if (buttonLabel != null && !string.IsNullOrEmpty(buttonLabel.Text))
            {
                btnSetupAccount.IsVisible = buttonLabel.IsVisible;
                btnSetupAccount.Text = buttonLabel.Text;
            }

        }
        #endregion

        #region Action

        /// <summary>
        /// Sends the values stored by the last Validate call. On tab 0 it sends the email and
        /// password with empty mobile fields; otherwise it sends an empty email with the password,
        /// code and number.
        /// </summary>
        public async Task HandleLoginAsync()
        {
            if (mFocusedTabIndex == 0)//login by email
            {
                await viewModel.LoginAsync(_email, _password, "", "");
            }
            else //login by mobile number
            {
                await viewModel.LoginAsync("", _password, _mobileCode, _mobileNumber);
            }
        }

        /// <summary>
        /// Clears all four stored values, then walks the visible controls in list order, skipping
        /// hidden containers. At the first failure it shows a message in errorLb and returns false;
        /// a configured label text replaces the built-in message. It returns true when every
        /// visible field passes, leaving the values read in the private fields.
        /// </summary>
        public bool Validate(List<ControlContainer> controls)
        {
            bool retVal = true;

            _email = "";
            _password = "";

            _mobileCode = "";
            _mobileNumber = "";

            foreach (var item in controls)
            {
                if (item.Container.IsVisible == false)
                {
                    continue;
                }

                switch (item.DisplayType)
                {
                    case DisplayType.Email:
                        {
                            // Email is read from the container's entry1 control. An empty value
                            // fails first; otherwise ValidateHelper.ValidateEmail checks it
                            // against the container's RegEx and supplies the error text.
                            CustomEntryEx entry = LayoutHelper.ControlById("entry1", item) as CustomEntryEx;
                            _email = entry.Text;
                            string validationError = "";
                            if (string.IsNullOrEmpty(_email))
                            {
                                errorLb.IsVisible = true;
                                errorLb.Text = "Please input your email.";

                                CustomLabel labelSetting = new CustomLabel("Error_InputYourEmail", pageId);
                                if (labelSetting != null && !string.IsNullOrEmpty(labelSetting.Text))
                                {
                                    errorLb.Text = labelSetting.Text;
                                }

                                return false;
                            }
                            else if (!ValidateHelper.ValidateEmail(entry.Text, out validationError, item.RegEx))
                            {
                                errorLb.IsVisible = true;
                                errorLb.Text = validationError;
                                return false;
                            }

                            break;
                        }
                    case DisplayType.Mobile:
                        {
                            // The container is cast to MobilePickerView. If the cast fails or
                            // either the entry or the code picker is missing, the missing-mobile
                            // message is shown.
                            MobilePickerView mobilePicker = item.Container as MobilePickerView;
                            CustomEntryEx entry = mobilePicker?.MobileEntry;
                            CustomMobileCodePicker codePicker = mobilePicker?.CodePicker;

                            if (entry == null || codePicker == null)
                            {
                                errorLb.IsVisible = true;
                                errorLb.Text = "Please input your mobile information.";

                                CustomLabel labelSetting = new CustomLabel("Error_InputYourMobile", pageId);
                                if (labelSetting != null && !string.IsNullOrEmpty(labelSetting.Text))
                                {
                                    errorLb.Text = labelSetting.Text;
                                }

                                return false;
                            }

                            // Both the selected code, as text, and the typed number must be
                            // non-empty.
                            _mobileCode = codePicker.Value.ToString();
                            _mobileNumber = entry.Text;

                            if (string.IsNullOrEmpty(_mobileCode) || string.IsNullOrEmpty(_mobileNumber))
                            {
                                errorLb.IsVisible = true;
                                errorLb.Text = "Please input your mobile information.";

                                CustomLabel labelSetting = new CustomLabel("Error_InputYourMobile", pageId);
                                if (labelSetting != null && !string.IsNullOrEmpty(labelSetting.Text))
                                {
                                    errorLb.Text = labelSetting.Text;
                                }

                                return false;
                            }
                        }
                        break;
                    case DisplayType.Password:
                        {
                            // The password entry is looked up across the whole control list by the
                            // field name PasswordEntry, not taken from the current item.
                            var entryPass = WalletExtension.EntryById(controls, "PasswordEntry", "entry1");
                            _password = entryPass.Text;

                            if (string.IsNullOrEmpty(_password))
                            {
                                errorLb.IsVisible = true;
                                errorLb.Text = "Please input your password.";

                                CustomLabel labelSetting = new CustomLabel("Error_InputYourPassword", pageId);
                                if (labelSetting != null && !string.IsNullOrEmpty(labelSetting.Text))
                                {
                                    errorLb.Text = labelSetting.Text;
                                }
                                return false;
                            }
                        }
                        break;
                    default:
                        break;
                }


            }

            return retVal;
        }


        #endregion

        #region Constructor

        /// <summary>
        /// Sets the page as its own binding context, creates the root layout, then adds the header,
        /// the content and the footer in that order, each as children of that root.
        /// </summary>
        protected void BuildContentContainer()
        {

            BindingContext = this;


            mainContainerLayout = new CustomAbsoluteLayout("Login_Layout", "LoginPage")
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            BuildHeader();

            //Change UI
            BuildUI_WithNoHeaderLayout();

            //Login with existing account UI
            createLoginWithExsitingAccount_UI();

            // This handler captures the footer's resting Y once layout has given the page a size.
            SizeChanged += LoginPage_SizeChanged;
        }

        /// <summary>
        /// Records the footer's Y only while yFooter is still 0, so later size changes keep the
        /// first value.
        /// </summary>
        void LoginPage_SizeChanged(object sender, EventArgs e)
        {
            if (yFooter == 0)
            {
                yFooter = layoutFooter.Bounds.Y;
            }
        }

        #endregion

        #region ILoginWithAccountView implementation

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
        /// Shows the given message in the shared error label; a null or empty message leaves the
        /// label unchanged.
        /// </summary>
        public void ShowLoginError(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                errorLb.IsVisible = true;
                errorLb.Text = message;
            }
        }

        /// <summary>
        /// These return the values Validate stored; UserName is the email, which is empty after
        /// validating the mobile tab.
        /// </summary>
        string ILoginWithAccountView.Password => _password;
        string ILoginWithAccountView.UserName => _email;
        #endregion
    }
}
