/*
 * Shows the screen that follows sign-up: a white page with a title, body text naming the sign-up
 * email, and a footer login button that hands off to the view model's SignUpCompletionHandler.
 * BuildContentContainer creates the absolute root, then calls BuildHeader (which adds nothing),
 * then the body stack offset by the header height, then the footer pinned near the bottom. The
 * title, body and button each use a CustomLabel keyed on the sign-up wizard page. For the body and
 * the button, text from that label replaces the built-in default when it is not empty. The
 * hardware back press is swallowed, so this page is left through the login button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Wallet.Helpers;
using Wallet.Helpers.Analytics;
using Wallet.Models;
using Wallet.Scenes.Login;
using Wallet.Scenes.MyAccount;
using Wallet.Utils;
using Wallet.Views.Custom;
using Wallet.Views.CustomControl;
using Xamarin.Forms;

namespace Wallet.Scenes.NewSignUp
{
    public class SuccessfullySignUpPage : BaseContentPage<INewSignUpView, NewSignUpViewModel>, INewSignUpView, MvvmView
    {
        #region Fields

        public static bool ShouldBePushed = false;

        private CustomStackLayout containerLayout;
        private CustomStackLayout layoutFooter;
        CustomButton footerBtn;

        /// <summary>
        /// Scanned by onNextBtnClicked, which looks for the country picker among these containers.
        /// </summary>
        List<ControlContainer> controls = new List<ControlContainer>();

        #endregion

        #region Properties

        /// <summary>
        /// Uses the login page's identifier as this page's id for every control built with pageId.
        /// </summary>
        protected override string pageId { get { return Pages.Login.LoginPage.ToString(); } }

        #endregion

        #region Public methods

        /// <summary>
        /// Returning true consumes the back press and does no navigation, so the user cannot step
        /// back into the sign-up form.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
        /// <summary>
        /// Drops the current root and builds a new one from scratch through BuildContentContainer.
        /// </summary>
        public override void BuildMainContainer()
        {
            this.mainContainerLayout = null;
            this.BuildContentContainer();
        }

        private async Task ReloadUIAsync()
        {
            await App.Instance.GetAppConfigAsync();
            this.mainContainerLayout = null;
            this.BuildMainContainer();
        }

        public override INewSignUpView GetMvvmView()
        {
            return this;
        }

        #endregion

        #region Private methods

        private void BuildHeader()
        {
        }

        protected override void OnAppearing()
        {
        }

        private void BuildUI_WithNoHeaderLayout()
        {
            // For example, a screen narrower than 375 gets 5 units of side padding; any other
            // width gets 30.
            int paddingHorizonal = (App.ScreenWidth < 375.0) ? 5 : 30;
            containerLayout = new CustomStackLayout("BoardingPageContainer", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(paddingHorizonal, 20, paddingHorizonal, 20),
                Spacing = 30
            };
            // The y offset SimpleHeader.FixedHeight is absolute, so the body starts one header
            // height down even though BuildHeader adds no header; only the width is proportional.
            mainContainerLayout.Children.Add(containerLayout, new Rectangle(0, SimpleHeader.FixedHeight, 1, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.WidthProportional);
            mainContainerLayout.BackgroundColor = Color.White;

            // Uses the sign-up wizard page id instead of this page's pageId, so its settings come
            // from that page's key.
            var titleLabel = new CustomLabel("TitleSignUpSuccess_Text", Pages.SignUpwizard.SignUpWizardPage.ToString())
            {
                FontSize = 24,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.4),
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000"))
            };
            containerLayout.Children.Add(titleLabel);

            createBody_UI();

        }
        void createBody_UI()
        {
            var mainStackLayout = new CustomStackLayout()
            {
                Spacing = 12,
                Padding = new Thickness(0, 20)
            };

            // The {0} placeholder is filled by String.Format with the sign-up email; replacement
            // text with no {0} simply leaves the email out, and one with a higher index such as
            // {1} makes String.Format throw FormatException.
            string bodyText = "A confirmation email has been sent to {0}. Active your account by clicking on the link within the email.";
            // This label is only read for its Text and is never added to the layout.
            var bodyTextConfig = new CustomLabel("BodySignUpSuccess_Text", Pages.SignUpwizard.SignUpWizardPage.ToString());
            if (bodyTextConfig != null)
            { 
                // Allow body text from BE then display
                if (!String.IsNullOrEmpty(bodyTextConfig.Text))
                {
                    bodyText = bodyTextConfig.Text;
                }
            }

            CustomLabel bodyLabel;
            {
                bodyLabel = new CustomLabel
                {
                    Text = String.Format(bodyText, App.Instance.SignupBody.Email),
                    FontSize = 16,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                    FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                    LineHeight = 1.5
                };
            }

            mainStackLayout.Children.Add(bodyLabel);
            containerLayout.Children.Add(mainStackLayout);
        }

        /// <summary>
        /// Footer builder; it must run after the root exists, as BuildContentContainer ensures by
        /// calling it last.
        /// </summary>
        private void createLoginWithExsitingAccount_UI()
        {
            int paddingHorizonal = (App.ScreenWidth < 375.0) ? 5 : 30;
            this.layoutFooter = new CustomStackLayout()
            {
                Padding = new Thickness(paddingHorizonal, 0, paddingHorizonal, 25)
            };

            // PositionProportional places the footer centered at 97% of the height, and the width
            // is full; the height of SimpleHeader.FixedHeight is absolute.
            mainContainerLayout.Children.Add(layoutFooter, new Rectangle(0.5, 0.97, 1, SimpleHeader.FixedHeight), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            footerBtn = new CustomButton("SignInButton", this.pageId, null)
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Text = "LOGIN",
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3f)
            };
            // The click itself does no navigation here; it calls SignUpCompletionHandler on the
            // view model.
            footerBtn.Clicked += (s, e) =>
            {
                viewModel.SignUpCompletionHandler();
            };
            layoutFooter.Children.Add(footerBtn);

            // Configured visibility and text apply only when the config text is non-empty;
            // otherwise the button stays visible and reads "LOGIN".
            var footerBtnConfig = new CustomLabel("LogIn_Button", Pages.SignUpwizard.SignUpWizardPage.ToString());
            if (footerBtnConfig != null && !String.IsNullOrEmpty(footerBtnConfig.Text))
            {
                footerBtn.IsVisible = footerBtnConfig.IsVisible;

                // Allow text from BE then display
                footerBtn.Text = footerBtnConfig.Text;
            }
        }

        /// <summary>
        /// For each control of DisplayType.Country, stores the picker text in
        /// App.Instance.SignupBody.Country and schedules a push of SignUpPageStep2; a second
        /// country control would schedule a second push.
        /// </summary>
        private void onNextBtnClicked()
        {
            foreach (var control in controls)
            {
                try
                {
                    if (control.DisplayType == DisplayType.Country)
                    {
                        var container = control.Container as CountryBoxView;
                        var country = container.PickerText;
                        if (container == null || country == null)
                        {
                            continue;
                        }
                        App.Instance.SignupBody.Country = country;
                        // The push is posted to the main thread and not awaited, so the loop goes
                        // on before navigation happens.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await App.Instance.MainPage.Navigation.PushAsync(new SignUpPageStep2());
                        });
                    }
                }
                catch (Exception ex)
                {
                    // The failure is written into the shared report model and sent, then the loop
                    // moves on to the next control.
                    App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                    App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                    App.Instance.SendExceptionReport();
                }
            }
        }

        /// <summary>
        /// Sets the page as its own binding context, then builds the root, header, body and footer
        /// in that order, since each later step adds to the root.
        /// </summary>
        protected void BuildContentContainer()
        {
            BindingContext = this;

            mainContainerLayout = new CustomAbsoluteLayout("Login_Layout", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            BuildHeader();
            this.BuildUI_WithNoHeaderLayout();
            this.createLoginWithExsitingAccount_UI();
        }

        #endregion

        #region INewSignUpView implementation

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
        /// This is an explicit interface member, so it can only be reached through an
        /// INewSignUpView reference; here it always returns false.
        /// </summary>
        bool INewSignUpView.EnableConfirmPopup()
        {
            return false;
        }

        void INewSignUpView.ShowConfirmPopup(Models.Network.Requests.SignupBody signupBody)
        {
        }

        #endregion
    }
}
