/*
 * Checks form input and returns pass or fail with a message taken from Message. Two styles sit
 * side by side. The first region chains checks through ValidateControl, passing each result on as
 * the next call's preCheck so a chain stops at its first failure; the message goes to a callback,
 * usually CustomErrorLayout.ShowError beside the entry. The second region takes raw strings and
 * returns the message through an out parameter. Password, email and mobile rules read their limits
 * and patterns from Message, MobileSetting and the app's mobile settings each time they run.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Wallet.Models.JsonModels;
using Wallet.Models.Settings;
using Wallet.Utils;
using Wallet.Views.Custom;
using Wallet.Views.CustomLayout;
using Xamarin.Forms;

namespace Wallet.Helpers
{
    public class ValidateHelper
    {
        #region Test and Refactor validation logic
        /// <summary>
        /// Only CustomEntryEx and CustomEditor are read. Any other view leaves text null, which
        /// counts as empty and fails with FieldRequireError, as does whitespace-only text.
        /// </summary>
        public static bool ValidateControl_DataEmpty(bool preCheck, View input, Action<string> displayErr)
        {
            string text = null;

            if (input is CustomEntryEx)
            {
                text = (input as CustomEntryEx).Text;
            }
            else if (input is Wallet.Views.CustomEditor)
            {
                text = (input as Wallet.Views.CustomEditor).Text;
            }

            return ValidateControl(preCheck, () =>
            {
                bool empty = string.IsNullOrWhiteSpace(text);
                return new Error() { ErrorCode = empty ? 1 : 0, Message = empty ? Message.FieldRequireError : "" };
            }, displayErr);

        }

        /// <summary>
        /// funcCheck runs only when preCheck is true. A false preCheck returns false at once
        /// without calling displayErr, so an earlier failure's message is not overwritten.
        /// ErrorCode 0 means pass; any other code shows the Error's message and fails.
        /// </summary>
        public static bool ValidateControl(bool preCheck, Func<Error> funcCheck, Action<string> displayErr)
        {
            if (preCheck)
            {
                Error e = funcCheck.Invoke();
                if (e.ErrorCode != 0)
                {
                    displayErr.Invoke(e.Message);
                }
                return e.ErrorCode == 0;
            }
            else
            {
                return false;
            }
        }

        public static bool ValidateTextLength(bool valid, CustomErrorLayout register, CustomEntryEx entry,int maxLength)
        {
            return ValidateControl(valid, () => {
                // Null text counts as length zero and the limit is inclusive: with maxLength 50, a
                // 50-character value passes and a 51-character value fails with TooMuchChars.
                bool lengthValid =( entry.Text ?? "").Length <= maxLength;
                return new Error() { ErrorCode = lengthValid ? 0 : 1, Message =!lengthValid? Wallet.Helpers.Message.TooMuchChars:"" };
            }, (string msg) =>
            {
                register.ShowError(entry, msg);
            });
        }

      

        /// <summary>
        /// Requires a non-blank name of at most 50 characters. The empty check runs first; if it
        /// fails, its false result becomes the length check's preCheck, so no second message
        /// appears.
        /// </summary>
        public static bool ValidateName(bool valid, CustomErrorLayout register, CustomEntryEx entry)
        {
            if(!valid)
            {
                return valid; 
            }
            return ValidateTextLength(valid && ValidateControl_DataEmpty(valid, entry, (msg) => {
                register.ShowError(entry, msg);
            }), register, entry, 50);
        }

        #endregion

        #region Old validation methods

        /// <summary>
        /// IsNRIC only caps length at 30, so any string up to that length passes. It reads Length
        /// directly, so nric must not be null.
        /// </summary>
        public static bool ValidateNRIC(string nric, out string error)
        {
            error = "";
            if (!IsNRIC(nric))
            {
                error = Message.InvalidNRICFormat;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Postal code is optional: null or empty passes, and only a length over 20 fails.
        /// </summary>
        public static bool ValidatePostalCode(string postalCode, out string error)
        {
            error = "";

            if (string.IsNullOrEmpty(postalCode))
            {
                return true;
            }

            if (postalCode.Length > 20)
            {
                error = Message.InvalidPostalCode;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Without regExString the pattern comes from MobileSetting.Instance.EmailRegex. Blank
        /// input fails as required, a pattern mismatch fails with InvalidEmailFormat, and only
        /// after that is length checked; for example, a matching 101-character address fails with
        /// TooMuchChars.
        /// </summary>
        public static bool ValidateEmail(string email, out string error, string regExString = null)
        {
            error = "";
            if (!ValidateString(email, out error, regExString ?? Wallet.Models.Settings.MobileSetting.Instance.EmailRegex, Message.InvalidEmailFormat))
            {
                return false;
            }

            if (email.Length > 100)
            {
                error = Message.TooMuchChars;
                return false;
            }

            error = "";
            return true;
        }

        /// <summary>
        /// A blank number always fails as required. The format check runs only when mobileCode is
        /// given, so without a code any non-blank number passes.
        /// </summary>
        public static bool ValidatePhoneNumber(string mobileNumber, string mobileCode, out string error)
        {
            error = null;

            if (string.IsNullOrWhiteSpace(mobileNumber))
            {
                error = Message.FieldRequireError;
                return false;
            }
            if (!string.IsNullOrWhiteSpace(mobileCode) && !ValidateMobileCode(mobileNumber, mobileCode))
            {
                error = Message.InvalidPhoneFormat;
                return false;
            }
            return true;
        }

        /// <summary>
        /// The policy comes from the JSON in Message.PasswordPolicyJSON. Length is checked first,
        /// then up to five character-class checks. Every failure returns the same PasswordCriteria
        /// message, so the caller cannot tell which rule failed.
        /// </summary>
        public static bool TryToValidatePassword(string password, out string message)
        {
            if (string.IsNullOrWhiteSpace(password))
            {
                message = Message.FieldRequireError;
                return false;
            }

            PasswordPolicyConfig passwordRule = new PasswordPolicyConfig();

            try
            {
                // If parsing throws, passwordRule keeps the instance built above. A null result is
                // replaced in the finally block by a policy that requires a letter and a number.
                passwordRule = JsonConvert.DeserializeObject<PasswordPolicyConfig>(Message.PasswordPolicyJSON);
            } catch { } finally {
                // if any error parsing set default
                if (passwordRule == null) { passwordRule = new PasswordPolicyConfig() { Letter = true, Number = true }; }
                // Non-positive bounds fall back to a minimum of 6 and a maximum of 20. Both bounds
                // are inclusive below, so a 6-character or 20-character password meets the length
                // rule.
                if (passwordRule.Min <= 0) { passwordRule.Min = 6; }
                if (passwordRule.Max <= 0) { passwordRule.Max = 20; }
            }

            if (password.Length < passwordRule.Min || password.Length > passwordRule.Max)
            {
                message = Message.PasswordCriteria;
                return false;
            }

            // These patterns are ASCII-only, so accented letters satisfy none of the letter,
            // lower-case or upper-case rules.
            Regex regexLetter = new Regex(@"[a-zA-Z]");
            Regex regexDigit = new Regex(@"[0-9]");
            bool[] failedChecks = new bool[5];

            // check when at least letter is required
            failedChecks[0] = passwordRule.Letter && !regexLetter.IsMatch(password);

            // at least digit is required
            failedChecks[1] = passwordRule.Number && !regexDigit.IsMatch(password);

            // at lest lower case is required
            Regex regLower = new Regex("^(?=[^a-z]*[a-z])");
            // The lookahead matches when at least one a-z character appears anywhere. Both case
            // rules apply only when Letter is also required.
            failedChecks[2] = passwordRule.Letter && passwordRule.LCase && !regLower.IsMatch(password);

            // at lest upper case is required
            Regex regUpper = new Regex("^(?=[^A-Z]*[A-Z])");
            failedChecks[3] = passwordRule.Letter && passwordRule.UCase && !regUpper.IsMatch(password);

            // at least special case is required and additional check on specific list
            if (passwordRule.SCase)
            {
                // The special rule needs at least one character that char.IsLetterOrDigit rejects.
                // When AllowedSpecial is set, at least one password character must also appear in
                // it. With AllowedSpecial "!#", the password "abc1$" has a special character but
                // none from the list, so it fails; with AllowedSpecial empty it passes.
                if (password.ToCharArray().Any((ch) => { return !char.IsLetterOrDigit(ch); }))
                {
                    failedChecks[4] = !string.IsNullOrEmpty(passwordRule.AllowedSpecial) && !password.ToCharArray().Any((ch) => { return passwordRule.AllowedSpecial.Contains(ch + ""); });
                }
                else
                    failedChecks[4] = true;
            }

            // Entries for rules that are switched off stay false, so a disabled rule never fails.
            if (failedChecks.Any((check) => { return check; }))
            {
                message = Message.PasswordCriteria;
                return false;
            }

            message = "";
            return true;
        }

        /// <summary>
        /// Uses exact, case-sensitive ordinal equality. Equals is called on password, so password
        /// must not be null.
        /// </summary>
        public static bool TryToValidateConfirmPassword(string password, string confirmPassword, out string message)
        {
            message = "";

            if (!password.Equals(confirmPassword))
            {
                message = Message.ConfirmPasswordError;
                return false;
            }

            return true;
        }

        #region Private method

        /// <summary>
        /// Validates the moblie code.
        /// </summary>
        /// <returns><c>true</c>, if moblie code was validated, <c>false</c> otherwise.</returns>
        /// <param name="mobileNumber"></param>
        /// <param name="mobileCode"></param>
        private static bool ValidateMobileCode(string mobileNumber, string mobileCode)
        {
            if (string.IsNullOrEmpty(mobileNumber))
            {
                return false;
            }

            // Every character must pass char.IsNumber, so a leading '+', a space or a dash makes
            // the number invalid.
            foreach (var c in mobileNumber)
            {
                if (!char.IsNumber(c))
                {
                    return false;
                }
            }
            // Format rules are looked up per country code. With no regex, only a 20-character cap
            // applies. With a regex, the cap comes from GetMaxLength and the trimmed number must
            // match the pattern.
            var mobileFormat = App.Instance.AppSettings.MobileSettings.GetMobileFormatValidation(mobileCode);
            if (string.IsNullOrEmpty(mobileFormat.RegEx))
            {
                if (mobileNumber.Length > 20)
                {
                    return false;
                }
            }
            else
            {
                if (mobileNumber.Length > mobileFormat.GetMaxLength())
                {
                    return false;
                }
                if (!Regex.IsMatch(mobileNumber.Trim(), mobileFormat.RegEx))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool IsNRIC(string nric)
        {
            if (nric.Length > 30)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Blank text fails with FieldRequireError, and a null pattern accepts any non-blank text.
        /// Otherwise the trimmed text must match, failing with invalidFormatMessage or, when that
        /// is null, the generic InvalidFormat.
        /// </summary>
        public static bool ValidateString(string text, out string error, string regExString, string invalidFormatMessage = null)
        {
            error = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                error = Message.FieldRequireError;
                return false;
            }

            if (regExString == null)
                return true;

            if (!Regex.IsMatch(text.Trim(), regExString))
            {
                error = invalidFormatMessage ?? Message.InvalidFormat;
                return false;
            }

            return true;
        }
        #endregion

        #endregion
    }
}
