/*
 * Drives the change-password screen: it checks the new password against a policy read from page
 * labels, then sends the change through WalletService. Each rule is set by a CustomLabel in the
 * ChangePasswordPage group. Its text gives a count, a message template or a character list, and
 * its visibility turns the rule on or off, with built-in defaults when the label has no text.
 * Validate gathers every failing rule's message into one string for View.ShowError. ChangePassword
 * is called separately and logs in again with the new password once the server accepts the change.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;
using Refit;
using Wallet.Helpers;
using Wallet.Models.JsonModels;
using Wallet.Models.Network;
using Wallet.Utils;
using Wallet.Views.Custom;

namespace Wallet.ViewModels
{
    public class ChangePasswordViewModel : HeaderBasePageViewModel<IChangePasswordView>
    {
        public ChangePasswordViewModel() : base()
        {
        }

        #region policy

        /// <summary>
        /// Returns the label's visibility, but falls back to defautValue when the label has no
        /// text. A rule whose label text is empty therefore stays on under the default of true.
        /// </summary>
        private bool IsVisible(string labelID, bool defautValue)
        {
            var lbl = new CustomLabel(labelID, "ChangePasswordPage");
            if (string.IsNullOrEmpty(lbl.Text))
            {
                return defautValue;
            }
            return lbl.IsVisible;
        }

        private string getText(string labelID, string defautValue)
        {

            var lbl = new CustomLabel(labelID, "ChangePasswordPage");
            if (string.IsNullOrEmpty(lbl.Text))
            {
                return defautValue;
            }
            return lbl.Text;
        }

        /// <summary>
        /// Label text that does not parse, including numbers too large for Int32, falls back to
        /// defautValue. For example, "abc" gives the default and "10" gives 10.
        /// </summary>
        private int getInt(string labelID, int defautValue)
        {
            var lbl = new CustomLabel(labelID, "ChangePasswordPage");

            if (string.IsNullOrEmpty(lbl.Text))
            {
                return defautValue;
            }
            int val = defautValue;
            try
            {
                val = Int32.Parse(lbl.Text);
            }
            catch
            {
                val = defautValue;
            }
            return val;
        }

        /// <summary>
        /// Runs every rule instead of stopping at the first failure and joins the messages with
        /// line breaks. For example, mismatched inputs plus a missing digit give "Your passwords
        /// must match" and "At least 1 number" on two lines. When the inputs match, the combined
        /// message begins with a line break. The match test uses string.Compare under the current
        /// culture.
        /// </summary>
        public bool Validate(string password, string confirmPassword)
        {
            int countError = 0;
            string message = "";
            // At least: numbers, capital letter, lowercase, etc.
            if (string.Compare(password, confirmPassword) != 0)
            {
                countError += 1;
                message += getText("PasswordPolicy_ErrorMsgConfirm", "Your passwords must match");
            }
            // The rules below check confirmPassword, so after a mismatch the policy messages
            // describe the confirmation value.
            password  = confirmPassword;
            var err = ValidateMinLength(password);
            if (!string.IsNullOrEmpty(err))
            {
                countError += 1;
                message += "\n" + err;
            }
            err = ValidateMinNumber(password);
            if (!string.IsNullOrEmpty(err))
            {
                countError += 1;
                message += "\n" + err;
            }
            err = ValidateMinCapital(password);
            if (!string.IsNullOrEmpty(err))
            {
                countError += 1;
                message += "\n" + err;
            }
            err = ValidateMinLower(password);
            if (!string.IsNullOrEmpty(err))
            {
                countError += 1;
                message += "\n" + err;
            }
            err = ValidateMinSpecialChars(password);
            if (!string.IsNullOrEmpty(err))
            {
                countError += 1;
                message += "\n" + err;
            }

            if (countError > 0)
            {
                View.ShowError(message);
                return false;
            }

            return true;
        }

        //PasswordPolicy_ErrorMsgLength
        //; At least {0}
        private string ValidateMinLength(string password)
        {
            // Message and count are read before the visibility check. A hidden
            // PasswordPolicy_AtLeastLength label or a count of zero or less turns the rule off.
            // With the default of 8, "abc12" fails with "At least 8 characters".
            var errMsg = this.getText("PasswordPolicy_ErrorMsgLength", "At least {0} characters");
            var minLenth = this.getInt("PasswordPolicy_AtLeastLength", 8);
            if (!IsVisible("PasswordPolicy_AtLeastLength", true))
            {
                return string.Empty;
            }
            if (minLenth <= 0)
            {
                return string.Empty;
            }
            if (password.Length < minLenth)
            {
                return String.Format(errMsg, minLenth);
            }

            return string.Empty;
        }

        //PasswordPolicy_ErrorMsgNumber
        private string ValidateMinNumber(string password)
        {
            // Counts char.IsNumber characters and returns as soon as the count reaches the
            // minimum. For example, with a minimum of 2, "ab1c2" passes at its second digit.
            var errMsg = this.getText("PasswordPolicy_ErrorMsgNumber", "At least {0} number");
            var minNumber = this.getInt("PasswordPolicy_AtLeastNumber", 1);
            if (!IsVisible("PasswordPolicy_AtLeastNumber", true))
            {
                return string.Empty;
            }
            if (minNumber <= 0)
            {
                return string.Empty;
            }
            int count = 0;
            foreach (char c in password.ToCharArray())
            {
                if (char.IsNumber(c))
                {
                    count += 1;
                    if (count >= minNumber)
                    {
                        return string.Empty;
                    }
                }
            }

            return String.Format(errMsg, minNumber);
        }

        /*PasswordPolicy_ErrorMsgCapital
            ; At least {0}
            PasswordPolicy_AtLeastCapital
*/
        private string ValidateMinCapital(string password)
        {
            // Same counting pattern using char.IsUpper, which also counts non-ASCII capitals.
            var errMsg = this.getText("PasswordPolicy_ErrorMsgCapital", "At least {0} capital letter");
            var minCapital = this.getInt("PasswordPolicy_AtLeastCapital", 1);
            if (!IsVisible("PasswordPolicy_AtLeastCapital", true))
            {
                return string.Empty;
            }
            if (minCapital <= 0)
            {
                return string.Empty;
            }
            int count = 0;
            foreach (char c in password.ToCharArray())
            {
                if (char.IsUpper(c))
                {
                    count += 1;
                    if (count >= minCapital)
                    {
                        return string.Empty;
                    }
                }
            }

            return String.Format(errMsg, minCapital);
        }

        /*PasswordPolicy_ErrorMsgLowercase
            ; At least {0}
            PasswordPolicy_AtLeastLowercase*/
        private string ValidateMinLower(string password)
        {
            // Same counting pattern using char.IsLower.
            var errMsg = this.getText("PasswordPolicy_ErrorMsgLowercase", "At least {0} lower case");
            var minLower = this.getInt("PasswordPolicy_AtLeastLowercase", 1);
            if (!IsVisible("PasswordPolicy_AtLeastLowercase", true))
            {
                return string.Empty;
            }
            if (minLower <= 0)
            {
                return string.Empty;
            }
            int count = 0;
            foreach (char c in password.ToCharArray())
            {
                if (char.IsLower(c))
                {
                    count += 1;
                    if (count >= minLower)
                    {
                        return string.Empty;
                    }
                }
            }

            return String.Format(errMsg, minLower);
        }

        /*PasswordPolicy_ErrorMsgSpecialChars
; At least {0} of the following character: {1}
PasswordPolicy_AtLeastSpecialChar
PasswordPolicy_SpecialChars
                */
        private string ValidateMinSpecialChars(string password)
        {
            // Only characters from the configured list count, "!#$" by default; any other symbol
            // does not. A password shorter than the minimum skips counting and fails at once.
            var listChars = this.getText("PasswordPolicy_SpecialChars", "!#$");
            var minSpecialChars = this.getInt("PasswordPolicy_AtLeastSpecialChar", 1);
            if (!IsVisible("PasswordPolicy_AtLeastSpecialChar", true))
            {
                return string.Empty;
            }
            if (minSpecialChars <= 0)
            {
                return string.Empty;
            }
            int count = 0;
            if (password.Length >= minSpecialChars)
            {
                foreach (char c in password.ToCharArray())
                {
                    foreach (char c1 in listChars.ToCharArray())
                    {
                        if (c.Equals(c1))
                        {
                            count += 1;
                            if (count >= minSpecialChars)
                            {
                                return string.Empty;
                            }
                        }
                    }
                }
            }

            // The {0} slot receives the minimum passed through CommonUtils.NumberToWords, and the
            // {1} slot receives the raw character list.
            return String.Format(this.getText("PasswordPolicy_ErrorMsgSpecialChars", "At least {0} of the following special character: {1}"), CommonUtils.NumberToWords(minSpecialChars), listChars);
        }
        #endregion
        /// <summary>
        /// Declared async void, so callers cannot await it, and every outcome is reported through
        /// View. Without connectivity it returns before the loading indicator is shown.
        /// </summary>
        public async void ChangePassword(string oldPassword, string password)
        {
            if (!WalletService.CheckNetworkConnectivity())
            {
                return;
            }

            View.ShowLoading();
           
            try
            {
                if (await WalletService.ChangePassword(oldPassword, password))
                {
                    // After a successful change it logs in again with View.Email, the new password
                    // and an empty media code, then stores the returned user info. An exception
                    // from this login goes to the catch blocks even though the change itself
                    // succeeded.
                    var r = await WalletService.LoginTask(View.Email, password,"");

                    App.Instance.AppSettings.UserInfo = r;
                    View.SubmitSuccess();
                }
                else
                {
                    View.SubmitFailure();
                }
            }
            catch (ApiException ex)
            {
                // API errors hide the loading screen and pass the code from
                // WalletService.GetErrorCode to DisplayLoadError.
                View.ShowLoadingScreen(false);
                View.DisplayLoadError(WalletService.GetErrorCode(ex));
            }catch(Exception ex){
                // Any other exception is only reported; no message is shown to the user.
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
            }
            // Neither catch block rethrows, so HideLoading runs on every path after ShowLoading.
            View.HideLoading();
        }
    }
}
