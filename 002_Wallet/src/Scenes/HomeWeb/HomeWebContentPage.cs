/*
 * Builds a home page with a horizontal strip of submenu buttons above an area that shows either
 * scrollable home tiles or a hidden web view with a loading spinner. The page also defines two
 * tappable carousel card frames that report the bound CarouselImage through a callback.
 * BuildContentContainer creates the containers, and the menu-item constructor then fills the strip
 * with one button per submenu entry. focusIdx holds the selected button's index, and
 * TopMenuActionAsync acts on it. The action shows the home tiles for index 0, or opens the entry's
 * target in the external browser or in a pushed WebViewPage. The same action also runs when
 * HomeWebActionsHandler raises TopMenuAction, which the page handles only between OnAppearing and
 * OnDisappearing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using PanCardView;
using PanCardView.Controls;
using Wallet.ActionsHandler;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Base;
using Wallet.Models.Network.Responses;
using Wallet.Utils;
using Wallet.ViewModels;
using Wallet.Views;
using Wallet.Views.Custom;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Color = Xamarin.Forms.Color;
using Device = Xamarin.Forms.Device;
using MenuItem = Wallet.Models.MenuItem;
using WebView = Xamarin.Forms.WebView;

namespace Wallet.Scenes.HomeWeb
{
    public class HomeWebContentPage : HeaderBasePage<IBrandsPageView, BrandsPageViewModel>, IBrandsPageView
    {
        bool isFirstLoad = true;
        PanCardView.Controls.ParentScrollView tileScrollView;        
		bool didBuildUI;
        public Wallet.Views.Custom.CustomLabel TitleLabel;

        CustomWebView.MyHybridWebView webView;
        ActivityIndicator loadingCircle;

        CustomStackLayout scrollContentLayout;
        protected override string pageId => "HomeWebContentPage";
        double viewWidth = 480;
        Views.CustomLayout.CustomScrollView scrollView;
        int focusIdx;
        IList<CustomButton> listBtn = new List<CustomButton>();

        IList<MenuItem> subMenuItems;
        bool isTapped;
        StackLayout _layout;
        AbsoluteLayout newLayout;

        public HomeWebContentPage()
        {
            // At this point scrollView is still null, because BuildContentContainer is what
            // assigns it, so the check keeps this constructor from throwing.
            if(scrollView != null)
            scrollView.IsVisible = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the subscription in OnAppearing, so a hidden page does not react to
            // TopMenuAction.
            HomeWebActionsHandler.getInstance().TopMenuAction -= OnTopMenuAction;
        }

        /// <summary>
        /// Bridges the parameterless TopMenuAction event to the asynchronous action for whichever
        /// button is currently focused.
        /// </summary>
        async void OnTopMenuAction()
        {
            await TopMenuActionAsync();
        }

        /// <summary>
        /// TitleLabel, _layout, scrollView and listBtn are all used here, so BuildContentContainer
        /// must already have run; otherwise the body throws NullReferenceException.
        /// </summary>
        public HomeWebContentPage(MenuItem menuItem) : base(menuItem)
        {

            if (isFirstLoad)
            {
                subMenuItems = menuItem.SubMenus;
                TitleLabel.Text = menuItem.Title;
                if (subMenuItems != null)
                {
                    // Each entry adds one box to _layout and one button to listBtn, in the same
                    // order. Index i therefore names the same entry in subMenuItems,
                    // _layout.Children and listBtn, and onTopMenuFocus and TopMenuActionAsync rely
                    // on that.
                    for (int i = 0; i < subMenuItems.Count; i++)
                    {
                        var item = subMenuItems[i];
                        var boxLayout = new StackLayout()
                        {
                            Orientation = StackOrientation.Horizontal,
                            Spacing = 0,
                            BackgroundColor = Color.Transparent,
                            Padding = new Thickness(0, 0),
                        };

                        if (!String.IsNullOrEmpty(item.IconName))
                        {
                            var icon = new Image()
                            {
                                Margin = new Thickness(5, 5, 0, 5)
                            };
                            // An icon name beginning with "http" is loaded from that URI; any
                            // other name is resolved as a theme image resource.
                            if (item.IconName.StartsWith("http"))
                            {
                                icon.Source = ImageSource.FromUri(new Uri(item.IconName));
                            }
                            else
                                icon.Source = ThemeHelper.ImageResourceForImageName(item.IconName);

                            boxLayout.Children.Add(icon);
                        }
                        // This themed label is never displayed; it only supplies the selected and
                        // deselected text colours for the buttons.
                        var label = new Wallet.Views.Custom.CustomLabel("SubmenuLabel", pageId);
                        // ClassId stores the index as a string, which SetHighlightTopMenu parses
                        // back into focusIdx; for example, the third button gets "2". The first
                        // button starts with the selected colour, to match focusIdx's initial
                        // value of 0.
                        var btn = new Wallet.Views.Custom.CustomButton()
                        {
                            ClassId = i + "",
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Start,
                            Text = item.Title,
                            BackgroundColor = Color.Transparent,
                            FontSize = 16,
                            TextColor = (i == 0 ? label.TextColor : label.DeselectedTextColor),
                            ControlId = item.Id
                        };
                        boxLayout.Children.Add(btn);
                        btn.Clicked += async (s, e) =>
                        {
							// The click is passed through TapManager's AllowOneAsync, so the
							// highlight and the navigation run inside that gate rather than
							// directly in the event.
							await TapManager.GetInstance().AllowOneAsync(async () =>
							{
								await ButtonClicked_Handler(s, e);
							});
                        };
                        _layout.Children.Add(boxLayout);

                        listBtn.Add(btn);
                    }

                    // With an empty submenu list, the whole horizontal strip is hidden.
                    if (subMenuItems.Count == 0)
                        scrollView.IsVisible = false;
                }
            }
        }

        protected override bool ShouldShowMenuButton()
        {
            return true;
        }

        /// <summary>
        /// Creates the scrollable tile area inside newLayout, wrapped in a StackLayout. It ends by
        /// calling ShowHomeContent(false), so the web view and spinner are visible until the
        /// SizeChanged handler adds the tiles.
        /// </summary>
        void BuildCarouselView()
        {
            if (tileScrollView != null)
            { // Refresh
                newLayout.Children.Remove(tileScrollView);
                tileScrollView = null;
            }

            // The background comes from the themed text of the "ScrollContentLayout" label when
            // that text is set, and falls back to white otherwise.
            var bgColor = "#ffffff";
            var backgroundSetting = new CustomLabel("ScrollContentLayout", pageId);
            if (backgroundSetting.Text != null)
            {
                bgColor = backgroundSetting.Text;
            }
            scrollContentLayout = new CustomStackLayout("ScrollContentLayout", pageId)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                BackgroundColor = Color.FromHex(bgColor)
            };

            tileScrollView = new ParentScrollView()
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Always
            };

            tileScrollView.Content = scrollContentLayout;

            var layout = new StackLayout();
            layout.Children.Add(tileScrollView);
            // Setup layout
            newLayout.Children.Add(layout,
                                new Rectangle(0, 0, 1, 1),
                                AbsoluteLayoutFlags.SizeProportional);
            // This needs webView and loadingCircle to exist already, which is why
            // BuildContentContainer calls this method last.
            ShowHomeContent(false);
        }

        /// <summary>
        /// Called from DynamicHomeView with a section's link. It highlights the first button whose
        /// ControlId matches SectionLinkTopMenu and scrolls the strip to that button's box X. If
        /// nothing matches, nothing changes.
        /// </summary>
        async Task onTopMenuFocus(PreLoadResourcesInfo info)
        {
            for (int i = 0; i < listBtn.Count; i++)
            {
                if (listBtn[i].ControlId.Equals(info.SectionLinkTopMenu))
                {
                    SetHighlightTopMenu(listBtn[i]);
                    await scrollView.ScrollToAsync(_layout.Children[i].X, 0, true);
                    break;
                }
            }
        }

        protected override void BuildContentContainer()
        {
            base.BuildContentContainer();
            // The tiles can only be built once a real width is known. The handler fires on every
            // resize, but didBuildUI limits the DynamicHomeView to one build, and that build
            // happens only when the app config returns sections.
            SizeChanged += (sender, e) =>
            {
                viewWidth = Width;
                if (viewWidth > 0)
                {
                    if (!didBuildUI && App.Instance.appConfig.GetListSections() != null)
                    {
                        // The three callbacks send tracking codes to TrackingManager, show load
                        // errors on this page, and forward top-menu links to onTopMenuFocus.
                        var featuredContentView = new DynamicHomeView(viewWidth, (code) =>
                        {
                            TrackingManager.GetInstance().Tracking(code);
                        }, (err) => { DisplayLoadError(err); }, async (info) =>
                         {
                             await onTopMenuFocus(info);
                         });
                        featuredContentView.UpdateCarouselView(App.Instance.appConfig.GetListSections());
                        scrollContentLayout.Children.Add(featuredContentView);
                        // Swaps the placeholder web view and spinner for the newly filled tile
                        // area.
                        ShowHomeContent(true);
                        didBuildUI = true;
                    }
                }
            };

            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = pageId;
            ThemeHelper.ApplyTheme(contentContainer);
            TitleLabel = new Wallet.Views.Custom.CustomLabel("HeaderBar_Title", pageId)
            {
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            // Holds the submenu boxes. Their order must match listBtn, because onTopMenuFocus
            // reads Children[i].X.
            _layout = new StackLayout()
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal
            };

            scrollView = new Views.CustomLayout.CustomScrollView("SubmenuBackground", pageId)
            {
                Orientation = ScrollOrientation.Horizontal,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = _layout
            };
            // The strip goes into contentContainer before newLayout, so it sits above the content
            // area.
            contentContainer.Children.Add(scrollView);

            newLayout = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            contentContainer.Children.Add(newLayout);

            // The web view starts invisible with opacity 0 and all cookies cleared;
            // webviewNavigated fades it in. The Android setting lets it load mixed HTTP and HTTPS
            // content.
            webView = new CustomWebView.MyHybridWebView()
            {
                WidthRequest = 1000,
                HeightRequest = 1000,
                IsVisible = false
            };
            webView.ClearAllCookies();
            webView.Navigated += webviewNavigated;
            webView.Navigating += webviewNavigating;
            webView.Opacity = 0;
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WebView.SetMixedContentMode(webView.On<Xamarin.Forms.PlatformConfiguration.Android>(), MixedContentHandling.AlwaysAllow);
            // With proportional size 1×1, a position of 1 resolves to x = (W − W)·1 = 0, so the
            // web view fills newLayout.
            newLayout.Children.Add(webView, new Rectangle(1, 1, 1, 1), AbsoluteLayoutFlags.All);

            loadingCircle = new ActivityIndicator
            {
                Color = Color.Gray,
                Margin = new Thickness(0, 0, 0, 0),
                IsRunning = false,
                IsVisible = false
            };
            // The spinner is 50×50 units, and its proportional position of 0.5 centres it in
            // newLayout.
            newLayout.Children.Add(loadingCircle, new Rectangle(0.5, 0.5, 50, 50), AbsoluteLayoutFlags.PositionProportional);

            BuildCarouselView();
        }
       
        /// <summary>
        /// listBtn must not be empty, because this reads listBtn[focusIdx]. The previously focused
        /// button takes the deselected colour before focusIdx moves to the tapped button's index,
        /// so only one button is ever highlighted.
        /// </summary>
        void SetHighlightTopMenu(CustomButton btn)
        {
            Wallet.Views.Custom.CustomLabel label = new Wallet.Views.Custom.CustomLabel("SubmenuLabel", pageId);
            listBtn[focusIdx].TextColor = label.DeselectedTextColor;
            btn.TextColor = label.TextColor;
            String classId = btn.ClassId;
            focusIdx = int.Parse(classId);

            MyAnalyticsManager.TrackingTopMenuInHomeWebContentPage(btn.Text);
        }

        /// <summary>
        /// Index 0 always means the home tiles and never reads subMenuItems[0]. Any other index
        /// does nothing if its target is empty, opens the system browser when OpenInBrowser is set,
        /// and otherwise pushes an in-app page.
        /// </summary>
        async Task TopMenuActionAsync()
        {
            if (focusIdx == 0)
            {
                ShowHomeContent();
            }
            else
            {
                if (string.IsNullOrEmpty(subMenuItems[focusIdx].TargetPageName)) return;
                if (subMenuItems[focusIdx].OpenInBrowser)
                {
                    await Browser.OpenAsync(subMenuItems[focusIdx].TargetPageName, BrowserLaunchMode.External);
                }
                else
                    await loadWeb();
            }
        }

        /// <summary>
        /// The tracking call comes first, and the highlight happens before the action so that
        /// TopMenuActionAsync reads the new focusIdx.
        /// </summary>
        async Task ButtonClicked_Handler(object sender, EventArgs e)
        {
            TrackingManager.GetInstance().Access_FeaturedPage_TopMenu();
            CustomButton btn = (CustomButton)sender;
            SetHighlightTopMenu(btn);
            await TopMenuActionAsync();
        }
               
        /// <summary>
        /// true shows the tiles and hides the web view and spinner; false does the reverse.
        /// </summary>
        void ShowHomeContent(bool option = true)
        {
            tileScrollView.IsVisible = option;
            webView.IsVisible = !option;
            loadingCircle.IsVisible = !option;
        }

        async Task loadWeb()
        {
            // Opens the focused entry's TargetPageName in a new WebViewPage with the logo hidden.
            // IsShowMenu is set only after OpenPageAsync completes.
            var newPage = new WebViewPage(subMenuItems[focusIdx].TargetPageName, false);
            newPage.ShowLogo(false);
            await OpenPageAsync(newPage);
            newPage.IsShowMenu = false;
        }

        async Task loadWeb(string urlString)
        {
            // Does the same as the parameterless overload, but for an explicit URL instead of the
            // focused entry.
            var newPage = new WebViewPage(urlString, false);
            newPage.ShowLogo(false);
            await OpenPageAsync(newPage);
            newPage.IsShowMenu = false;
        }

        void webviewNavigating(object sender, WebNavigatingEventArgs e)
        {
        }

        /// <summary>
        /// Fades the web view to full opacity over 200 ms, then stops and hides the spinner.
        /// </summary>
        async void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            await webView.FadeTo(1, 200);
            loadingCircle.IsRunning = false;
            loadingCircle.IsVisible = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DependencyService.Get<IFileHelper>().SendEvent("Home Web Content Page");
            if (!WalletService.CheckNetworkConnectivity())
            {
                // The network error is shown from a one-shot 100 ms timer rather than inline in
                // OnAppearing; returning false stops the timer after its first tick.
                Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
                {
                    DisplayLoadError(Errors.NetworkIssue());
                    return false;
                });
            }
            var _handler = HomeWebActionsHandler.getInstance();
            // Removing the handler before adding it keeps repeated appearances from stacking
            // duplicate handlers. Removing a delegate that is not subscribed does nothing.
            _handler.TopMenuAction -= OnTopMenuAction;
            _handler.TopMenuAction += OnTopMenuAction;
        }

        public override IBrandsPageView GetMvvmView()
        {
            return this;
        }

        public void ReloadData()
        {
        }

        /// <summary>
        /// Returns an already completed task and performs no navigation.
        /// </summary>
        public Task ShowDetailPageAsync(string brandCode, string brandName)
        {
            return Task.FromResult(true);
        }
    }

    /// <summary>
    /// A rounded, clipped card that shows an image, a description label below it, and an optional
    /// tinted header overlay across the top. Tapping it passes the bound CarouselImage to
    /// TouchImageCallBack.
    /// </summary>
    public class CardItemView : Frame
    {
        CarouselImage item;
        public Action<CarouselImage> TouchImageCallBack;
        private Views.Custom.CustomLabel _lbHtml;
        private double lineHeightVal;
        private StackLayout headerLayout;
        private CustomLabel headerLb;
        PreLoadResourcesInfo _data;

        public CardItemView(int width, int height, int posShiftValue, int paddingItem,
                             int scaleX, int scaleY, double _lineHeightVal, PreLoadResourcesInfo data)
        {
            _data = data;
            // A negative line height falls back to 1.
            lineHeightVal = _lineHeightVal < 0 ? 1 : _lineHeightVal;
            var touchGesture = new TapGestureRecognizer();
            touchGesture.Tapped += (s, e) =>
            {
                TapManager.GetInstance().AllowOneShortDuration(() =>
                {
                    // TouchImageCallBack must be assigned before the first tap, because invoking a
                    // null delegate throws.
                    TouchImageCallBack.Invoke(item);
                });
            };

            GestureRecognizers.Add(touchGesture);

            // The right margin adds the shift to the padding; for example, padding 8 and shift 20
            // give a left margin of 8 and a right margin of 28.
            int valueH = posShiftValue + paddingItem;

            Margin = new Thickness(paddingItem, 0, valueH, 0);
            Padding = 0;

            VerticalOptions = LayoutOptions.Center;
            HorizontalOptions = LayoutOptions.Fill;

            HasShadow = false;
            IsClippedToBounds = true;
            CornerRadius = 5;
            BorderColor = Color.FromHex("#e6e6e6");
            HeightRequest = height;

            AbsoluteLayout absoluteLayout = new AbsoluteLayout();
            Content = absoluteLayout;

            StackLayout container = new StackLayout()
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start
            };

            absoluteLayout.Children.Add(container);

            // The height uses integer arithmetic. For example, width 320 with scaleX 16 and scaleY
            // 9 gives 320·9/16 = 180; a scaleX of 0 throws DivideByZeroException.
            var fixedHeight = width * scaleY / scaleX;

            CachedImage image = new CachedImage()
            {
                Aspect = Aspect.Fill,
                WidthRequest = width,
                HeightRequest = fixedHeight
            };
            image.SetBinding(CachedImage.SourceProperty, "ImageUrl");

            container.Children.Add(image);

            // image description
            _lbHtml = new Wallet.Views.Custom.CustomLabel("LineHeightLabel", "HomeWebContentPage")
            {
                Margin = new Thickness(8, 2, 8, 2),
                Text = "...",
                LineHeight = lineHeightVal
            };
            container.Children.Add(_lbHtml);

            var r = _data.SectionOverlayHeaderBGOpacity;
            var _origColor = Color.FromHex(_data.SectionOverlayHeaderBGColor);
            // The opacity setting is a percentage, so 60 becomes 0.6. That value replaces the
            // alpha of the configured header colour and keeps its RGB.
            var opacity = (double)r / 100;

            headerLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = new Color(_origColor.R, _origColor.G, _origColor.B, opacity),
                Padding = new Thickness(5, 5),
                IsVisible = _data.SectionShowHeaderOverlayImage
            };
            // The overlay is pinned to the top-left corner with full proportional width and
            // automatic height.
            absoluteLayout.Children.Add(headerLayout,
                new Rectangle(0, 0, 1, AbsoluteLayout.AutoSize),
                AbsoluteLayoutFlags.WidthProportional);

            headerLb = new CustomLabel("HeaderOverlay_Style1", "HomeWebContentPage");
            headerLb.SetBinding(Xamarin.Forms.Label.TextProperty, "Header");
            headerLayout.Children.Add(headerLb);
        }


        /// <summary>
        /// Casting a non-null binding context that is not a CarouselImage throws
        /// InvalidCastException. The label and header updates are deferred to a one-shot 10 ms
        /// timer.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext != null)
            {
                item = (CarouselImage)BindingContext;

                Device.StartTimer(TimeSpan.FromMilliseconds(10), () =>
                {
                    _lbHtml.Text = item.Description;
                    // When the section disables header overlays, the constructor already hid the
                    // header and it stays hidden. Otherwise an empty header hides it and a
                    // non-empty header shows its text.
                    if (_data.SectionShowHeaderOverlayImage)
                    {
                        if (string.IsNullOrEmpty(item.Header))
                        {
                            headerLayout.IsVisible = false;
                        }
                        else
                        {
                            headerLayout.IsVisible = true;
                            headerLb.Text = item.Header;
                        }
                    }

                    return false;
                });
            }
        }
    }

    /// <summary>
    /// A version of CardItemView whose image fills the whole card with AspectFill. It has no
    /// description label and a fixed width, and uses the "HeaderOverlay_Style2" style for its
    /// header overlay.
    /// </summary>
    public class CardItemView2 : Frame
    {
        PreLoadResourcesInfo _data;
        CarouselImage item;
        public Action<CarouselImage> TouchImageCallBack;
        private StackLayout headerLayout;
        private CustomLabel headerLb;
        bool isTapped;

        public CardItemView2(int width, int height, int posShiftValue, int paddingItem,
                             int scaleX, int scaleY, double _lineHeightVal, PreLoadResourcesInfo data)
        {
            _data = data;
            var touchGesture = new TapGestureRecognizer();
            touchGesture.Tapped += (s, e) =>
            {
                // handle the tap
                TapManager.GetInstance().AllowOneShortDuration(() =>
                {
                    TouchImageCallBack.Invoke(item);
                });
            };
            GestureRecognizers.Add(touchGesture);
            int valueH = posShiftValue + paddingItem;
            // The margin uses the same rule as CardItemView: padding on the left, and padding plus
            // the shift on the right.
            Margin = new Thickness(paddingItem, 0, valueH, 0);
            Padding = 0;
            VerticalOptions = LayoutOptions.Center;
            HorizontalOptions = LayoutOptions.Fill;
            HasShadow = false;
            IsClippedToBounds = true;
            CornerRadius = 5;
            BorderColor = Color.FromHex("#e6e6e6");

            HeightRequest = height;
            WidthRequest = width;

            AbsoluteLayout absoluteLayout = new AbsoluteLayout();
            Content = absoluteLayout;

            // The requested image height uses the same integer ratio as CardItemView. Once laid
            // out, though, the image fills the card through its proportional bounds.
            var fixedHeight = width * scaleY / scaleX;
            CachedImage image = new CachedImage()
            {
                Aspect = Aspect.AspectFill,
                WidthRequest = width,
                HeightRequest = fixedHeight
            };
            image.SetBinding(CachedImage.SourceProperty, "ImageUrl");

            absoluteLayout.Children.Add(image, new Rectangle(0, 0, 1, 1),
                                         AbsoluteLayoutFlags.All);


            // The opacity percentage becomes the alpha of the header colour; for example, 40
            // becomes 0.4.
            var r = data.SectionOverlayHeaderBGOpacity;
            var _origColor = Color.FromHex(data.SectionOverlayHeaderBGColor);
            var opacity = (double)r / 100;

            headerLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = new Color(_origColor.R, _origColor.G, _origColor.B, opacity),
                Padding = new Thickness(5, 5),
                IsVisible = data.SectionShowHeaderOverlayImage
            };
            absoluteLayout.Children.Add(headerLayout,
                new Rectangle(0, 0, 1, AbsoluteLayout.AutoSize),
                AbsoluteLayoutFlags.WidthProportional);

            headerLb = new CustomLabel("HeaderOverlay_Style2", "HomeWebContentPage");
            headerLb.SetBinding(Xamarin.Forms.Label.TextProperty, "Header");
            headerLayout.Children.Add(headerLb);
        }


        /// <summary>
        /// Only the header visibility and text are updated here, after a one-shot 10 ms delay, and
        /// under the same rules as CardItemView.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext != null)
            {
                item = (CarouselImage)BindingContext;
                Device.StartTimer(TimeSpan.FromMilliseconds(10), () =>
                {
                    if (_data.SectionShowHeaderOverlayImage)
                    {
                        if (string.IsNullOrEmpty(item.Header))
                        {
                            headerLayout.IsVisible = false;
                        }
                        else
                        {
                            headerLayout.IsVisible = true;
                            headerLb.Text = item.Header;
                        }
                    }

                    return false;

                });
            }
        }
    }

}
