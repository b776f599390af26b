/*
 * Sends a forgot-password request for an email once the view has validated it, then reports
 * success, failure or an error to the view. When validation fails, the method returns before the
 * loading indicator is shown.
 */
using Wallet.Helpers;
using System;
using System.Threading.Tasks;
using Wallet.Models.Network;
using Wallet.Models.Network.Base;

using Plugin.SimpleLogger;
using Refit;
using System.Net.Http;

namespace Wallet.ViewModels
{
    public class ForgotPasswordViewModel : HeaderBasePageViewModel<IForgotPasswordView>
    {
        public async Task ForgotPassword(string email)
        {
            if (!this.View.validate(email))
            {
				return;
            }

            this.View.showLoading();
            try
            {
                var result = await WalletService.ForgotPassword(email);
                // A false result from the service counts as a rejected request and goes to
                // submitFailure; only thrown exceptions reach the catch blocks.
                if (result)
                    this.View.submitSuccess();
                else
                { 
					this.View.submitFailure();
                }
            }
			catch (ApiException err)
			{
				// An error response from the service is turned into its mapped message for the
				// user.
				this.View.ShowError(WalletService.GetErrorCode(err).Message);
				this.View.ShowLoadingScreen(false);
			}
            catch (InvalidOperationException err)
            {
                App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
                App.Instance.SendExceptionReport();
            }
            catch (HttpRequestException err)
            {
                // Network failures are both reported and shown to the user as a network-issue
                // error. The invalid-operation, cancelled and other cases are only reported.
                App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
                App.Instance.SendExceptionReport();
				
				this.View.ShowLoadingScreen(false);
				View.DisplayLoadError(Errors.NetworkIssue());
            }
			catch (TaskCanceledException err)
			{
				App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
				App.Instance.SendExceptionReport();
			}
            catch (Exception err)
            {
                App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
                App.Instance.SendExceptionReport();
            }
            // Runs on every path that got past validation, so the indicator is hidden whether or
            // not a catch block already hid it.
            this.View.ShowLoadingScreen(false);
        }
    }
}
