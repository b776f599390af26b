/*
 * Static helpers for a Xamarin.Forms app. They check whether sequences are empty and wrap CMS
 * strings in HTML through AppConfig. They keep a key-based memory cache in two App.Instance
 * dictionaries, one for flags and one for data, and find configuration items by comparing a string
 * property with a key. They also format colors, check and request permissions, and refresh the
 * current location on a timer. ControlContainer ties one DynamicForm field to its rendered view
 * and named subviews, and the container lookups find a container by field id and then take its
 * "entry1" subview. For the cache, CacheToMemWithKey sets both flag and data,
 * GetMemCachedDataFromKey reads data only while the flag is true, and ClearCacheWithKey resets
 * both.
 */
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Position = Plugin.Geolocator.Abstractions.Position;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Messaging;
using Plugin.Permissions;
using Refractored.XamForms.PullToRefresh;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Wallet.Models;
using Wallet.Models.Network.Requests;
using Wallet.Views;
using Wallet.Views.Custom;
using static Wallet.Views.Custom.HeaderLayout;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;
using Color = Xamarin.Forms.Color;
using Size = Xamarin.Forms.Size;
using System.Threading.Tasks;
using Permission = Plugin.Permissions.Abstractions.Permission;

namespace Wallet.Helpers
{
    public static class WalletExtension
    {
        /// <summary>
        /// Returns false as soon as the enumeration yields its first item, so at most one element
        /// is read. A null source or a sequence with no items gives true.
        /// </summary>
        public static bool IsNullOrEmpty(this System.Collections.IEnumerable source)
        {
            if (source != null)
            {
                foreach (var item in source)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Same rule for generic sequences. For IEnumerable&lt;T&gt; arguments this overload is
        /// more specific, so it is chosen over the non-generic one.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            if (source != null)
            {
                foreach (var item in source)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// A null or empty prefix or subfix is skipped, e.g. "a".WrappedByStrings("&lt;b&gt;",
        /// null) gives "&lt;b&gt;a". String concatenation treats a null orginalString as empty, so
        /// with a prefix the result is just the wrappers.
        /// </summary>
        public static string WrappedByStrings(this string orginalString, string prefix, string subfix)
        {
            string finalStr = string.IsNullOrEmpty(prefix) ? orginalString : prefix + orginalString;
            if (!string.IsNullOrEmpty(subfix))
                finalStr += subfix;

            return finalStr;
        }

        /// <summary>
        /// Falls back to a fixed sans-serif stack when the configured family is null or empty. For
        /// example, "hi" then becomes "&lt;div style='font-family:Arial, Helvetica,
        /// sans-serif'&gt;hi&lt;/div&gt;".
        /// </summary>
        public static string WrappedByFontFamilyDiv(this string orginalString)
        {
            string fontFamilyName = string.IsNullOrEmpty(AppConfig.Instance.HtmlFontFamilyCmsContent) ? "Arial, Helvetica, sans-serif" : AppConfig.Instance.HtmlFontFamilyCmsContent;
            var prefix = "<div style='font-family:" + fontFamilyName + "'>";
            return orginalString.WrappedByStrings(prefix, "</div>");
        }

        /// <summary>
        /// Null or empty input returns "" without calling AppConfig. Other input is passed on with
        /// -1 and two empty strings, the same -1 the Android variant uses as its default fontSize.
        /// </summary>
        public static string WrappedByFontFamilyDiv_WebView(this string orginalString)
        {
            if (string.IsNullOrEmpty(orginalString)) return "";
            return AppConfig.Instance.ConvertHtmlPageContent(orginalString, -1, "", "");
        }

        /// <summary>
        /// Same empty-input guard, but delegates to the padding-left conversion with -1 and an
        /// empty inline CSS string.
        /// </summary>
        public static string WrappedByFontFamilyDiv_WebViewSpecial(this string orginalString)
        {
            if (string.IsNullOrEmpty(orginalString)) return "";
            return AppConfig.Instance.ConvertHtmlPageContentWithPaddingLeftStyle(orginalString, -1, "");
        }

        /// <summary>
        /// Like the special variant, but lets the caller pass fontSize and inlineCss through to the
        /// padding-left conversion.
        /// </summary>
        public static string WrappedByFontFamilyDiv_WebView_Android(this string orginalString, int fontSize = -1, string inlineCss = "")
        {
            if (string.IsNullOrEmpty(orginalString)) return "";
            return AppConfig.Instance.ConvertHtmlPageContentWithPaddingLeftStyle(orginalString, fontSize, inlineCss);
        }

        /// <summary>
        /// A missing key leaves cached at false through TryGetValue, so unknown keys read as not
        /// cached.
        /// </summary>
        public static bool DataCachedWithKey(this string cachedDataKey)
        {
            bool cached = false;
            App.Instance.CachedFlags.TryGetValue(cachedDataKey, out cached);
            return cached;
        }

        /// <summary>
        /// Checks the flag first. So a key cleared by ClearCacheWithKey, a key never cached and a
        /// key cached with null data all return null, and callers cannot tell them apart from the
        /// result.
        /// </summary>
        public static object GetMemCachedDataFromKey(string cachedDataKey)
        {
            if (DataCachedWithKey(cachedDataKey) == true)
            {
                object data = null;
                App.Instance.CachedData.TryGetValue(cachedDataKey, out data);
                return data;
            }

            return null;
        }

        /// <summary>
        /// Both index setters overwrite any earlier entry, so caching the same key again replaces
        /// the stored object.
        /// </summary>
        public static void CacheToMemWithKey(this string cachedDataKey, object data)
        {
            App.Instance.CachedFlags[cachedDataKey] = true;
            App.Instance.CachedData[cachedDataKey] = data;
        }

        /// <summary>
        /// Leaves the key in both dictionaries with false and null instead of removing it, which
        /// GetMemCachedDataFromKey treats as not cached.
        /// </summary>
        public static void ClearCacheWithKey(string cachedDataKey)
        {
            App.Instance.CachedFlags[cachedDataKey] = false;
            App.Instance.CachedData[cachedDataKey] = null;
        }

        /// <summary>
        /// Returns the Caption of the first pair whose Lang property equals key, using the
        /// reflection-based TryGetValue. A null list gives null, and so does an empty key, because
        /// TryGetValue returns early.
        /// </summary>
        public static string CaptionFrom(this IList<LangCaptionPair> langCaptionPairs, string key)
        {
            if (langCaptionPairs == null)
                return null;

            LangCaptionPair langCaptionPair = null;
            langCaptionPairs.TryGetValue("Lang", key, out langCaptionPair);
            return langCaptionPair ?. Caption;
        }

        /// <summary>
        /// Same lookup as CaptionFrom for LangValuePair, returning Value. It is a plain static
        /// method rather than an extension.
        /// </summary>
        public static string ValueFrom(IList<LangValuePair> langValuePairs, string key)
        {
            if (langValuePairs == null)
                return null;

            LangValuePair langValuePair = null;
            langValuePairs.TryGetValue("Lang", key, out langValuePair);
            return langValuePair ?. Value;
        }

        /// <summary>
        /// R, G and B are scaled from 0..1 to 0..255 and truncated, while alpha stays in 0..1 as
        /// CSS rgba expects. For example, (1, 0.5, 0, 0.5) gives "rgba(255,127,0,0.5)".
        /// </summary>
        public static string GetRGBAString(this Color color)
        {
            int r = (int) (color.R * 255);
            int g = (int) (color.G * 255);
            int b = (int) (color.B * 255);

            string rgbaString = string.Format("rgba({0},{1},{2},{3})", r, g, b, color.A);
            return rgbaString;
        }

        /// <summary>
        /// Channels are written in ARGB order as #AARRGGBB, or as #RRGGBB when outputAlpha is false. For example, (1, 0.5, 0, 0.5) gives
        /// "#7FFF7F00", where 0.5 × 255 = 127.5 truncates to 127 (7F).
        /// </summary>
        public static string ToHexString(this Color color, bool outputAlpha = true)
        {
            int r = (int) (color.R * 255);
            int g = (int) (color.G * 255);
            int b = (int) (color.B * 255);
            int a = (int) (color.A * 255);
            if (!outputAlpha)
                return String.Format("#{0:X2}{1:X2}{2:X2}", r, g, b);
            return String.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", a, r, g, b);
        }

        /// <summary>
        /// Exact, case-sensitive match on four page ids. Any other id maps to Other, and a null
        /// pageId throws because Equals is called on it.
        /// </summary>
        public static HeaderPointPageName PageIdToPageName(string pageId)
        {
            if (pageId.Equals("HomePage"))
                return HeaderPointPageName.Wallet;
            else if (pageId.Equals("VoucherListPage"))
                return HeaderPointPageName.Voucher;
            else if (pageId.Equals("MyAccountPage"))
                return HeaderPointPageName.Profile;
            else if (pageId.Equals("RedemptionCataloguePage"))
                return HeaderPointPageName.RedeempVoucher;
            else
                return HeaderPointPageName.Other;
        }

        /// <summary>
        /// Finds a public property by name with GetRuntimeProperty and returns its value only when
        /// the declared type is exactly string. A missing or non-string property gives null. Any
        /// exception, such as from a null obj, fills App's exception report model, sends it, and
        /// returns null.
        /// </summary>
        public static string GetProppertyValue(object obj, string propName)
        {
            try
            {
                var property = obj.GetType().GetRuntimeProperty(propName);
                if (property == null)
                    return null;

                if (property.PropertyType != typeof(string))
                    return null;

                return property.GetValue(obj) as string;
            }
            catch (Exception e)
            {
                App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                App.Instance.SendExceptionReport();
                return null;
            }
        }

        /// <summary>
        /// Scans the list in order and returns the first element whose named string property equals
        /// key, using reflection on each element. A null or empty key returns false and leaves item
        /// at its default. CaptionFrom and ValueFrom use this with "Lang".
        /// </summary>
        public static bool TryGetValue<TType>(this IList<TType> list, string propertyName, string key, out TType item)
        {
            item = default(TType);
            if (string.IsNullOrEmpty(key))
                return false;

            // key.Equals(null) is false, so elements without the property, or with a null value in
            // it, never match.
            item = list.Where(x => key.Equals(GetProppertyValue(x, propertyName))).FirstOrDefault();
            return (item != null);
        }

        /// <summary>
        /// Finds the container by Id, which is the form field name, then the named subview,
        /// "entry1" by default. Null results when the container or subview is missing, or when the
        /// subview is not a CustomEntryEx.
        /// </summary>
        public static CustomEntryEx EntryById(this IList<ControlContainer> controls, string id, string subviewId = "entry1")
        {
            ControlContainer container = null;
            View subview = null;
            var success = controls.TryGetValue(id, out container);
            // The null-conditional skips the subview lookup when no container matched, leaving
            // subview null.
            container?.Subviews.TryGetValue(subviewId, out subview);

            return subview as CustomEntryEx;
        }

        /// <summary>
        /// Returns the first config whose TabName equals tabName. A null tabName throws because
        /// Equals is called on it.
        /// </summary>
        public static bool TryGetValue(this IList<HeaderPointConfig> elements, string tabName, out HeaderPointConfig config)
        {
            config = elements.Where(x => tabName.Equals(x.TabName)).FirstOrDefault();
            if (config != null)
                return true;

            return false;
        }

        /// <summary>
        /// True only when both the container and its subview exist. Otherwise view stays null.
        /// </summary>
        public static bool TryGetSubview(this IList<ControlContainer> elements, string containerId, string subviewId, out View view)
        {
            view = null;
            var container = elements.Where(x => containerId.Equals(x.Id)).FirstOrDefault();
            if (container != null)
            {
                container.Subviews.TryGetValue(subviewId, out view);
                if (view != null)
                    return true;

                return false;
            }

            return false;
        }

        /// <summary>
        /// Matches on Id, which is FormObject?.Field, so containers without a form object never
        /// match.
        /// </summary>
        public static bool TryGetValue(this IList<ControlContainer> elements, string containerId, out ControlContainer view)
        {
            view = elements.Where(x => containerId.Equals(x.Id)).FirstOrDefault();
            if (view != null)
                return true;

            return false;
        }

        /// <summary>
        /// Matches containers by FBLinkedFieldId and succeeds only when the "entry1" subview exists
        /// and is a CustomEntryEx.
        /// </summary>
        public static bool TryGetEntryByFBLinkedField(this IList<ControlContainer> elements, string key, out CustomEntryEx entry)
        {
            entry = null;

            var container = elements.Where(x => key.Equals(x.FBLinkedFieldId)).FirstOrDefault();
            if (container != null)
            {
                View subview = null;
                container.Subviews.TryGetValue("entry1", out subview);
                entry = subview as CustomEntryEx;
                if (entry != null)
                    return true;

                return false;
            }

            return false;
        }

        /// <summary>
        /// This and the next four lookups share one pattern: return the first element whose key
        /// property equals key, case-sensitively. The key properties are Field, Key, Name, PageId
        /// and ControlId in turn, and a null key throws since Equals is called on it.
        /// </summary>
        public static bool TryGetValue(this IList<DynamicForm> elements, string key, out DynamicForm element)
        {
            element = elements.Where(x => key.Equals(x.Field)).FirstOrDefault();
            return element != null;
        }

        public static bool TryGetValue(this IList<KeyVal> elements, string key, out KeyVal element)
        {
            element = elements.Where(x => key.Equals(x.Key)).FirstOrDefault();
            return element != null;
        }

        public static bool TryGetValue(this IList<StyleElement> elements, string key, out StyleElement element)
        {
            element = elements.Where(x => key.Equals(x.Name)).FirstOrDefault();
            return element != null;
        }

        public static bool TryGetValue(this IList<PageConfig> elements, string key, out PageConfig element)
        {
            element = elements.Where(x => key.Equals(x.PageId)).FirstOrDefault();
            return element != null;
        }

        public static bool TryGetValue(this IList<UIElement> elements, string key, out UIElement element)
        {
            element = elements.Where(x => key.Equals(x.ControlId)).FirstOrDefault();
            return element != null;
        }

        /// <summary>
        /// Gives the name of the immediate base type. For a type with no base type, such as object,
        /// BaseType is null and this throws.
        /// </summary>
        public static string BaseClassName(this System.Type type)
        {
            return type.GetTypeInfo().BaseType.Name;
        }

        public static CustomBoxView CreateSeparator(double containerViewHeight, string id, string pageId)
        {
            return new CustomBoxView(id, pageId) {WidthRequest = 1d, VerticalOptions = LayoutOptions.Center, HeightRequest = (containerViewHeight - 20)};
        }

        /// <summary>
        /// Shows an alert titled with the number. Dialing happens only if the user picks Call, the
        /// number is non-empty and the device can dial. Being async void, callers cannot await it,
        /// and exceptions do not return to them.
        /// </summary>
        public async static void MakePhoneCall(string number, Page page)
        {
            var result = await page.DisplayAlert(number, null, "Call", "Cancel");
            if (result)
            {
                if (!string.IsNullOrEmpty(number) && CrossMessaging.Current.PhoneDialer.CanMakePhoneCall)
                    CrossMessaging.Current.PhoneDialer.MakePhoneCall(number);
            }
        }

        /// <summary>
        /// Dials at once, with no confirmation prompt and no CanMakePhoneCall check. Neither
        /// address nor page affects what happens.
        /// </summary>
        public static void MakePhoneCall(string address, string number, Page page)
        {
            CrossMessaging.Current.PhoneDialer.MakePhoneCall(number);
        }

        /// <summary>
        /// Returns the given font family as is.
        /// </summary>
        public static string DeviceFontFamilyValue(this string fontFamily)
        {
            return fontFamily;
        }

        /// <summary>
        /// Works for whichever permission is passed. It returns true only for Granted and never
        /// asks the user.
        /// </summary>
        public async static Task<bool> CheckCurrentLocationPermission(Permission permission)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                return true;

            return false;
        }

        /// <summary>
        /// Disabled and Restricted return false without asking. Unknown and Denied send a request
        /// and return true only if the first returned status is Granted. Granted, and any other
        /// status, reach the default and return true.
        /// </summary>
        public async static Task<bool> CheckPermission(Permission permission)
        {
            var permissionInstance = Plugin.Permissions.CrossPermissions.Current;
            var status = await permissionInstance.CheckPermissionStatusAsync(permission);
            switch (status)
            {
                case Plugin.Permissions.Abstractions.PermissionStatus.Disabled:
                case Plugin.Permissions.Abstractions.PermissionStatus.Restricted:
                    return false;
                case Plugin.Permissions.Abstractions.PermissionStatus.Unknown:
                    // On iOS 14 or later, a request is started without being awaited, and the
                    // status is polled every 50 ms until it is no longer Unknown. After that, the
                    // request below is sent again and its result decides the outcome.
                    if (Device.RuntimePlatform == "iOS" && DeviceInfo.Version.Major >= 14)
                    {
                        permissionInstance.RequestPermissionsAsync(new Permission[] {permission});
                        await permissionInstance.CheckPermissionStatusAsync(permission);
                        while (await permissionInstance.CheckPermissionStatusAsync(permission) == Plugin.Permissions.Abstractions.PermissionStatus.Unknown)
                        {
                            await Task.Delay(50);
                        }
                    }

                    // Only one permission was asked for, so the first entry of the result
                    // dictionary is the one checked.
                    var results = await permissionInstance.RequestPermissionsAsync(new Permission[] {permission});
                    if (!results.FirstOrDefault().Value.Equals(Plugin.Permissions.Abstractions.PermissionStatus.Granted))
                        return false;

                    break;
                case Plugin.Permissions.Abstractions.PermissionStatus.Denied:
                    results = await permissionInstance.RequestPermissionsAsync(new Permission[] {permission});
                    if (!results.FirstOrDefault().Value.Equals(Plugin.Permissions.Abstractions.PermissionStatus.Granted))
                        return false;

                    break;
                default:
                    break;
            }

            return true;
        }


        /// <summary>
        /// Updates once at once, then every timeInterval minutes. The callback returns true, so the
        /// timer never stops, and each call to this method starts one more repeating timer.
        /// </summary>
        public static void FetchCurrentLocation(int timeInterval)
        {
            UpdateCurrentLocationAsync();
            Device.StartTimer(TimeSpan.FromMinutes(timeInterval), () =>
            {
                UpdateCurrentLocationAsync();
                return true;
            });
        }

        /// <summary>
        /// Stores LocationHelper.GetLocation's result in App.Instance.CurrentLocation. Any
        /// exception is swallowed, so the previous location stays in place.
        /// </summary>
        static async void UpdateCurrentLocationAsync()
        {
            try
            {
                var app = App.Instance;
                Position position = await LocationHelper.GetLocation();
                app.CurrentLocation = position;
            }
            catch (Exception ex)
            {
            }
        }
    }

    /// <summary>
    /// Pairs one dynamic form field with its container view and named subviews. Most properties
    /// read through FormObject and give null or false when it is null, while DisplayType falls back
    /// to CustomControl.
    /// </summary>
    public class ControlContainer
    {
        public string Id
        {
            get { return FormObject?.Field; }
        }

        public string RegEx
        {
            get { return FormObject?.RegEx; }
        }

        public DisplayType DisplayType
        {
            get
            {
                if (FormObject != null)
                    return FormObject.DisplayType;

                return DisplayType.CustomControl;
            }
        }

        public bool IsRequired
        {
            get { return FormObject != null && FormObject.Required; }
        }

        public string FBLinkedFieldId
        {
            get { return FormObject?.FBLinkedField; }
        }

        public string APIFieldName
        {
            get { return FormObject?.APIFieldName; }
        }

        public DynamicForm FormObject { get; set; }

        public bool HasExtraCommand
        {
            get { return FormObject?.extraCommand != null; }
        }

        public View Container { get; set; }

        /// <summary>
        /// Keyed by subview id. The entry lookups above expect the text entry under "entry1".
        /// </summary>
        public Dictionary<string, View> Subviews { get; set; }

        /// <summary>
        /// Keeps outside code from creating a container without its form field and view.
        /// </summary>
        private ControlContainer()
        {
        }

        public ControlContainer(DynamicForm formField, View container, Dictionary<string, View> subviews = null)
        {
            this.FormObject = formField;
            this.Container = container;
            // A null subviews becomes an empty dictionary, so containers built here never give the
            // lookups above a null Subviews.
            this.Subviews = subviews ?? new Dictionary<string, View>();
        }

        /// <summary>
        /// Creates one Interest per ListLookupData item, in the same order. It throws if FormObject
        /// or its ListLookupData is null.
        /// </summary>
        public List<Interest> ConvertItemsToInterests()
        {
            List<Interest> interests = new List<Interest>();
            foreach (var item in FormObject.ListLookupData)
            {
                interests.Add(new Interest(item));
            }

            return interests;
        }
    }
}
