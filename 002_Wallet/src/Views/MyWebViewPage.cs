/*
 * Shows a menu item's web content inside a hybrid web view, with an optional horizontal row of
 * sub-menu buttons above it. BuildContentContainer creates the controls, and the constructor fills
 * the title and sub-menu row from the MenuItem. loadWeb then picks a URL from an explicit
 * argument, the focused sub-menu entry or the item's own URL. The Navigating and Navigated
 * handlers share isFirstLoad and url: the first page load is shown with a spinner and a fade-in,
 * and later in-page navigations get a thin progress bar and a header back arrow. The hardware back
 * button steps back in the web view until the side menu is shown.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Forms;
using Wallet.CustomWebView;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using Wallet.Views.CustomControl;
using Wallet.Models.Network.Base;
using Wallet.Utils;
using MenuItem = Wallet.Models.MenuItem;

namespace Wallet.Views
{
    class MyWebViewPage : HeaderBasePage<IBrandsPageView, BrandsPageViewModel>, IBrandsPageView
    {
        /// <summary>
        /// True while the next completed navigation should be treated as the main page load. It is
        /// cleared in webviewNavigated and set again when navigation returns to url.
        /// </summary>
        bool isFirstLoad = true;

        private CustomProgressBar loadingProgressBar;

        public CustomLabel TitleLabel;

        string str_url;

        MyHybridWebView webView;

        string str_title;

        ActivityIndicator loadingCircle;

        protected override string pageId
        {
            get
            {
                return "CustomPage";
            }
        }

        ScrollView scrollView;

        /// <summary>
        /// Index of the highlighted sub-menu button. It matches that button's ClassId and indexes
        /// both listBtn and subMenuItem.
        /// </summary>
        int focusIdx;

        IList<Button> listBtn = new List<Button>();

        IList<MenuItem> subMenuItem;

        StackLayout _layout;

        MenuItem menuItem;

        string menuName = "";

        /// <summary>
        /// URL of the main page for the current selection. webviewNavigatingAsync compares against
        /// it to decide whether the user has navigated away.
        /// </summary>
        string url = "";

        CustomImage imgBack;

        public MyWebViewPage(MenuItem _menuItem) : base(_menuItem)
        {
            // The field starts true, so this block runs on a new page. It relies on TitleLabel,
            // _layout and scrollView already being created by BuildContentContainer.
            if (isFirstLoad)
            {
                menuItem = _menuItem;
                menuName = menuItem.Name;
                ShowLoadingScreen(true);

                subMenuItem = menuItem.SubMenus;

                str_url = menuItem.URL;

                // The null-conditional leaves str_title null when Title is null, so the label is
                // then left without text.
                str_title = menuItem.Title?.ToUpper();

                TitleLabel.Text = str_title;

                if (subMenuItem != null)
                {
                    for (int i = 0; i < subMenuItem.Count; i++)
                    {
                        var item = subMenuItem[i];
                        var stackLayout = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Spacing = 0
                        };

                        // Icons are optional. Null or empty names add no image, and a non-empty
                        // name must be an absolute URI or the Uri constructor throws.
                        if (item.IconName != null && item.IconName != "")
                        {
                            var image = new Image
                            {
                                Source = ImageSource.FromUri(new Uri(item.IconName)),
                                Margin = new Thickness(10, 10, 0, 10)
                            };

                            stackLayout.Children.Add(image);
                        }

                        // ClassId carries the button's index as text, for example "2", so the
                        // click handler can recover it. Only index 0 starts white, which matches
                        // focusIdx's default of 0.
                        var btn = new Button
                        {
                            ClassId = i + "",
                            HorizontalOptions = LayoutOptions.Center,
                            Text = item.Title,
                            BackgroundColor = Color.Transparent,
                            FontSize = 18,
                            TextColor = i == 0 ? Color.White: Color.Gray,
                        };

                        stackLayout.Children.Add(btn);

                        btn.Clicked += ButtonClicked_TapInFrontOfCashierToUse;

                        _layout.Children.Add(stackLayout);
                        listBtn.Add(btn);
                    }

                    // An empty sub-menu list hides the row. A null list skips the loop entirely
                    // and leaves the scroll view as built.
                    if (subMenuItem.Count == 0)
                    {
                        scrollView.IsVisible = false;
                    }
                }


                UpdateTitleForCustomizePage();

                ShowLoadingScreen(false);
            }
        }

        public async Task UpdateUrlAsync()
        {
            try
            {
                // An override URL skips the service call. Otherwise the service result is used,
                // falling back to CustomURL when the result is empty.
                if (menuItem.IsOverrideURL)
                {
                    loadWeb(menuItem.CustomURL);
                    return;
                }

                string result = await WalletService.GetURL(menuItem.Id);

                if (!string.IsNullOrEmpty(result))
                {
                    str_url = result.Replace("\"", "");
                    loadWeb(str_url);
                }
                else
                {
                    loadWeb(menuItem.CustomURL);
                }
            }
            catch (HttpRequestException)
            {
                // A network failure reports the error and stops the spinner. Any other exception
                // only hides the loading screen.
                DisplayLoadError(Errors.NetworkIssue());
                loadingCircle.IsRunning = false;
            }
            catch (Exception)
            {
                ShowLoadingScreen(false);
            }
        }

        public void ShowLongToast(string msg)
        {
        }

        protected override bool ShouldShowMenuButton()
        {
            return true;
        }

        protected override void BuildContentContainer()
        {
            base.BuildContentContainer();
            loadingProgressBar = new CustomProgressBar("WebViewProgressBar", "CommonPage")
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Progress = 0,
                Margin = new Thickness(0, 0)
            };

            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = pageId;
            ThemeHelper.ApplyTheme(contentContainer);

            TitleLabel = new CustomLabel("Feedback_TopTitle", pageId)
            {
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            _layout = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
            };

            scrollView = new ScrollView()
            {
                Orientation = ScrollOrientation.Horizontal,
                
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            scrollView.Content = _layout;

            contentContainer.Children.Add(scrollView);

            AbsoluteLayout allLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentContainer.Children.Add(allLayout);

            // ClearAllCookies runs before any Source is assigned, so the first page loads after
            // the clear.
            webView = new MyHybridWebView { HeightRequest = 1000, WidthRequest = 1000 };
            webView.ClearAllCookies();
            webView.Navigated += async (object sender, WebNavigatedEventArgs e) => await webviewNavigated(e);
            webView.Navigating += webviewNavigatingAsync;

            // Kept invisible until the first load completes. webviewNavigated then fades it to
            // full opacity.
            webView.Opacity = 0;

            // With AbsoluteLayoutFlags.All, width and height 1 mean the full layout size. A
            // proportional position of 1 on a full-size child resolves to offset 0, so the view
            // fills allLayout.
            allLayout.Children.Add(webView, new Rectangle(
                    1,
                    1,
                    1,
                    1), AbsoluteLayoutFlags.All);

            loadingCircle = new ActivityIndicator
            {
                Color = Color.Gray,
                Margin = new Thickness(0, 0, 0, 0),
                IsRunning = true
            };

            // Proportional position 0.5, 0.5 centres the 50 by 50 spinner over the web view.
            allLayout.Children.Add(loadingCircle, new Rectangle(0.5, (0.5), 50, 50), AbsoluteLayoutFlags.PositionProportional);

            // Only the width is proportional. The bar spans the full width at the top and is 5
            // units tall.
            allLayout.Children.Add(loadingProgressBar, 
                    new Rectangle(
                        0, 
                        0, 
                        1, 
                        5), 
                    AbsoluteLayoutFlags.WidthProportional);
        }

        void ButtonClicked_TapInFrontOfCashierToUse(object sender, EventArgs e)
        {
            Button btnView = (Button)sender;
            Button currentBtn = listBtn[focusIdx];
            // Tapping the already focused button does nothing, so the page is not reloaded.
            if (btnView.ClassId == currentBtn.ClassId)
            {
                return;
            }

            btnView.TextColor = Color.White; 
            currentBtn.TextColor = Color.Gray;
            string viewIdx = btnView.ClassId;
            // The previous button is greyed before focusIdx moves. loadWeb then loads the newly
            // focused sub-menu target because no custom URL is passed.
            focusIdx = int.Parse(viewIdx);
            loadWeb();
        }

        void loadWeb(string customUrl = null)
        {
            // The first call creates the back arrow; later calls hide it until navigation shows it
            // again.
            BuildUI_BackButton();

            webView.Opacity = 0;
            loadingCircle.IsRunning = true;

            // Source priority: an explicit customUrl first, then the focused sub-menu's
            // TargetPageName, then the item's own str_url. The chosen value is stored in url for
            // the navigation checks.
            if (string.IsNullOrEmpty(customUrl))
            {
                if (subMenuItem != null && subMenuItem.Count != 0)
                {
                    url = subMenuItem[focusIdx].TargetPageName;
                    webView.Source = subMenuItem[focusIdx].TargetPageName;
                }
                else
                {
                    url = str_url;
                    webView.Source = str_url;
                }
            }
            else
            {
                url = customUrl;
                webView.Source = customUrl;
            }

            MenuItem.CustomURL = null; //remove custom URL.
        }

        void ShowBackBtnForWebView(bool isShow)
        {
            var mLoginIcon = new CustomLabel("BackBrowserIcon", "CommonPage");
            // The themed BackBrowserIcon label's visibility acts as a switch. When it is hidden,
            // the arrow stays hidden whatever isShow says.
            if (mLoginIcon.IsVisible)
            {
                imgBack.IsVisible = isShow;
            }
            else
            {
                imgBack.IsVisible = false;
            }
        }

        void BuildUI_BackButton()
        {
            // The image is added to the header only once. Repeat calls just hide it.
            if (imgBack != null)
            {
                ShowBackBtnForWebView(false);
                return;
            }

            imgBack = new CustomImage("Back_MenuButton", "CommonPage")
            {
                WidthRequest = 45,
                HeightRequest = 35,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 8, 0, 8),
                IsVisible = false,
            };

            TapGestureRecognizer backGesture = new TapGestureRecognizer();
            backGesture.Tapped += (s, e) =>
            {
                // Going back is guarded by CanGoBack, so a tap on the first page of history does
                // nothing.
                if (webView.CanGoBack)
                {
                    webView.GoBack();
                }
            };

            imgBack.GestureRecognizers.Add(backGesture);

            bool isShowDot = false;
            if (App.Instance.IsLoginSuccess)
            {
                isShowDot = new CustomLabel("BellIcon", "CommonPage").IsVisible;
            }
            else
            {
                isShowDot = new CustomLabel("LoginIcon", "CommonPage").IsVisible;
            }

            // When the bell (logged in) or login icon is visible, the arrow takes a right margin
            // of 40 so it sits beside that icon instead of over it.
            if (!isShowDot)
            {
                headerBarLayout.getLayout().Children.Add(imgBack,
                    new Rectangle(
                        1,
                        0.5,
                        AbsoluteLayout.AutoSize,
                        AbsoluteLayout.AutoSize),
                        AbsoluteLayoutFlags.PositionProportional);
            }
            else
            {
                imgBack.Margin = new Thickness(0, 8, 40, 8);
                headerBarLayout.getLayout().Children.Add(imgBack,
                   new Rectangle(
                       1,
                       0.5,
                       AbsoluteLayout.AutoSize,
                       AbsoluteLayout.AutoSize),
                       AbsoluteLayoutFlags.PositionProportional);
            }
        }

        async void webviewNavigatingAsync(object sender, WebNavigatingEventArgs e)
        {
            // After the first load, each navigation animates the progress bar to 90% over 200 ms
            // if the themed indicator is visible. webviewNavigated completes it. Because this
            // handler is async void, the back-button checks below run only after that animation
            // finishes.
            if (!isFirstLoad)
            {
                var indicator = new CustomBoxView("WebViewProgressBar", "CommonPage");
                if (indicator.IsVisible)
                {
                    loadingProgressBar.IsVisible = true;
                    await loadingProgressBar.ProgressTo(0.9, 200, Easing.SpringIn);
                }

            }
            // Returning exactly to the main page URL (case-sensitive) marks the next completed
            // load as a first load again. That hides the back arrow below and makes
            // webviewNavigated re-record url.
            if (e.Url == url)
            {
                isFirstLoad = true;
            }
            // Leaving the main page (case-insensitive compare) shows the arrow unless the menu
            // item hides it for that URL. On the main page, the arrow depends only on whether
            // history exists.
            if (e.Url.ToLower() != url.ToLower() && !isFirstLoad)
            {
                if (menuItem.IsHiddenBackButtonInWebViewPage(e.Url))
                {
                    ShowBackBtnForWebView(false);
                }
                else
                {
                    ShowBackBtnForWebView(true);
                }
            }
            else if (webView.CanGoBack)
            {
                ShowBackBtnForWebView(true);
            }
            else
            {
                ShowBackBtnForWebView(false);
            }
        }

        async Task webviewNavigated(WebNavigatedEventArgs e)
        {
            // On a first load the spinner stops and the view fades in over 500 ms. url is replaced
            // by the URL actually reached, for example after a redirect, so later comparisons use
            // it.
            if (isFirstLoad)
            {
                loadingCircle.IsRunning = false;
                await webView.FadeTo(1, 500);
                isFirstLoad = false;
                url = e.Url; //assign main page url.
            }
            else
            {
                var indicator = new CustomBoxView("WebViewProgressBar", "CommonPage");
                if (indicator.IsVisible)
                {
                    // Finishes the bar to 100% in 150 ms, then hides it and resets progress to 0
                    // for the next navigation.
                    await loadingProgressBar.ProgressTo(1, 150, Easing.SpringIn);
                    loadingProgressBar.IsVisible = false;
                    loadingProgressBar.Progress = 0;
                }
            }
        }

        protected override void OnAppearing()
        {
            MyAnalyticsManager.TrackingCustomPage(pageId, menuName);
        }

        public override IBrandsPageView GetMvvmView()
        {
            return this;
        }

        #region IBrandPageView Implementation
        public void ReloadData()
        {
            throw new NotImplementedException();
        }

        public Task ShowDetailPageAsync(string brandCode, string brandName)
        {
            throw new NotImplementedException();
        }
        #endregion

        protected override bool OnBackButtonPressed()
        {
            // While the side menu is not shown, hardware back navigates the web view back and
            // always consumes the event, even when there is no history.
            if (!headerBarLayout.IsShowMenu)
            {
                if (webView != null)
                {
                    webView.GoBack();
                }

                return true;
            }

            // From here on the menu is shown. Home pages return false so the system handles back;
            // any other page sends the user to the home page that matches their login state.
            if (App.Instance.AppSettings.IsUserLoggedIn())
            {
                if (MenuItem.IsMemberHomePage)
                {
                    //this is a login user homepage , so shouldn't back to last page , double click or exit from here .
                    return false;
                }

                App.Instance.ShowLoggedInHomePage();
            }
            else
            {
                if (MenuItem.IsAnonymousHomePage)
                {
                    //this is a logout user homepage , so shouldn't back to last page , double click or exit from here .
                    return false;
                }

                // The logged-out home page is shown through the main thread dispatcher, and the
                // method returns true without waiting for it.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await App.Instance.ShowHomeLoggedOutAsync();
                });
            }

            return true;
        }
    }
}
