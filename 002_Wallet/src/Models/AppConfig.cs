namespace Wallet.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json;
    using Wallet.Models.Network.Responses;
    using Wallet.Scenes.MyAccount;
    using Xamarin.Forms;

    /// <summary>
    /// Class ExternalLoginType.
    /// </summary>
    public class ExternalLoginType
    {
        /// <summary>
        /// AppConfig always starts with an empty instance of this class. A config without the
        /// "externalLoginType" key therefore leaves both URLs null, while the object itself is not
        /// null.
        /// </summary>
        [JsonProperty("appleUrl")]
        public string AppleUrl { get; set; }

        [JsonProperty("facebookUrl")]
        public string FacebookUrl { get; set; }
    }

    /// <summary>
    /// Instance returns App.Instance.appConfig on every read. All callers share one object and see
    /// a replacement as soon as App swaps it.
    /// </summary>
    public class AppConfig
    {
        /// <summary>
        /// The currency code.
        /// </summary>
        private string currencyCode;

        /// <summary>
        /// The menu items shown before login.
        /// </summary>
        [JsonProperty("menuItems")]
        private IList<MenuItem> menuItemBeforeLogin = new List<MenuItem>();

        /// <summary>
        /// The menu items shown after login.
        /// </summary>
        private IList<MenuItem> menuItemAfterLogin = new List<MenuItem>();

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static AppConfig Instance => App.Instance.appConfig;

        /// <summary>
        /// The refresh interval.
        /// </summary>
        public int RefreshInterval = 300;

        /// <summary>
        /// Gets or sets a value indicating whether [fire base tracking enable].
        /// </summary>
        /// <value><c>true</c> if [fire base tracking enable]; otherwise, <c>false</c>.</value>
        public bool FireBaseTrackingEnable { get; set; } = true;

        /// <summary>
        /// Gets a value indicating whether [show points below image].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show points below image]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowPointsBelowImage => this.VoucherLayoutConfig.DisplayHeadingRowInTheBottom_FullWidthMode;

        /// <summary>
        /// The name of the theme.
        /// </summary>
        public string ThemeName = "Default";

        /// <summary>
        /// Gets or sets the theme version.
        /// </summary>
        /// <value>The theme version.</value>
        public string ThemeVersion { get; set; } = "";

        /// <summary>
        /// html code for programmatically generating html
        /// </summary>
        [JsonProperty("htmlFontFamilyCMSContent")]
        public string HtmlFontFamilyCmsContent { get; set; }

        /// <summary>
        /// rul of link for downloading custom font for programmatically generating html
        /// </summary>
        [JsonProperty("htmlFontFamilyCMSContent_CustomFontUrl")]
        public string HtmlFontFamilyCMSContent_CustomFontUrl { get; set; }

        /// <summary>
        /// font size for programmatically generating html in android
        /// </summary>
        [JsonProperty("htmlFontFamilyCMSContent_FontSizeAndroid")]
        public string HtmlFontFamilyCMSContent_FontSizeAndroid { get; set; }

        /// <summary>
        /// font size for programmatically generating html in iOS
        /// </summary>
        [JsonProperty("htmlFontFamilyCMSContent_FontSizeiOS")]
        public string HtmlFontFamilyCMSContent_FontSizeiOS { get; set; }

        /// <summary>
        /// get font size in android
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Int32.</returns>
        private int getFontSize(string value)
        {
            // Null or empty text returns -1, which every caller treats as no configured size.
            if (string.IsNullOrEmpty(value))
            {
                return -1;
            }
            int iFontSize = -1;
            // Text that int.Parse rejects is swallowed and leaves -1. This covers "16px",
            // whitespace and numbers beyond Int32 range.
            try
            {
                iFontSize = int.Parse(value);
            }
            catch (Exception) { }
            return iFontSize;
        }

        /// <summary>
        /// Gets the font size.
        /// </summary>
        /// <param name="fontSizeDefault">default font size</param>
        /// <returns>System.Int32.</returns>
        public int getFontSizeForHtmlFontFamilyCMSContent(int fontSizeDefault)
        {
            // A positive caller value always wins. Zero or any negative value falls through to the
            // per-platform setting.
            if (fontSizeDefault > 0)
            {
                return fontSizeDefault;
            }
            // Only Android and iOS have a configured size. Any other platform gets -1, which
            // produces no font-size rule.
            switch (Device.RuntimePlatform)
            {
                case "Android":
                    return getFontSize(this.HtmlFontFamilyCMSContent_FontSizeAndroid);
                case "iOS":
                    return getFontSize(this.HtmlFontFamilyCMSContent_FontSizeiOS);
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Converts the HTML page content.
        /// </summary>
        /// <param name="pageContent">Content of the page.</param>
        /// <param name="fontSizeDefault">default text font size, priority with this value</param>
        /// <param name="inlineCss">inline Css</param>
        /// <param name="paddingLeftStyle">padding left style</param>
        /// <returns></returns>
        public string ConvertHtmlPageContent(string pageContent, int fontSizeDefault = -1, string inlineCss = "", string paddingLeftStyle = "")
        {
            string htmlContent = "";
            string linkCustomFont = "";
            string htmlCss = "";
            if (!string.IsNullOrEmpty(this.HtmlFontFamilyCMSContent_CustomFontUrl))
            {
                // The stylesheet link goes into head ahead of the style block, so this URL can
                // supply a family named in HtmlFontFamilyCmsContent.
                linkCustomFont = "<link href='" + this.HtmlFontFamilyCMSContent_CustomFontUrl + "' rel='stylesheet'/>";
            }
            string fontFamilyTag = "";
            if (!string.IsNullOrEmpty(this.HtmlFontFamilyCmsContent))
            {
                // The value is inserted as given. It must already be valid CSS font-family text,
                // with quotes around names that contain spaces.
                fontFamilyTag += "font-family: " + this.HtmlFontFamilyCmsContent + "; ";
            }
            string fontSizeTag = "";
            // Zero or negative means no font-size declaration, so the web view keeps its default
            // size. For example, fontSizeDefault -1 on Android with "16" configured gives
            // "font-size: 16px;".
            if (getFontSizeForHtmlFontFamilyCMSContent(fontSizeDefault) > 0)
            {
                fontSizeTag += "font-size: " + getFontSizeForHtmlFontFamilyCMSContent(fontSizeDefault) + "px;";
            }

            // inlineCss follows the body rule inside the same style element. Its rules therefore
            // override the font settings wherever specificity is equal.
            htmlCss = "<style>body{" + fontFamilyTag + fontSizeTag + "}" + inlineCss + "</style>";
            // paddingLeftStyle is prepended to the content, so it ends up at the start of body
            // rather than in head.
            pageContent = paddingLeftStyle + pageContent;
            // Result shape: html, then head holding the optional link and the style, then body
            // holding paddingLeftStyle followed by pageContent.
            htmlContent += "<html><head>" + linkCustomFont + htmlCss + "</head><body>" + pageContent + "</body></html>";
            return htmlContent;
        }

        /// <summary>
        /// Convert html page content with padding left style
        /// </summary>
        /// <param name="pageContent">The page content.</param>
        /// <param name="fontSizeDefault">The font size default.</param>
        /// <param name="inlineCss">The inline CSS.</param>
        /// <returns>System.String.</returns>
        public string ConvertHtmlPageContentWithPaddingLeftStyle(string pageContent, int fontSizeDefault = -1, string inlineCss = "")
        {
            // This block sits later in the document than the head style. At equal specificity its
            // zero left margin and padding win over any margin or padding set through inlineCss.
            string paddingLeftStyle = "<style type=\"text/css\">html,body{margin-left:0px;padding-left:0px}\r\n</style>\r\n";

            return this.ConvertHtmlPageContent(pageContent, fontSizeDefault, inlineCss, paddingLeftStyle);
        }

        /// <summary>
        /// Gets a value indicating whether [show benefit section].
        /// </summary>
        /// <value><c>true</c> if [show benefit section]; otherwise, <c>false</c>.</value>
        public bool ShowBenefitSection => MyAccountSubTabConfig.BenefitBadge.ShowSection;

        /// <summary>
        /// Gets a value indicating whether [show benefit image].
        /// </summary>
        /// <value><c>true</c> if [show benefit image]; otherwise, <c>false</c>.</value>
        public bool ShowBenefitImage => MyAccountSubTabConfig.BenefitBadge.ShowBadgeImage;

        /// <summary>
        /// Gets a value indicating whether [show benefit name].
        /// </summary>
        /// <value><c>true</c> if [show benefit name]; otherwise, <c>false</c>.</value>
        public bool ShowBenefitName => MyAccountSubTabConfig.BenefitBadge.ShowName;

        /// <summary>
        /// Gets or sets a value indicating whether [allow showing instruction page].
        /// </summary>
        /// <value><c>true</c> if [allow showing instruction page]; otherwise, <c>false</c>.</value>
        public bool AllowShowingInstructionPage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow showing instruction page first time].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow showing instruction page first time]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowShowingInstructionPageFirstTime { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow hiding boarding page on first application open].
        /// </summary>
        /// <value><c>true</c> if [allow hiding boarding page on first application open]; otherwise, <c>false</c>.</value>
        public bool AllowHidingBoardingPageOnFirstAppOpen { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is brand tile full width.
        /// </summary>
        /// <value><c>true</c> if this instance is brand tile full width; otherwise, <c>false</c>.</value>
        public bool IsBrandTileFullWidth { get; set; }

        /// <summary>
        /// Gets or sets the brands URL.
        /// </summary>
        /// <value>The brands URL.</value>
        public string BrandsURL { get; set; }

        /// <summary>
        /// Gets or sets the receipt.
        /// </summary>
        /// <value>The receipt.</value>
        public ReceiptConfig Receipt { get; set; }

        /// <summary>
        /// Gets or sets the more information URL.
        /// </summary>
        /// <value>The more information URL.</value>
        public string MoreInfoUrl { get; set; }

        /// <summary>
        /// Gets or sets the age required.
        /// </summary>
        /// <value>The age required.</value>
        public int AgeRequired { get; set; }

        /// <summary>
        /// Gets or sets the carousel auto slide interval.
        /// </summary>
        /// <value>The carousel auto slide interval.</value>
        public int CarouselAutoSlideInterval { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [use location data for nearest store].
        /// </summary>
        /// <value><c>true</c> if [use location data for nearest store]; otherwise, <c>false</c>.</value>
        public bool GeoFencingTrackingEnable { get; set; }

        /// <summary>
        /// Gets or sets the location tracking interval  in second.
        /// </summary>
        /// <value>The location tracking interval.</value>
        public int GeoFencingTrackingInterval { get; set; }

        /// <summary>
        /// Gets or sets the geofencing maximum distance nearest store.
        /// in meter
        /// </summary>
        /// <value>The maximum distance nearest.</value>
        public double GeoFencingMaximumDistanceNearest { get; set; }

        /// <summary>
        /// Gets or sets the location tracking interval
        /// in second
        /// </summary>
        /// <value>The location tracking interval.</value>
        public int LocationTrackingInterval { get; set; }

        /// <summary>
        /// Gets or sets the maximum distance for display nearest branch bage in search store result screen
        /// in meter
        /// </summary>
        /// <value>The maximum distance nearest.</value>
        public double MaximumDistanceNearest { get; set; }

        /// <summary>
        /// Gets or sets the maximum display nearest items.
        /// </summary>
        /// <value>The maximum display nearest items.</value>
        public int MaxDisplayedNearestItems { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [display voucher redeem tab].
        /// </summary>
        /// <value><c>true</c> if [display voucher redeem tab]; otherwise, <c>false</c>.</value>
        public bool DisplayVoucherRedeemTab { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [display voucher expired tab].
        /// </summary>
        /// <value><c>true</c> if [display voucher expired tab]; otherwise, <c>false</c>.</value>
        public bool DisplayVoucherExpiredTab { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [display voucher collect tab].
        /// </summary>
        /// <value><c>true</c> if [display voucher collect tab]; otherwise, <c>false</c>.</value>
        public bool DisplayVoucherCollectTab { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [display voucher active tab].
        /// </summary>
        /// <value><c>true</c> if [display voucher active tab]; otherwise, <c>false</c>.</value>
        public bool DisplayVoucherActiveTab { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [display voucher used tab].
        /// </summary>
        /// <value><c>true</c> if [display voucher used tab]; otherwise, <c>false</c>.</value>
        public bool DisplayVoucherUsedTab { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow language selection on first application open].
        /// </summary>
        /// <value><c>true</c> if [allow language selection on first application open]; otherwise, <c>false</c>.</value>
        public bool AllowLanguageSelectionOnFirstAppOpen { get; set; }

        /// <summary>
        /// Gets or sets the message fetching new item interval.
        /// interval in second
        /// </summary>
        /// <value>The message fetching new item interval.</value>
        public int MessageFetchingNewItemInterval { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [store display filter section].
        /// </summary>
        /// <value><c>true</c> if [store display filter section]; otherwise, <c>false</c>.</value>
        public bool StoreDisplayFilterSection { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [display member progress bar].
        /// </summary>
        /// <value><c>true</c> if [display member progress bar]; otherwise, <c>false</c>.</value>
        public bool DisplayMemberProgressBar { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [display renewal member progress bar].
        /// </summary>
        /// <value><c>true</c> if [display renewal member progress bar]; otherwise, <c>false</c>.</value>
        public bool DisplayRenewalMemberProgressBar { get; set; }

        /// <summary>
        /// Gets or sets the type of the membership back card member identify.
        /// </summary>
        /// <value>The type of the membership back card member identify.</value>
        public MemberIdentifyType MembershipBackCardMemberIdentifyType { get; set; }

        /// <summary>
        /// Gets or sets the signup contact preference display mode.
        /// </summary>
        /// <value>The signup contact preference display mode.</value>
        public string SignupContactPreferenceDisplayMode { get; set; }

        /// <summary>
        /// Gets or sets the list pre load res infos.
        /// </summary>
        /// <value>The list pre load res infos.</value>
        [JsonProperty("preLoadHomePageWebContentResources")]
        public IList<Wallet.Models.Network.Responses.PreLoadResourcesInfo> ListPreLoadResInfos { get; set; }

        /// <summary>
        /// Gets or sets the list pre load introduction infos.
        /// </summary>
        /// <value>The list pre load introduction infos.</value>
        [JsonProperty("preLoadInstructionPages")]
        public IList<Wallet.Models.Network.Responses.PreLoadIntroductionInfo> ListPreLoadIntroductionInfos { get; set; }

        /// <summary>
        /// Gets or sets the list pre load res infos my account.
        /// </summary>
        /// <value>The list pre load res infos my account.</value>
        [JsonProperty("preLoadMyAccountWebContentResources")]
        public IList<Wallet.Models.Network.Responses.PreLoadResourcesInfo> ListPreLoadResInfos_MyAccount { get; set; }

        /// <summary>
        /// Gets or sets the list geo fencing locations.
        /// </summary>
        /// <value>The list geo fencing locations.</value>
        [JsonProperty("geoFencingLocations")]
        public IList<Wallet.Models.Network.Responses.GeoFencingLocationResponse> ListGeoFencingLocations { get; set; }

        /// <summary>
        /// Gets or sets the ui setting.
        /// </summary>
        /// <value>The ui setting.</value>
        [JsonProperty("uiSetting")]
        public UISetting UISetting { get; set; }

        /// <summary>
        /// Gets or sets the type of the profile update form.
        /// </summary>
        /// <value>The type of the profile update form.</value>
        [JsonProperty("profileUpdateFormType")]
        public Wallet.Models.Network.Responses.ProfileFormStatus ProfileUpdateFormType { get; set; }

        /// <summary>
        /// Gets or sets the membership card text.
        /// </summary>
        /// <value>The membership card text.</value>
        public MembershipCardTextSetting MembershipCardText { get; set; }

        /// <summary>
        /// Gets or sets the membership card expiry text.
        /// </summary>
        /// <value>The membership card expiry text.</value>
        public MembershipCardTextSetting MembershipCardExpiryText { get; set; }

        /// <summary>
        /// Gets or sets the membership card customer no text.
        /// </summary>
        /// <value>The membership card customer no text.</value>
        public MembershipCardTextSetting MembershipCardCustomerNoText { get; set; }

        /// <summary>
        /// Gets or sets the membership card tier text.
        /// </summary>
        /// <value>The membership card tier text.</value>
        public MembershipCardTextSetting MembershipCardTierText { get; set; }

        /// <summary>
        /// Gets or sets the menu items.
        /// </summary>
        /// <value>The menu items.</value>
        public IList<MenuItem> MenuItems
        {
            // When logged out, this always gives the before-login list from the "menuItems" key.
            // When logged in, it gives the after-login list, or the before-login list if the
            // after-login list is empty.
            get
            {
                return !AppSettings.Instance.IsUserLoggedIn()
                    ? this.menuItemBeforeLogin
                    : this.menuItemAfterLogin.Count > 0 ? this.menuItemAfterLogin : this.menuItemBeforeLogin;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [classical style].
        /// </summary>
        /// <value><c>true</c> if [classical style]; otherwise, <c>false</c>.</value>
        public bool ClassicalStyle { get; set; }

        /// <summary>
        /// Gets or sets the menu item after login.
        /// </summary>
        /// <value>The menu item after login.</value>
        public IList<MenuItem> MenuItemAfterLogin
        {
            // Write-only; the values are read back through MenuItems. Assign an empty list rather
            // than null, because MenuItems reads Count on this list when the user is logged in.
            set { this.menuItemAfterLogin = value; }
        }

        /// <summary>
        /// 0: default
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int GetThemeVersionNumber()
        {
            // Null or empty means version 0, the default theme. Any other value must be integer
            // text, so "2" gives 2; other text makes int.Parse throw to the caller.
            if (this.ThemeVersion == null || this.ThemeVersion == "")
            {
                return 0;
            }
            return int.Parse(this.ThemeVersion);
        }

        /// <summary>
        /// Gets the list sections.
        /// </summary>
        /// <returns>IList&lt;PreLoadResourcesInfo&gt;.</returns>
        public IList<Wallet.Models.Network.Responses.PreLoadResourcesInfo> GetListSections()
        {
            // When logged out, this returns a new list holding only IsPublic sections. When logged
            // in, it returns the configured list itself, so changes to the result change the
            // config. A null config list stays null in both cases.
            if (!AppSettings.Instance.IsUserLoggedIn())
            {
                return this.ListPreLoadResInfos?.Where(item => item.IsPublic).ToList();
            }
            return this.ListPreLoadResInfos;
        }

        /// <summary>
        /// Gets the list sections_ my account.
        /// </summary>
        /// <returns>IList&lt;PreLoadResourcesInfo&gt;.</returns>
        public IList<Wallet.Models.Network.Responses.PreLoadResourcesInfo> GetListSections_MyAccount()
        {
            // Same rule as GetListSections, applied to the My Account resources.
            if (!AppSettings.Instance.IsUserLoggedIn())
            {
                return this.ListPreLoadResInfos_MyAccount?.Where(item => item.IsPublic).ToList();
            }
            return this.ListPreLoadResInfos_MyAccount;
        }

        /// <summary>
        /// Gets the control string value.
        /// </summary>
        /// <param name="controlID">The control identifier.</param>
        /// <param name="pageID">The page identifier.</param>
        /// <param name="defVal">The definition value.</param>
        /// <returns>System.String.</returns>
        public string GetControlStringValue(string controlID, string pageID, string defVal)
        {
            try
            {
                string strVal = defVal;

                // Only the first page with a matching PageId and the first element with a matching
                // ControlId count; later duplicates are ignored. A null PageConfigs or Elements
                // list throws here, and the method returns defVal.
                var page = this.PageConfigs.Where(item => item.PageId == pageID).FirstOrDefault();
                UIElement element = page?.Elements.Where(item => item.ControlId == controlID).FirstOrDefault();
                // Missing or empty text keeps defVal, so configuration cannot replace the default
                // with an empty string.
                if (element != null && element.TextContent != null && !string.IsNullOrEmpty(element.TextContent.Value))
                {
                    strVal = element.TextContent.Value;
                }

                return strVal;
            }
            catch (Exception ex)
            {

            }
            return defVal;
        }

        /// <summary>
        /// Gets the control boolean value.
        /// </summary>
        /// <param name="controlID">The control identifier.</param>
        /// <param name="pageID">The page identifier.</param>
        /// <param name="defVal">if set to <c>true</c> [definition value].</param>
        /// <returns><c>true</c> if XXXX, <c>false</c> otherwise.</returns>
        public bool GetControlBooleanValue(string controlID, string pageID, bool defVal)
        {
            try
            {
                var page = this.PageConfigs.Where(item => item.PageId == pageID).FirstOrDefault();
                UIElement element = page?.Elements.Where(item => item.ControlId == controlID).FirstOrDefault();
                // A found element returns its IsVisible even when that is false. defVal applies
                // only when the page or element is absent or the lookup throws.
                if (element != null)
                    return element.IsVisible;
            }
            catch (Exception ex)
            {

            }
            return defVal;
        }

        /// <summary>
        /// Determines whether the specified controlID is exist.
        /// </summary>
        /// <param name="controlID">The control identifier.</param>
        /// <param name="pageID">The page identifier.</param>
        /// <returns><c>true</c> if the specified controlID is exist; otherwise, <c>false</c>.</returns>
        public bool IsControlExist(string controlID, string pageID)
        {
            try
            {
                var page = this.PageConfigs.Where(item => item.PageId == pageID).FirstOrDefault();
                UIElement element = page?.Elements.Where(item => item.ControlId == controlID).FirstOrDefault();
                // Presence alone decides the result; the element's IsVisible is not consulted.
                if (element != null)
                    return true;
            }
            catch (Exception ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Determines whether [is visible control] [the specified controlID].
        /// </summary>
        /// <param name="controlID">The control identifier.</param>
        /// <param name="pageID">The page identifier.</param>
        /// <returns><c>true</c> if [is visible control] [the specified controlID]; otherwise, <c>false</c>.</returns>
        public bool IsVisibleControl(string controlID, string pageID)
        {
            try
            {
                var page = this.PageConfigs.Where(item => item.PageId == pageID).FirstOrDefault();
                UIElement element = page?.Elements.Where(item => item.ControlId == controlID).FirstOrDefault();
                // Same lookup as GetControlBooleanValue, but the fallback is always false.
                if (element != null)
                    return element.IsVisible;
            }
            catch (Exception ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Gets the integer value control.
        /// </summary>
        /// <param name="controlID">The control identifier.</param>
        /// <param name="pageID">The page identifier.</param>
        /// <param name="defVal">The definition value.</param>
        /// <returns>System.Int32.</returns>
        public int GetIntegerValueControl(string controlID, string pageID, int defVal = 0)
        {
            try
            {
                var page = this.PageConfigs.Where(item => item.PageId == pageID).FirstOrDefault();
                UIElement element = page?.Elements.Where(item => item.ControlId == controlID).FirstOrDefault();
                // TextContent must be set on the element. A null TextContent, non-numeric text or
                // a value beyond Int32 range throws, and the method returns defVal. Example: "30"
                // gives 30.
                if (element != null && !string.IsNullOrEmpty(element.TextContent.Value))
                    return int.Parse(element.TextContent.Value);
            }
            catch (Exception ex)
            {

            }
            return defVal;
        }

        /// <summary>
        /// Gets or sets the page configs.
        /// </summary>
        /// <value>The page configs.</value>
        public List<PageConfig> PageConfigs { get; set; }

        /// <summary>
        /// Gets or sets the error messages.
        /// </summary>
        /// <value>The error messages.</value>
        public IList<KeyValLang> ErrorMessages { get; set; }

        /// <summary>
        /// Gets or sets up.
        /// </summary>
        /// <value>Up.</value>
        public IList<DynamicForm> SignUps { get; set; }

        /// <summary>
        /// Gets or sets the profiles.
        /// </summary>
        /// <value>The profiles.</value>
        public IList<DynamicForm> Profiles { get; set; }

        /// <summary>
        /// Gets or sets the header points.
        /// </summary>
        /// <value>The header points.</value>
        public IList<HeaderPointConfig> HeaderPoints { get; set; }

        /// <summary>
        /// Gets or sets the menu config.
        /// </summary>
        /// <value>The menu config.</value>
        public MenuConfig MenuConfig { get; set; }

        /// <summary>
        /// Gets or sets the game config.
        /// </summary>
        /// <value>The game config.</value>
        [JsonProperty("gameSetting")]
        public GameConfigModel GameConfig { get; set; }

        /// <summary>
        /// Gets or sets the default utilized location code.
        /// </summary>
        /// <value>The default utilized location code.</value>
        public string DefaultUtilizedLocationCode { get; set; }

        /// <summary>
        /// Gets or sets the type of the member card code image display.
        /// </summary>
        /// <value>The type of the member card code image display.</value>
        [JsonProperty("memberCardCodeImageDisplay")]
        public BarCodeFormat MemberCardCodeImageDisplay { get; set; }

        /// <summary>
        /// Gets or sets the type of the voucher code image display.
        /// </summary>
        /// <value>The type of the voucher code image display.</value>
        [JsonProperty("voucherCodeImageDisplay")]
        public BarCodeFormat VoucherCodeImageDisplay { get; set; }

        /// <summary>
        /// Gets or sets the voucher information display mode.
        /// </summary>
        /// <value>The voucher information display mode.</value>
        [JsonProperty("voucherInfoDisplayMode")]
        public VoucherDisplayMode VoucherInfoDisplayMode { get; set; }

        /// <summary>
        /// Gets or sets the redeemable voucher mode.
        /// </summary>
        /// <value>The redeemable voucher mode.</value>
        [JsonProperty("redeemableVoucherMode")]
        public RedeemableVoucherMode RedeemableVoucherMode { get; set; }

        /// <summary>
        /// Gets or sets the voucher layout configuration.
        /// </summary>
        /// <value>The voucher layout configuration.</value>
        [JsonProperty("voucherListInfo")]
        public VoucherDisplayConfig VoucherLayoutConfig { get; set; }

        /// <summary>
        /// Gets or sets the used voucher display voucher number.
        /// </summary>
        /// <value>The used voucher display voucher number.</value>
        [JsonProperty("usedVoucherDisplayVoucherNumberType")]
        public DisplayVoucherNumberType UsedVoucherDisplayVoucherNumberType { get; set; }

        /// <summary>
        /// Gets or sets the type of the used voucher display voucher number code.
        /// </summary>
        /// <value>The type of the used voucher display voucher number code.</value>
        [JsonProperty("usedVoucherDisplayVoucherNumberCodeType")]
        public BarCodeFormat UsedVoucherDisplayVoucherNumberCodeType { get; set; }

        /// <summary>
        /// Gets or sets the height of the used voucher display voucher number code.
        /// </summary>
        /// <value>The height of the used voucher display voucher number code.</value>
        [JsonProperty("usedVoucherDisplayVoucherNumberCodeHeight")]
        public int UsedVoucherDisplayVoucherNumberCodeHeight { get; set; }

        /// <summary>
        /// Gets or sets the voucher image width height aspect ratio.
        /// </summary>
        /// <value>The voucher image width height aspect ratio.</value>
        [JsonProperty("voucherImageWidthHeightAspectRatio")]
        public float VoucherImageWidthHeightAspectRatio { get; set; } = 1.5f;

        /// <summary>
        /// Gets or sets the external login type.
        /// </summary>
        /// <value>The external login type.</value>
        [JsonProperty("externalLoginType")]
        public ExternalLoginType ExternalLoginType { get; set; } = new ExternalLoginType();

        /// <summary>
        /// Gets or sets the my account sub tab configuration.
        /// </summary>
        /// <value>The my account sub tab configuration.</value>
        [JsonProperty("myAccountMenuTab")]
        public MyAccountSubTabConfig MyAccountSubTabConfig { get; set; }

        /// <summary>
        /// Gets or sets the color voucher form indicator.
        /// </summary>
        /// <value>The color voucher form indicator.</value>
        [JsonProperty("colorVoucherFormIndicator")]
        private string ColorVoucherFormIndicator { get; set; }

        /// <summary>
        /// Gets the color of the voucher form indicator.
        /// </summary>
        /// <returns>Color.</returns>
        public Color getColorVoucherFormIndicator()
        {
            // The colour text is a private property filled through its JsonProperty attribute, so
            // this method is its only reader.
            try
            {
                // Any exception from parsing the configured text falls back to red.
                return Color.FromHex(this.ColorVoucherFormIndicator);
            }
            catch (Exception ex)
            {

            }
            return Color.Red;
        }

        /// <summary>
        /// Gets or sets the currency code.
        /// </summary>
        /// <value>The currency code.</value>
        public string CurrencyCode
        {
            get
            {
                // Null or empty is replaced by "MYR" on read and stored. Setting null or "" later
                // brings back "MYR" on the next read.
                if (string.IsNullOrEmpty(this.currencyCode))
                {
                    this.currencyCode = "MYR";
                }
                return this.currencyCode;
            }
            set
            {
                this.currencyCode = value;
            }
        }


        /// <summary>
        /// Gets a value indicating whether [is sign up check box show].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is sign up check box show]; otherwise, <c>false</c>.
        /// </value>
        public bool IsSignUpCheckBoxShow
        {
            get
            {
                // A null mode counts as checkbox, which makes checkbox the default display.
                // Matching uses lower-cased text, so "CheckBox" and "checkbox" both match.
                if (this.SignupContactPreferenceDisplayMode == null || (this.SignupContactPreferenceDisplayMode != null && this.SignupContactPreferenceDisplayMode.ToLower().Equals("checkbox")))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [is sign up picker show].
        /// </summary>
        /// <value><c>true</c> if [is sign up picker show]; otherwise, <c>false</c>.</value>
        public bool IsSignUpPickerShow
        {
            get
            {
                // Needs an explicit "dropdown" in any letter case; null gives false.
                if (this.SignupContactPreferenceDisplayMode != null && this.SignupContactPreferenceDisplayMode.ToLower().Equals("dropdown"))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [is sign up radio binary show].
        /// </summary>
        /// <value><c>true</c> if [is sign up radio binary show]; otherwise, <c>false</c>.</value>
        public bool IsSignUpRadioBtnShow
        {
            get
            {
                // Needs an explicit "radioyn" in any letter case; null gives false.
                if (this.SignupContactPreferenceDisplayMode != null && this.SignupContactPreferenceDisplayMode.ToLower().Equals("radioyn"))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [is sign up group show].
        /// </summary>
        /// <value><c>true</c> if [is sign up group show]; otherwise, <c>false</c>.</value>
        public bool IsSignUpGroupShow
        {
            get
            {
                // Exact match only, so "grouptab" does not count as "group".
                if (this.SignupContactPreferenceDisplayMode != null && this.SignupContactPreferenceDisplayMode.ToLower().Equals("group"))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [is sign up group tab show].
        /// </summary>
        /// <value><c>true</c> if [is sign up group tab show]; otherwise, <c>false</c>.</value>
        public bool IsSignUpGroupTabShow
        {
            get
            {
                // Distinct from "group". Because the five mode values differ, at most one of the
                // five display flags is true for any mode.
                if (this.SignupContactPreferenceDisplayMode != null && this.SignupContactPreferenceDisplayMode.ToLower().Equals("grouptab"))
                {
                    return true;
                }
                return false;
            }
        }
    }

    /// <summary>
    /// Class MobileConfig.
    /// </summary>
    public class MobileConfig
    {
        /// <summary>
        /// Gets the application list.
        /// </summary>
        /// <value>The application list.</value>
        [JsonProperty("app")]
        public IList<InitialData> AppList { get; set; }
    }

    /// <summary>
    /// Class InitialData.
    /// </summary>
    public class InitialData
    {
        /// <summary>
        /// Gets the application configuration.
        /// </summary>
        /// <value>The application configuration.</value>
        public AppConfig AppConfig { get; set; }

        /// <summary>
        /// Gets the themes.
        /// </summary>
        /// <value>The themes.</value>
        public IList<Theme> Themes { get; set; }
    }

    /// <summary>
    /// Class MembershipCardTextSetting.
    /// </summary>
    public class MembershipCardTextSetting
    {
        /// <summary>
        /// Gets or sets the position x.
        /// </summary>
        /// <value>The position x.</value>
        public double pos_X { get; set; }

        /// <summary>
        /// Gets or sets the position x align.
        /// </summary>
        /// <value>The position x align.</value>
        public HorizontalAlignment pos_XAlign { get; set; }

        /// <summary>
        /// Gets or sets the position y.
        /// </summary>
        /// <value>The position y.</value>
        public double pos_Y { get; set; }

        /// <summary>
        /// Gets or sets the position y align.
        /// </summary>
        /// <value>The position y align.</value>
        public VerticalAlignment pos_YAlign { get; set; }

        /// <summary>
        /// Gets or sets the date format string.
        /// </summary>
        /// <value>The date format string.</value>
        public string DateFormatString { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="MembershipCardTextSetting" /> is enable.
        /// </summary>
        /// <value><c>true</c> if enable; otherwise, <c>false</c>.</value>
        public bool Enable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="MembershipCardTextSetting" /> is capital.
        /// </summary>
        /// <value><c>true</c> if capital; otherwise, <c>false</c>.</value>
        public bool IsCapital { get; set; } = true;
    }
}
