/*
 * Fetches the member's benefits for the benefits page and hands the outcome back to its view.
 * LoadMyBenefit turns any exception into a null result after reporting it, and FinisLoadBenefit
 * treats null as a failure, showing an error with code 500.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.ViewModels;
using Plugin.SimpleLogger;

namespace Wallet.Scenes.MyBenifits
{
	public class BenifitsViewModel : HeaderBasePageViewModel<IBenifitView>
	{
		public int prevIndex = -1;

		public BenifitsViewModel()
		{

		}

		/// <summary>
		/// On any exception it records the stack trace and message on the app's exception report,
		/// sends it, hides the loading screen and logs the error before returning null.
		/// </summary>
		public async Task<IList<BenifitModel>> LoadMyBenefit()
		{
			try
			{
                return await WalletService.GetMemberBenefits("MyBenefit");
			}
			catch (Exception e)
			{
				App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
				App.Instance.SendExceptionReport();
				View.ShowLoadingScreen(false);
				CrossSimpleLogger.Current.Error("General exception: " + e, e);
			}
			return null;
		}

		/// <summary>
		/// Both paths hide the loading screen; a null list shows the MyAccountNoData message as a
		/// load error, while an empty non-null list still goes to DisplayBenefitInfo.
		/// </summary>
		public void FinisLoadBenefit(IList<BenifitModel> benefitItems)
		{
			if (benefitItems != null)
			{
				View.DisplayBenefitInfo(benefitItems);
                View.ShowLoadingScreen(false);
			}
			else
			{
				View.ShowLoadingScreen(false);
				var err = new Error();
				err.Message = Message.MyAccountNoData;
				err.ErrorCode = 500;
				View.DisplayLoadError(err);
				CrossSimpleLogger.Current.Warning(Message.MyAccountNoData);
			}
		}
	}
}
