/*
 * Holds the app's mobile settings, mostly deserialized with Newtonsoft.Json. Properties without a
 * JsonProperty attribute use their own names as keys. Besides plain values, it has lookups that
 * pick a mobile format rule by code and filter the state list by country code. Version picks the
 * version string for the current platform.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Wallet.Utils;

namespace Wallet.Models.Settings
{
    public class MobileSetting
    {
        /// <summary>
        /// Reads through App.Instance.AppSettings on every access, so it always returns whichever
        /// MobileSettings object is loaded at that moment.
        /// </summary>
        public static MobileSetting Instance => App.Instance.AppSettings.MobileSettings;

        [JsonProperty("MobileFormatValidations")]
        public IList<MobileFormatValidation> MobileFormatValidations { get; set; } = new List<MobileFormatValidation>();

        /// <summary>
        /// Always returns an object. When the list is null or empty, or nothing matches, the result
        /// is a blank rule with empty Code and RegEx and MaxLength -1, whose GetMaxLength gives 20.
        /// </summary>
        public MobileFormatValidation GetMobileFormatValidation(string mobileCode)
        {
            if (MobileFormatValidations == null || MobileFormatValidations.Count == 0) return new MobileFormatValidation();

            // Exact, case-sensitive match on Code. When several entries share a code,
            // FirstOrDefault keeps the first in list order.
            var acceptFormats = MobileFormatValidations.Where(item => item.Code == mobileCode);

            return acceptFormats.FirstOrDefault() ?? new MobileFormatValidation();
        }

        /// <summary>
        /// Gives an empty list when the country code is null or empty, or when regX does not
        /// contain it. Otherwise it keeps the States whose Value contains the code followed by "/".
        /// For example, code "AB" keeps a state with Value "AB/01".
        /// </summary>
        public IList<ListItem> GetStateFromCountryCode(string countryCodde, string regX)
        {
            if (string.IsNullOrEmpty(countryCodde) || !regX.Contains(countryCodde)) return new List<ListItem>();
            // When States is null, the null-conditional makes the method return null, not an empty
            // list.
            return States?.Where(item => item.Value.Contains(countryCodde+"/")).ToList();
        }

        public string FirstDisplayCountryName { get; set; }
        public string ApiUrl { get; set; }
        public string LocationCode { get; set; }
        public string FeedbackCategory { get; set; }
        public string FeedbackSource { get; set; }
        public string FeedbackSendTo { get; set; }
        public string FeedBackNonMemberNumber { get; set; }
        public bool UpgradeRequired { get; set; }
        public bool LogoutUser { get; set; }
        public bool ClearCache { get; set; }
        public int HomeImageInterval { get; set; }
        public int IntervalRefreshDataMin { get; set; }
        public int IntervalCheckLoggerMin { get; set; }
        public int NumberOfTransactions { get; set; }
        public string UserToken { get; set; }
        public string CustomerServiceFacebookUrl { get; set; }
        public string CustomerServiceContactNumber { get; set; }
        public string CustomerServiceEmailAddress { get; set; }
        public string CustomerServiceEmailSubject { get; set; }
        public string CustomerServiceEmailSenderMask { get; set; }
        public string[] CountryCodes { get; set; }
        public Dictionary<string, MembershipInfo> MembershipTermConditions { get; set; }
        public string TermCode { get; set; }
        public string AboutUrl { get; set; }
        public string TCUrl { get; set; }
        public string ConsentUrl { get; set; }
        public string SignUpMembershipName { get; set; }
        public string SignUpSiloName { get; set; }
        public string UserName { get; set; }
        public Dictionary<string, System.DateTime?> CacheExpires { get; set; }
        public string FeedBackNonMemberProfileToken { get; set; }
        public IList<MenuItem> MenuItems { get; set; }
        
        /// <summary>
        /// Read from the JSON key "faceBookURL", which differs in case from the property name.
        /// </summary>
        [JsonProperty("faceBookURL")]
        public string FacebookUrl { get; set; }

        [JsonProperty("noVoucherBanner")]
        public string NoVoucherBanner { get; set; }

        public string CommunicationUrl { get; set; }
        public string DefaultCurrency { get; set; }
        public string DefaultProductCode { get; set; }
        public string AvailableVoucherSubTypes { get; set; }
        public string DisplayVoucherSubTypes { get; set; }
        public string UsableVoucherType { get; set; }
        public string FeedbackTemplateId { get; set; }
        public string FeedbackAckTemplateId { get; set; }
        public string FeedbackEmailAddress { get; set; }

        [JsonProperty("emailRegex")]
        public string EmailRegex { get; set; }

        /// <summary>
        /// Filled from the JSON key "membershipCardsContent", not from a key named after the
        /// property.
        /// </summary>
        [JsonProperty("membershipCardsContent")]
        public IList<MembershipResource> MembershipResources { get; set; }

        /// <summary>
        /// Filled from the JSON key "loginBanner".
        /// </summary>
        [JsonProperty("loginBanner")]
        public string LoginScreenBackgroundURL { get; set; }

        [JsonProperty("minimumVersion")]
        public string MinimumVersion { get; set; }

        [JsonProperty("versionAndroid")]
        public string VersionAndroid { get; set; }

        [JsonProperty("versionIOS")]
        public string VersionIOS { get; set; }

        /// <summary>
        /// Computed rather than serialized. It returns VersionIOS on iOS and VersionAndroid on any
        /// other runtime platform.
        /// </summary>
        public string Version => Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS ? VersionIOS : VersionAndroid;
        /// <summary>
        /// Used by GetStateFromCountryCode, which matches on each item's Value.
        /// </summary>
        public IList<ListItem> States { get; set; }
    }
}
