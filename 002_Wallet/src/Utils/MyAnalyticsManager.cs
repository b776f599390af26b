/*
 * Sends analytics events through the IFirebaseAnalytics dependency service, and also holds number
 * formatting helpers and a tap guard. Page events take their event name and their on/off switch
 * from a CustomLabel built for the page ID. An empty text or a hidden label sends nothing, and
 * StartAnalytics must have enabled tracking before any event leaves. CommonUtils groups digits
 * with invariant-culture commas, then swaps in the separator text of the "PointFormat" label.
 * TapManager keeps one flag that all its Allow methods share, so only one guarded action or task
 * runs at a time.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet.Utils
{
    public class MyAnalyticsManager
    {
        /// <summary>
        /// Starts false, so every tracking method sends nothing until StartAnalytics passes true.
        /// Passing false switches tracking off again.
        /// </summary>
        private static Boolean _isFirebaseTrackingEnable = false;

        /// <summary>
        /// Built once when the type initialises, so the device ID is read a single time. The same
        /// dictionary goes with every event that uses AppInfo.
        /// </summary>
        private static Dictionary<string, string> AppInfo = CreateAppInfo();
        #region Setup
        private static Dictionary<string, string> CreateAppInfo()
        {
            var info = new Dictionary<string, string>();
            info.Add("DeviceID", Hardware.DeviceId);
            return info;
        }

        public static void StartAnalytics(Boolean isFirebaseTrackingEnable)
        {
            _isFirebaseTrackingEnable = isFirebaseTrackingEnable;
        }

        #endregion

        #region Tracking
        /// <summary>
        /// Sends the event ID as given, carrying only the device ID; null or empty IDs are dropped.
        /// </summary>
        public static void TrackingPageWithEventID(string eventID)
        {
            if (!string.IsNullOrEmpty(eventID) && _isFirebaseTrackingEnable)
            {
                DependencyService.Get<IFirebaseAnalytics>().SendEvent(eventID, AppInfo);
            }
        }
        /// <summary>
        /// The event name is the label text for this page ID. The member number is added only when
        /// UserInfo is in the memory cache and login has succeeded; otherwise only the device ID is
        /// sent.
        /// </summary>
        public static void TrackingPage(string pageID)
        {

            // The label is built only to read its Text and IsVisible for this page; it is not
            // added to any view.
            CustomLabel customTrackingLabel = new CustomLabel("AnalyticTracking", pageID, null, null);
            if (!string.IsNullOrEmpty(customTrackingLabel.Text))
            {
                if (customTrackingLabel.IsVisible)
                {
                    var info = new Dictionary<string, string>();
                    info.Add("DeviceID", Hardware.DeviceId);
                    var memberInfo = (MemberInfoResponse)WalletExtension.GetMemCachedDataFromKey("UserInfo");
                    if (memberInfo != null && App.Instance.IsLoginSuccess)
                    {
                        info.Add("MemberNumber", memberInfo.MembershipSummary.MemberNo);
                    }
                    if (_isFirebaseTrackingEnable)
                    {
                        DependencyService.Get<IFirebaseAnalytics>().SendEvent(customTrackingLabel.Text, info);
                    }
                }
            }
        }


        /// <summary>
        /// Works like TrackingPage, but adds VoucherCode when a non-empty one is given, and never
        /// adds the member number.
        /// </summary>
        public static void TrackingPageWithData(string pageID, string voucherCode = "")
        {

            CustomLabel customTrackingLabel = new CustomLabel("AnalyticTracking", pageID, null, null);
            if (!string.IsNullOrEmpty(customTrackingLabel.Text))
            {
                if (customTrackingLabel.IsVisible)
                {
                    var info = new Dictionary<string, string>();
                    info.Add("DeviceID", Hardware.DeviceId);
                    if (!String.IsNullOrEmpty(voucherCode))
                    {
                        info.Add("VoucherCode", voucherCode);
                    }
                    if (_isFirebaseTrackingEnable)
                    {
                        DependencyService.Get<IFirebaseAnalytics>().SendEvent(customTrackingLabel.Text, info);
                    }
                }
            }
        }


        /// <summary>
        /// Unlike the other page methods, this one sends even when the label text is empty. Text
        /// "Home" and menu "Offers" give "Home-Offers", while empty text gives just "Offers".
        /// </summary>
        public static void TrackingCustomPage(string pageID, string menuName)
        {
            CustomLabel customTrackingLabel = new CustomLabel("AnalyticTracking", pageID, null, null);
            if (customTrackingLabel.IsVisible)
            {
                string tmpPageId = string.IsNullOrEmpty(customTrackingLabel.Text) ? "" : customTrackingLabel.Text + "-";
                if (_isFirebaseTrackingEnable)
                {
                    DependencyService.Get<IFirebaseAnalytics>().SendEvent(tmpPageId + menuName, AppInfo);
                }
            }
        }



        /// <summary>
        /// Turns each runtime property of args into a string entry. An object with Screen = "Home"
        /// and Count = 2 gives Screen → "Home" and Count → "2". The dictionary is built before the
        /// empty-name check, so the properties are read even when nothing is sent.
        /// </summary>
        public static void TrackingManyData(string eventName, object args)
        {
            var dic = new Dictionary<string, string>();
            foreach (var propertyInfo in args.GetType().GetRuntimeProperties())
            {
                // GetRuntimeProperties also returns non-public and static properties, and each
                // value's ToString result is used as the entry.
                dic.Add(propertyInfo.Name, propertyInfo.GetValue(args, null).ToString());
            }

            if (string.IsNullOrEmpty(eventName))
                return;
            if (_isFirebaseTrackingEnable)
            {
                DependencyService.Get<IFirebaseAnalytics>().SendEvent(eventName, dic);
            }
        }

        /// <summary>
        /// Uses the label for "AnalyticTrackingTopMenu" on HomeWebContentPage. With text "Top" and
        /// menu ID "Deals", the event is "Top-Deals", carrying the shared AppInfo.
        /// </summary>
        public static void TrackingTopMenuInHomeWebContentPage(string topMenuID)
        {
            CustomLabel customTrackingLabel = new CustomLabel("AnalyticTrackingTopMenu", "HomeWebContentPage", null, null);
            if (!string.IsNullOrEmpty(customTrackingLabel.Text))
            {
                if (customTrackingLabel.IsVisible)
                {
                    string tmpPageId = topMenuID;
                    if (!string.IsNullOrEmpty(customTrackingLabel.Text))
                    {
                        tmpPageId = customTrackingLabel.Text + "-" + topMenuID;
                    }

                    if (string.IsNullOrEmpty(tmpPageId))
                        return;

                    if (_isFirebaseTrackingEnable)
                    {
                        DependencyService.Get<IFirebaseAnalytics>().SendEvent(tmpPageId, AppInfo);
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Static helpers; the constructor holds no state.
    /// </summary>
    public class CommonUtils
    {
        public CommonUtils()
        {
        }

        /// <summary>
        /// Positive IDs pass through unchanged; zero or negative ones are replaced with
        /// App.Instance.AppSettings.AutoIncreateID.
        /// </summary>
        public static int GenerateID(int _id)
        {
            int tmpID = _id;
            if (tmpID <= 0)
            {
                tmpID = App.Instance.AppSettings.AutoIncreateID;
            }
            return tmpID;
        }

        /// <summary>
        /// Returns its argument unchanged.
        /// </summary>
        public static double Calculate_CharacterSpacing(double kLetterSpacing)
        {
            return kLetterSpacing;
        }

        /// <summary>
        /// N0 with invariant culture rounds to whole numbers and groups with commas, and a null
        /// number gives an empty string. The commas are then replaced by the PointFormat label
        /// text: 1234567.6 becomes "1,234,568", and with "." as that text, "1.234.568". If the
        /// label lookup throws, the comma form is kept.
        /// </summary>
        public static string ConvertNumber(double? number)
        {
            var result = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:N0}", number);
            try
            {
                var pointFormat = new CustomLabel("PointFormat", "CommonPage", null, null);
                result = result.Replace(",", pointFormat.Text.ToString());
            }
            catch (Exception e)
            {

            }

            return result;
        }

        /// <summary>
        /// Places the caller's format inside a composite format, so "N2" and 1234.5 give "1,234.50"
        /// with invariant culture. A format string that does not parse makes String.Format throw
        /// FormatException to the caller.
        /// </summary>
        public static string ConvertNumberInTransaction(double? number, string mTransactionAmountFormat)
        {
            string format = "{0:" + mTransactionAmountFormat + "}";
            return String.Format(System.Globalization.CultureInfo.InvariantCulture, format, number);
        }

        /// <summary>
        /// Parses the text as an int and groups it as ConvertNumber does, so "1234567" becomes
        /// "1,234,567" before the separator swap. Text that int.Parse rejects, such as "12.5", null
        /// or a value beyond int range, is returned unchanged. If only the label lookup fails, the
        /// comma form is returned.
        /// </summary>
        public static string ConvertNumberFromString(string strNumber)
        {
            string result = strNumber;
            try
            {
                result = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:N0}", int.Parse(strNumber));
                var pointFormat = new CustomLabel("PointFormat", "CommonPage", null, null);
                result = result.Replace(",", pointFormat.Text.ToString());
            }
            catch (Exception e)
            {

            }

            return result;
        }

        /// <summary>
        /// Spells the number in English by recursing on millions, thousands and hundreds. For 1234,
        /// "one thousand " leaves 234 and "two hundred " leaves 34. "and " is added because words
        /// already exist, then "thirty" and "-four", giving "one thousand two hundred and
        /// thirty-four". Exact multiples such as 1000 end with a trailing space.
        /// </summary>
        public static string NumberToWords(int number)
        {
            if (number == 0)
                return "zero";

            // int.MinValue has no positive counterpart, so Math.Abs throws OverflowException for
            // it.
            if (number < 0)
                return "minus " + NumberToWords(Math.Abs(number));
            string words = "";

            if ((number / 1000000) > 0)
            {
                words += NumberToWords(number / 1000000) + " million ";
                number %= 1000000;
            }
            if ((number / 1000) > 0)
            {
                words += NumberToWords(number / 1000) + " thousand ";
                number %= 1000;
            }
            if ((number / 100) > 0)
            {
                words += NumberToWords(number / 100) + " hundred ";
                number %= 100;
            }
            if (number > 0)
            {


                if (words != "")
                    words += "and ";

                // Below 20 the units table gives the word directly. From 20 up, the tens word and
                // the units word are joined with a hyphen, as in "forty-two"; exact tens such as
                // 40 get no suffix.
                var unitsMap = new[] { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten", "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen" };
                var tensMap = new[] { "zero", "ten", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };

                if (number < 20)
                    words += unitsMap[number];
                else
                {
                    words += tensMap[number / 10];
                    if ((number % 10) > 0)
                        words += "-" + unitsMap[number % 10];
                }

            }

            return words;
        }
    }

    /// <summary>
    /// Guards against repeated taps with one isTapped flag shared by every method of the instance.
    /// Callers share the guard only if they all use GetInstance.
    /// </summary>
    public class TapManager
    {
        private bool isTapped;
        private int defautDuration = 300;
        private int shortDuration;
        private int longDuration;

        public TapManager()
        {
            isTapped = false;
            shortDuration = defautDuration;
            // The short window is 300 ms and the long one is six times that, 1800 ms.
            longDuration = defautDuration * 6;
        }

        #region Singleton
        private static TapManager instance;
        public static TapManager GetInstance()
        {
            if (instance == null)
            {
                instance = new TapManager();
            }
            return instance;
        }
        #endregion


        /// <summary>
        /// Runs the task only when nothing is guarded right now, and ignores further calls until it
        /// finishes. The finally resets the flag even when the task throws, and the exception still
        /// reaches the caller.
        /// </summary>
        public async System.Threading.Tasks.Task AllowOneAsync(Func<System.Threading.Tasks.Task> awaitableTask)
        {
            if (!isTapped)
            {
                try
                {
                    isTapped = true;
                    if (awaitableTask != null)
                    {
                        await awaitableTask();
                    }
                }
                finally
                {
                    isTapped = false;
                }
            }
        }

        /// <summary>
        /// The flag is cleared by a timer after the duration, not when the action ends. A second
        /// tap within 300 or 1800 ms is ignored however quickly the action returns. The timer
        /// starts before the action, so the flag still resets if the action throws.
        /// </summary>
        private void AllowOne(Action action, double duration)
        {
            if (!isTapped)
            {
                isTapped = true;
                if (action != null)
                {
                    Device.StartTimer(TimeSpan.FromMilliseconds(duration), () => {
                        isTapped = false;
                        // Returning false stops Device.StartTimer from repeating.
                        return false;
                    });
                    action();
                }
            }
        }

        public void AllowOneShortDuration(Action action)
        {
            AllowOne(action, shortDuration);
        }

        public void AllowOneLongDuration(Action action)
        {
            AllowOne(action, longDuration);
        }
    }
}
