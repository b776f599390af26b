/*
 * Shows the sign-up screen for someone who already has an account, echoing back the email or
 * mobile number they entered. BuildContentContainer creates the absolute root layout and fills it
 * in order: the header, a body of three centered labels, then a bottom footer with sign-in
 * buttons. Account details are read from shared App.Instance state (SignupBody and
 * checkProfileInfoResponse) rather than from the view model. Tapping the email/mobile button opens
 * the forgot-password page. ReloadUIAsync fetches the app config and then rebuilds the whole tree.
 */
using FFImageLoading;
using FFImageLoading.Transformations;
using System;
using Wallet.Scenes.Login;
using Wallet.Utils;
using Wallet.Views.Custom;
using Wallet.ViewModels;
using Wallet.Helpers;
using System.Collections.Generic;
using Wallet.Models;
using Wallet.Views.CustomControl;
using Wallet.Models.Network.Requests;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Wallet.Scenes.NewSignUp
{
    public class ExistingMemberPage : BaseContentPage<INewSignUpView, NewSignUpViewModel>, INewSignUpView, IHeaderBasePageView
    {
        private SimpleHeader header;
        public static bool ShouldBePushed;
        
        protected override string pageId => "LoginPage";

        private CustomStackLayout containerLayout;
        private CustomStackLayout layoutFooter;
        private CustomButton footerBtn;
        List<ControlContainer> controls = new List<ControlContainer>();

        /// <summary>
        /// Runs the header's BackCommand, if it has one, and returns true so the platform's default
        /// back handling does not also run.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            header.BackCommand?.Execute(null);
            return true;
        }

        /// <summary>
        /// Clears the root before rebuilding, so each call makes a fresh tree and never adds to the
        /// old one.
        /// </summary>
        public override void BuildMainContainer()
        {
            mainContainerLayout = null;
            BuildContentContainer();
        }

        /// <summary>
        /// The config is awaited before the rebuild, so the new controls are created only after
        /// GetAppConfigAsync completes.
        /// </summary>
        async private Task ReloadUIAsync()
        {
            await App.Instance.GetAppConfigAsync(null);
            mainContainerLayout = null;

            this.BuildMainContainer();
        }

        #region override method
        protected override void OnAppearing()
        {
            MyAnalyticsManager.TrackingPage("SignUpWizardPage");
        }
        #endregion

        public override INewSignUpView GetMvvmView()
        {
            return this;
        }

        /// <summary>
        /// The header's command pops the current page from App.Instance.MainPage's navigation
        /// stack. The header is pinned at the top, full width, SimpleHeader.FixedHeight tall.
        /// </summary>
        private void BuildHeader()
        {
            header = new SimpleHeader("Header", pageId, new Command(() => { App.Instance.MainPage.Navigation.PopAsync();  }), true);
            mainContainerLayout.Children.Add(header, new Rectangle(0, 0, 1, SimpleHeader.FixedHeight), AbsoluteLayoutFlags.WidthProportional);
        }
        
        /// <summary>
        /// Padding is 5 on screens narrower than 375 and 30 otherwise; for example, a 320-wide
        /// screen gets 5.
        /// </summary>
        private void BuildUI_WithNoHeaderLayout()
        {
            var hzMainPadding = App.ScreenWidth < 375 ? 5 : 30;

            containerLayout = new CustomStackLayout("BoardingPageContainer", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(hzMainPadding, 20, hzMainPadding, 20),
                Spacing = 30
            };

            // The container starts at y = SimpleHeader.FixedHeight, so it sits directly below the
            // header. It spans the full width and sizes its own height.
            mainContainerLayout.Children.Add(containerLayout, new Rectangle(0, SimpleHeader.FixedHeight, 1, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.WidthProportional);
            mainContainerLayout.BackgroundColor = Color.White;

            var lbl_title = new CustomLabel("TitleExisitingAccount_Text", "SignUpWizardPage")
            {
                FontSize = 24,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.4),
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
            };
            containerLayout.Children.Add(lbl_title);

            createBody_UI();
        }


        private void createBody_UI()
        {
            var bodyLayout = new CustomStackLayout()
            {
                Spacing = 12,
                Padding = new Thickness(0, 20)
            };

            var lbl_title = new CustomLabel("ExistingAccount_Text1", "SignUpWizardPage")
            {
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
            };
            bodyLayout.Children.Add(lbl_title);

            // The email is the default. It is replaced by the mobile number only when the
            // profile-check response has a mobile number equal to SignupBody.Mobile.
            var accountInfo = App.Instance.SignupBody.Email;
            if (App.Instance.checkProfileInfoResponse!= null && App.Instance.checkProfileInfoResponse.MobileNumber != null) {
                var tmp = App.Instance.SignupBody.Mobile;
                if (App.Instance.checkProfileInfoResponse.MobileNumber.Equals(tmp)) {
                    // For example, country code 65 and mobile 91234567 produce "(+65) 91234567".
                    accountInfo = "(+" + App.Instance.SignupBody.MobileCountryCode + ") " + App.Instance.SignupBody.Mobile;
                }
            }

            var lbl_accountInfo = new CustomLabel()
            {
                Text = accountInfo,
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
            };
            bodyLayout.Children.Add(lbl_accountInfo);

            var lbl_title2 = new CustomLabel("ExistingAccount_Text2", "SignUpWizardPage") 
            { 
                    FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
            };
            bodyLayout.Children.Add(lbl_title2);

            containerLayout.Children.Add(bodyLayout);
        }

        private void createLoginWithExsitingAccount_UI()
        {
            // Uses the same width rule as the body padding: 5 below 375, otherwise 30.
            var hzMainPadding = App.ScreenWidth < 375 ? 5 : 30;

            layoutFooter = new CustomStackLayout
            {
                VerticalOptions = LayoutOptions.End,
                Padding = new Thickness(hzMainPadding, 0, hzMainPadding, 20)
            };
            // The footer is centered horizontally at 97% of the page height and spans the full
            // width. Its height is 2.5 header heights.
            mainContainerLayout.Children.Add(layoutFooter, new Rectangle(0.5, 0.97, 1, SimpleHeader.FixedHeight*2.5), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            footerBtn = new CustomButton("SignInButton", pageId)
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Text = "WITH MEMBER CARD",
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3f),
            };
            footerBtn.Clicked += (s, e) => {
            };

            // In the shown code, this is the only button added to the footer.
            var withEmailPhoneButton = new CustomButton("SignInButton", pageId)
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Text = "WITH EMAIL / MOBILE NUMBER",
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3f),
            };
            withEmailPhoneButton.Clicked += (s, e) => {
                App.Instance.ShowForgotPasswordPage(true);
            };
            layoutFooter.Children.Add(withEmailPhoneButton);

            // When the label built for "ExistingAccount_Button" has non-empty text, the button
            // copies that label's visibility and text. This replaces the hard-coded caption.
            var ExistingAccount_ButtonControl = new CustomLabel("ExistingAccount_Button", "SignUpWizardPage");
            if (ExistingAccount_ButtonControl != null && !String.IsNullOrEmpty(ExistingAccount_ButtonControl.Text))
            {
                withEmailPhoneButton.IsVisible = ExistingAccount_ButtonControl.IsVisible;
                withEmailPhoneButton.Text = ExistingAccount_ButtonControl.Text;
            }
        }

        /// <summary>
        /// Goes through the entries in controls. For each Country entry whose container is a
        /// CountryBoxView with non-null PickerText, it stores that text as the sign-up country and
        /// queues a push of SignUpPageStep2 on the main thread. That is one push for each matching
        /// entry.
        /// </summary>
        private void onNextBtnClicked(){
            foreach (var control in controls)
            {
                try{
                    if (control.DisplayType == DisplayType.Country)
                    {
                        var countryPicker = control.Container as CountryBoxView;
                        if(countryPicker == null || countryPicker.PickerText == null){
                            continue;
                        }
                        App.Instance.SignupBody.Country = countryPicker.PickerText;

                        Device.BeginInvokeOnMainThread(async () => {
                            await  App.Instance.MainPage.Navigation.PushAsync(new SignUpPageStep2());
                        });
                    }
                }catch(Exception ex){
                    App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                    App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                    App.Instance.SendExceptionReport();
                }
            }
        }

        /// <summary>
        /// The root must exist before the builders run, because each one adds children to it. The
        /// footer is added last, so in the absolute layout it is drawn above the body container.
        /// </summary>
        protected void BuildContentContainer()
        {
            BindingContext = this;
            mainContainerLayout = new CustomAbsoluteLayout("Login_Layout", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            BuildHeader();
            BuildUI_WithNoHeaderLayout();

            createLoginWithExsitingAccount_UI();
        }

        #region  IBaseView Interface

        public void ShowWebView(string url, string title = null) => throw new NotImplementedException();

        public void SetBorder(View view) => throw new NotImplementedException();

        public void UpdateTabBarLayout() => throw new NotImplementedException();

        public void UpdateUI_NumberUnreadMsg() => throw new NotImplementedException();

        bool INewSignUpView.EnableConfirmPopup() => throw new NotImplementedException();
        void INewSignUpView.ShowConfirmPopup(SignupBody signupBody) => throw new NotImplementedException();
        #endregion

    }
}
