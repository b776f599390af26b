/*
 * Builds the shared frame for wallet screens: a header bar at the top, a content container below
 * it that subclasses fill through BuildContentContainer, and an optional tab bar at the bottom.
 * BuildUI adds the header first. It then places the content either under the header, or under a
 * status-bar strip when the page's configuration hides the header, and adds the tab bar last. Each
 * constructor hooks SizeChanged so that CalculateContentHeight resizes the content whenever the
 * page size changes, taking off the header and tab bar heights. The current MenuItem, found
 * through App.Instance.SelectedMenuId, drives the menu button, the back behaviour and the tab bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wallet.Views.Custom;
using Wallet.Models;
using Xamarin.Forms;
using static Wallet.Models.MenuItem;
using Wallet.ViewModels;
using Wallet.Utils;
using MenuItem = Wallet.Models.MenuItem;

namespace Wallet.Views
{
    public abstract partial class HeaderBasePage<V, VM> : BaseContentPage<V, VM> where V : IHeaderBasePageView
                                                                 where VM : HeaderBasePageViewModel<V>, new()
    {
        /// <summary>
        /// Created in BuildHeaderBar; the setters and methods below that use it assume BuildUI has
        /// already run.
        /// </summary>
        protected HeaderLayout headerBarLayout;
        protected TabBarLayout tabBarLayout;
        /// <summary>
        /// Set by AddTabBar only when the configured quick-menu layout is visible;
        /// CalculateContentHeight uses it to decide whether to reserve tab bar height.
        /// </summary>
        private CustomStackLayout viewTabBar;
        /// <summary>
        /// Backing values for MyPointBalance and ChancesNumber, kept so the getters return what was
        /// last pushed into the header.
        /// </summary>
        int pointBalance;
        int chancesNumber;

        /// <summary>
        /// Fills the page width; BuildUI places it at a y offset under the header, and
        /// CalculateContentHeight recomputes its HeightRequest.
        /// </summary>
        protected CustomStackLayout contentContainer = new CustomStackLayout()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Spacing = 0
        };

        /// <summary>
        /// Every constructor runs Init to hook resizing and then records a Default tracking
        /// interaction through the view model.
        /// </summary>
        protected HeaderBasePage(VM viewModel) : base(viewModel)
        {
            Init();
            this.viewModel.TrackingAction(InteractionCode.Default);
        }

        protected HeaderBasePage()
        {
            Init();
            viewModel.TrackingAction(InteractionCode.Default);
        }

        protected HeaderBasePage(MenuItem menuItem) : base(menuItem)
        {
            Init();
            this.viewModel.TrackingAction(InteractionCode.Default);
        }


        protected HeaderBasePage(bool shouldShowTabBar) : base(shouldShowTabBar)
        {
            Init();
            this.viewModel.TrackingAction(InteractionCode.Default);
        }


        protected HeaderBasePage(string webViewpageId) : base(webViewpageId)
        {
            Init();
            this.viewModel.TrackingAction(InteractionCode.Default);
        }

        /// <summary>
        /// Write-only; forwards the image name to the header's menu button.
        /// </summary>
        public string MenuImageName
        {
            set => headerBarLayout.UpdateMenuButton(value);
        }

        /// <summary>
        /// Finds the first menu entry whose Id matches the app's selected menu id; null when no
        /// entry matches, which callers below check for.
        /// </summary>
        public virtual MenuItem MenuItem => App.Instance.MenuItems.Where(menu => menu.Id == App.Instance.SelectedMenuId).FirstOrDefault();

        public void ShowLogo(bool isShow)
        {
            headerBarLayout.imgIconApp.IsVisible = isShow;
        }

        private void Init()
        {
            SizeChanged += CalculateContentHeight;
        }

        protected virtual void RemoteNotificationHandler(Dictionary<string, string> userInfo)
        {
        }

        /// <summary>
        /// Shows the header style configured on the current menu item, and when that style is
        /// Title, shows the item's name as the title; does nothing without a menu item.
        /// </summary>
        protected void UpdateTitleForCustomizePage()
        {
            if (MenuItem == null)
            {
                return;
            }
            headerBarLayout.ShowHeaderWithType(MenuItem.AnonymousHeaderInfo);
            if (MenuItem?.AnonymousHeaderInfo == HeaderLayout.HeaderInfoType.Title)
            {
                headerBarLayout.TitleLabel.Text = MenuItem?.Name;
            }
        }

        /// <summary>
        /// Reads the configured label for key HeaderInfo on this page and parses its text as a
        /// HeaderInfoType number. Empty text keeps IconApp, and text such as "abc" makes
        /// Int32.Parse throw and also falls back to IconApp, so only an explicit Hidden value
        /// returns false.
        /// </summary>
        protected virtual bool ShowHeaderBarLayout()
        {
            CustomLabel customLabel = new CustomLabel("HeaderInfo", this.pageId);
            HeaderLayout.HeaderInfoType headerInfoType = HeaderLayout.HeaderInfoType.IconApp;
            try
            {
                if (!string.IsNullOrEmpty(customLabel.Text))
                {
                    headerInfoType = (HeaderLayout.HeaderInfoType)Int32.Parse(customLabel.Text);

                }
            }
            catch (Exception)
            {
                headerInfoType = HeaderLayout.HeaderInfoType.IconApp;
            }

            if (headerInfoType == HeaderLayout.HeaderInfoType.Hidden)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True for the anonymous home page while nobody is logged in, or for the member home page;
        /// every other page gets a back button instead, through IsShowMenu.
        /// </summary>
        virtual protected bool ShouldShowMenuButton()
        {
            if (((MenuItem?.IsAnonymousHomePage ?? false) &&
                                       !App.Instance.AppSettings.IsUserLoggedIn()) ||
                                       (MenuItem?.IsMemberHomePage ?? false))
            {
                return true;
            }

            return false;
        }

        virtual protected bool ShouldShowTopRightButton()
        {
            return true;
        }

        /// <summary>
        /// Tab bar height defaults to its fixed height and drops to 0 when a tab bar exists but is
        /// hidden. Without a header only the status-bar strip is taken off: on iOS a page 700 high
        /// leaves 670 before any tab bar.
        /// </summary>
        private void CalculateContentHeight(object sender, EventArgs e)
        {
            double tabBarHeight = TabBarLayout.FixedHeight;
            if (tabBarLayout != null)
            {
                tabBarHeight = !tabBarLayout.IsVisible ? 0 : TabBarLayout.FixedHeight;
            }

            float statusBarHeight = 0;
            if (Device.RuntimePlatform == Device.iOS)
            {
                statusBarHeight = 30;
            }
            double headerBarHeight = ShowHeaderBarLayout() ? HeaderLayout.FixedHeight : statusBarHeight;

            double contentHeight = Height - headerBarHeight;

            // First pass: the tab bar is subtracted only when no menu item matches while a menu id
            // is still selected.
            if (MenuItem != null)
            {
                contentContainer.HeightRequest = contentHeight;
            }
            else if (App.Instance.SelectedMenuId == null)
            {
                contentContainer.HeightRequest = contentHeight;
            }
            else
            {
                contentContainer.HeightRequest = contentHeight - tabBarHeight;
            }

            // When a quick-menu layout was kept, this second pass overrides the first: tab bar
            // space is reserved for a visible quick menu, for the game menu, and for custom menu
            // items marked as tab items.
            if (viewTabBar != null)
            {
                // sub tabbar
                if (viewTabBar.IsVisible)
                {
                    contentContainer.HeightRequest = contentHeight - tabBarHeight;
                }
                // game
                else if (App.Instance.SelectedMenuId != null && App.Instance.SelectedMenuId.Equals(MenuItem.GameId))
                {
                    contentContainer.HeightRequest = contentHeight - tabBarHeight;
                }
                else if (MenuItem != null && MenuItem.MenuType == MenuType.MENU_CUSTOM && MenuItem.IsTabItem)
                {
                    contentContainer.HeightRequest = contentHeight - tabBarHeight;
                }
                else
                {
                    contentContainer.HeightRequest = contentHeight;
                }
            }

            if (tabBarLayout != null)
            {
                tabBarLayout.HeightRequest = TabBarLayout.FixedHeight;
            }

            // Hook for subclasses to react after the new height is set.
            CallBackUpdateHeight();
        }

        public virtual void CallBackUpdateHeight()
        {

        }

        /// <summary>
        /// Turning the menu off makes the same header button call the view model's back handler
        /// instead of its menu handler.
        /// </summary>
        public bool IsShowMenu
        {
            set
            {
                headerBarLayout.IsShowMenu = value;
                if (value == false)
                {
                    headerBarLayout.MenuButtonClickedHandler = viewModel.BackButtonClickedHandler;
                }
                else
                {
                    headerBarLayout.MenuButtonClickedHandler = viewModel.MenuButtonClickedHandler;
                }
            }
        }

        public int MyPointBalance
        {
            get
            {
                return pointBalance;
            }
            set
            {
                this.pointBalance = value;
                headerBarLayout.PointBalance = value;
            }
        }

        public int ChancesNumber
        {
            get
            {
                return chancesNumber;
            }
            set
            {
                this.chancesNumber = value;
                headerBarLayout.Chances = value;
            }
        }

        /// <summary>
        /// Order matters: the header and the content must exist before they are positioned, and the
        /// tab bar is added last, so it is drawn over the content in the absolute layout.
        /// </summary>
        public override void BuildUI()
        {
            base.BuildUI();

            BuildHeaderBar();

            BuildContentContainer();

            if (ShowHeaderBarLayout())
            {
                // Content starts just below the header's fixed height, at full width with
                // automatic height.
                mainContainerLayout.Children.Add(contentContainer,
                    new Rectangle(0f, HeaderLayout.FixedHeight, 1f, AbsoluteLayout.AutoSize),
                                   AbsoluteLayoutFlags.WidthProportional);
            }
            else
            {
                // With the header hidden, it stays only as a status-bar spacer (30 on iOS, 0
                // elsewhere) and is emptied of its children.
                float statusBarHeight = 0;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    statusBarHeight = 30;
                }

                headerBarLayout.HeightRequest = statusBarHeight;
                headerBarLayout.Children.Clear();

                mainContainerLayout.Children.Add(contentContainer,
                new Rectangle(0f, statusBarHeight, 1f, AbsoluteLayout.AutoSize),
                               AbsoluteLayoutFlags.WidthProportional);
            }

            // No tab bar is added while a sub menu is open.
            if (!App.Instance.IsOpenSubMenu)
                AddTabBar();
        }

        /// <summary>
        /// Ignores blank URLs (IsNullOrWhiteSpace already covers null and empty) and does nothing
        /// while any modal page is shown, so only one in-app browser opens at a time. The push runs
        /// as the callback of ProcessSaveUnChangedProfile.
        /// </summary>
        public void ShowWebView(string url, string title = null)
        {
            if (string.IsNullOrEmpty(url) || string.IsNullOrWhiteSpace(url))
            {
                return;
            }

            if (Navigation.ModalStack.Count > 0)
            {
                return;
            }

            App.Instance.ProcessSaveUnChangedProfile(() =>
            {
                Navigation.PushModalAsync(new InAppBrowserPage(url, title), true);
            });
        }

        /// <summary>
        /// Returns early when the tab bar is disabled or already built, so UpdateTabBarLayout must
        /// remove it first. A tab bar is built only when a menu item is selected and the configured
        /// QuickMenu layout is visible; that layout gets the web view page id as a suffix when one
        /// is set. Any exception here is caught, and the page is left without a tab bar.
        /// </summary>
        virtual protected void AddTabBar()
        {
            if (ShouldShowTabBar == false || tabBarLayout != null)
            {
                return;
            }

            try
            {
                if (MenuItem != null)
                {
                    var viewTabBar = new CustomStackLayout(string.IsNullOrEmpty(WebViewPageId) ? "QuickMenu" : "QuickMenu_" + WebViewPageId, pageId);
                    if (!viewTabBar.IsVisible)
                    {
                        return;
                    }
                    this.viewTabBar = viewTabBar;

                    tabBarLayout = new TabBarLayout(MenuItem);
                    tabBarLayout.LoadingAction += (string message) =>
                    {
                    };

                    // A proportional y of 1 anchors the fixed-height bar to the bottom edge at
                    // full width.
                    mainContainerLayout.Children.Add(tabBarLayout,
                        new Rectangle(0f, 1, 1f, TabBarLayout.FixedHeight),
                                       AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
                }

            }
            catch (Exception)
            {
            }

        }

        void RemoveTabBarLayout()
        {

            if (tabBarLayout != null)
            {
                mainContainerLayout.Children.Remove(tabBarLayout);
                tabBarLayout = null;
            }
        }

        public void UpdateUI_NumberUnreadMsg()
        {
            headerBarLayout.UpdateUI_NumberUnreadMsg();
        }

        /// <summary>
        /// Removal comes first because AddTabBar does nothing while a tab bar exists.
        /// </summary>
        public void UpdateTabBarLayout()
        {
            RemoveTabBarLayout();
            AddTabBar();
        }

        protected virtual void NotificationClicked()
        {

        }

        protected virtual void BuildContentContainer() { }

        /// <summary>
        /// The header sits at the top of the page, above the content. Its menu button shows when
        /// ShouldShowMenuButton says so; otherwise it acts as Back.
        /// </summary>
        protected void BuildHeaderBar()
        {
            headerBarLayout = new HeaderLayout(viewModel.MenuButtonClickedHandler, viewModel.HeaderRightButtonClickedHandler,
                new Command(OnPointGroupPressed), ShouldShowTopRightButton(), Helpers.WalletExtension.PageIdToPageName(pageId), pageId, MenuItem, OnNotificationClicked);
            // Applied after the header exists because the IsShowMenu setter writes to it.
            IsShowMenu = ShouldShowMenuButton();
            mainContainerLayout.Children.Add(headerBarLayout, new Rectangle(0f, 0f, 1f, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.WidthProportional);
        }

        /// <summary>
        /// Rebuilds the header's end group on each appearance. The notification handler is attached
        /// here and detached in OnDisappearing, so only a visible page receives notifications and
        /// repeated appearances do not stack subscriptions.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.headerBarLayout.RebuildEndGroup();
            App.Instance.ForegroundRemoteNotifcationHandler += RemoteNotificationHandler;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.Instance.ForegroundRemoteNotifcationHandler -= RemoteNotificationHandler;
        }

        public void SetBorder(View view)
        {
            SetBorder(view, Color.FromHex("#dbdbdb"), 1);
        }

        public void SetBorder(View view, Color color, int borderWidth)
        {
            view.Effects.Add(new BorderColorEffect
            {
                Color = color,
                BorderWidth = borderWidth
            });
        }

        /// <summary>
        /// Returning false leaves the back press to the platform, and true marks it handled.
        /// Without a menu item, the platform handles it. On pages showing the menu button, the
        /// matching home page (member when logged in, anonymous otherwise) leaves it to the
        /// platform, and any other such page goes to that home page. Pages with a back button
        /// delegate to the view model's back handler.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (MenuItem == null)
            {
                return false;
            }
            if (headerBarLayout.IsShowMenu)
            {
                if (App.Instance.AppSettings.IsUserLoggedIn())
                {
                    if (MenuItem.IsMemberHomePage)
                    {
                        return false;
                    }
                    App.Instance.ShowLoggedInHomePage();
                }
                else
                {
                    if (MenuItem.IsAnonymousHomePage)
                    {
                        return false;
                    }
                    // The logged-out home is shown asynchronously on the main thread, so true is
                    // returned before it finishes.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await (App.Instance).ShowHomeLoggedOutAsync();
                    });
                }
                return true;
            }

            var viewModel = this.viewModel as HeaderBasePageViewModel<V>;
            if (viewModel == null)
            {
                return true;
            }
            viewModel.BackButtonClickedHandler(null, null);
            return true;
        }

        public virtual string GetActionName()
        {
            return "";
        }

        /// <summary>
        /// Passes empty strings for the two trailing arguments of the fuller overload.
        /// </summary>
        public void ShowPopupMessage(string msg, Action callbackOK = null, Action callbackCancel = null)
        {
            ShowPopupMessage(msg, callbackOK, callbackCancel, "", "");
        }

        private void OnPointGroupPressed(object obj)
        {
            viewModel.PointGroupPressed();
        }

        private void OnNotificationClicked()
        {
            NotificationClicked();
        }
    }
}
