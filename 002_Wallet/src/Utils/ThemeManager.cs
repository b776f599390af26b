/*
 * Decides where the app's theme list comes from, loads it, and supplies per-theme colour strings.
 * GetThemesAsync works out a local version and JSON, then lets CheckTypeGettingTheme choose
 * between the server, an embedded JSON resource and the local JSON. The result is deserialised
 * with Newtonsoft.Json, and parse failures are reported through App. After each server download
 * the request path and response are also posted through SendExceptionLog. The colour helpers read
 * the current ThemeName from the app config and fall back to the caller's default.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Wallet.Models;
using Wallet.Models.JsonModels;
using Wallet.Models.Network;
using Wallet.Models.Network.Responses;
using Wallet.Views.Custom;
using Newtonsoft.Json;

namespace Wallet.Utils
{
    /// <summary>
    /// GetInstance creates one shared instance on first use; the border radius cache lives on that
    /// instance.
    /// </summary>
    public class ThemeManager
    {
        public ThemeManager()
        {
        }

        #region Singleton
        private static ThemeManager instance;
        public static ThemeManager GetInstance()
        {
            if (instance == null)
            {
                instance = new ThemeManager();
            }
            return instance;
        }
        #endregion

        //Cached
        int BorderRadiusInpuit = -1;
        /// <summary>
        /// Puts the cached radius back to -1 so the next GetBorderRadiusInput reads it from a fresh
        /// CustomButton.
        /// </summary>
        public void ResetBorderRadiusInput()
        {
            BorderRadiusInpuit = -1;
        }

        /// <summary>
        /// -1 marks an empty cache. The first call builds a CustomButton for BorderRadiusInput on
        /// CommonPage and keeps its CornerRadius, and later calls return the kept value. A negative
        /// CornerRadius is never kept, so it is re-read on each call.
        /// </summary>
        public int GetBorderRadiusInput()
        {
            if(BorderRadiusInpuit < 0)
            {
                var btn  =  new CustomButton("BorderRadiusInput", "CommonPage", null);
                BorderRadiusInpuit = btn.CornerRadius;
                return btn.CornerRadius;
            } else
            {
                return BorderRadiusInpuit;
            }
            
        }

        /// <summary>
        /// Uses the item's ThemeVersion, or the default when item is null, and raises anything
        /// below the default to the default, so the result is never lower than it.
        /// </summary>
        public int GetThemeVersion(ThemeDBItem item)
        {
            int defaultVersion = int.Parse("50095");
            int version = item == null ? int.Parse("50095") : item.ThemeVersion;
            if (version < defaultVersion)
            {
                version = defaultVersion;
            }
            return version;
        }

        /// <summary>
        /// Gives an empty string for a null item, which GetThemesAsync tests with IsNullOrEmpty.
        /// </summary>
        public string GetThemeJson(ThemeDBItem item)
        {
            if (item != null)
            {
                return item.JsonValue;
            }
            return "";
        }

        /// <summary>
        /// The three sources CheckTypeGettingTheme can pick.
        /// </summary>
        enum ThemeGettingType
        {
            FROM_API = 0,
            FROM_FILE = 1,
            FROM_CACHE = 2
        }
        public async Task<IList<Theme>> GetThemesAsync(string themeName, int serverThemeVersion)
        {
            IList<Theme> themes = null;
            ThemeDBItem item = null;
            // item is null at this point, so localVersion comes out as the default and localJson
            // as an empty string.
            int localVersion = GetThemeVersion(item);
            string localJson = GetThemeJson(item);
            ThemeGettingType type = CheckTypeGettingTheme(localVersion, serverThemeVersion);
            switch (type)
            {
                case ThemeGettingType.FROM_API:
                    // Downloads the JSON for this theme and version, with the version sent as its
                    // decimal string.
                    ThemeResponse response = await WalletService.GetThemeJsonContent(themeName, serverThemeVersion.ToString());
                    themes = ConvertJsonContentToThemeObj<IList<Theme>>(response.ThemeJSONContent);
                    //Send Report to server.
                    ExceptionReportModel report = new ExceptionReportModel();
                    report.CreatedDate = DateTime.Now.ToString();
                    // The recorded request path is "/theme/" + name + "." + version, e.g.
                    // "/theme/Name.7", and the whole response is serialised as the reported
                    // response.
                    report.RequestApi = "/theme/" + themeName + "." + serverThemeVersion;
                    report.ResponseApi = JsonConvert.SerializeObject(response);
                    List<ExceptionReportModel> reportList = new List<ExceptionReportModel>(){ report};
                    // The report is awaited, so GetThemesAsync completes only after it has been
                    // sent.
                    await WalletService.SendExceptionLog(reportList);
                    break;
                case ThemeGettingType.FROM_CACHE:
                    // With no local JSON, this case leaves themes null.
                    if (!string.IsNullOrEmpty(localJson))
                    {
                        themes = ConvertJsonContentToThemeObj<IList<Theme>>(localJson);
                    }
                    break;
                case ThemeGettingType.FROM_FILE:
                    themes = await GetJSONThemeFromDeviceResourcesAsync(themeName);
                    break;
            }
            return themes;
        }

        /// <summary>
        /// Reads an embedded resource from the assembly that holds ConfigurationLoader. An empty
        /// name or a resource that is not found gives an empty string rather than an exception.
        /// </summary>
        protected static async Task<string> ReadFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }

            var stream = typeof(ConfigurationLoader).GetTypeInfo().Assembly.GetManifestResourceStream(fileName);
            if (stream == null)
            {
                return string.Empty;
            }

            using (var reader = new System.IO.StreamReader(stream))
            {
                return await reader.ReadToEndAsync();
            }
        }

        /// <summary>
        /// On a parse exception, the message and stack trace are put on App's shared report model
        /// and SendExceptionReport is called. default(T) is then returned, which is null for a
        /// list.
        /// </summary>
        private T ConvertJsonContentToThemeObj<T>(string themeJsonContent)
        {
            T themes = default(T);
            try
            {
                themes = JsonConvert.DeserializeObject<T>(themeJsonContent);
            }
            catch (Exception ex)
            {
                //Send Report to server.
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
            }
            return themes;
        }

        /// <summary>
        /// Check getting theme from: server, local file, cached.
        /// </summary>
        /// <param name="localVersion"></param>
        /// <param name="serverVersion"></param>
        private ThemeGettingType CheckTypeGettingTheme(int localVersion, int serverVersion)
        {
            // A local version of 5 against a server version of 7 gives FROM_API. Equal versions
            // give FROM_FILE when they equal the default and FROM_CACHE otherwise. A local version
            // above the server's gives FROM_FILE.
            try
            {
                int defaultVersion = int.Parse("50095");

                // check download from the internet or from the local file (50095)
                if (localVersion < serverVersion)
                {
                    return ThemeGettingType.FROM_API;
                }
                else if (localVersion == serverVersion)
                {
                    if (localVersion == defaultVersion)
                    {
                        return ThemeGettingType.FROM_FILE;
                    }
                    else
                    {
                        return ThemeGettingType.FROM_CACHE;
                    }
                }
                else
                {
                    return ThemeGettingType.FROM_FILE;
                }
            }
            catch (Exception ex)
            {
            }
            return ThemeGettingType.FROM_FILE;
        }

        /// <summary>
        /// Loads the embedded resource "Wallet.Resources.Jsons.Themes.&lt;themeName&gt;.json"
        /// through App.LoadThemeJson. Any exception is swallowed and null is returned.
        /// </summary>
        private async Task<IList<Theme>> GetJSONThemeFromDeviceResourcesAsync(string themeName)
        {
            IList<Theme> themes = null;
            try
            {
                themes = await App.Instance.LoadThemeJson("Wallet.Resources.Jsons.Themes." + themeName + "." + "json");
            }
            catch (Exception e)
            {
            }
            return themes;
        }

        /// <summary>
        /// Returns a fixed hex string for three exact, case-sensitive theme names. Any other name,
        /// or a null appConfig or ThemeName, gives the caller's default.
        /// </summary>
        public static string ConvertBlackToGreenColor(string defautColor = "#000000")
        {
            string themeName = App.Instance.appConfig?.ThemeName;
            if (themeName != null)
            {
                if (themeName.Equals("dalviLix"))
                    return "#254E46";
                else if (themeName.Equals("Lorretia"))
                    return "#313E51";
                else if (themeName.Equals("TAP"))
                    return "#101820";
            }
            return defautColor;
        }
        /// <summary>
        /// Same as ConvertBlackToGreenColor, with one more theme name mapped, for four in all.
        /// </summary>
        public static string ConvertBlackToGreenColorV2(string defautColor = "#000000")
        {
            string themeName = App.Instance.appConfig?.ThemeName;
            if (themeName != null)
            {
                if (themeName.Equals("dalviLix"))
                    return "#254E46";
                else if (themeName.Equals("Lorretia"))
                    return "#313E51";
                else if (themeName.Equals("Triple"))
                    return "#ffffff";
                else if (themeName.Equals("TAP"))
                    return "#101820";
            }
            return defautColor;
        }

        /// <summary>
        /// Has a different default; two theme names map to a fixed string, and all others keep the
        /// default.
        /// </summary>
        public static string ConvertBlackToGreenColorV3(string defautColor = "#0f3a61")
        {
            string themeName = App.Instance.appConfig?.ThemeName;
            if (themeName != null)
            {
                if (themeName.Equals("Triple") || themeName.Equals("TAP"))
                    return "#000000";
            }
            return defautColor;
        }

        /// <summary>
        /// Only one theme name changes the result; every other case returns the default.
        /// </summary>
        public static string ConvertBlackToGreenColorV4(string defautColor = "#0f3a61")
        {
            string themeName = App.Instance.appConfig?.ThemeName;
            if (themeName != null)
            {
                if (themeName.Equals("TAP"))
                    return "#000000";
            }
            return defautColor;
        }

        /// <summary>
        /// The widest mapping of these helpers, covering six theme names.
        /// </summary>
        public static string ConvertBlackToGreenColor_Button(string defautColor = "#000000")
        {
            string themeName = App.Instance.appConfig?.ThemeName;
            if (themeName != null)
            {
                if (themeName.Equals("dalviLix"))
                    return "#254E46";
                else if (themeName.Equals("Lorretia"))
                    return "#313E51";
                else if (themeName.Equals("Triple"))
                    return "#000000";
                else if (themeName.Equals("IXLATRO"))
                    return "#9adbe8";
                else if (themeName.Equals("Retail"))
                    return "#083b75";
                else if (themeName.Equals("TAP"))
                    return "#000000";
            }
            return defautColor;
        }
    }
}
