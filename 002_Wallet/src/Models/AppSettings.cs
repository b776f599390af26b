using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Wallet.Models.Settings;
using Wallet.Views.Custom;
using Xamarin.Essentials;

namespace Wallet.Models
{
    /// <summary>
    /// The member's session and the device settings, kept in Preferences so they outlive the app.
    /// </summary>
    public class AppSettings
    {
        static AppSettings instance;
        public static AppSettings Instance => instance ?? (instance = new AppSettings());

        MobileSetting mobileSettings;
        LoginResponse userInfo;

        public string Token
        {
            get => Get(nameof(Token));
            set => Set(nameof(Token), value);
        }

        public string CustomerNumber
        {
            get => Get(nameof(CustomerNumber));
            set => Set(nameof(CustomerNumber), value);
        }

        public string MemberNumber
        {
            get => Get(nameof(MemberNumber));
            set => Set(nameof(MemberNumber), value);
        }

        public string MemberLocationCode
        {
            get => Get(nameof(MemberLocationCode));
            set => Set(nameof(MemberLocationCode), value);
        }

        /// <summary>
        /// en-US until a language is picked.
        /// </summary>
        public string CurrentLanguageCode
        {
            get => Get(nameof(CurrentLanguageCode)) ?? "en-US";
            set => Set(nameof(CurrentLanguageCode), value);
        }

        public string OldProfileMemberNumber
        {
            get => Get(nameof(OldProfileMemberNumber));
            set => Set(nameof(OldProfileMemberNumber), value);
        }

        public string OldProfileToken
        {
            get => Get(nameof(OldProfileToken));
            set => Set(nameof(OldProfileToken), value);
        }

        public string FcmToken
        {
            get => Get(nameof(FcmToken));
            set => Set(nameof(FcmToken), value);
        }

        /// <summary>
        /// Each read gives the next number of a counter kept on the device.
        /// </summary>
        public int AutoIncreateID
        {
            get
            {
                int id = Preferences.Get(nameof(AutoIncreateID), 0) + 1;
                Preferences.Set(nameof(AutoIncreateID), id);
                return id;
            }
        }

        public bool NeedToChangePassword
        {
            get => Preferences.Get(nameof(NeedToChangePassword), false);
            set => Preferences.Set(nameof(NeedToChangePassword), value);
        }

        public bool IntroductionShown
        {
            get => Preferences.Get(nameof(IntroductionShown), false);
            set => Preferences.Set(nameof(IntroductionShown), value);
        }

        /// <summary>
        /// The server's mobile settings as last fetched; empty settings before the first fetch.
        /// </summary>
        public MobileSetting MobileSettings
        {
            get => mobileSettings ?? (mobileSettings = Load<MobileSetting>(nameof(MobileSettings)) ?? new MobileSetting());
            set
            {
                mobileSettings = value;
                Set(nameof(MobileSettings), value == null ? null : JsonConvert.SerializeObject(value));
            }
        }

        /// <summary>
        /// The login result; setting it signs the member in with its token and numbers.
        /// </summary>
        public LoginResponse UserInfo
        {
            get => userInfo ?? (userInfo = Load<LoginResponse>(nameof(UserInfo)));
            set
            {
                userInfo = value;
                Set(nameof(UserInfo), value == null ? null : JsonConvert.SerializeObject(value));
                Token = value?.Token;
                CustomerNumber = value?.CustomerNumber;
                MemberNumber = value?.MemberNumber;
                NeedToChangePassword = value?.NeedPasswordChange ?? false;
            }
        }

        public double UserPoints { get; set; }
        public double UserChances { get; set; }
        public PointExpiry NearestPointExpiry { get; set; }

        public bool IsUserLoggedIn()
        {
            return !string.IsNullOrEmpty(Token) && !string.IsNullOrEmpty(CustomerNumber) && !NeedToChangePassword;
        }

        /// <summary>
        /// Signs the member out; language, intro and mobile settings stay.
        /// </summary>
        public void ClearSessionData()
        {
            UserInfo = null;
            MemberLocationCode = null;
            UserPoints = 0;
            UserChances = 0;
            NearestPointExpiry = null;
        }

        /// <summary>
        /// No push service delivers notification data to the app on this platform.
        /// </summary>
        public bool IsPushNotificationData()
        {
            return false;
        }

        /// <summary>
        /// Remembers the profile that was signed in, so the next login can name it.
        /// </summary>
        public void UpdateOldProfileAutoLogin(string memberNumber)
        {
            OldProfileMemberNumber = memberNumber;
            OldProfileToken = Token;
        }

        /// <summary>
        /// The name of the current language from the language list ("English|en-US,Thai|th-TH"),
        /// or the culture's own name when the list lacks it.
        /// </summary>
        public string LanguageName()
        {
            string code = CurrentLanguageCode;
            string list = new CustomLabel("LanguageText", "MenuLanguagePage").Text ?? "";
            var name = list.Split(',').Select(l => l.Split('|')).FirstOrDefault(l => l.Length == 2 && l[1] == code)?[0];
            if (name != null)
                return name;
            try
            {
                return new CultureInfo(code).NativeName;
            }
            catch (Exception)
            {
                return code;
            }
        }

        static string Get(string key)
        {
            return Preferences.Get(key, null);
        }

        static void Set(string key, string value)
        {
            if (value == null)
                Preferences.Remove(key);
            else
                Preferences.Set(key, value);
        }

        static T Load<T>(string key) where T : class
        {
            string json = Get(key);
            if (string.IsNullOrEmpty(json))
                return null;
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
