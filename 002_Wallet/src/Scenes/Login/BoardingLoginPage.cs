/*
 * Builds a landing screen with sign-in, guest and register buttons over an optional background
 * image, and serves as the login view through which the view model shows or hides an error banner.
 * BuildMainContainer clears the container and calls BuildContentContainer. That method stacks an
 * absolute layout: the cached background stretched to full size, then a scroll view holding a
 * vertical stack of logo, labels, the hidden error banner, the buttons and an optional spacer. The
 * logo source and the spacer height are read from the Text of CustomLabel instances created with a
 * control id and pageId. Sign-in hands control to App.Instance.ShowLogin, while guest and register
 * forward to the view model.
 */
using System;
using FFImageLoading.Forms;
using Wallet.Models.Settings;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet.Scenes.Login
{
    public class BoardingLoginPage : BaseContentPage<ILoginView, LoginViewModel>, ILoginView
    {
        /// <summary>
        /// Backing field for FacebookToken, which is also what ILoginView.FacebookToken returns.
        /// </summary>
        private string facebookToken;
        public bool IsLoginFacebook { get; private set; }

        public string FacebookToken { get => facebookToken; set => facebookToken = (value); }

        private CustomStackLayout errorLayout;
        private CustomLabel loginErrorLabel;
        private CustomEntryEx passwordEntry;
        private CustomEntryEx usernamelEntry;
        /// <summary>
        /// Passed with the control id to each id-based custom control built here and to the label
        /// lookup in GetIntegerValue.
        /// </summary>
        protected override string pageId => "BoardingLoginPage";

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public override void BuildMainContainer()
        {
            // Cleared so that BuildContentContainer always assigns a freshly built layout.
            mainContainerLayout = null;
            BuildContentContainer();
        }

        /// <summary>
        /// errorLayout and loginErrorLabel stay null until this runs, so ShowLoginError and
        /// HideLoginError depend on BuildContentContainer having been called first.
        /// </summary>
        private void BuildErrorLayout(CustomStackLayout containerLayout)
        {
            var image = new CustomImage("Icon_Notication", pageId)
            {
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 16,
                WidthRequest = 16,
                Margin = new Thickness(10, 0, 0, 0)
            };

            loginErrorLabel = new CustomLabel("Label_Notication_Login", pageId)
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            errorLayout = new CustomStackLayout("Layout_Error_Background", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0, 10),
                Margin = new Thickness(0, 10, 0, 0),
                IsVisible = false,
                Orientation = StackOrientation.Horizontal
            };

            errorLayout.Children.Add(image);
            errorLayout.Children.Add(loginErrorLabel);
            errorLayout.FixWidthAndroidUI();
            containerLayout.Children.Add(errorLayout);
        }

        protected void BuildContentContainer()
        {
            // The page is its own binding context, so any bindings resolve against this page's
            // properties and not against the view model.
            this.BindingContext = this;

            mainContainerLayout = new CustomAbsoluteLayout("Login_Layout", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            // With no URL, no background is added and the layout's own styling shows through.
            if (MobileSetting.Instance.LoginScreenBackgroundURL != null)
            {
                CachedImage background = new CachedImage() { Aspect = Aspect.Fill, Source = MobileSetting.Instance.LoginScreenBackgroundURL};
                // With AbsoluteLayoutFlags.All the rectangle is proportional, so 0,0,1,1 fills the
                // whole layout; it is added before the scroll view so the scroll view draws on top
                // of it.
                mainContainerLayout.Children.Add(background, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            }

            // Scroll Layout
            ScrollView scrollLayout = new ScrollView
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };

            // Main Stack Container Layout
            CustomStackLayout contentStack = new CustomStackLayout("BoardingPageContainer", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Padding = new Thickness(30, App.SafeAreaTop + 10, 30, App.SafeAreaBottom + 30)
            };

            // Logo
            CustomLabel logo = new CustomLabel("Login_Logo_Boarding", pageId);
            // The logo label is never added to the page; it only supplies the image source through
            // its Text and the visibility through IsVisible.
            CachedImage logoImage = new CachedImage() { HeightRequest = 90, WidthRequest = 90, Aspect = Aspect.AspectFit, Margin = new Thickness(0,30,0,30)};

            // An empty or null text leaves the image without a source, though it still takes its
            // 90 by 90 size plus margins if visible.
            if (!string.IsNullOrEmpty(logo.Text)){
                logoImage.Source = logo.Text; // Normal icon image
            }

            logoImage.IsVisible = logo.IsVisible;
            
            contentStack.Children.Add(logoImage);
            
            // Welcome Label
            CustomLabel welcomeLabel = new CustomLabel("Boarding_WelcomeLabel", pageId);
            contentStack.Children.Add(welcomeLabel);
            
            // Instruction Label
            CustomLabel instructionLabel = new CustomLabel("Boarding_InstructionLabel", pageId);
            contentStack.Children.Add(instructionLabel);

            // The banner sits between the instruction label and the sign-in button and starts
            // hidden.
            BuildErrorLayout(contentStack);

            // Sign In Button
            var signInButton = new CustomButton("Boarding_SignInButton", pageId);
            signInButton.Clicked += (sender, e) =>
            {
                App.Instance.ShowLogin(false);
            };
            contentStack.Children.Add(signInButton);

            // Guest Button
            var guestButton = new CustomButton("Boarding_GuestButton", pageId);
            guestButton.Clicked += async (sender, e) =>
            {
                await viewModel.GuestButtonAsync_Clicked(sender, e);
            };
            contentStack.Children.Add(guestButton);

            // Spacing
            int registerMarginTop = GetIntegerValue("Boarding_RegisterButton_MarginTop", 150);
            // The label value defaults to 150 when missing or unparsable; zero or a negative value
            // skips the spacer entirely.
            if (registerMarginTop > 0)
            {
                // The stack adds Spacing on both sides of the spacer, so one Spacing is
                // subtracted: with a margin of 150 and Spacing 6 the height is 144, giving 6 + 144
                // + 6 = 156 between the guest and register buttons.
                CustomBoxView blankSpace = new CustomBoxView() { HeightRequest = registerMarginTop - contentStack.Spacing, Color = Color.Transparent };
                contentStack.Children.Add(blankSpace);
            }

            // Register Button
            CustomButton signUpButton = new CustomButton("Boarding_RegisterButton", pageId);
            signUpButton.Clicked += async (s, e) =>
            {
                await viewModel.SignUpButtonAsync_Clicked(s, e);
            };
            contentStack.Children.Add(signUpButton);

            // ScrollLayout -> [ScrollLayout -> MainContainerLayout]
            scrollLayout.Content = contentStack;
            // The scroll view also fills the whole layout proportionally, letting the stack scroll
            // on small screens.
            mainContainerLayout.Children.Add(scrollLayout, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
        }

        // Return integer value of specify label that has given id
        // If label doesn't exist or can't convert its text to integer then return default value
        private int GetIntegerValue(string controlID, int defVal = 0)
        {
            // int.Parse throws on null text, non-numeric text or a value outside the int range;
            // each case is swallowed, so for example a text of "abc" yields defVal.
            int result = defVal;
            try
            {
                result = int.Parse(new CustomLabel(controlID, pageId).Text);
            }
            catch (Exception)
            {
            }
            return result;
        }
        public override ILoginView GetMvvmView()
        {
            // The page itself is the MVVM view handed to the view model.
            return this;
        }

        void ILoginView.HideLoginError()
        {
            // Text is cleared as well as hidden so a stale message never shows when the banner
            // reappears.
            loginErrorLabel.Text = "";
            errorLayout.IsVisible = false;
        }

        public void ShowAddLinkDialog(string accessToken)
        {
            
        }

        void ILoginView.ShowLoginError(string error)
        {
            this.loginErrorLabel.Text = error;
            this.errorLayout.IsVisible = true;
        }

        public void ShowWebView(string url, string title = null)
        {
            throw new NotImplementedException();
        }

        public void SetBorder(View view)
        {
            throw new NotImplementedException();
        }

        public void UpdateTabBarLayout()
        {
            throw new NotImplementedException();
        }

        public void UpdateUI_NumberUnreadMsg()
        {
            throw new NotImplementedException();
        }

        public void ShowAddAppleLinkDialog()
        {
            throw new NotImplementedException();
        }

        string ILoginView.Password => passwordEntry.Text;
        string ILoginView.Username => usernamelEntry.Text;
        string ILoginView.FacebookToken => FacebookToken;
    }
}
