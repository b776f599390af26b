/*
 * Shows a themed splash screen while the app fetches its startup configuration, and starts
 * background loading once the splash is left. On appearing it builds the splash layout. Unless
 * told to skip loading, it first fetches a URL override so that later requests use the right base
 * address. It then runs the settings, mobile config and pre-sign-in requests in parallel. On
 * disappearing it marks the app as in use, loads menu items, member info and tracking settings
 * together, and then calls the tracking close and start events. PreloadResource fills the image
 * cache by loading configured images into invisible views inside loadingLayout.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.JsonModels;
using Wallet.Models.Network;
using Wallet.Models.Network.Responses;
using Wallet.Utils;
using Xamarin.Forms;
using System.Linq;
using Wallet.Models.Settings;
using Xamarin.CustomControls;
namespace Wallet.Views.Pages
{
    /// <summary>
    /// Welcome Page
    /// </summary>
    public class StartupPage : ContentPage
    {
        /// <summary>
        /// Holds the splash background and also hosts the invisible images used for preloading, so
        /// BuildUI must have run before LoadImage or PreloadResource.
        /// </summary>
        AbsoluteLayout loadingLayout;
        /// <summary>
        /// Outer layout that becomes the page content for most package ids; loadingLayout fills it
        /// completely.
        /// </summary>
        AbsoluteLayout loadingContainer;
        /// <summary>
        /// When true, OnAppearing builds the splash but makes no network calls.
        /// </summary>
        private readonly bool _ignoreLoadData;

        public StartupPage(bool ignoreLoadData = false)
        {
            _ignoreLoadData = ignoreLoadData;
            ThemeManager.GetInstance().ResetBorderRadiusInput();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so new layouts are built and replace the previous content
            // each time.
            BuildUI();

            if (!_ignoreLoadData)
            {
                // Awaited on its own and first, because it can replace BASE_URL and the request
                // timeout that the following calls use.
                await GetAndSetOverwrittenMobileUrlConfig();
                // The three requests run concurrently, and this waits until all of them finish.
                await Task.WhenAll(
                        App.Instance.GetSettingAsync(),
                        LoadMobileConfigAsync(),
                        LoadPreSignResponse());
            }
        }
        public async Task LoadPreSignResponse()
        {
            try
            {
                // Any exception from the call is discarded, and App.Instance.PreSignResponse keeps
                // its previous value.
                PreSignResponse preSignResponse = await WalletService.PreSignIn();
                App.Instance.PreSignResponse = preSignResponse;
            }
            catch (Exception)
            {
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Set synchronously, before the background work below is queued.
            App.Instance.IsInApp = true;
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Menu items, member info and transaction settings load in parallel; the two
                // tracking calls run only after all three complete.
                await Task.WhenAll( 
                    App.Instance.LoadMenuItems(), 
                    PreloadUserInfoAsync(),
                    TrackingManager.GetInstance().GetMobileTransactionSettingAsync());

                TrackingManager.GetInstance().Close_App();
                TrackingManager.GetInstance().Start_App();
            });

            // Runs at once, without waiting for the queued loads.
            App.Instance.GetNumberUnreadMsgAndUpdateUI();
        }

        /**
         * This function need be called before any API has been called
         */
        async private Task GetAndSetOverwrittenMobileUrlConfig()
        {
            // Every exception is caught, so on any failure BASE_URL and RequestTimeOut keep their
            // defaults.
            try
            {
                // A missing or empty Url leaves the default BASE_URL in place.
                var urlConfig = await WalletService2.GetUrlConfig();
                if (!string.IsNullOrEmpty(urlConfig?.Url))
                {
                    App.Instance.ConfigModel.BASE_URL = urlConfig.Url;
                }
                // Only a positive timeout replaces the configured one; zero or a negative value
                // keeps the default.
                if (urlConfig.RequestTimeOut > 0)
                {
                    App.Instance.ConfigModel.RequestTimeOut = urlConfig.RequestTimeOut;
                }
            }
            catch (HttpRequestException)
            {
                //if no has connection, always use default config
            }
            catch (Exception)
            {}
        }


        async Task PreloadUserInfoAsync()
        {
            try
            {
                // Returns early when member info is already held, so repeated calls send no
                // request.
                if (App.Instance.MemberInfo != null)
                {
                    return;
                }
                // A non-null result stores its member number in the app settings and caches the
                // whole response in memory under the key "UserInfo", which PreloadResource checks
                // with DataCachedWithKey.
                var memberInfo = await WalletService.GetMemberInfoAutoLogin();
                if (memberInfo != null)
                {
                    App.Instance.AppSettings.UpdateOldProfileAutoLogin(memberInfo.MembershipSummary.MemberNo);
                    "UserInfo".CacheToMemWithKey(memberInfo);
                }
            }
            catch (HttpRequestException)
            {
            }
            catch (Exception e)
            {
                // Failures other than network errors are reported with their message and stack
                // trace; network errors are silently ignored.
                App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                App.Instance.SendExceptionReport();
            }
        }

        async Task LoadImage(string url)
        {
            // The image is invisible; placing it in loadingLayout gives it a 100x100 size while
            // its source loads.
            var cachedImage = new CachedImage
            {
                Opacity = 0,
            };
            loadingLayout.Children.Add(cachedImage, new Rectangle(0, 0, 100, 100));
            cachedImage.Source = url;
            cachedImage.LoadingPriority = FFImageLoading.Work.LoadingPriority.Highest;
            // Awaiting the JPEG encode, at quality 90 with 0 for both sizes, waits until the image
            // has loaded; the returned data is discarded.
            await cachedImage.GetImageAsJpgAsync(90, 0, 0);
        }

        public async Task PreloadResource()
        {
            // The ?. with Count > 0 is false for a null list, so a missing list is skipped.
            if (App.Instance.appConfig.ListPreLoadIntroductionInfos?.Count > 0)
            {
                foreach (var item in App.Instance.appConfig.ListPreLoadIntroductionInfos)
                {
                    // Images load one at a time in list order, each awaited before the next
                    // starts.
                    await LoadImage(item.ContentURL);
                }
            }

            if (App.Instance.appConfig.ListPreLoadResInfos?.Count > 0)
            {
                foreach (var item in App.Instance.appConfig.ListPreLoadResInfos)
                {
                    var preloadRes = new CachedImage()
                    {
                        Opacity = 0
                    };
                    loadingLayout.Children.Add(preloadRes, new Rectangle(0, 0, 100, 100));
                    // Only the first image of each entry is preloaded; an entry without images
                    // still gets a view with no source, and that view is still awaited.
                    if (item.ListImages?.Any() == true)
                        preloadRes.Source = item.ListImages[0].ImageUrl;
                    preloadRes.LoadingPriority = FFImageLoading.Work.LoadingPriority.Highest;
                    await preloadRes.GetImageAsJpgAsync(90, 0, 0);
                }
            }

            if (App.Instance.BrandsItems?.Count > 0)
            {
                for (int i = 0; i < App.Instance.BrandsItems.Count; i++)
                {
                    BrandInfo brand = App.Instance.BrandsItems[i];
                    var preloadBrandImage = new CachedImage()
                    {
                        Opacity = 0
                    };
                    loadingLayout.Children.Add(preloadBrandImage, new Rectangle(0, 0, 100, 100));
                    preloadBrandImage.Source = brand.LogoImageUrl;
                    preloadBrandImage.LoadingPriority = FFImageLoading.Work.LoadingPriority.Highest;
                    // Brand logos are awaited as PNG rather than JPEG.
                    await preloadBrandImage.GetImageAsPngAsync();
                }
            }

            // Membership card images come from the stored mobile settings.
            var listCards = App.Instance.AppSettings.MobileSettings.MembershipResources;

            if (listCards != null && listCards.Count > 0)
            {
                for (int i = 0; i < listCards.Count; i++)
                {
                    MembershipResource cardItem = listCards[i];
                    var preloadItemCard = new CachedImage()
                    {
                        Opacity = 0
                    };
                    loadingLayout.Children.Add(preloadItemCard, new Rectangle(0, 0, 100, 100));
                    preloadItemCard.Source = cardItem.MembershipImageURL;
                    preloadItemCard.LoadingPriority = FFImageLoading.Work.LoadingPriority.Highest;
                    await preloadItemCard.GetImageAsJpgAsync(90, 0, 0);
                }
            }

            // Member info is preloaded only for a logged-in user whose info is not already cached
            // under "UserInfo".
            if (AppSettings.Instance.IsUserLoggedIn() && !"UserInfo".DataCachedWithKey())
            {
                // When the account menu is the home page, PreloadResource waits for the member
                // info before it returns.
                if (App.Instance.isMenuAccountIsHomePage())
                {
                    await PreloadUserInfoAsync();
                }
                else
                {
                    // Otherwise the load starts 800 ms later on a worker task and is not awaited;
                    // returning false makes the timer fire only once.
                    Device.StartTimer(TimeSpan.FromMilliseconds(800), () =>
                    {
                        Task.Factory.StartNew(async () =>
                        {
                            await PreloadUserInfoAsync();
                        });
                        return false;
                    });
                }
            }
        }

        async Task LoadMobileConfigAsync(string languageCode = "en-US")
        {
            // Only network errors are caught here; any other exception reaches the Task.WhenAll
            // awaited in OnAppearing.
            try
            {
                // A null or empty theme requests the default mobile config by passing null.
                if (string.IsNullOrEmpty(App.Instance.CurrentTheme))
                {
                    await App.Instance.GetMobileConfigAsync(null);

                }
                else
                {
                    await App.Instance.GetMobileConfigAsync(App.Instance.CurrentTheme);
                }
            }
            catch (HttpRequestException)
            {
                //no connection, always use offline mobile config
            }
        }

        public void BuildUI()
        {
            loadingContainer = new AbsoluteLayout();
            // Must follow the creation of loadingContainer, since BuildLoadingLayout adds
            // loadingLayout to it.
            BuildLoadingLayout();
            // Main Layout

            var packageName = Hardware.GetPackageName();
            // When the installed package id is one of these two, Content is not replaced here, so
            // it stays as BuildLoadingLayout set it when its chosen id matched those same two.
            if(!packageName.Equals("com.velridex.dalvilixsg.uat") 
               && !packageName.Equals("com.velridex.dalvilix"))
            {
                Content = loadingContainer;
            }

        }

        void BuildLoadingLayout()
        {
            // Starts from the installed package id; a recognized theme name replaces it below, so
            // the splash colours and images follow the theme.
            var _bundleId = Hardware.GetPackageName(); 

            var currentTheme = App.Instance.CurrentTheme;
            // Theme names are matched case-sensitively with Equals; an unrecognized theme keeps
            // the package id.
            if (currentTheme != null)
            {
                if (currentTheme.Equals("CYLEBEX"))
                {
                    _bundleId = "com.velridex.cylebex.uat";
                }
                else if (currentTheme.Equals("Retail"))
                {
                    _bundleId = "com.velridex.dev2";
                }
                else if (currentTheme.Equals("ALTEMEX"))
                {
                    _bundleId = "com.velridex.altemex.uat";
                }
                else if(currentTheme.Equals("Lorretia"))
                {
                    _bundleId = "com.velridex.lorretia.uat";
                }
                else if (currentTheme.Equals("dalviLix"))
                {
                    _bundleId = "com.velridex.dalvilixsg.uat";
                }
                else if (currentTheme.Equals("Triple"))
                {
                    _bundleId = "com.velridex.zendevan";
                }
                else if (currentTheme.Equals("IXLATRO"))
                {
                    _bundleId = "com.velridex.ixlatro.uat";
                }
                else if (currentTheme.Equals("TAP"))
                {
                    _bundleId = "com.velridex.tap.uat";
                }

            }

            loadingLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Xamarin.Forms.Color.FromHex(ThemeHelper.GetBackgroundColorForSplashScene(_bundleId))
            };
            // AbsoluteLayoutFlags.All with 0, 0, 1, 1 makes loadingLayout fill loadingContainer.
            loadingContainer.Children.Add(loadingLayout, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);


            var logo = new Image
            {
                Source = ThemeHelper.ImageResourceForImageNameWithPackage(_bundleId, "splashscreen.png"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            //LoadingText Color
            var hexColorCode = ThemeHelper.GetLoadingTextColorForSplashScene(_bundleId);

            var indicatorColor = hexColorCode;
            // Both cylebex ids always get a white spinner, whatever the text colour.
            if (_bundleId.Equals("com.velridex.cylebex.buddy") || _bundleId.Equals("com.velridex.cylebex.uat"))
            {
                indicatorColor = Color.White;
            }

            var activityIndicator = new ActivityIndicator
            {
                Color = indicatorColor,
                Margin = new Thickness(0, 100, 0, 20),
                IsRunning = true
            };

            var loadingQoqNetworkConnecting = new Label
            {
                Text = "Loading... ",
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                TextColor = hexColorCode
            };

            // For these ids the spinner and text are hidden, leaving only the logo visible.
            if (_bundleId.Equals("com.velridex.altemex.uat") || _bundleId.Equals("com.velridex.altemex")
                || _bundleId.Equals("com.velridex.dalvilixsg.uat") || _bundleId.Equals("com.velridex.dalvilix")
                || _bundleId.Equals("com.velridex.lorretia.uat") || _bundleId.Equals("com.velridex.lorretia")
                || _bundleId.Equals("com.velridex.ixlatro.uat") || _bundleId.Equals("com.velridex.ixlatro"))
            {
                activityIndicator.IsVisible = false;
                loadingQoqNetworkConnecting.IsVisible = false;
            }

            var imgLayout = new StackLayout()
            {
                Children = { logo, activityIndicator, loadingQoqNetworkConnecting },
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0
            };
            // Placement depends on the id. The first pair sizes the logo stack proportionally in
            // both directions, 55% wide by 35% high, centered. Most other branches set only the
            // width as a fraction and auto-size the height; on a 400-wide layout, 0.4 gives a
            // 160-wide stack.
            if (_bundleId.Equals("com.velridex.cylebex.buddy") || _bundleId.Equals("com.velridex.cylebex.uat"))
            {
                loadingLayout.Children.Add(imgLayout, new Rectangle(0.5, 0.5, 0.55, 0.35), AbsoluteLayoutFlags.All);
            }
            else if (_bundleId.Equals("com.velridex.altemex.uat") || _bundleId.Equals("com.velridex.altemex"))
            {
                loadingLayout.Children.Add(imgLayout, new Rectangle(0.5, 0.5, 0.4, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            }
            else if (_bundleId.Equals("com.velridex.ixlatro.uat") || _bundleId.Equals("com.velridex.ixlatro"))
            {
                loadingLayout.Children.Add(imgLayout, new Rectangle(0.5, 0.5, 0.6, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            }
            else if (_bundleId.Equals("com.velridex.lorretia.uat") || _bundleId.Equals("com.velridex.lorretia"))
            {
                loadingLayout.Children.Add(imgLayout, new Rectangle(0.5, 0.5, 0.55, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            }
            else if (_bundleId.Equals("com.velridex.dalvilixsg.uat") || _bundleId.Equals("com.velridex.dalvilix"))
            {
                // This branch removes the spinner and text from the stack and makes the stack
                // itself the page content, bypassing loadingLayout.
                imgLayout.Children.Remove(activityIndicator);
                imgLayout.Children.Remove(loadingQoqNetworkConnecting);
                logo.HorizontalOptions = LayoutOptions.Fill;
                logo.VerticalOptions = LayoutOptions.Fill;
                logo.Aspect = Aspect.AspectFit;
                logo.BackgroundColor = Color.Transparent;
                logo.HeightRequest = 200;
                imgLayout.BackgroundColor = Color.Transparent;
                imgLayout.HorizontalOptions = LayoutOptions.Fill;
                imgLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
                BackgroundColor = Xamarin.Forms.Color.FromHex(ThemeHelper.GetBackgroundColorForSplashScene(_bundleId));

                // Horizontal padding keeps the logo at 74% of the stack width: for a 400-wide
                // stack, (1 - 0.74) / 2 * 400 = 52 on each side, leaving 296.
                imgLayout.SizeChanged += (s,e) =>
                {
                    float percent = 0.74f;
                    var padding = imgLayout.Width * (1-percent)/2;
                    imgLayout.Padding = new Thickness(padding,0);
                };

                // BuildUI runs after this method and puts loadingContainer back as Content unless
                // the installed package id is one of this branch's two ids.
                Content = imgLayout;
            }
            else if (_bundleId.Equals("com.velridex.tap.uat") || _bundleId.Equals("com.velridex.calverio"))
            {
                // Same placement as the default branch below.
                loadingLayout.Children.Add(imgLayout, new Rectangle(0.5, 0.5, 0.8, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            }
            else
            {
                loadingLayout.Children.Add(imgLayout, new Rectangle(0.5, 0.5, 0.8, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            }

            // Any stored exception report returned by App.Instance.GetData becomes the current
            // report and is sent while the splash is built.
            ExceptionReportModel data = App.Instance.GetData();
            if (data != null)
            {
                App.Instance.ExceptionReportModel = data;

                App.Instance.SendExceptionReport();
            }
        }
    }
}
