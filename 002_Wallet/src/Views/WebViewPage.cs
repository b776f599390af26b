/*
 * Shows web content inside the shared header page frame, and also offers a plain modal browser.
 * WebViewPage builds a hidden hybrid web view with a centred spinner. The first completed
 * navigation fades the view in, and later navigations drive a thin top progress bar when its
 * configuration makes it visible. The Navigating and Navigated handlers share the isFirstLoad flag
 * to pick between these two loading styles. InAppBrowserPage is a standalone modal with Back and
 * Forward buttons, where Back closes the modal once the page history is empty.
 */
using System;

using Xamarin.Forms;
using CocosSharp;

using System.Net.Http;
using Wallet.CustomWebView;
using Wallet.Views.CustomControl;
using Wallet.Views.Custom;
using System.Dynamic;
using System.Threading.Tasks;
using Wallet.Helpers;
using Wallet.Utils;
using Refractored.XamForms.PullToRefresh;
using Wallet.Models;
using Wallet.ViewModels;
using static Wallet.Models.MenuItem;
using System.Linq;
using Newtonsoft.Json;

namespace Wallet.Views
{
    public class WebViewPage : HeaderBasePage<IWebViewPage, WebViewModel>, IWebViewPage
    {
        MyHybridWebView webView;
        CustomProgressBar loadingProgressBar;
        ActivityIndicator loadingCircle;
        /// <summary>
        /// Page id passed to configured controls and to analytics tracking.
        /// </summary>
        protected override string pageId => "CustomPage";

        /// <summary>
        /// True until the first navigated handling finishes; chooses spinner loading or
        /// progress-bar loading.
        /// </summary>
        bool isFirstLoad = true;

        /// <summary>
        /// Empty unless a constructor receives a web view page id; OnAppearing tracks the page only
        /// when it is set.
        /// </summary>
        private string _webViewPageID = "";

        public WebViewPage(WebViewSource urlString, bool shouldShowTabBar = true)
            : base(shouldShowTabBar)
        {
            webView.Source = urlString;
        }

        public WebViewPage(WebViewSource urlString, string webViewPageId) : base(webViewPageId)
        {
            webView.Source = urlString;
            _webViewPageID = webViewPageId;
        }

        /// <summary>
        /// Inline HTML is wrapped in a font-family div before display. The navigated handler is
        /// then queued on the main thread and called directly, so the fade-in and the clearing of
        /// isFirstLoad also happen for this source.
        /// </summary>
        public WebViewPage(string htmlContent, string webViewPageId = null) : base(webViewPageId)
        {
            _webViewPageID = webViewPageId;
            webView.Source = new HtmlWebViewSource()
            {
                Html = htmlContent.WrappedByFontFamilyDiv_WebView()
            };

            UpdateTitleForCustomizePage();
            Device.BeginInvokeOnMainThread(async () =>
            {
                await webviewNavigated(null, null);
            });
        }

        public override IWebViewPage GetMvvmView()
        {
            return this;
        }

        protected override bool ShouldShowMenuButton()
        {
            return false;
        }

        /// <summary>
        /// Tracks the custom page with its web view page id each time it appears, when an id was
        /// given.
        /// </summary>
        protected override void OnAppearing()
        {
            if (!string.IsNullOrEmpty(_webViewPageID))
            {
                MyAnalyticsManager.TrackingCustomPage(pageId, _webViewPageID);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Asks the platform file helper to reset the Android font system when leaving the
            // page.
            DependencyService.Get<IFileHelper>().ResetFontSystemInAndroid();
        }

        /// <summary>
        /// An async void event handler. After the first load, it shows the top bar when configured
        /// and animates it to 90% over 200 ms; the navigated handler finishes it.
        /// </summary>
        private async void webviewNavigating(object sender, WebNavigatingEventArgs e)
        {
            // page first loading is screen loader
            if (!isFirstLoad)
            {
                CustomBoxView customBoxView = new CustomBoxView("WebViewProgressBar", "CommonPage");
                if (customBoxView.IsVisible)
                {
                    loadingProgressBar.IsVisible = true;
                    await loadingProgressBar.ProgressTo(0.9, 200, Easing.SpringIn);
                }
            }
        }

        public WebViewSource Source
        {

            set
            {
                webView.Source = value;
            }
        }

        /// <summary>
        /// The web view starts fully transparent with cookies cleared, and fills the layout through
        /// an all-proportional rectangle. The spinner is centred at 50 by 50, and the progress bar,
        /// 5 high, spans the top.
        /// </summary>
        protected override void BuildContentContainer()
        {
            BackgroundColor = Color.White;
            loadingProgressBar = new CustomProgressBar("WebViewProgressBar", "CommonPage")
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Progress = 0,
                Margin = new Thickness(0)


            };

            AbsoluteLayout layout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            contentContainer.Children.Add(layout);

            webView = new MyHybridWebView()
            {
                WidthRequest = 1000d,
                HeightRequest = 1000d
            };

            webView.ClearAllCookies();
            webView.Navigated += async (object sender, WebNavigatedEventArgs e) => {
                await webviewNavigated(sender, e);
            };

            webView.Navigating += webviewNavigating;

            webView.Opacity = 0;
            layout.Children.Add(webView, new Rectangle(1f, 1, 1, 1), AbsoluteLayoutFlags.All);

            // overlap loading 
            loadingCircle = new ActivityIndicator()
            {
                Color = Color.Gray,
                Margin = new Thickness(0, 0, 0, 0),
                IsRunning = true
            };

            layout.Children.Add(loadingCircle, new Rectangle(0.5, 0.5, 50, 50), AbsoluteLayoutFlags.PositionProportional);
            layout.Children.Add(loadingProgressBar, new Rectangle(0f, 0f, 1f, 5f), AbsoluteLayoutFlags.WidthProportional);

        }

        /// <summary>
        /// First call: stops the spinner, fades the web view in over 500 ms, then clears
        /// isFirstLoad. Later calls complete the bar to 100% over 150 ms, then hide it and reset
        /// progress to 0 for the next navigation.
        /// </summary>
        private async Task webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            if (isFirstLoad)
            {
                // first loading via screen loading
                // when first finished load
                loadingCircle.IsRunning = false;
                await webView.FadeTo(1, 500);

                isFirstLoad = false;
            }
            else
            {
               // page after first loaing via top loading 

                CustomBoxView customBoxView = new CustomBoxView("WebViewProgressBar", "CommonPage");
                if (customBoxView.IsVisible)
                {
                    await loadingProgressBar.ProgressTo(1.0f, 150, Easing.SpringIn);
                    loadingProgressBar.IsVisible = false;
                    loadingProgressBar.Progress = 0;
                }
            }

            var canBack = webView.CanGoBack;
        }
    }

    /// <summary>
    /// Adds nothing of its own; WebViewPage gets all header behaviour from the base view model.
    /// </summary>
    public class WebViewModel : HeaderBasePageViewModel<IWebViewPage>
    {
        public WebViewModel()
        {

        }

    }

    public class InAppBrowserPage : ContentPage
    {
        private WebView webView;

        private Button backButton;
        private Button forwardButton;

        private ActivityIndicator loadingIndicator;

        /// <summary>
        /// The action bar holds Back, Forward (disabled until there is forward history) and a
        /// spinner pushed to the right end; on iOS the whole layout is moved down 20 units.
        /// </summary>
        public InAppBrowserPage(string URL, string title = "Browser")
        {
            BackgroundColor = Color.Black;
            Title = title;

            StackLayout stackLayout = new StackLayout
            {
            };

            if (Device.RuntimePlatform == Device.iOS)
            {
                stackLayout.Margin = new Thickness(0, 20, 0, 0);
            }

            StackLayout stackLayoutAction = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 40f,
                Padding = new Thickness(10, 0),
                BackgroundColor = Color.Black
            };

            backButton = new Button
            {
                Text = "Back",
                HorizontalOptions = LayoutOptions.Start
            };

            stackLayoutAction.Children.Add(backButton);
            backButton.Clicked += backButtonClicked;

            forwardButton = new Button
            {
                Text = "Forward",
                HorizontalOptions = LayoutOptions.Start,
                IsEnabled = false
            };

            forwardButton.Clicked += forwardButtonClicked;

            stackLayoutAction.Children.Add(forwardButton);

            loadingIndicator = new ActivityIndicator
            {
                Color = Color.Black,
                IsVisible = true,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            stackLayoutAction.Children.Add(loadingIndicator);

            stackLayout.Children.Add(stackLayoutAction);

            webView = new WebView()
            {
                WidthRequest = 1000d,
                HeightRequest = 1000d,
                Source = URL
            };

            webView.Navigated += webviewNavigated;
            webView.Navigating += webviewNavigating;

            stackLayout.Children.Add(webView);

            Content = stackLayout;
        }

        /// <summary>
        /// Shows the spinner again for each new navigation.
        /// </summary>
        private void webviewNavigating(object sender, WebNavigatingEventArgs e)
        {
            loadingIndicator.IsVisible = true;
        }

        /// <summary>
        /// Hides the spinner and re-evaluates Forward after each completed navigation.
        /// </summary>
        private void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            loadingIndicator.IsVisible = false;
            forwardButton.IsEnabled = webView.CanGoForward;
        }

        /// <summary>
        /// Steps back through the page history; when there is none, closes this modal page.
        /// </summary>
        private void backButtonClicked(object sender, EventArgs e)
        {
            if (webView.CanGoBack)
            {
                webView.GoBack();
            }
            else
            {
                Navigation.PopModalAsync(true);
            }
        }

        private void forwardButtonClicked(object sender, EventArgs e)
        {
            if (webView.CanGoForward)
            {
                webView.GoForward();
            }
        }
    }

}
