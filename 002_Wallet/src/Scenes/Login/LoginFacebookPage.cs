/*
 * Hosts a web view that runs the Facebook OAuth dialog, checks every navigation for a redirect URL
 * that carries an access token, and passes that token to FacebookViewModel. IsLogin is set by
 * whoever creates the page and picks the branch: true logs in with the token, false fetches the
 * Facebook profile to start sign-up. The view model calls back through the IFacebookView members
 * here, for example to offer linking an account when the token matches no registered user.
 */
using System.Threading.Tasks;
using Wallet.Models;
using Wallet.ViewModels;
using Wallet.Views;
using Xamarin.Forms;

namespace Wallet.Scenes.Login
{
    public class LoginFacebookPage : HeaderBasePage<IFacebookView, FacebookViewModel>, IFacebookView
    {
        string ClientId = "YOUR_FACEBOOK_APP_ID";

        /// <summary>
        /// Defaults to false, so a page created without setting it takes the profile and sign-up
        /// branch.
        /// </summary>
        public bool IsLogin { set; get; }

        public LoginFacebookPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void BuildContentContainer()
        {
            string facebookUrl = App.Instance.AppSettings.MobileSettings.FacebookUrl;
            // A configured URL is used only when it already contains a client_id. Otherwise the
            // built-in dialog URL is used, which asks for a token response and redirects to the
            // login_success page whose prefix ExtractAccessTokenFromUrl strips.
            if (string.IsNullOrEmpty(facebookUrl) || !facebookUrl.Contains("client_id"))
            {
                facebookUrl = "https://www.facebook.com/dialog/oauth?client_id=" + ClientId + "&scope=email&display=popup&response_type=token&redirect_uri=http://www.facebook.com/connect/login_success.html";
            }
            var loginFbWebView = new WebView
            {
                Source = new UrlWebViewSource
                {
                    Url = facebookUrl
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            loginFbWebView.Navigated += async (object s, WebNavigatedEventArgs e) => await OnNavigatedHandlerAsync(s, e);

            contentContainer.Children.Add(loginFbWebView);
        }

        protected override bool ShouldShowTopRightButton()
        {
            return false;
        }

        public async Task OnNavigatedHandlerAsync(object sender, WebNavigatedEventArgs args)
        {
            // Runs on every page load inside the dialog. Most loads carry no token and give an
            // empty string, so nothing is sent to the view model.
            var accessToken = ExtractAccessTokenFromUrl(args.Url);

            if (!string.IsNullOrEmpty(accessToken))
            {
                if (IsLogin == false)
                    await viewModel.GetFacebookProfileAsync(accessToken);
                else
                    await viewModel.LoginWithFacebookAsync(accessToken);
            }
        }

        string ExtractAccessTokenFromUrl(string url)
        {
            if (url.Contains("access_token") && url.Contains("&expires_in="))
            {
                if (url.StartsWith("http://"))
                    url = url.Replace("http://", "https://");
                var accessToken = url.Replace("https://www.facebook.com/connect/login_success.html#access_token=", "");
                return accessToken.Remove(accessToken.IndexOf("&expires_in="));
            }

            return string.Empty;
        }

        public override IFacebookView GetMvvmView()
        {
            return this;
        }

        public async Task GetFacebookProfileFinishedAsync(FacebookProfile facebookProfile)
        {
            await App.Instance.ShowSignUpAsync(facebookProfile, false, "");
        }

        public void ShowNewsAndPromotionsAsync(string brandCode)
        {
        }

        public void ShowAddLinkDialog(string accessToken)
        {
            // The first action goes with the Link account button and reopens the email login with
            // the token attached. The second action, Sign up, fetches the Facebook profile
            // instead.
            ShowPopupMessage("Your Facebook acccount is not registered",
                async () => { await viewModel.OpenPageAsync(new LoginPage { FacebookToken = accessToken }); },
                async () => { await viewModel.GetFacebookProfileAsync(accessToken); },
                "Link account",
                "Sign up");
        }
    }
}
