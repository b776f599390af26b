/*
 * Fetches HTML content for a view: either the membership detail and FAQ response, or embedded CMS
 * content by menu ID. Both methods are async void, so callers cannot await them, and each one
 * shows and hides the loading screen itself.
 */
using Wallet.Helpers;
using System;
using Wallet.Models.Network;
using Wallet.Models.Network.Base;
using Wallet.Models.Network.Responses;

namespace Wallet.ViewModels
{
    public class HtmlContentViewModel : HeaderBasePageViewModel<IHtmlContentView>
    {
		/// <summary>
		/// Static, so the last successful response is shared by every instance. It serves as a
		/// fallback when a later fetch returns null or throws.
		/// </summary>
		public static GetMembershipDetailAndFaqContentResponse MembershipDetailAndFaqContent { get; set; }

        public async void GetMembershipDetailAndFaqContent()
        {
            this.View.ShowLoadingScreen(true);
			try
			{
                var result = await WalletService.GetMembershipDetailAndFaqContent();
				if (result != null)
				{
					MembershipDetailAndFaqContent = result as GetMembershipDetailAndFaqContentResponse;
					this.View.GetMembershipDetailAndFaqContentFinish(MembershipDetailAndFaqContent);
				}
				else
				{
					if (MembershipDetailAndFaqContent != null)
					{
						this.View.GetMembershipDetailAndFaqContentFinish(MembershipDetailAndFaqContent);
					}
					else
					{
						View.DisplayLoadError(Errors.HtmlNoDataReturned());
					}
				}
			}
			catch (Exception err)
			{
				App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
				App.Instance.SendExceptionReport();

				// After a failure the cached response is still shown if there is one. With no
				// cache, the user sees nothing beyond the loading screen being hidden.
				if (MembershipDetailAndFaqContent != null)
				{
					this.View.GetMembershipDetailAndFaqContentFinish(MembershipDetailAndFaqContent);
				}
			}
            this.View.ShowLoadingScreen(false);
        }

		public async void GetHtmlContentFromMenuID(string menuID)
		{
			View.ShowLoadingScreen(true);
			try
			{
				var result = await WalletService.GetEmbedCmsContentFromMenuID(menuID);
                if (result != null)
                {
                    
                   View.ShowHtmlContent(result.Content);
                }
                else 
                {
                    View.DisplayLoadError(Errors.HtmlNoDataReturned());
                }
			}
			catch (System.Net.Http.HttpRequestException)
			{
				// Network errors are shown to the user but not sent as an exception report; other
				// exceptions are only reported.
				View.DisplayLoadError(Errors.NetworkIssue());
			}
			catch (Exception err)
			{
				App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
				App.Instance.SendExceptionReport();
			}
			View.ShowLoadingScreen(false);
		}
    }
}
