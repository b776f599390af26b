/*
 * Builds the second sign-up step page: a header, a title, a form built from the app config's
 * sign-up fields plus a locally made agreement checkbox, and a footer button.
 * BuildCustomContentContainer must create mainContainerLayout first, because the header, body and
 * footer steps each add to it in that order. LayoutHelper fills the controls list while building
 * the form, and Validate and onNextBtnClicked later read that list. Pressing the button validates
 * the form, copies the entered values into App.Instance.SignupBody, and starts the view model's
 * profile check. The page acts as its own INewSignUpView; most of those members do nothing, and
 * EnableConfirmPopup returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network.Base;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Scenes.Login;
using Wallet.Utils;
using Wallet.ViewModels;
using Wallet.Views;
using Wallet.Views.Custom;
using Wallet.Views.CustomLayout;
using Wallet.Views.ViewCells;
using Xamarin.Forms;
using XLabs.Forms.Controls;

namespace Wallet.Scenes.NewSignUp
{
    public class SignUpPageStep2 : BaseContentPage<INewSignUpView, NewSignUpViewModel>, INewSignUpView
    {
        /// <summary>
        /// Kept so OnBackButtonPressed can run the same back command as the header.
        /// </summary>
        private SimpleHeader header;
        public static bool ShouldBePushed = false;
        protected override string pageId
        {
            get
            {
                return "LoginPage";
            }
        }

        private CustomStackLayout containerLayout;
        private CustomStackLayout layoutFooter;
        private CustomButton footerBtn;
        private CustomErrorLayout errorLayout;

        /// <summary>
        /// The controls list is filled by the form builder and read by Validate and
        /// onNextBtnClicked.
        /// </summary>
        private List<View> views = new List<View>();
        private List<ControlContainer> controls = new List<ControlContainer>();

        /// <summary>
        /// Returning true consumes the system back press; navigation happens only through the
        /// header's command, and nothing happens if that command is null.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            header.BackCommand?.Execute(null);
            return true;
        }

        public override void BuildMainContainer()
        {
            mainContainerLayout = null;
            BuildCustomContentContainer();
        }

        /// <summary>
        /// Loads the app config first, because createBody_UI reads App.Instance.appConfig.SignUps
        /// when the content is rebuilt.
        /// </summary>
        async Task ReloadUIAsync()
        {
            await App.Instance.GetAppConfigAsync();
            mainContainerLayout = null;
            BuildMainContainer();
        }

        public override INewSignUpView GetMvvmView()
        {
            return this;
        }

        protected void BuildHeader()
        {
            this.header = new SimpleHeader("Header", pageId, new Command(backButtonCommand), true);

            // Placed at the top with proportional full width and the header's fixed height.
            mainContainerLayout.Children.Add(header, new Rectangle(0, 0, 1, SimpleHeader.FixedHeight), AbsoluteLayoutFlags.WidthProportional);
        }

        void backButtonCommand()
        {
            App.Instance.MainPage.Navigation.PopAsync();
        }

        private void BuildUI_WithNoHeaderLayout()
        {
            var padding = 0;
            containerLayout = new CustomStackLayout("BoardingPageContainer", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(padding, 0, padding, 10),
                Spacing = 10
            };

            // Starts just below the header, with proportional width 1.0 and height 0.85.
            mainContainerLayout.Children.Add(containerLayout, new Rectangle(0, SimpleHeader.FixedHeight, 1.0, 0.85), AbsoluteLayoutFlags.SizeProportional);

            mainContainerLayout.BackgroundColor = Color.White;


            CustomLabel TitleStep1Label = new CustomLabel("TitleStep2_Text", "SignUpWizardPage")
            {
                FontSize = 24,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.4),
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000"))
            };

            containerLayout.Children.Add(TitleStep1Label);

            createBody_UI();
        }

        private void createBody_UI()
        {
            // The same error layout is given to the form builder and to Validate, so validation
            // messages appear inside the form.
            errorLayout = new CustomErrorLayout();

            // Config entries are added in a fixed order (title, first name, last name, mobile,
            // email, terms), and the list is passed to the builder in that order; when no entry
            // matches, FirstOrDefault adds null.
            List<DynamicForm> appConfigSignups = new List<DynamicForm>();

            {
                var titleField = App.Instance.appConfig.SignUps.Where(item => item.Field == "Title").FirstOrDefault();
                appConfigSignups.Add(titleField);
            }

            {
                var firstNameField = App.Instance.appConfig.SignUps.Where(item => item.Field == "FirstNameEntry").FirstOrDefault();
                appConfigSignups.Add(firstNameField);
            }

            {
                var lastNameField = App.Instance.appConfig.SignUps.Where(item => item.Field == "LastNameEntry").FirstOrDefault();
                appConfigSignups.Add(lastNameField);
            }

            {
                var mobileField = App.Instance.appConfig.SignUps.Where(item => item.Field == "MobilePickerView").FirstOrDefault();
                appConfigSignups.Add(mobileField);
            }

            {
                // The email entry is found by its display type rather than by field name, taking
                // the first match.
                var emailField = App.Instance.appConfig.SignUps.Where(item => item.DisplayType == DisplayType.Email).FirstOrDefault();

                appConfigSignups.Add(emailField);
            }

            {
                var tncField = App.Instance.appConfig.SignUps.Where(item => item.Field == "TncCheckBox").FirstOrDefault();
                appConfigSignups.Add(tncField);
            }

            // This checkbox does not come from the config; its SignUpAgreeCheckBox display type is
            // what onNextBtnClicked reads into AssignAllChannels.
            var agreeCheckbox = new DynamicForm();
            {
                agreeCheckbox.Field = "MarketAdBoxView";
                agreeCheckbox.DisplayType = DisplayType.SignUpAgreeCheckBox;
                agreeCheckbox.ShowCaption = true;
                agreeCheckbox.IsEnabled = true;
                agreeCheckbox.Required = true;
            }

            appConfigSignups.Add(agreeCheckbox);

            // Called by the form with a view id and HTML content. "MarketAdGroup" opens the
            // contact consent and "TncCheckBox" opens the terms; each opens a web view when the
            // consent is an embedded page and an HTML page otherwise. Any other id does nothing.
            Action<string, string> touchHandler = async (string viewId, string htmlContent) => {
                if (string.Compare("MarketAdGroup", viewId) == 0)
                { 
                    ContentConsent contactConsent = App.Instance.SignUpContent.ContactConsent;

                    if (contactConsent.IsEmbeddedPage)
                    {
                        WebViewPage webViewPage = new WebViewPage(contactConsent.EmbeddedPageUrl, false);
                        webViewPage.ShowLogo(false);
                        await OpenPageAsync(webViewPage);
                    }
                    else
                    {
                        await this.viewModel.OpenPageAsync(new MembershipFAQPage()
                        {
                            HtmlContent = htmlContent
                        });
                    }
                }
                else if (string.Compare("TncCheckBox", viewId) == 0)
                {
                    // The first entry of UserConsents is treated as the terms and conditions.
                    var tNc = App.Instance.SignUpContent.UserConsents[0];

                    if (tNc.IsEmbeddedPage)
                    {
                        WebViewPage webViewPage = new WebViewPage(tNc.EmbeddedPageUrl, false);
                        webViewPage.ShowLogo(false);
                        await OpenPageAsync(webViewPage);
                    }
                    else
                    {
                        await OpenPageAsync(new TermAndConditionPage()
                        {
                            HtmlContent = htmlContent
                        });
                    }
                }
            };

            // Returns the built views and also adds one entry per input to controls.
            views = LayoutHelper.BuildUILoginWithEmail(appConfigSignups, errorLayout, controls, pageId, null, null, App.Instance.SignUpContent, touchHandler);

            // Screens narrower than 375 get a side padding of 5, others 30; for example, a width
            // of 320 gives 5.
            var layoutpadding = App.ScreenWidth < 375 ? 5 : 30;
            var body = UserEntryCell.BuildNewSignUpContent(views, errorLayout, "ProfileContainer", "MyProfilePage");
            body.Padding = new Thickness(layoutpadding, 0, layoutpadding, 30);
            containerLayout.Children.Add(body);
        }

        public bool Validate()
        {
            return LayoutHelper.ValidateData(controls, errorLayout, false);
        }

        /// <summary>
        /// The override is empty and does not call base.OnAppearing.
        /// </summary>
        protected override void OnAppearing()
        {

        }


        private void createLoginWithExsitingAccount_UI()
        {
            var padding = App.ScreenWidth < 375 ? 5 : 30;

            layoutFooter = new CustomStackLayout()
            {
                Padding = new Thickness(padding, 0, padding, 20)
            };

            // The footer is centred near the bottom (proportional position 0.5, 0.99), with full
            // proportional width and an absolute height of 50.
            mainContainerLayout.Children.Add(layoutFooter, new Rectangle(0.5, 0.99, 1, 50), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            footerBtn = new CustomButton("SignInButton", pageId)
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                Text = "NEXT",
                TextColor = Color.White,
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3f)
            };

            // CheckProfileInfo is async void and is not awaited, so HideLoadingScreen here runs as
            // soon as that method reaches its first await; when validation fails, no values are
            // copied and no check is made.
            footerBtn.Clicked += (s, e) =>
            {
                viewModel.ShowLoadingScreen();
                if (Validate())
                {
                    onNextBtnClicked();
                    this.viewModel.CheckProfileInfo();                                      
                }
                viewModel.HideLoadingScreen();
            };

            layoutFooter.Children.Add(footerBtn);

            // Text from the "NextStep2_Button" label replaces "NEXT" and sets the button's
            // visibility only when that text is non-empty.
            CustomLabel POButtonLabel = new CustomLabel("NextStep2_Button", "SignUpWizardPage");
            if (POButtonLabel!=null && !string.IsNullOrEmpty(POButtonLabel.Text))
            {
                footerBtn.IsVisible = POButtonLabel.IsVisible;
                footerBtn.Text = POButtonLabel.Text;
            }
        }

        /// <summary>
        /// Each control is handled by its display type; an exception on one control is reported and
        /// the loop moves on to the next.
        /// </summary>
        void onNextBtnClicked()
        {
            foreach (var item in this.controls)
            {
                try
                {
                    switch (item.DisplayType)

                    {
                        case DisplayType.Text:
                        case DisplayType.Email:
                        {
                            View getView = null;
                            // If there is no "entry1" subview or it is not a CustomEntryEx, the
                            // control is skipped.
                            item.Subviews.TryGetValue("entry1",out getView);

                            var entryControl = getView as CustomEntryEx;
                                if (entryControl == null)
                                    continue;
                                // The API field name picks the SignupBody property; any other name
                                // is ignored.
                                if (item.APIFieldName == "Email")
                                {
                                    App.Instance.SignupBody.Email = entryControl.Text;
                                }
                                if (item.APIFieldName == "FirstName")
                                {
                                    App.Instance.SignupBody.FirstName = entryControl.Text;
                                }
                                if (item.APIFieldName == "LastName")
                                {
                                    App.Instance.SignupBody.LastName = entryControl.Text;
                                }       

                                break;
                            }
                        case DisplayType.Mobile:
                        {
                                // The values are read with null-conditional access before the null
                                // check, so a container that is not a MobilePickerView is skipped
                                // without throwing.
                                var mobilePickerView = item.Container as MobilePickerView;
                                var code = mobilePickerView?.CodePicker.Value;
                                var mobile = mobilePickerView?.MobileEntry?.Text;

                                if (mobilePickerView == null)
                                    continue;


                                // A null code or number leaves the earlier SignupBody value in
                                // place.
                                if (code != null)
                                    App.Instance.SignupBody.MobileCountryCode = code;

                                if (mobile != null)
                                    App.Instance.SignupBody.Mobile = mobile;
                                break;
                            }
                        case DisplayType.Select:
                        {
                                    View getView = null;
                                    item.Subviews.TryGetValue("picker1", out getView);

                                    var pickerControl = getView as Picker;
                                    // If the picker is missing or nothing is selected, this
                                    // throws; the catch below reports it and Title keeps its
                                    // previous value.
                                    var selectedItem = pickerControl.SelectedItem;
                                    App.Instance.SignupBody.Title = selectedItem.ToString();

                                    break;
                            }
                        case DisplayType.SignUpAgreeCheckBox:
                        {
                            var checkBox = item.Container as CustomCheckBoxView_v2;

                                var checker = checkBox.CheckBox;
                                App.Instance.AssignAllChannels = checker.Checked;

                                break;
                            }
                        // Date controls are not copied into SignupBody.
                        case DisplayType.Date:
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

       


        protected void BuildCustomContentContainer()
        {
            this.BindingContext = this;

            // A fresh layout is created on each build, so rebuilding replaces the whole page
            // content.
            mainContainerLayout = new CustomAbsoluteLayout("Login_Layout", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            BuildHeader();
            BuildUI_WithNoHeaderLayout();
            createLoginWithExsitingAccount_UI();
        }

        /// <summary>
        /// These INewSignUpView members have empty bodies on this page.
        /// </summary>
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
        /// Returning false makes the view model's SignupAsync submit the sign-up directly, without
        /// a confirmation popup.
        /// </summary>
        bool INewSignUpView.EnableConfirmPopup()
        {
            return false;
        }

        void INewSignUpView.ShowConfirmPopup(SignupBody signupBody)
        {
        }
    }
}
