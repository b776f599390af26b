/*
 * Formats voucher and validity dates for display, converts between UTC and local time, and gives
 * the bounds of the current month. Most expiry formatters share one order of checks: no date, a
 * date at least limitExpiredYear years ahead (shown as never expiring), a date now or past
 * (expired), more than a day left (the formatted date), and otherwise the whole hours left. Each
 * method reads DateTime.Now or DateTime.Today on every call and keeps no state. Display text comes
 * from the Message strings, the format constants here, and the singular/plural helpers at the end.
 */
using System;
namespace Wallet.Helpers
{
    public static class DateTimeExtension
    {
        public static readonly string DefaultDateTimeFormat = "dd/MM/yyyy";
        public static readonly string DateAndTimeFormat = "dd/MM/yyyy hh:mmtt";
        public static readonly string DefaultMonthYearFormat = "MMM-yyyy";
        public static readonly string DateShortFormat = "dd-MMM-yyyy";

        /// <summary>
        /// A date at least limitExpiredYear (100) years after now counts as never expiring in every
        /// expiry formatter below.
        /// </summary>
        public const int dateOfYear = 365, dateOfMonth = 30;
        public const int limitExpiredYear = 100;
        public const string stringAnd = "\nand ", stringYear = " year", stringDay = " day", stringHour = " hour", stringPlural = "s";
        #region format datetime
        /// <summary>
        /// SpecifyKind only relabels the value as UTC without moving the clock time, so ToLocalTime
        /// always applies the local offset, whatever Kind the input had.
        /// </summary>
        public static DateTime UtcToLocalizedDate(this DateTime dateTime)
        {
            return DateTime.SpecifyKind(dateTime, DateTimeKind.Utc).ToLocalTime();
        }

        /// <summary>
        /// Mirror of UtcToLocalizedDate: the value is relabelled as local, then shifted to UTC.
        /// </summary>
        public static DateTime LocalToUtcDate(this DateTime dateTime)
        {
            return DateTime.SpecifyKind(dateTime, DateTimeKind.Local).ToUniversalTime();
        }

        /// <summary>
        /// Compares against today's midnight, not the current time, so a value earlier today is not
        /// expired; only dates before today are.
        /// </summary>
        public static bool IsExpired(this DateTime dateTime)
        {
            if (dateTime.CompareTo(DateTime.Today) < 0)
            {
                return true;
            }
            return false;
        }
        public static DateTime GetFirstDateOfMonth()
        {
            return new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
        }

        /// <summary>
        /// One millisecond before the first day of next month, so for a 30-day month this is day 30
        /// at 23:59:59.999.
        /// </summary>
        public static DateTime GetLastDateOfMonth()
        {
            var firstDateOfDay = GetFirstDateOfMonth();
            firstDateOfDay = firstDateOfDay.AddMonths(1);
            return firstDateOfDay.AddMilliseconds(-1);
        }

        /// <summary>
        /// On screens narrower than 375 units the month and year go on a second line below the
        /// header text.
        /// </summary>
        public static string GetStringHeaderChances()
        {
            string headerText = Message.HeaderChanceText;
            if (App.ScreenWidth < 375)
            {
                headerText += "\n";
            }
            return headerText + GetStringMonthYear();
        }
        public static string GetStringMonthYear()
        {
            return DateTime.Now.ToString(DefaultMonthYearFormat).ToUpper();
        }

        // get day left from endday to the last time

        public static string caculateDayLeft(this DateTime? endDay, bool isFVExpired = false, string dateFormat = null)
        {
            if (!endDay.HasValue)
            {
                return string.Empty;
            }
            string datetimeFormat = string.IsNullOrEmpty(dateFormat) ? "dd MMMM yyyy" : dateFormat;
            DateTime endDayValue = endDay ?? DateTime.Now;
            if (endDayValue >= DateTime.Now.AddYears(limitExpiredYear))
            {
                return Message.VoucherNeverExpireText;
            }
            else if (endDayValue <= DateTime.Now)
            {
                if (isFVExpired)
                {
                    return Message.ExpiredText + ": " + endDayValue.ToString(datetimeFormat);
                }
                else
                    return Message.ExpiredText;
            }
            // This line is reached only if the end is after now and within 100 years; "more than a
            // day left" picks the date text, otherwise the hours text.
            if (endDayValue.AddDays(-1) >= DateTime.Now)
            {
                return string.Format(Message.ExpiredOnFormatText, endDayValue.ToString(datetimeFormat));
            }
            return string.Format(Message.ExpiredFormatText, getStringHour((endDayValue - DateTime.Now).Hours));
        }
        /// <summary>
        /// Same order of checks as caculateDayLeft, with fixed English text for the far-future case
        /// and for past dates when isFVExpired is set. Both remaining branches use
        /// ValidUntilOnFormatText. The default date format is numeric, "dd MM yyyy".
        /// </summary>
        public static string caculateDayLeft_V2(DateTime? endDay, bool isFVExpired = false, string dateFormat = null)
        {
            if (!endDay.HasValue)
            {
                return string.Empty;
            }
            string datetimeFormat = string.IsNullOrEmpty(dateFormat) ? "dd MM yyyy" : dateFormat;
            DateTime endDayValue = endDay ?? DateTime.Now;
            if (endDayValue >= DateTime.Now.AddYears(limitExpiredYear))
            {
                return "NO EXPIRY";
            }
            else if (endDayValue <= DateTime.Now)
            {
                if (isFVExpired)
                {
                    return "VALID UNTIL " + endDayValue.ToString(datetimeFormat);
                }
                else
                    return Message.ExpiredText;
            }
            if (endDayValue.AddDays(-1) >= DateTime.Now)
            {
                return string.Format(Message.ValidUntilOnFormatText, endDayValue.ToString(datetimeFormat));
            }
            return string.Format(Message.ValidUntilOnFormatText, getStringHour((endDayValue - DateTime.Now).Hours));
        }
        /// <summary>
        /// The caller supplies strFormat, which takes the date or hours text as its {0}. With the
        /// default empty strFormat, string.Format returns an empty string for those branches.
        /// isUpper only changes the never-expire text and the past-date text shown when isFVExpired
        /// is set. The not-yet-expired branches are never upper-cased.
        /// </summary>
        public static string caculateDayLeft_V3(DateTime? endDay, bool isFVExpired = false, string dateFormat = null, string strFormat = "", bool isUpper = true)
        {
            if (!endDay.HasValue)
            {
                return string.Empty;
            }
            string datetimeFormat = string.IsNullOrEmpty(dateFormat) ? "dd MM yyyy" : dateFormat;
            DateTime endDayValue = endDay ?? DateTime.Now;
            if (endDayValue >= DateTime.Now.AddYears(limitExpiredYear))
            {
                if (!isUpper)
                {
                    return Message.VoucherNeverExpireText;
                }
                return Message.VoucherNeverExpireText.ToUpper();
            }
            else if (endDayValue <= DateTime.Now)
            {
                if (isFVExpired)
                {
                    if (!isUpper)
                    {
                        return string.Format(strFormat, endDayValue.ToString(datetimeFormat));
                    }
                    else
                        return string.Format(strFormat, endDayValue.ToString(datetimeFormat).ToUpper());
                }
                else
                    return Message.ExpiredText;
            }
            if (endDayValue.AddDays(-1) >= DateTime.Now)
            {
                return string.Format(strFormat, endDayValue.ToString(datetimeFormat));
            }
            return string.Format(strFormat, getStringHour((endDayValue - DateTime.Now).Hours));
        }
        /// <summary>
        /// Unlike the other expiry formatters, a missing date means redeemable now rather than an
        /// empty string. When redeemBeforeFormat is null or empty, Message.RedeemBeforeOnFormatText
        /// is used instead.
        /// </summary>
        public static string caculateDayLeftForRedeem(this DateTime? endDay, string redeemBeforeFormat = null, string dateFormat = null)
        {
            string datetimeFormat = string.IsNullOrEmpty(dateFormat) ? "dd MMMM yyyy" : dateFormat;
            string redeemBefore = string.IsNullOrEmpty(redeemBeforeFormat) ? Message.RedeemBeforeOnFormatText : redeemBeforeFormat;
            if (!endDay.HasValue)
            {
                return Message.RedeemableNow;
            }
            DateTime endDayValue = endDay ?? DateTime.Now;
            if (endDayValue >= DateTime.Now.AddYears(limitExpiredYear))
            {
                return Message.VoucherNeverExpireText;
            }
            else if (endDayValue <= DateTime.Now)
            {
                return Message.ExpiredText;
            }
            if (endDayValue.AddDays(-1) >= DateTime.Now)
            {
                return string.Format(redeemBefore, endDayValue.ToString(datetimeFormat));
            }
            return string.Format(redeemBefore, getStringHour((endDayValue - DateTime.Now).Hours));
        }
        /// <summary>
        /// Returns the bare date or hours text with no surrounding message, and "No Limit" when
        /// there is no date.
        /// </summary>
        public static string caculateDayLeftForRedeem_FullScreen(DateTime? endDay)
        {
            if (!endDay.HasValue)
            {
                return "No Limit";
            }
            DateTime endDayValue = endDay ?? DateTime.Now;
            if (endDayValue >= DateTime.Now.AddYears(limitExpiredYear))
            {
                return Message.VoucherNeverExpireText;
            }
            else if (endDayValue <= DateTime.Now)
            {
                return Message.ExpiredText;
            }
            if (endDayValue.AddDays(-1) >= DateTime.Now)
            {
                return endDayValue.ToString("dd MMMM yyyy");
            }
            return getStringHour((endDayValue - DateTime.Now).Hours);
        }
        /// <summary>
        /// Does not compare with the current time. Any year of 9999 or more reads as no expiry, and
        /// every other date, even a past one, is formatted as "dd MMM yyyy".
        /// </summary>
        public static string caculateDayForValidity(this DateTime? endDay)
        {
            if (!endDay.HasValue)
            {
                return string.Empty;
            }
            DateTime endDayValue = endDay ?? DateTime.Now;
            if (endDayValue.Year >= 9999)
            {
                return "No Expiry";
            }
            return endDayValue.ToString("dd MMM yyyy");
        }
        // get time left from now to EndDate
        public static string timeBetweenDay(DateTime EndDate)
        {
            // For a span of 2 days 5 hours the Days branch gives "2 days". For 0 days 5 h 7 m it
            // gives "05:07". A past EndDate has Days of zero or less, so it always falls to the
            // hours branch.
            TimeSpan timeRemain = EndDate - DateTime.Now;
            if (timeRemain.Days > 0)
            {
                return getStringDay(timeRemain.Days);
            }
            return getStringHour(timeRemain.Hours, timeRemain.Minutes % 60);
        }
        #region convert to string
        /// <summary>
        /// Pads each part to at least two digits, so 5 hours and 7 minutes become "05:07".
        /// </summary>
        public static string getStringHour(int numberOfHour, int numberOfMinutes)
        {
            return numberOfHour.ToString("00") + ":" + numberOfMinutes.ToString("00");
        }
        public static string getStringYear(int numberOfYear)
        {
            string year = numberOfYear.ToString() + stringYear;
            // The plural "s" is added only for counts above 1, so 1 and 0 stay singular.
            if (numberOfYear > 1)
            {
                year += stringPlural;
            }
            return year;
        }
        public static string getStringDay(int numberOfDay)
        {
            string day = numberOfDay.ToString() + stringDay;
            if (numberOfDay > 1)
            {
                day += stringPlural;
            }
            return day;
        }
        public static string getStringHour(int numberOfHour)
        {
            string hour = numberOfHour.ToString() + stringHour;
            if (numberOfHour > 1)
            {
                hour += stringPlural;
            }
            return hour;

        }
        /// <summary>
        /// A missing date means never expiring here, unlike issuedDayToString, which returns an
        /// empty string. A future date within 100 years is shown as dd/MM/yyyy.
        /// </summary>
        public static string expriredDayToString(DateTime? expriredDay)
        {
            if (!expriredDay.HasValue)
            {
                return Message.VoucherNeverExpireText;
            }
            DateTime endDayValue = expriredDay ?? DateTime.Now;
            if (endDayValue >= DateTime.Now.AddYears(limitExpiredYear))
            {
                return Message.VoucherNeverExpireText;
            }
            else if (endDayValue <= DateTime.Now)
            {
                return Message.ExpiredText;
            }
            return string.Format(Message.ExpriredDayFormatText, expriredDay.Value.ToString(DefaultDateTimeFormat));
        }
        public static string issuedDayToString(DateTime? issuedDay)
        {
            if (!issuedDay.HasValue)
            {
                return "";
            }
            return string.Format(Message.IssueDayFormatText, issuedDay.Value.ToString(DefaultDateTimeFormat));
        }
        #endregion

        #endregion
    }

}
