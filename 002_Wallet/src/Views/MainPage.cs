/*
 * Acts as the app's master-detail shell: a menu page on the master side and the current screen in
 * Detail. The constructor chooses the first Detail from login state, push-notification state or
 * app configuration (introduction, anonymous home or boarding login). Menu taps go through
 * OnItemSelected, and nested menus through OnSubMenuAction; both branch on menu type and then
 * replace Detail via SetDetailPageInternal, push onto Detail's stack via ShowPagePush, open an
 * external browser, or run a handler from the id-keyed eventHandlers table. Most branches write
 * the chosen id to App.Instance.SelectedMenuId, which later calls compare against. App-version
 * prompts, receipt capture behind permission checks, and logout are also driven from here.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Reflection;
using Wallet.Utils;
using System.Linq;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Views.Pages;
using System.IO;
using Xamarin.Essentials;
using MenuItem = Wallet.Models.MenuItem;

namespace Wallet.Views
{
    /// <summary>
    /// Detail is swapped in place for top-level menu targets, and pages are pushed onto
    /// Detail.Navigation for sub-menu and child targets, so the back stack lives inside Detail.
    /// </summary>
    public class MainPage : MasterDetailPage
    {
        /// <summary>
        /// The master side of the page; its ListView selection drives navigation through
        /// OnItemSelected, and its list is rebuilt after logout.
        /// </summary>
        MenuPage menuPage;
        /// <summary>
        /// Lookup table for menu items whose ActionType is DirectAction, keyed by menu id;
        /// HandleActionForMenuId invokes the entry, and an id with no entry does nothing.
        /// </summary>
        IDictionary<string, EventHandler> eventHandlers;

        /// <summary>
        /// Backing field for LoadingLayout, created on first read.
        /// </summary>
        AbsoluteLayout loadingLayout;

        /// <summary>
        /// Prevents stacked update prompts: set true just before an update alert is shown and false
        /// once it closes, and CheckNewAppVersionUpdateAsync opens no new prompt while it is true.
        /// </summary>
        bool isShowingAlert = false;

        public MainPage()
        {
            // Ids must be unique here, because Dictionary.Add throws on a duplicate key; both
            // logout ids share a single handler.
            this.eventHandlers = new Dictionary<string, EventHandler>();
            this.eventHandlers.Add("menu_logout", LogoutMenuClickedHandler);
            this.eventHandlers.Add("menu_bottom_logout", LogoutMenuClickedHandler);
            this.eventHandlers.Add("menu_bottom_signup", SignUpMenuClickedHandler);
            this.eventHandlers.Add("menu_receipt_capture", ReceiptCaptureHandler);

            NavigationPage.SetHasNavigationBar(this, false);
            menuPage = new MenuPage();
            Master = menuPage;

            // Three start paths, in priority order: a logged-in user gets the logged-in home item,
            // launch data from a push notification gets StartupPage, and everything else goes
            // through GotoDefaultPage.
            if (App.Instance.AppSettings.IsUserLoggedIn())
            {
                var loggedInHomeMenuItem = App.Instance.GetLoggedInHomeMenuItem();
                // The selected id is set before the page exists, so it is already in place when
                // the page is built asynchronously below.
                App.Instance.SelectedMenuId = loggedInHomeMenuItem.Id;

                // Detail holds a blank page until the home page is built and assigned on the main
                // thread, so the constructor does not block. A failure inside surfaces on the main
                // thread rather than from the constructor.
                Detail = new ContentPage();
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var loggedInHomePage = await GetPageFromMenuTargetType(loggedInHomeMenuItem);
                    Detail = loggedInHomePage;
                });
            }
            else if (App.Instance.AppSettings.IsPushNotificationData())
            {
                // Checked only when no user is logged in; the startup page is built with its data
                // loading switched off by the argument.
                Detail = new Views.Pages.StartupPage(ignoreLoadData: true);
            }
            else
            {
                GotoDefaultPage();
            }

            // Subscribed after the first Detail is chosen; from here on, every menu tap is routed
            // through OnItemSelected.
            menuPage.ListView.ItemSelected += OnItemSelected;
            // Swiping the menu open is disabled; the code closes the menu by setting IsPresented
            // to false after each tap.
            IsGestureEnabled = false;
        }

        public void GotoDefaultPage()
        {
            // The introduction flow runs only when it is enabled and the preload list has at least
            // one entry. For example, with AllowShowingInstructionPage true but an empty list,
            // control falls through to the anonymous-home or boarding-login branch.
            if (App.Instance.appConfig.AllowShowingInstructionPage && App.Instance.appConfig.ListPreLoadIntroductionInfos != null && App.Instance.appConfig.ListPreLoadIntroductionInfos.Count > 0)
            {
                ProcessIntroductionPage();
            }
            else if (App.Instance.appConfig.AllowHidingBoardingPageOnFirstAppOpen)
            {
                Page anonymousHomePage = IdentifyAnonymousHomePage();
                // When no public anonymous-home menu item exists, Detail is left as it was, so in
                // the constructor it may remain unset.
                if (anonymousHomePage != null)
                    Detail = anonymousHomePage;
            }
            else
            {
                Detail = new Wallet.Scenes.Login.BoardingLoginPage();
            }
        }

        private void ProcessIntroductionPage()
        {
            // First-time mode shows the introduction once and then records that fact in
            // IntroductionShown; later calls take the branch below and show the normal start page
            // instead.
            if (App.Instance.appConfig.AllowShowingInstructionPageFirstTime)
            {
                if (AppSettings.Instance.IntroductionShown)
                {
                    if (App.Instance.appConfig.AllowHidingBoardingPageOnFirstAppOpen)
                    {
                        Page anonymousHomePage = IdentifyAnonymousHomePage();
                        if (anonymousHomePage != null)
                            Detail = anonymousHomePage;
                    }
                    else
                    {
                        Detail = new Wallet.Scenes.Login.BoardingLoginPage();
                    }
                }
                else
                {
                    // The first preload entry decides the layout: IsPageSection true selects
                    // IntroductionPageV4, false selects IntroductionPageV2.
                    if (App.Instance.appConfig.ListPreLoadIntroductionInfos.Count > 0)
                    {
                        if (App.Instance.appConfig.ListPreLoadIntroductionInfos[0].IsPageSection)
                        {
                            Detail = new Wallet.Scenes.Introduction.IntroductionPageV4();
                        }
                        else
                        {
                            Detail = new Wallet.Scenes.Introduction.IntroductionPageV2();
                        }
                    }

                    // Set right after the introduction page is assigned, so any later call sees
                    // IntroductionShown as true and skips the introduction.
                    AppSettings.Instance.IntroductionShown = true;
                }
            }
            else
            {
                // Without first-time mode, the introduction is chosen again on every call, with no
                // flag consulted.
                if (App.Instance.appConfig.ListPreLoadIntroductionInfos.Count > 0)
                {
                    if (App.Instance.appConfig.ListPreLoadIntroductionInfos[0].IsPageSection)
                    {
                        Detail = new Wallet.Scenes.Introduction.IntroductionPageV4();
                    }
                    else
                    {
                        Detail = new Wallet.Scenes.Introduction.IntroductionPageV2();
                    }
                }
            }
        }

        /// <summary>
        /// Compares the running version with MinimumVersion for a forced update and with Version
        /// for an optional one; a version counts as older when Hardware.CheckVersion returns a
        /// negative value. For example, current 1.2 against minimum 1.3 gives a forced prompt,
        /// while minimum 1.0 with Version 1.4 gives the optional prompt.
        /// </summary>
        public async Task CheckNewAppVersionUpdateAsync()
        {
            var currentAppVersion = Hardware.GetAppVersion();

            // Without a readable current version no comparison can be made, so no prompt is shown.
            if (string.IsNullOrEmpty(currentAppVersion))
                return;

            var AppNewVersion = AppSettings.Instance.MobileSettings.Version;
            var RequiredUpdateVersion = AppSettings.Instance.MobileSettings.MinimumVersion;

            // The forced check wins: the optional prompt is shown only when the forced condition
            // is not met. An empty MinimumVersion leaves only the optional check.
            if (!string.IsNullOrEmpty(RequiredUpdateVersion))
            {
                if (Hardware.CheckVersion(currentAppVersion, RequiredUpdateVersion) < 0 && !isShowingAlert)
                {
                    // ForceShowMessage
                    await ShowForceUpdateMessage();
                }
                else if (!string.IsNullOrEmpty(AppNewVersion) && Hardware.CheckVersion(currentAppVersion, AppNewVersion) < 0 && !isShowingAlert)
                {
                    // Alert
                    await ShowOptionalUpdateMessage();
                }
            }
            else if (!string.IsNullOrEmpty(AppNewVersion) && Hardware.CheckVersion(currentAppVersion, AppNewVersion) < 0 && !isShowingAlert)
            {
                // Alert
                await ShowOptionalUpdateMessage();
            }
        }

        /// <summary>
        /// Offers only an OK button and then opens the store. If the store cannot be opened, the
        /// method calls itself again, so the prompt returns until OpenAppStore succeeds.
        /// </summary>
        async Task ShowForceUpdateMessage()
        {
            isShowingAlert = true;
            await Application.Current.MainPage.DisplayAlert(Message.NewAppVersionTitle, Message.NewAppVersionMessage, "OK");
            bool isSuccess = OpenAppStore();
            // Cleared before any retry; the recursive call sets it again when it shows its own
            // alert.
            isShowingAlert = false;
            if (!isSuccess)
            {
                await ShowForceUpdateMessage();
            }
        }

        bool OpenAppStore()
        {
            // The store link comes from Message for the current platform, with a built-in store
            // URI per platform used when that message is empty.
            string appLink = Device.RuntimePlatform == Device.Android ?
                Message.NewAppVersionRouteLinkAndroid : Message.NewAppVersionRouteLinkiOS;

            if (string.IsNullOrEmpty(appLink))
            {
                appLink = Device.RuntimePlatform == Device.Android ?
                        "market://details?id=com.velridex.calverio"// Default Android ID
                        : "itms-apps://itunes.apple.com/app/id0000000000";// Default iOS ID
            }
            // The boolean from Hardware.OpenAppStore is what ShowForceUpdateMessage uses to decide
            // whether to prompt again.
            return Hardware.OpenAppStore(appLink);
        }

        async Task ShowOptionalUpdateMessage()
        {
            isShowingAlert = true;
            // A two-button alert whose result is true when the first button, OK, is chosen.
            var response = await Application.Current.MainPage.DisplayAlert(Message.NewAppVersionTitle, Message.NewAppVersionMessage, "OK", "Cancel");

            isShowingAlert = false;
            if (response)
                OpenAppStore();

            // Cleared after the optional prompt whatever the answer; the forced path does not
            // touch this flag.
            App.Instance.needCheckingUpdate = false;
        }
        public void ClearSelectedMenuId()
        {
            // Set to an empty string rather than null, so GetSelectedMenuItem then matches only an
            // item whose Id is empty.
            App.Instance.SelectedMenuId = "";
        }

        public void SetDetailPage(ContentPage page)
        {
            // Finds the menu entry whose TargetPageName equals the page's full type name; when
            // none matches, the page is still shown and SelectedMenuId becomes null.
            MenuItem seekMenuItem = App.Instance.MenuItems.FirstOrDefault(menu => menu.TargetPageName == page.GetType().FullName);
            SetDetailPageInternal(page, seekMenuItem);

            // Written right after SetDetailPageInternal hands off its callback, which may run
            // later, so the id can change before Detail does.
            App.Instance.SelectedMenuId = seekMenuItem?.Id;
        }

        /// <summary>
        /// Shared by most paths that replace Detail. The item is attached to the page by reflection
        /// first; the callback then pops App.Instance.MainPage's navigation, marks the page to show
        /// the menu, and assigns it to Detail.
        /// </summary>
        private void SetDetailPageInternal(ContentPage page, MenuItem item)
        {
            TrySetProperty("MenuItem", page, item);

            // The navigation runs inside the callback handed to
            // App.Instance.ProcessSaveUnChangedProfile, so it happens only when and if that method
            // invokes it.
            App.Instance.ProcessSaveUnChangedProfile(async () =>
            {
                try
                {
                    await App.Instance.MainPage.Navigation.PopAsync();
                    TrySetProperty("IsShowMenu", page, true);
                    Detail = page;
                }
                catch (Exception) { }
            });
        }

        public void ShowMenuChildPage(ContentPage page, string menu_id)
        {
            // Builds a MenuItem from the id alone and forwards it, so the child lookup below
            // matches on Id only.
            MenuItem menuItem = new MenuItem(menu_id);
            ShowMenuChildPage(page, menuItem);
        }

        /// <summary>
        /// Resolves the page on the main thread and pushes it; a null result, as for custom items
        /// opened in the browser or a failed creation, pushes nothing.
        /// </summary>
        public void ShowPagePushFromActionHandler(MenuItem menuItem)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                App.Instance.SelectedMenuId = menuItem?.Id;
                var page = await GetPageFromMenuTargetType(menuItem);
                if (page != null)
                {
                    ShowPagePush(page, menuItem);
                }
            });
        }

        /// <summary>
        /// Pushes onto Detail's own navigation stack with IsShowMenu set to false, inside the same
        /// ProcessSaveUnChangedProfile callback gate.
        /// </summary>
        public void ShowPagePush(ContentPage page, MenuItem menu_item)
        {
            TrySetProperty("MenuItem", page, menu_item);
            App.Instance.ProcessSaveUnChangedProfile(async () =>
            {
                TrySetProperty("IsShowMenu", page, false);
                await Detail.Navigation.PushAsync(page);
            });
        }

        /// <summary>
        /// Checks whether the target is a child of the currently selected menu. A listed child
        /// either replaces Detail, when ShowMenuButton is true, or is pushed onto Detail. A target
        /// that is not listed replaces Detail. An empty child list, or any exception during the
        /// lookup, goes to the replacement at the end.
        /// </summary>
        public void ShowMenuChildPage(ContentPage page, MenuItem menu_item)
        {
            try
            {
                MenuItem menu = App.Instance.MenuItems.Where(m => m?.Id == App.Instance.SelectedMenuId).FirstOrDefault();
                List<MenuChildPage> list_child_page = menu?.MenuChildPage.ToList();
                // When the selected menu has zero children, the condition is false, control leaves
                // the try block, and the fallback replacement below handles the page.
                if (list_child_page?.Count != 0)
                {
                    var menu_child_page = list_child_page.Where(a => a.Id == menu_item?.Id).FirstOrDefault();
                    if (menu_child_page != null)
                    {
                        TrySetProperty("MenuItem", page, menu_item);

                        App.Instance.ProcessSaveUnChangedProfile(async () =>
                        {
                            if (menu_child_page.ShowMenuButton)
                            {
                                // Only the replace branch moves the selection to the child; the
                                // push branch keeps the parent menu selected.
                                App.Instance.SelectedMenuId = menu_item?.Id;
                                SetDetailPageInternal(page, menu_item);
                            }
                            else
                            {
                                TrySetProperty("IsShowMenu", page, false);
                                await Detail.Navigation.PushAsync(page);
                            }
                        });
                    }
                    else
                    {
                        SetDetailPageInternal(page, menu_item);
                        App.Instance.SelectedMenuId = menu_item?.Id;
                    }
                    // Returning here keeps the fallback below from showing the page a second time.
                    return;
                }
            }
            catch (Exception) { }

            SetDetailPageInternal(page, menu_item);
            App.Instance.SelectedMenuId = menu_item?.Id;
        }

        /// <summary>
        /// Pushes onto Detail on the main thread with the menu hidden, without going through
        /// ProcessSaveUnChangedProfile and without attaching the menu item.
        /// </summary>
        public void ShowMessagePage(ContentPage page, MenuItem menu_item)
        {
            TrySetProperty("IsShowMenu", page, false);
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Detail.Navigation.PushAsync(page);
            });
        }

        /// <summary>
        /// Sets a public property by name through reflection. A missing property gives a null
        /// PropertyInfo, so nothing is set but true is still returned; false comes only when the
        /// setter throws, for example on a value of the wrong type.
        /// </summary>
        bool TrySetProperty(string propertyName, object obj, object value)
        {
            PropertyInfo pi = obj.GetType().GetRuntimeProperty(propertyName);

            try
            {
                pi?.SetValue(obj, value);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        private Xamarin.Forms.Page WebViewPage(MenuItem menu_item)
        {
            try
            {
                ContentPage page = null;
                // Type.GetType with a namespace-qualified name searches only the calling assembly
                // and mscorlib; a null type makes CreateInstance throw, which the catch turns into
                // an exception report and a null result.
                page = (ContentPage)Activator.CreateInstance(Type.GetType("Wallet.Views.MyWebViewPage"), new object[] { menu_item });
                return page;
            }
            catch (System.Exception e)
            {
                App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                App.Instance.SendExceptionReport();
                return null;
            }
        }

        /// <summary>
        /// Used for standard items that have child items: the page type comes from TargetPageName
        /// and must have a constructor taking the MenuItem. isOpenSubMenu chooses between pushing
        /// and replacing Detail.
        /// </summary>
        void OnAction_MenuStandardWebContent(MenuItem menu_item, bool isOpenSubMenu = false)
        {
            // The id is recorded before the null check, so an item without TargetPageName still
            // becomes the selection even though nothing is shown.
            App.Instance.SelectedMenuId = menu_item.Id;
            var pageType = menu_item.TargetPageName;
            if (pageType == null)
                return;

            try
            {
                ContentPage page = (ContentPage)Activator.CreateInstance(Type.GetType(pageType), new object[] { menu_item });

                if (page == null)
                    return;

                if (!isOpenSubMenu)
                    SetDetailPageInternal(page, menu_item);
                else
                {
                    ShowPagePush(page, menu_item);
                }
            }
            catch (System.Exception e)
            {
                App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                App.Instance.SendExceptionReport();
            }
        }
        /// <summary>
        /// HtmlContentPage is created with no arguments; the menu item reaches it only through the
        /// reflection setter in SetDetailPageInternal or ShowPagePush.
        /// </summary>
        void OnAction_MenuHtmlContentContent(MenuItem menu_item, bool isOpenSubMenu = false)
        {
            App.Instance.SelectedMenuId = menu_item.Id;

            try
            {
                var page = new HtmlContentPage() as ContentPage;

                if (!isOpenSubMenu)
                    SetDetailPageInternal(page, menu_item);
                else
                {
                    ShowPagePush(page, menu_item);
                }
            }
            catch (Exception e)
            {
                App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                App.Instance.SendExceptionReport();
            }
        }

        /// <summary>
        /// Always builds MyWebViewPage for the item and then shows it by replacing or pushing,
        /// depending on isOpenSubMenu.
        /// </summary>
        private void OnAction_WebView(MenuItem menu_item, bool isOpenSubMenu = false)
        {
            App.Instance.SelectedMenuId = menu_item.Id;

            var pageType = "Wallet.Views.MyWebViewPage";
            if (pageType == null)
                return;

            try
            {
                ContentPage page = null;
                if (page == null)
                    page = (ContentPage)Activator.CreateInstance(Type.GetType(pageType), new object[] { menu_item });

                if (page == null)
                    return;
                // UpdateUrlAsync is queued and not awaited, so the page is handed to navigation
                // before its URL update finishes.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await ((MyWebViewPage)page).UpdateUrlAsync();
                });
                if (!isOpenSubMenu)
                    SetDetailPageInternal(page, menu_item);
                else
                {
                    ShowPagePush(page, menu_item);
                }
            }
            catch (System.Exception e)
            {
                App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                App.Instance.SendExceptionReport();
            }
        }

        private async Task OnAction_BrowserAsync(MenuItem menu_item)
        {
            // External launch mode opens the system browser outside the app rather than an in-app
            // view.
            await Browser.OpenAsync(menu_item.URL, BrowserLaunchMode.External);
        }

        public MenuItem GetSelectedMenuItem()
        {
            try
            {
                // Returns the first item whose Id equals the selection; any exception, such as a
                // null MenuItems list, yields null.
                return App.Instance.MenuItems.FirstOrDefault(menu=>menu.Id == App.Instance.SelectedMenuId);
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Resolves a menu item to a page without showing it. HTML items get HtmlContentPage. Items
        /// without TargetType become a web view, or open in the browser and return null, when they
        /// are custom; other types without TargetType return null. Items with TargetType are
        /// created by reflection.
        /// </summary>
        public async Task<ContentPage> GetPageFromMenuTargetType(MenuItem seekPage)
        {
            if (seekPage.MenuType == MenuType.MENU_HTML_CONTENT)
            {
                App.Instance.SelectedMenuId = seekPage.Id;
                return new HtmlContentPage();
            }

            ContentPage page = null;
            Type pageType = seekPage.TargetType;

            if (pageType == null)
            {
                if (seekPage.MenuType == MenuType.MENU_CUSTOM)
                {
                    TrackingManager.GetInstance().Access_CustomMenu(seekPage.Name);
                    var isOpenInBrowser = (bool)seekPage.OpenInBrowser;
                    // Browser opening applies only when the item has no children; a custom item
                    // with children always gets a web view.
                    if (seekPage.Items == null || seekPage.Items.Count == 0)
                    {
                        if (!isOpenInBrowser)
                        {
                            page = new MyWebViewPage(seekPage);
                            await ((MyWebViewPage)page).UpdateUrlAsync();
                        }
                        else
                        {
                            await OnAction_BrowserAsync(seekPage);
                        }
                    }
                    else
                    {
                        page = new MyWebViewPage(seekPage);
                        await ((MyWebViewPage)page).UpdateUrlAsync();
                    }
                }
                // Null here means nothing to show: either a browser was opened or a non-custom
                // item had no TargetType.
                return page;
            }

            try
            {
                // When the item has children, the page type must take the MenuItem in its
                // constructor; a missing constructor throws and is reported through the catch
                // below.
                if (seekPage.Items != null && seekPage.Items.Count > 0)
                {
                    page = (ContentPage)Activator.CreateInstance(pageType, new object[] { seekPage });
                }
                else
                {
                    page = (ContentPage)Activator.CreateInstance(pageType);
                }

                return page;
            }
            catch (Exception e)
            {
                App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                App.Instance.SendExceptionReport();
            }

            return null;
        }

        private async Task OnAction_MenuStandard(MenuItem menu_item, bool isOpenSubMenu = false)
        {
            // Forces the sign-up item to run as a direct action. This changes the shared MenuItem,
            // so later taps on it take the same path.
            if (menu_item.Id.Equals("menu_bottom_signup"))
            {
                menu_item.ActionType = MenuActionType.DirectAction;
            }

            switch (menu_item.ActionType)
            {
                case MenuActionType.DisplayPage:
                {
                    // Tapping the already selected item while Detail shows only its root page does
                    // nothing; with a page pushed on top (stack count 2), the page is rebuilt.
                    if (menu_item.Id == App.Instance.SelectedMenuId && Detail.Navigation.NavigationStack.Count == 1)
                        return;

                    App.Instance.SelectedMenuId = menu_item.Id;

                    // A substring test, so any target name containing LoginPage, such as
                    // Wallet.Scenes.Login.BoardingLoginPage, takes this branch.
                    if (menu_item.TargetPageName.Contains("LoginPage"))
                    {
                        string name = Hardware.GetPackageName();

                        // For two specific package names the older login flow runs and no page is
                        // built here.
                        if (name.Equals("com.velridex.zendevan.uat") ||
                        name.Equals("com.velridex.zendevan"))
                        {
                            await App.Instance.ShowLoginAsync_OLD();
                            return;
                        }
                        else
                        {
                            // The rewrite stays on the item, so later taps already carry the new
                            // target name.
                            menu_item.TargetPageName = "Wallet.Scenes.Login.LandingPage";
                        }
                    }

                    var displayPage = await GetPageFromMenuTargetType(menu_item);
                    if (displayPage != null)
                    {
                        if (!isOpenSubMenu)
                            SetDetailPageInternal(displayPage, menu_item);
                        else {
                            ShowPagePush(displayPage, menu_item);
                        }
                    }
                }
                break;
                case MenuActionType.DirectAction:
                {
                    // Runs the handler registered for this id in eventHandlers, if there is one.
                    HandleActionForMenuId(menu_item.Id);
                }
                break;
            }
        }

        public void ReloadMenuPage()
        {
            // Rebuilds the master list, for example after the menu set changes.
            menuPage.UpdateMenuList();
        }

        /// <summary>
        /// An async void event handler, so exceptions from its awaited calls are not observed by
        /// the caller. Section headers and the app-version row are not navigable and return early.
        /// </summary>
        public async void OnItemSelected(object sender, SelectedItemChangedEventArgs eventArg)
        {
            var item = eventArg.SelectedItem as MenuItem;

            if (item != null && item.MenuType == MenuType.MENU_HEADER)
                return;

            if (item != null && item.Id.Equals("menu_appversion"))
                return;

            // Queued on the main thread: clearing the selection lets the same row fire again, and
            // the menu closes before or while navigation proceeds.
            Device.BeginInvokeOnMainThread(() =>
            {
                menuPage.ListView.SelectedItem = null;
                IsPresented = false;
            });

            if (item != null)
            {
                if (item.MenuType == MenuType.MENU_HTML_CONTENT)
                {
                    OnAction_MenuHtmlContentContent(item);
                }
                else if (item.MenuType == MenuType.MENU_CUSTOM)
                {
                    TrackingManager.GetInstance().Access_CustomMenu(item.Name);
                    var isOpenInBrowser = (bool)item.OpenInBrowser;
                    if (item.Items == null || item.Items.Count == 0)
                    {
                        if (!isOpenInBrowser)
                        {
                            OnAction_WebView(item);
                        }
                        else
                        {
                            await OnAction_BrowserAsync(item);
                        }
                    }
                    else
                    {
                        OnAction_WebView(item);
                    }
                }
                else if (item.MenuType == MenuType.MENU_STANDARD)
                {
                    // Standard items with children are built by reflection from TargetPageName;
                    // items without children go through OnAction_MenuStandard, which also handles
                    // direct actions.
                    if (item.Items != null && item.Items.Count > 0)
                    {
                        OnAction_MenuStandardWebContent(item);
                    }
                    else
                    {
                        await OnAction_MenuStandard(item);
                    }
                }
            }
        }

        /// <summary>
        /// The same dispatch as OnItemSelected, but every path passes isOpenSubMenu as true, so
        /// pages are pushed onto Detail instead of replacing it. The list selection and IsPresented
        /// are left alone.
        /// </summary>
        public async void OnSubMenuAction(MenuItem item)
        {
            if (item != null && item.MenuType == MenuType.MENU_HEADER)
                return;

            if (item != null && item.Id.Equals("menu_appversion"))
                return;

            if (item != null)
            {
                if (item.MenuType == MenuType.MENU_HTML_CONTENT)
                {
                    OnAction_MenuHtmlContentContent(item, true);
                }
                else if (item.MenuType == MenuType.MENU_CUSTOM)
                {
                    TrackingManager.GetInstance().Access_CustomMenu(item.Name);

                    var isOpenInBrowser = (bool)item.OpenInBrowser;
                    if (item.Items == null || item.Items.Count == 0)
                    {
                        if (!isOpenInBrowser)
                        {
                            OnAction_WebView(item, true);
                        }
                        else
                        {
                            await OnAction_BrowserAsync(item);
                        }
                    }
                    else
                    {
                        OnAction_WebView(item, true);
                    }
                }
                else if (item.MenuType == MenuType.MENU_STANDARD)
                {
                    if (item.Items != null && item.Items.Count > 0)
                    {
                        OnAction_MenuStandardWebContent(item, true);
                    }
                    else
                    {
                        await OnAction_MenuStandard(item, true);
                    }
                }
            }
        }

        /// <summary>
        /// Its signature fits the eventHandlers table, and the defaults allow direct calls; the
        /// async capture flow is started without waiting for it.
        /// </summary>
        public void ReceiptCaptureHandler(object sender = null, EventArgs ea = null)
        {
            ShowReceiptCaptureAsync(false);
        }

        /// <summary>
        /// Requires camera permission plus Storage on Android or Photos elsewhere. The explanation
        /// and permission popups appear only when Detail is a ReceiptListPage; with any other
        /// Detail, a missing permission or a first capture does nothing. A retake goes straight to
        /// capture.
        /// </summary>
        public async void ShowReceiptCaptureAsync(bool isRetake)
        {
            var cameraParagraph = Wallet.Helpers.Message.CameraRequestMessage;
            var storageParagraph = Wallet.Helpers.Message.StorageRequestMessage;
            var photoParagraph = Wallet.Helpers.Message.PhotoRequestMessage;

            var cameraPermission = await WalletExtension.CheckPermission(Permission.Camera);
            bool isFullPermitted = false;
            var storagePermission = false;
            if (Device.RuntimePlatform.Equals ("Android"))
            {
                storagePermission = await WalletExtension.CheckPermission(Permission.Storage);
                isFullPermitted = cameraPermission && storagePermission;
            }
            else
            {
                storagePermission = await WalletExtension.CheckPermission(Permission.Photos);
                isFullPermitted = cameraPermission && storagePermission;
            }

            if (!isFullPermitted)
            {
                if (this.Detail is Pages.ReceiptListPage page)
                {
                    // Example: on Android with camera granted and storage denied, the text becomes
                    // a newline followed by Message.Storage, appended after MustGrantPermissions.
                    var requiredPermissionsText = "\n";
                    requiredPermissionsText += cameraPermission ? "" : Wallet.Helpers.Message.Camera;
                    if (!storagePermission)
                        requiredPermissionsText += Device.iOS == Device.RuntimePlatform ? Wallet.Helpers.Message.Photos : Wallet.Helpers.Message.Storage;
                    page.ShowPopupMessage(Wallet.Helpers.Message.MustGrantPermissions + requiredPermissionsText,
                        () =>
                        {
                            // The first popup action opens the app's system settings page; the
                            // second action does nothing.
                            CrossPermissions.Current.OpenAppSettings();
                        },
                        () => { },
                        Wallet.Helpers.Message.OpenAppSettings,
                        Wallet.Helpers.Message.Cancel);
                }
                return;
            }

            if (!isRetake)
            {
                if (this.Detail is Pages.ReceiptListPage page)
                {
                    // The capture starts only from the popup's confirming action; dismissing it
                    // with no action captures nothing.
                    page.ShowPopupMessage(Wallet.Helpers.Message.ReceiptCaptureMessage, () =>
                    {
                        ProceedCapture(isRetake);
                    }, null);
                }
            }
            else
            {
                ProceedCapture(isRetake);
            }
        }

        /// <summary>
        /// Starts the cropper on this page. Only its Success callback leads anywhere: it builds a
        /// ReceiptUploadPage from the file path and encoded image data and pushes it onto this
        /// page's Navigation, not Detail's.
        /// </summary>
        private void ProceedCapture(bool isRetake)
        {
            ImageCropper imageCropper = new ImageCropper
            {
                Success = (imageFilePath, imageDataString) =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var receiptUploadPage = new ReceiptUploadPage();
                        receiptUploadPage.ImageView.Source = ImageSource.FromFile(imageFilePath);
                        receiptUploadPage.Base64ImageString = imageDataString;
                        // Keeps only the file name, without its directory.
                        receiptUploadPage.ImageFileName = Path.GetFileName(imageFilePath);
                        await Navigation.PushAsync(receiptUploadPage);
                    });
                }
            };

            imageCropper.Show(this, null, isRetake);
        }

        void SignUpMenuClickedHandler(object sender, EventArgs ea)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Sign-up is started on the main thread and not awaited by the handler.
                await App.Instance.ShowSignUpAsync();
            });
        }

        /// <summary>
        /// All logout work runs inside the callback given to Member_Logout, in this order: reset
        /// counters and cached forms, show the loading view on Detail, clear session data and
        /// cache, rebuild the menu for the logged-out state, then show login.
        /// </summary>
        public void LogoutAction()
        {
            TrackingManager.GetInstance().Member_Logout(() =>
            {
                App.Instance.Number_UnReadMessage = 0;
                App.Instance.isResetCachedData = true;
                App.Instance.SubmitFeedbackFields = null;
                App.Instance.StoreInfoDynamicForm = null;
                App.Instance.IsLoginSuccess = false;
                ShowLoadingViewForDetailPage(true);
                App.Instance.AppSettings.ClearSessionData();
                App.Instance.ClearCache();
                menuPage.UpdateMenuList();
                App.Instance.ShowLogin(false);
            });
        }

        /// <summary>
        /// Differs from LogoutAction in two ways: it leaves StoreInfoDynamicForm untouched, and it
        /// awaits ShowLoginV2Async.
        /// </summary>
        public void LogoutActionV2()
        {
            TrackingManager.GetInstance().Member_Logout(async () =>
            {
                App.Instance.Number_UnReadMessage = 0;
                App.Instance.isResetCachedData = true;
                App.Instance.SubmitFeedbackFields = null;
                App.Instance.IsLoginSuccess = false;
                ShowLoadingViewForDetailPage(true);
                App.Instance.AppSettings.ClearSessionData();
                App.Instance.ClearCache();
                menuPage.UpdateMenuList();
                
                await App.Instance.ShowLoginV2Async(false);
            });
        }

        public void LogoutMenuClickedHandler(object sender, EventArgs ea)
        {
            // These fields are reset before the confirmation, so they stay reset even when the
            // user cancels.
            App.Instance.isResetCachedData = true;
            App.Instance.SubmitFeedbackFields = null;
            App.Instance.StoreInfoDynamicForm = null;

            App.Instance.ProcessSaveUnChangedProfile(async () =>
            {
                var answer = await Application.Current.MainPage.DisplayAlert(Message.Logout, Message.LogoutConfirm, Message.Yes, Message.Cancel);
                if (answer)
                {
                    // A confirmed logout uses LogoutAction, not LogoutActionV2.
                    LogoutAction();
                }
            });
        }

        private void HandleActionForMenuId(string menuId)
        {
            // An empty id and an id with no table entry are both ignored.
            if (string.IsNullOrEmpty(menuId))
                return;

            if (eventHandlers.TryGetValue(menuId, out var eventHandler))
                if (eventHandler != null)
                    eventHandler(null, null);
        }

        /// <summary>
        /// Calls a public ShowLoadingScreen(bool) on the current Detail through reflection; a
        /// Detail without that method is left unchanged.
        /// </summary>
        private void ShowLoadingViewForDetailPage(bool show = true)
        {
            Type objectType = this.Detail.GetType();

            var method = objectType.GetRuntimeMethod("ShowLoadingScreen", new Type[] { typeof(bool) });
            if (method != null)
                method.Invoke(this.Detail, new object[] { show });
        }

        public AbsoluteLayout LoadingLayout
        {
            get
            {
                // Created on first access, after which the same instance is returned on every
                // read.
                if (loadingLayout == null)
                    loadingLayout = new AbsoluteLayout();
                return loadingLayout;
            }
        }

        /// <summary>
        /// Picks the first menu item that is both the anonymous home and public, and records its id
        /// even when that id is null. HTML and custom items are built by type; other items are
        /// mapped by id. The result is null when nothing matches or the item opens in a browser,
        /// and callers then leave Detail as it was.
        /// </summary>
        public Page IdentifyAnonymousHomePage()
        {
            Page page = null;
            MenuItem seekPage = App.Instance.MenuItems.FirstOrDefault(m => m.IsAnonymousHomePage && m.IsPublic);
            App.Instance.SelectedMenuId = seekPage?.Id;

            if (seekPage != null)
            {
                if (seekPage.MenuType == MenuType.MENU_HTML_CONTENT)
                {
                    page = new HtmlContentPage();
                }
                else if (seekPage.MenuType == MenuType.MENU_CUSTOM)
                {
                    bool isOpenInBrowser = (bool)seekPage.OpenInBrowser;
                    if (seekPage.Items == null || seekPage.Items.Count == 0)
                    {
                        if (!isOpenInBrowser)
                        {
                            page = new MyWebViewPage(seekPage);
                            // The URL update is queued on the main thread, so the page is returned
                            // before it has loaded its address.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await ((MyWebViewPage)page).UpdateUrlAsync();
                            });
                        }
                        else
                        {
                            // Blocks the calling thread until the browser launch task completes;
                            // no page is produced for this item.
                            Task.Run(async () =>
                            {
                                await OnAction_BrowserAsync(seekPage);
                            }).Wait();
                        }
                    }
                    else
                    {
                        page = new MyWebViewPage(seekPage);
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await ((MyWebViewPage)page).UpdateUrlAsync();
                        });
                    }
                }
                else
                {

                    // Lowercased, so an id such as MENU_NEWS still matches menu_news.
                    switch (seekPage.Id.ToLower())
                    {
                        case "menu_news":
                            page = new NewsAndPromotionsPage();
                            break;

                        case "menu_mobile":
                            page = new MobileExclusivesPage();
                            break;

                        case "menu_brands":
                            page = new BrandsPage();
                            break;

                        case "menu_find_us":
                            page = new FindUsPage();
                            break;

                        case "menu_stores":
                            page = new StoreLocatorPage();
                            break;

                        case "menu_scan_for_sizes":
                            page = new ScanForSizePage();
                            break;

                        case "menu_feedback":
                            page = new FeedBackPage();
                            break;

                        case "menu_membership":
                            page = new MembershipPage();
                            break;

                        case "menu_login":
                            page = new Wallet.Scenes.Login.LoginPage();
                            break;

                        case "menu_language":
                            page = new Wallet.Scenes.LanguageChooser.MenuLanguagePage();
                            break;

                        case "menu_homewebcontent":
                            page = new Wallet.Scenes.HomeWeb.HomeWebContentPage(seekPage);
                            break;

                        case "menu_redemption_catalogue":
                            page = new Wallet.Scenes.RedemptionCatalogue.RedemptionCataloguePage();
                            break;

                        default:
                            {
                                // Of the ids not listed above, only a target name containing the
                                // news-listing page type produces a page; any other returns null.
                                if (seekPage.TargetPageName.Contains("Wallet.Scenes.NewsListing.NewsListingPage"))
                                    page = new Wallet.Scenes.NewsListing.NewsListingPage();
                            }
                            break;
                    }
                }
            }
            return page;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, not just the first, whenever location permission is held
            // and the config requires a fetch at start.
            if (App.Instance.PermissionLocation && App.Instance.ConfigModel.MustFetchLocationWhenAppStarts)
            {
                WalletExtension.FetchCurrentLocation(5);
            }

        }
    }
}
