/*
 * Serves access menus, mobile configs, brands, settings and sign-up form content, either straight
 * from WalletService or, when TURN_ON is set, from a store reached through the IFileHelper
 * dependency service. Each getter builds a key, checks IsExpired, tries the stored copy, and on a
 * miss or a read failure calls WalletService and stores the result with CacheData. One cached
 * timestamp, loaded by InitCache, governs expiry for every key. Expiry removes each key written in
 * this process and reloads that timestamp. The theme version and theme list helpers use the same
 * store but skip the TURN_ON check.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Responses;
using Wallet.Models.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Wallet.Utils
{
    /// <summary>
    /// GetInstance hands out one shared object. The constructor is public, so an instance built
    /// separately keeps its own key set, timestamp and theme name.
    /// </summary>
    public class LocalCache
    {
        /// <summary>
        /// While this is false, every getter except the theme helpers returns WalletService's
        /// answer directly. InitCache, CacheMobileConfigAfterLogin and ClearCache also return at
        /// once, so none of the storage code in them runs.
        /// </summary>
        private static readonly bool TURN_ON = false;

        // Key are used to get and save data
        private readonly string KEY_CACHED_TIME = "cached-time";
        private readonly string KEY_GET_SETTINGS = "get-settings";
        private readonly string KEY_GET_MOBILE_CONFIGS = "get-mobile-configs";
        private readonly string KEY_GET_BRANDS = "get-brands";
        private readonly string KEY_GET_SIGNUP_FORM_CONTENT = "get-signup-form-content";
        private readonly string KEY_GET_ACCESS_MENUS = "get-access-menus";
        private readonly string KEY_THEME_VERSION = "theme-version";
        /// <summary>
        /// Every key passed to CacheData during this process. ClearCache removes exactly these from
        /// storage, and as a HashSet it holds each key once however often it is written.
        /// </summary>
        private HashSet<string> mListCacheKeys = new HashSet<string>();
        private static LocalCache instance;
        /// <summary>
        /// Compared with the absolute minute gap computed in IsExpired.
        /// </summary>
        private int mTimeExpired = 720; // (Minutes) 720 => 12h -- 1/2 day
        /// <summary>
        /// Starts at construction time, so the cache counts as fresh until InitCache loads the
        /// stored value. InitCache then replaces it asynchronously on the main thread.
        /// </summary>
        private DateTime mTimeCached = DateTime.Now;
        /// <summary>
        /// Set by GetMobileConfigs and read by CreateKeyForMobileConfig, so
        /// CacheMobileConfigAfterLogin writes under the key of the most recent GetMobileConfigs
        /// call.
        /// </summary>
        private string mThemeName;


        public LocalCache()
        {
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object afterwards.
        /// </summary>
        public static LocalCache GetInstance()
        {
            if (instance == null)
            {
                instance = new LocalCache();
            }
            return instance;
        }

        /// <summary>
        /// Loads the stored cached-time into mTimeCached. If reading throws, the current time
        /// becomes the new start and is written back, which also adds its key to mListCacheKeys.
        /// </summary>
        public void InitCache()
        {
            if (!TURN_ON) return;
            // The read is posted to the main thread, so InitCache returns before mTimeCached is
            // updated.
            Device.BeginInvokeOnMainThread(async () => {
                try
                {
                    mTimeCached = await GetCacheData<DateTime>(KEY_CACHED_TIME);
                }
                catch (Exception e)
                {
                    mTimeCached = DateTime.Now;
                    CacheData(KEY_CACHED_TIME, mTimeCached);
                }
            });
        }

        /// <summary>
        /// A stamp 750 minutes old gives 750 &gt; 720, so the cache is cleared and true is
        /// returned; at 700 minutes the result is false. Clearing is a side effect of the check, so
        /// any getter that asks may wipe every tracked key.
        /// </summary>
        private bool IsExpired()
        {
            DateTime currentTime = DateTime.Now;
            // Duration() drops the sign, so a stamp lying more than the limit in the future also
            // counts as expired.
            TimeSpan timeDifference = mTimeCached.Subtract(currentTime);
            if (timeDifference.Duration().TotalMinutes > mTimeExpired)
            {
                // Clear all cached values into local storage
                ClearCache();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The key is per customer: customer number 123 gives "get-access-menus.123", so one
        /// customer's stored menus are never read for another.
        /// </summary>
        private string CreateKeyForGetAccessMenus()
        {
            string cardNumber = App.Instance.AppSettings.CustomerNumber;
            string key = KEY_GET_ACCESS_MENUS + "." + cardNumber;
            return key;
        }

        /// <summary>
        /// Get Access Menus App via cache or network
        /// </summary>
        /// <returns>menu list</returns>
        public async Task<IList<Models.MenuItem>> GetAccessMenus()
        {
            if (!TURN_ON)
            {
                return await WalletService.GetMenus();
            }

            string keyCache = CreateKeyForGetAccessMenus();
            IList<Models.MenuItem> responseData = null;
            // Check if data expired or not, if not, get data in cache
            if (!IsExpired())
            {
                // A read failure of any kind is treated the same as an empty cache, and the code
                // falls through to the network call.
                try
                {
                    responseData = await GetCacheData<IList<Models.MenuItem>>(keyCache);
                }
                catch (Exception e)
                {
                    responseData = null;
                }
            }

            // If In Cache, no data or expired. Call API to get new data
            if (responseData == null)
            {
                // The fresh result is written back, and its key is recorded so that ClearCache can
                // remove it later.
                responseData = await WalletService.GetMenus();
                CacheData(keyCache, responseData);
            }
            return responseData;
        }

        /// <summary>
        /// Combines theme, language and customer so each combination is stored separately. A null
        /// theme with language fr-FR and customer 123 gives "get-mobile-configs.empty.fr-FR.123"; a
        /// null language becomes "en-US".
        /// </summary>
        private string CreateKeyForMobileConfig()
        {
            string themeName = mThemeName ?? "empty";
            string langCode = AppSettings.Instance.CurrentLanguageCode ?? "en-US";
            string cardNumber = App.Instance.AppSettings.CustomerNumber;
            string key = KEY_GET_MOBILE_CONFIGS + "." + themeName + "." + langCode + "." + cardNumber;
            return key;
        }

        public async Task<InitialData> GetMobileConfigs(string themeName = null)
        {
            if (!TURN_ON)
            {
                return await WalletService.GetAppConfig(themeName);
            }

            // Must be set before the key is built, since CreateKeyForMobileConfig reads this field
            // and not the parameter.
            mThemeName = themeName;
            string keyCache = CreateKeyForMobileConfig();
            InitialData responseData = null;
            // Check if data expired or not, if not, get data in cache
            if (!IsExpired())
            {
                try
                {
                    responseData = await GetCacheData<InitialData>(keyCache);
                }
                catch (Exception e)
                {
                    responseData = null;
                }
            }

            // If In Cache, no data or expired. Call API to get new data
            if (responseData == null)
            {
                responseData = await WalletService.GetAppConfig(themeName);
                CacheData(keyCache, responseData);
            }
            return responseData;

        }

        /// <summary>
        /// Wraps the already loaded app config and current theme in an InitialData and stores it
        /// under the mobile-config key. A later GetMobileConfigs with the same theme, language and
        /// customer can then be served from storage. The key uses mThemeName from the previous
        /// GetMobileConfigs call.
        /// </summary>
        public void CacheMobileConfigAfterLogin()
        {
            if (!TURN_ON) return;
            var data = new InitialData()
            {
                AppConfig = App.Instance.appConfig,
                Themes = new List<Theme>() { App.Instance.AppTheme }
            };

            string keyCache = CreateKeyForMobileConfig();
            CacheData(keyCache, data);
        }

        /// <summary>
        /// Per-customer key for brands, built the same way as the access-menus key.
        /// </summary>
        private string CreateKeyForBrands()
        {
            string cardNumber = App.Instance.AppSettings.CustomerNumber;
            string key = KEY_GET_BRANDS + "." + cardNumber;
            return key;
        }
        public async Task<IList<BrandInfo>> GetBrands()
        {
            if (!TURN_ON)
            {
                return await WalletService.GetBrands();
            }

            IList<BrandInfo> responseData = null;
            string keyCache = CreateKeyForBrands();
            // Check if data expired or not, if not, get data in cache
            if (!IsExpired())
            {
                try
                {
                    responseData = await GetCacheData<IList<BrandInfo>>(keyCache);
                }
                catch (Exception e)
                {
                    responseData = null;
                }
            }

            // If In Cache, no data or expired. Call API to get new data
            if (responseData == null)
            {
                responseData = await WalletService.GetBrands();
                CacheData(keyCache, responseData);
            }
            return responseData;
        }

        public async Task<MobileSetting> GetSettings()
        {
            if (!TURN_ON)
            {
                return await WalletService.GetSetting();
            }

            MobileSetting responseData = null;
            // A fixed key, so one stored copy of the settings is shared by every customer and
            // language.
            string keyCache = KEY_GET_SETTINGS;
            // Check if data expired or not, if not, get data in cache
            if (!IsExpired())
            {
                try
                {
                    responseData = await GetCacheData<MobileSetting>(keyCache);
                }
                catch (Exception e)
                {
                    responseData = null;
                }
            }

            // If In Cache, no data or expired. Call API to get new data
            if (responseData == null)
            {
                responseData = await WalletService.GetSetting();
                CacheData(keyCache, responseData);
            }
            return responseData;

        }

        public async Task<SignUpContentResponse> GetSignUpFormContent()
        {
            if (!TURN_ON)
            {
                return await WalletService.GetSignUpFormContent();
            }

            SignUpContentResponse responseData = null;
            // A fixed key like the one for settings: one copy serves all customers and languages.
            string keyCache = KEY_GET_SIGNUP_FORM_CONTENT;
            // Check if data expired or not, if not, get data in cache
            if (!IsExpired())
            {
                try
                {
                    responseData = await GetCacheData<SignUpContentResponse>(keyCache);
                }
                catch (Exception e)
                {
                    responseData = null;
                }
            }

            // If In Cache, no data or expired. Call API to get new data
            if (responseData == null)
            {
                responseData = await WalletService.GetSignUpFormContent();
                CacheData(keyCache, responseData);
            }
            return responseData;

        }



        /// <summary>
        /// Returns the stored current theme version, falling back to the literal "50095" when
        /// nothing is stored or the read throws. It does not check TURN_ON, so it always reads
        /// storage.
        /// </summary>
        public async Task<string> GetThemeVersion()
        {
            string data = null;
            try
            {
                data = await GetCacheData<string>(KEY_THEME_VERSION);
            }
            catch (Exception e)
            {
                data = null;
            }

            if (data == null)
            {
                data = "50095";
            }

            return data;
        }

        /// <summary>
        /// Writes under the plain "theme-version" key, which is separate from the per-version keys
        /// made by CreateThemeVersionkey. It goes through CacheData, so ClearCache can remove it.
        /// </summary>
        public void SaveThemeVersion(string themeVersion)
        {
            CacheData(KEY_THEME_VERSION, themeVersion);
        }

        /// <summary>
        /// Version "7" gives the key "theme-version.7", so each version's theme list has its own
        /// entry.
        /// </summary>
        public string CreateThemeVersionkey(string themeVersion)
        {
            string key = KEY_THEME_VERSION + "." + themeVersion;
            return key;
        }

        /// <summary>
        /// Returns null when no list is stored for that version or when reading throws, so callers
        /// must handle null.
        /// </summary>
        public async Task<IList<Theme>> GetThemeFromVersion(string themeVersion)
        {
            IList<Theme> data = null;
            string key = CreateThemeVersionkey(themeVersion);
            try
            {
                data = await GetCacheData<IList<Theme>>(key);
            }
            catch (Exception e)
            {
                data = null;
            }
            return data;
        }

        public void SaveThemeFromVersion(string themeVersion, IList<Theme> listTheme)
        {
            string key = CreateThemeVersionkey(themeVersion);
            CacheData(key, listTheme);
        }

        /// <summary>
        /// Reads and writes both look up IFileHelper through DependencyService on every call.
        /// </summary>
        private async Task<T> GetCacheData<T>(string key)
        {
            var data = await DependencyService.Get<IFileHelper>().GetData<T>(key);
            return data;
        }

        /// <summary>
        /// Records the key after the write so that ClearCache can find it. Only keys written in
        /// this process are known to it.
        /// </summary>
        private void CacheData(string key, object val)
        {
            DependencyService.Get<IFileHelper>().SetData(key, val);

            // Add key to clear list
            mListCacheKeys.Add(key);
        }

        /// <summary>
        /// Deletes from storage only; the key stays in mListCacheKeys.
        /// </summary>
        private void RemoveCacheData(string key)
        {
            DependencyService.Get<IFileHelper>().RemoveData(key);
        }

        /// <summary>
        ///  Clear all cached value into Local storage.
        /// </summary>
        public void ClearCache()
        {
            // While TURN_ON is false nothing is removed, including keys written by the theme
            // helpers.
            if (!TURN_ON) return;
            //Clear memory cached
            foreach (string key in mListCacheKeys)
            {
                RemoveCacheData(key);
            }

            //Init cached Time
            InitCache();
        }
    }
}
