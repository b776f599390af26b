using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;
using Position = Plugin.Geolocator.Abstractions.Position;
using Wallet.CustomWebView;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.JsonModels;
using Wallet.Models.Network;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Scenes.ContactConsentAgreement;
using Wallet.Scenes.Login;
using Wallet.Scenes.LoginWithAccount;
using Wallet.Scenes.LoginWithMemberCard;
using Wallet.Scenes.NewForgotPassword;
using Wallet.Scenes.NewSignUp;
using Wallet.Scenes.RedemptionCatalogue;
using Wallet.Utils;
using Wallet.ViewModels;
using Wallet.Views;
using Wallet.Views.Base;
using Wallet.Views.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using MenuItem = Wallet.Models.MenuItem;

namespace Wallet
{
    /// <summary>
    /// The application class the platform starts. It holds the app-wide state (config, theme,
    /// menus, session) and opens every top-level screen. MainPage is a NavigationPage whose root is
    /// MainContentPage once the splash has loaded the settings and the mobile config.
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// Embedded config holding BASE_URL, SVC_AUTH and RequestTimeOut.
        /// </summary>
        const string ConfigResourceName = "Wallet.Resources.Jsons.config.json";
        const string DefaultThemeResourceName = "Wallet.Resources.Jsons.Themes.Default.json";
        const string ExceptionReportKey = "ExceptionReport";

        public static App Instance { get; private set; }

        // Screen metrics, set by the platform before the app is created.
        public static int ScreenWidth { get; set; }
        public static double ScreenHeight { get; set; }
        public static double SafeAreaTop { get; set; }
        public static double SafeAreaBottom { get; set; }
        public static double ScaleFactor { get; set; } = 1;
        public static double ContentWidth { get; set; }
        public static double ContentHeight { get; set; }

        /// <summary>
        /// Loads still running on the splash; the main page replaces it when this drops to zero.
        /// </summary>
        int pendingStartupLoads;
        readonly object reportLock = new object();

        public App()
        {
            Instance = this;

            ConfigModel = JsonConvert.DeserializeObject<ConfigModel>(ConfigurationLoader.ReadContentFile(ConfigResourceName)) ?? new ConfigModel();
            ConfigModel.MustFetchLocationWhenAppStarts = GlobalEnv.CONSTANTS_MUSTFETCHLOCATION_WHENAPPSTART;
            IsLoginSuccess = AppSettings.IsUserLoggedIn();
            needCheckingUpdate = true;

            ShowStartupPage();
        }

        #region State

        public ConfigModel ConfigModel { get; set; }
        public AppConfig appConfig { get; set; } = new AppConfig();
        public AppSettings AppSettings => AppSettings.Instance;
        public ExceptionReportModel ExceptionReportModel { get; set; } = new ExceptionReportModel();

        public Theme AppTheme { get; set; }
        public string CurrentTheme { get; set; }

        public Views.MainPage MainContentPage { get; set; }

        // Lists the config leaves out read as empty.
        public List<PageConfig> PageConfigs => appConfig?.PageConfigs ?? new List<PageConfig>();
        public IList<KeyValLang> ErrorMessages => appConfig?.ErrorMessages ?? new List<KeyValLang>();
        public IList<HeaderPointConfig> HeaderPointConfigs => appConfig?.HeaderPoints ?? new List<HeaderPointConfig>();
        public IList<DynamicForm> SignUpFields => appConfig?.SignUps ?? new List<DynamicForm>();
        public IList<DynamicForm> ProfileFields => appConfig?.Profiles ?? new List<DynamicForm>();
        public ProfileFormStatus ProfileFormType => appConfig.ProfileUpdateFormType;
        public int CarouselAutoSlideInterval => appConfig.CarouselAutoSlideInterval;
        public int AgeRequired => appConfig.AgeRequired;
        public string MoreInfoUrl => appConfig.MoreInfoUrl;
        public bool DisplayVoucherExpiredTab => appConfig.DisplayVoucherExpiredTab;

        public MembershipCardTextSetting MemberNameTextSetting => appConfig?.MembershipCardText;
        public MembershipCardTextSetting MemberExpiryTextSetting => appConfig?.MembershipCardExpiryText;
        public MembershipCardTextSetting CustomerNoTextSetting => appConfig?.MembershipCardCustomerNoText;
        public MembershipCardTextSetting MemberTierTextSetting => appConfig?.MembershipCardTierText;
        public bool IsMemberExpiryDisplayedOnCard => MemberExpiryTextSetting?.Enable == true;
        public bool IsMemberTierDisplayedOnCard => MemberTierTextSetting?.Enable == true;
        public bool IsSummaryPointVisible { get; set; } = true;

        public double MainPageWidth => ScreenWidth;
        public double MainPageHeight => ScreenHeight - SafeAreaTop - SafeAreaBottom;
        public double ViewWidth => ScreenWidth;

        public IDictionary<string, bool> CachedFlags { get; } = new Dictionary<string, bool>();
        public IDictionary<string, object> CachedData { get; } = new Dictionary<string, object>();
        public MemberInfoResponse MemberInfo => CachedData.TryGetValue("UserInfo", out var data) ? data as MemberInfoResponse : null;

        public PreSignResponse PreSignResponse { get; set; }
        public IList<BrandInfo> BrandsItems { get; set; }
        public double MyPoint { get; set; }
        public int Number_UnReadMessage { get; set; }
        public bool HasMessage { get; set; }

        public string SelectedMenuId { get; set; } = "";
        public MenuItem menuItemPrev { get; set; }

        public SignupBody SignupBody { get; set; } = new SignupBody();
        public SignUpContentResponse SignUpContent { get; set; }
        public StoreInfoDynamicForm StoreInfoDynamicForm { get; set; }
        public IList<SubmitFeedbackField> SubmitFeedbackFields { get; set; }
        public CheckProfileInfoResponse checkProfileInfoResponse { get; set; }
        public List<Page> listSignUpPages { get; set; } = new List<Page>();
        public BaseProfileView Profile_View { get; set; }
        public bool Profile_HasChange { get; set; }
        public bool EnteredProfileViewChildPage { get; set; }
        public bool AssignAllChannels { get; set; }

        public string QrCodeData { get; set; }
        public string NextHeaderTitle { get; set; }
        public string CountryText { get; set; }
        public string EmailUsingToForgotPassword { get; set; }
        public string MobileNumberUsingToForgotPassword { get; set; }
        public string MobileCodeUsingToForgotPassword { get; set; }

        public bool IsLoginSuccess { get; set; }
        public bool IsInApp { get; set; }
        public bool IsReloadVoucher { get; set; }
        public bool isResetCachedData { get; set; }
        public bool GotoMyPreferencePage { get; set; }
        public bool IsDirectToAccountNotification { get; set; }
        public bool IsDirectToProfile { get; set; }
        public bool IsNavigatedLoginOldPageFromLandingPage { get; set; }
        public bool IsOpenSubMenu { get; set; }
        public bool IsTokenExpiredStartApp { get; set; }
        public bool IsVoucherListPageWOTab { get; set; }
        public bool needCheckingUpdate { get; set; }

        public bool PermissionLocation { get; set; }
        public Action<bool> PermisstionCallBack { get; set; }
        public Position CurrentLocation { get; set; }
        public IList<GeoFencingLocationResponse> myListGeoLocation { get; set; } = new List<GeoFencingLocationResponse>();
        public bool IsGeoFencingDebug { get; set; }

        /// <summary>
        /// Raised by the platform with the Facebook access token once its login finishes.
        /// </summary>
        public event Action<string> FacebookLoginHandler;
        /// <summary>
        /// Raised by the platform with the payload of a push message received in the foreground.
        /// </summary>
        public event Action<Dictionary<string, string>> ForegroundRemoteNotifcationHandler;

        #endregion

        #region Start

        void ShowStartupPage()
        {
            pendingStartupLoads = 2;
            MainPage = new NavigationPage(new StartupPage());
        }

        /// <summary>
        /// The splash runs GetSettingAsync and GetMobileConfigAsync; once both are done the main
        /// page takes its place. A stored session first gets the profile that a login caches (the
        /// preferences page reads it), as My Account preloads it when it is missing.
        /// </summary>
        void StartupLoadFinished()
        {
            if (pendingStartupLoads <= 0 || --pendingStartupLoads > 0)
                return;

            Device.BeginInvokeOnMainThread(async () =>
            {
                if (IsLoginSuccess && !WalletExtension.DataCachedWithKey("ProfileInfo"))
                    await new Scenes.MyAccount.MyAccountViewModel().PreloadProfileInfoAsync();
                ShowMainPage();
            });
        }

        void ShowMainPage()
        {
            MainContentPage = new Views.MainPage();
            MainPage = new NavigationPage(MainContentPage);
            CheckAppVersion();
        }

        /// <summary>
        /// On start and on return to the app the main page compares the app with the store
        /// versions in the mobile settings.
        /// </summary>
        void CheckAppVersion()
        {
            if (!needCheckingUpdate || MainContentPage == null)
                return;
            Device.BeginInvokeOnMainThread(async () => await MainContentPage.CheckNewAppVersionUpdateAsync());
        }

        protected override void OnResume()
        {
            base.OnResume();
            needCheckingUpdate = true;
            CheckAppVersion();
        }

        public void ReloadApp()
        {
            ClearCache();
            ShowStartupPage();
        }

        #endregion

        #region Settings, config and theme

        public async Task GetSettingAsync()
        {
            try
            {
                var setting = await LocalCache.GetInstance().GetSettings();
                if (setting != null)
                    AppSettings.MobileSettings = setting;
                // The sign-up content's consent texts and contact channels serve the sign-up,
                // profile and preferences forms.
                SignUpContent = await LocalCache.GetInstance().GetSignUpFormContent() ?? SignUpContent;
                BrandsItems = await LocalCache.GetInstance().GetBrands();
            }
            catch (Exception)
            {
                // Offline: the settings saved by the last run stay in use.
            }
            finally
            {
                StartupLoadFinished();
            }
        }

        /// <summary>
        /// A network failure reaches the caller; the config held so far and the bundled theme stay
        /// in use.
        /// </summary>
        public async Task GetMobileConfigAsync(string theme)
        {
            try
            {
                await LoadAppConfigAsync(theme);
            }
            catch (Exception e) when (!(e is HttpRequestException))
            {
                ExceptionReportModel.StackTrace = e.StackTrace;
                ExceptionReportModel.ExceptionMessage = e.Message;
                SendExceptionReport();
            }
            finally
            {
                await LoadThemeIfMissingAsync(theme);
                StartupLoadFinished();
            }
        }

        public async Task GetAppConfigAsync(string theme = null)
        {
            try
            {
                await LoadAppConfigAsync(theme ?? CurrentTheme);
            }
            catch (Exception)
            {
                // Offline: the config held so far stays in use.
            }
            await LoadThemeIfMissingAsync(theme ?? CurrentTheme);
        }

        async Task LoadAppConfigAsync(string theme)
        {
            InitialData data = await LocalCache.GetInstance().GetMobileConfigs(theme);
            if (data?.AppConfig != null)
                appConfig = data.AppConfig;
            if (data?.Themes != null && data.Themes.Count > 0)
                AppTheme = data.Themes.FirstOrDefault(t => t.Name == (theme ?? appConfig.ThemeName)) ?? data.Themes[0];
        }

        async Task LoadThemeIfMissingAsync(string theme)
        {
            if (AppTheme != null)
                return;
            try
            {
                string themeName = theme ?? appConfig.ThemeName;
                IList<Theme> themes = await ThemeManager.GetInstance().GetThemesAsync(themeName, appConfig.GetThemeVersionNumber());
                // A theme the app does not bundle falls back to the bundled default one.
                if (themes == null || themes.Count == 0)
                    themes = await LoadThemeJson(DefaultThemeResourceName);
                AppTheme = themes?.FirstOrDefault(t => t.Name == themeName) ?? themes?.FirstOrDefault();
            }
            catch (Exception e)
            {
                ExceptionReportModel.StackTrace = e.StackTrace;
                ExceptionReportModel.ExceptionMessage = e.Message;
                SendExceptionReport();
            }
        }

        /// <summary>
        /// Reads an embedded theme list, e.g. "Wallet.Resources.Jsons.Themes.Default.json".
        /// </summary>
        public async Task<IList<Theme>> LoadThemeJson(string resourceName)
        {
            return await ConfigurationLoader.LoadJsonModelFromFile<IList<Theme>>(resourceName);
        }

        public bool IsExistControlID(string controlID, string pageID)
        {
            return appConfig.IsControlExist(controlID, pageID);
        }

        public void ClearCache()
        {
            LocalCache.GetInstance().ClearCache();
            CachedFlags.Clear();
            CachedData.Clear();
        }

        #endregion

        #region Menus

        /// <summary>
        /// The signed-in menu replaces the public one from the mobile config. A failure keeps the
        /// menus held so far.
        /// </summary>
        public async Task LoadMenuItems()
        {
            try
            {
                if (AppSettings.IsUserLoggedIn())
                {
                    var menus = await LocalCache.GetInstance().GetAccessMenus();
                    if (menus != null)
                        appConfig.MenuItemAfterLogin = menus;
                }
                UpdateMenuList();
            }
            catch (Exception)
            {
            }
        }

        public IList<MenuItem> MenuItems => appConfig?.MenuItems ?? new List<MenuItem>();

        public IList<MenuItem> TabBarItems => MenuItems.Where(m => m.IsTabItem && m.IsVisible).ToList();

        public IList<MenuItem> SubMenuItems => MenuItems.Where(m => m.IsCakeMenu && m.IsVisible).ToList();

        /// <summary>
        /// A guest's menu also holds the member-only tabs (the tab bar asks for a login); the side
        /// menu lists only its public items.
        /// </summary>
        public IList<MenuItem> GetListMenuItemForMenuPage()
        {
            return MenuItems.Where(m => m.IsVisible && !m.IsBottomMenuItem && !m.IsCakeMenu && (IsLoginSuccess || m.IsPublic)).ToList();
        }

        public IList<MenuItem> GetListMenuItemForBottom()
        {
            return MenuItems.Where(m => m.IsVisible && m.IsBottomMenuItem).ToList();
        }

        public MenuItem GetLoggedInHomeMenuItem()
        {
            return MenuItems.FirstOrDefault(m => m.IsMemberHomePage)
                ?? TabBarItems.FirstOrDefault()
                ?? MenuItems.FirstOrDefault(m => m.TargetType != null)
                ?? new MenuItem("menu_account") { TargetPageName = typeof(MyAccountPage).FullName };
        }

        public bool isMenuAccountIsHomePage()
        {
            return GetLoggedInHomeMenuItem()?.Id == "menu_account";
        }

        public bool isShowBellIcon()
        {
            return MenuItems.Any(m => m.Id == "menu_messages" && m.IsVisible);
        }

        public void UpdateMenuList()
        {
            Device.BeginInvokeOnMainThread(() => MainContentPage?.ReloadMenuPage());
        }

        #endregion

        #region Error reports

        /// <summary>
        /// Sends the current report and starts a fresh one. A report that cannot be sent is kept
        /// and sent again on the next start.
        /// </summary>
        public void SendExceptionReport()
        {
            var report = ExceptionReportModel;
            ExceptionReportModel = new ExceptionReportModel();
            if (string.IsNullOrEmpty(report.CreatedDate))
                report.CreatedDate = DateTime.Now.ToString();

            Task.Run(async () =>
            {
                try
                {
                    await WalletService.SendExceptionLog(new List<ExceptionReportModel>() { report });
                }
                catch (Exception)
                {
                    SaveReport(report);
                }
            });
        }

        /// <summary>
        /// Keeps the current report on the device.
        /// </summary>
        public void SaveData()
        {
            SaveReport(ExceptionReportModel);
        }

        void SaveReport(ExceptionReportModel report)
        {
            lock (reportLock)
            {
                Preferences.Set(ExceptionReportKey, JsonConvert.SerializeObject(report));
            }
        }

        /// <summary>
        /// Takes the stored report off the device, or gives null when there is none.
        /// </summary>
        public ExceptionReportModel GetData()
        {
            lock (reportLock)
            {
                string json = Preferences.Get(ExceptionReportKey, null);
                if (string.IsNullOrEmpty(json))
                    return null;
                Preferences.Remove(ExceptionReportKey);
                try
                {
                    return JsonConvert.DeserializeObject<ExceptionReportModel>(json);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        #endregion

        #region Navigation

        /// <summary>
        /// pushed: on top of the current page; otherwise the page replaces the main page's content
        /// and every pushed page is removed.
        /// </summary>
        void ShowPage(Page page, bool pushed)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (pushed || MainContentPage == null)
                {
                    await MainPage.Navigation.PushAsync(page);
                }
                else
                {
                    await MainPage.Navigation.PopToRootAsync();
                    MainContentPage.SetDetailPage((ContentPage)page);
                }
            });
        }

        public async Task PushPageAsync(Page page)
        {
            await MainPage.Navigation.PushAsync(page);
        }

        /// <summary>
        /// Removes the pushed pages under the one on top (callers have just pushed it), so that
        /// back leaves it for the root page.
        /// </summary>
        public void RemoveAllPages()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var top = MainPage.Navigation.NavigationStack.LastOrDefault();
                listSignUpPages.RemoveAll(page => page != top);
                foreach (var page in MainPage.Navigation.NavigationStack.Skip(1).Where(page => page != top).ToList())
                {
                    MainPage.Navigation.RemovePage(page);
                }
            });
        }

        public void ShowLogin(bool pushed = false)
        {
            LoginPage.ShouldBePushed = pushed;
            LandingPage.ShouldBePushed = pushed;
            ShowPage(new LandingPage(), pushed);
        }

        public Task ShowLoginAsync_OLD(bool pushed = false)
        {
            LoginPage.ShouldBePushed = pushed;
            ShowPage(new LoginPage(), pushed);
            return Task.CompletedTask;
        }

        public Task ShowLoginV2Async(bool pushed = false)
        {
            ShowLoginWithAccountPage(pushed);
            return Task.CompletedTask;
        }

        /// <summary>
        /// LoginPage.ShouldBePushed stays as ShowLogin set it: after the login the page the guest
        /// asked for opens.
        /// </summary>
        public void ShowLoginWithAccountPage(bool pushed = false)
        {
            LoginWithAccountPage.ShouldBePushed = pushed;
            ShowPage(new LoginWithAccountPage(), pushed);
        }

        public void ShowLoginWithMemberCardPage()
        {
            LoginWithMemberCardPage.ShouldBePushed = true;
            ShowPage(new LoginWithMemberCardPage(), true);
        }

        public Task ShowLoginPageRequiredForGuestUserAccessMemberPageAsync()
        {
            ShowLogin(true);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Keeps the menu item, shows the login, and opens the item once the member is in.
        /// </summary>
        public void GoToNewPageWithLoginPageFirst(MenuItem menuItem)
        {
            menuItemPrev = menuItem;
            ShowLogin(true);
        }

        /// <summary>
        /// Rebuilds the main page for the member; its constructor opens the member home page.
        /// </summary>
        public void ShowLoggedInHomePage()
        {
            IsLoginSuccess = true;
            listSignUpPages.Clear();
            Device.BeginInvokeOnMainThread(async () =>
            {
                await LoadMemberConfigAsync();
                ShowMainPage();
            });
        }

        /// <summary>
        /// After a login: the member's config and menus replace the public ones.
        /// </summary>
        async Task LoadMemberConfigAsync()
        {
            await GetAppConfigAsync(CurrentTheme);
            await LoadMenuItems();
            LocalCache.GetInstance().CacheMobileConfigAfterLogin();
        }

        /// <summary>
        /// Drops the login pages and opens the page the guest asked for before logging in, if any;
        /// the member home when only a login page is left under them.
        /// </summary>
        public void ShowLoggedInPreviousPage()
        {
            IsLoginSuccess = true;
            listSignUpPages.Clear();
            var previous = menuItemPrev;
            menuItemPrev = null;
            Device.BeginInvokeOnMainThread(async () =>
            {
                await LoadMemberConfigAsync();
                var under = MainContentPage?.Detail;
                if (previous == null && (under is LandingPage || under is LoginWithAccountPage || under is LoginPage))
                {
                    ShowMainPage();
                    return;
                }
                await MainPage.Navigation.PopToRootAsync();
                MainContentPage.ReloadMenuPage();
                if (previous != null)
                {
                    SelectedMenuId = null;
                    MainContentPage.OnItemSelected(null, new SelectedItemChangedEventArgs(previous, -1));
                }
            });
        }

        public async Task ShowHomeLoggedOutAsync()
        {
            IsLoginSuccess = false;
            await MainPage.Navigation.PopToRootAsync();
            Page page = MainContentPage.IdentifyAnonymousHomePage();
            if (page != null)
                MainContentPage.Detail = page;
        }

        public async Task ShowWelcomePageAsync()
        {
            await ShowBoarding(false);
        }

        public Task ShowBoarding(bool pushed)
        {
            ShowPage(new BoardingLoginPage(), pushed);
            return Task.CompletedTask;
        }

        public Task ShowSignUpAsync(FacebookProfile facebookProfile = null, bool pushed = false, string idsToken = "")
        {
            ShowPage((Page)SignupPage.CreateSignUpPage(facebookProfile, idsToken), pushed);
            return Task.CompletedTask;
        }

        void ShowSignUpStep(Page page)
        {
            listSignUpPages.Add(page);
            ShowPage(page, true);
        }

        public void ShowNewSignUpPage_Step1()
        {
            ShowSignUpStep(new SignUpPageStep1());
        }

        public void ShowNewSignUpPage_Step2()
        {
            ShowSignUpStep(new SignUpPageStep2());
        }

        public void ShowNewSignUpPage_Step3()
        {
            ShowSignUpStep(new SignUpPageStep3());
        }

        public void ShowNewSignUpPage_Successfully()
        {
            ShowSignUpStep(new SuccessfullySignUpPage());
        }

        public void ShowExistingMemberPage()
        {
            ShowSignUpStep(new ExistingMemberPage());
        }

        public void ShowForgotPasswordPage(bool pushed)
        {
            NewForgotPasswordPage.ShouldBePushed = pushed;
            ShowPage(new NewForgotPasswordPage(), pushed);
        }

        public void ShowOtpPage()
        {
            ShowPage(new OtpPage(), true);
        }

        public void ShowRecordNotFoundPage()
        {
            ShowPage(new RecordNotFoundPage(), true);
        }

        public void ShowForgotPasswordFinalPage()
        {
            ShowPage(new NewForgotPasswordFinalPage(), false);
        }

        public void ShowCustomWebViewPage(string url)
        {
            ShowPage(new HybridWebViewPageCS(url), true);
        }

        public void ShowVoucherListPage()
        {
            OpenMenuOfType<VoucherListPage>();
        }

        public void ShowAllRewards()
        {
            OpenMenuOfType<RedemptionCataloguePage>();
        }

        public void ShowRedemtionCataloguePage()
        {
            OpenMenuOfType<RedemptionCataloguePage>();
        }

        public void goToRedeemptionPage()
        {
            OpenMenuOfType<RedemptionCataloguePage>();
        }

        public void ShowMessagePage()
        {
            MainContentPage.ShowMessagePage(new MessageInboxPage(), new MenuItem("menu_messages"));
        }

        public void OpenNewsPromotionsPage(string brandCode)
        {
            var page = new NewsAndPromotionsPage();
            page.SetBrandCode(brandCode);
            MainContentPage.ShowPagePush(page, MenuItems.FirstOrDefault(m => m.Id == "menu_news"));
        }

        /// <summary>
        /// Opens the menu entry whose page is TPage, as a tap on it would; without one the page
        /// replaces the current content.
        /// </summary>
        public void OpenMenuOfType<TPage>() where TPage : ContentPage, new()
        {
            var item = MenuItems.FirstOrDefault(m => m.TargetPageName == typeof(TPage).FullName);
            if (item != null)
            {
                SelectedMenuId = null;
                MainContentPage.OnItemSelected(null, new SelectedItemChangedEventArgs(item, -1));
            }
            else
            {
                MainContentPage.SetDetailPage(new TPage());
            }
        }

        #endregion

        #region Member access and profile

        /// <summary>
        /// Asks the server whether the member must accept the contact consent (or give a birth
        /// date) first; if so the consent page decides, otherwise next runs at once.
        /// </summary>
        public async Task CheckContactConsentAcceptationToPermitMemberAccess(Action next, bool isCheckOnlyAndSuccessWithoutGotopage = false)
        {
            try
            {
                PreSignResponse = await WalletService.PreSignIn();
            }
            catch (Exception)
            {
                PreSignResponse = null;
            }

            if (PreSignResponse == null || (!PreSignResponse.RequireAgreeContactConsent && !PreSignResponse.RequireUpdateDOB))
            {
                next?.Invoke();
                return;
            }

            var page = new ContactConsentAgreementPage();
            page.joinNowAction = async (dob) =>
            {
                try
                {
                    await WalletService.PostSignIn(dob);
                }
                catch (Exception e)
                {
                    page.ShowErr(e.Message);
                    return;
                }
                await MainPage.Navigation.PopAsync();
                if (isCheckOnlyAndSuccessWithoutGotopage)
                    next?.Invoke();
                else
                    ShowLoggedInHomePage();
            };
            page.cancelAction = async () =>
            {
                AppSettings.ClearSessionData();
                IsLoginSuccess = false;
                await MainPage.Navigation.PopAsync();
            };
            await MainPage.Navigation.PushAsync(page);
            page.ShowMinAgeLayout(PreSignResponse.RequireUpdateDOB, PreSignResponse.MinAgeRestriction);
        }

        /// <summary>
        /// With unsaved profile changes the profile view on screen asks to save them first; next
        /// runs after. A profile view of a page no longer shown holds nothing back.
        /// </summary>
        public void ProcessSaveUnChangedProfile(Action next)
        {
            var stack = MainPage.Navigation.NavigationStack;
            Element view = Profile_View, visible = stack.Count > 1 ? stack[stack.Count - 1] : MainContentPage?.Detail;
            while (view != null && view != visible)
                view = view.Parent;
            if (Profile_HasChange && view != null && Profile_View is IProfileView profileView)
            {
                profileView.ProcessSaveUnchanged(next);
                return;
            }
            next?.Invoke();
        }

        public async void GetNumberUnreadMsgAndUpdateUI()
        {
            try
            {
                var response = await WalletService.GetNumberUnreadMessages();
                if (response == null)
                    return;
                Number_UnReadMessage = response.Count;
                HasMessage = response.Count > 0;
                Hardware.SetBadgeNumber(response.Count);
                var stack = MainPage.Navigation.NavigationStack;
                var visible = stack.Count > 1 ? stack[stack.Count - 1] : MainContentPage?.Detail;
                (visible as IHeaderBasePageView)?.UpdateUI_NumberUnreadMsg();
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Location

        public async Task TrackLocationAsync()
        {
            try
            {
                PermissionLocation = true;
                var position = await LocationHelper.GetLocation();
                if (position == null)
                    return;
                CurrentLocation = position;
                if (appConfig.GeoFencingTrackingEnable)
                    CheckGeoFencingLocation(position);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Keeps the enabled geo-fences of the config that the position lies in.
        /// </summary>
        public void CheckGeoFencingLocation(Position position)
        {
            myListGeoLocation = appConfig.ListGeoFencingLocations?
                .Where(l => l.IsEnable && l.IsWithInLocation(position, appConfig.GeoFencingMaximumDistanceNearest))
                .ToList() ?? new List<GeoFencingLocationResponse>();
        }

        #endregion
    }
}
