/*
 * Builds a white login screen from code: a header with a back action, a splash image and one login
 * button, all placed on an absolute layout. BuildMainContainer drops the current root layout and
 * calls BuildContentContainer. That method creates a new root, adds the header at the top, then
 * adds a bottom-anchored stack that holds the image and the button. The header's back command pops
 * the app's navigation stack, and the hardware back button runs that same command. ReloadUIAsync
 * awaits the app config before it rebuilds.
 */
using FFImageLoading.Forms;
using System;
using System.Threading.Tasks;
using Wallet.Helpers;
using Wallet.Helpers.Analytics;
using Wallet.Models;
using Wallet.Scenes.Login;
using Wallet.Utils;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet.Scenes.LoginWithMemberCard
{
    public class LoginWithMemberCardPage : BaseContentPage<ILoginWithMemberCardView, LoginWithMemberCardViewModel>, ILoginWithMemberCardView, MvvmView
    {
        #region Fields

        SimpleHeader header;
        public static bool ShouldBePushed = false;

        private CustomStackLayout containerLayout;

        #endregion

        #region Properties

        /// <summary>
        /// Every custom control on this page gets this id, which is the login page's identifier and
        /// not one of its own.
        /// </summary>
        protected override string pageId { get { return Pages.Login.LoginPage.ToString(); } }

        #endregion

        #region Public methods

        /// <summary>
        /// Runs the header's command so hardware back and the header pop the same way; returning
        /// true marks the press as handled, so Xamarin.Forms does not navigate back a second time.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            this.header.BackCommand?.Execute(null);
            return true;
        }
        /// <summary>
        /// The old root is dropped and BuildContentContainer always assigns a fresh one; nothing
        /// from the previous layout is reused.
        /// </summary>
        public override void BuildMainContainer()
        {
            this.mainContainerLayout = null;
            this.BuildContentContainer();
        }

        /// <summary>
        /// The config fetch is awaited first, so the rebuilt controls are created after it has
        /// finished.
        /// </summary>
        private async Task ReloadUIAsync()
        {
            await App.Instance.GetAppConfigAsync();
            this.mainContainerLayout = null;
            this.BuildMainContainer();
        }

        public override ILoginWithMemberCardView GetMvvmView()
        {
            return this;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Must run after mainContainerLayout is assigned. With WidthProportional, width 1 means
        /// full width, while y 0 and height SimpleHeader.FixedHeight stay absolute units.
        /// </summary>
        private void BuildHeader()
        {
            this.header = new SimpleHeader("Header", pageId, new Command(() =>
            {
                App.Instance.MainPage.Navigation.PopAsync();
            }), true);
            this.mainContainerLayout.Children.Add(this.header, new Rectangle(0, 0, 1, SimpleHeader.FixedHeight), AbsoluteLayoutFlags.WidthProportional);
        }

        private void BuildUI_WithNoHeaderLayout()
        {
            // For example, a 360-wide screen gets 5 units of side padding, and a 375-wide or wider
            // screen gets 30.
            int paddingHorizonal = (App.ScreenWidth < 375.0) ? 5 : 30;
            containerLayout = new CustomStackLayout("BoardingPageContainer", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(paddingHorizonal, 0, paddingHorizonal, 20),
                Spacing = 22
            };
            // PositionProportional with y = 1 pins the stack to the bottom edge, width 1 spans the
            // full width, and AutoSize lets the height follow its children.
            mainContainerLayout.Children.Add(containerLayout, new Rectangle(0, 1, 1, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            mainContainerLayout.BackgroundColor = Color.White;

            // The 120-unit bottom margin keeps space between the image and the button below it.
            var singupImage = new CachedImage()
            {
                WidthRequest = 138,
                HeightRequest = 180,
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(0, 0, 0, 120)
            };
            singupImage.Source = ThemeHelper.ImageResourceForImageName("splashscreen.png");
            containerLayout.Children.Add(singupImage);

            createLoginWithExsitingAccount_UI();
        }
        /// <summary>
        /// Adds to containerLayout, so it must run after BuildUI_WithNoHeaderLayout has created
        /// that layout, which is why it is called last there.
        /// </summary>
        private void createLoginWithExsitingAccount_UI()
        {
            var logInButton = new CustomButton("SignInButton", this.pageId, null)
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Text = "LOG IN WITH EXISTING ACCOUNT",
                BackgroundColor = Color.Black,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3f)
            };
            logInButton.Clicked += (s, e) =>
            {
            };
            containerLayout.Children.Add(logInButton);
        }
        /// <summary>
        /// The root must exist before BuildHeader and the body builder run, because both add
        /// children to it.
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
        }

        private void LoginPage_SizeChanged(object sender, EventArgs e)
        {
        }
        #endregion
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

    }
}
