/*
 * Drives the feedback page: it loads the logged-in user's info, fetches a dynamic form definition,
 * and submits the completed form either as a WhatsApp chat to a chosen store or to the feedback
 * API. SubmitFeedbackAsync validates through the view, then hands the real submission to the
 * reCAPTCHA manager. IsSent_WhatsApp records which channel the last submission took. Errors while
 * loading or submitting go to the app exception report, while errors that escape validation or the
 * captcha step are shown as a popup.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin;
using System.Linq;

using Plugin.Geolocator.Abstractions;

using Wallet.Utils;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Views;
using Wallet.Helpers;




using Xamarin.Forms.Xaml;
using Refit;
using XLabs;
using XLabs.Forms.Controls;



namespace Wallet.ViewModels
{
	public class FeedBackViewModel : HeaderBasePageViewModel<IFeedbackView>
	{

		public ProfileResponse UserInfo { get; set; }
		public IList<DynamicForm> FormFields { get; set; }

		public bool IsSent_WhatsApp { get; set; } 

		public async Task GetLoggedUserInfo()
		{
			try
			{
				UserInfo = await WalletService.GetProfileForFeedback();
				// The view is notified only when a profile came back; a null result leaves the
				// page unchanged.
				if (UserInfo != null)
				{
					View.LoadLoggedUserInfo();
				}
			}
			catch (Exception ex)
			{
				App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
				App.Instance.SendExceptionReport();
			}

		}

		public async Task GetFormDefinition(string text)
		{
			View.ShowLoadingScreen(true, Message.LoadingFeedbackData);
			try
			{
				FormFields = await WalletService.GetFeedbackForm();
				if (FormFields != null)
				{ 
					// Each field receives the given text through ConvertStoreInfo before the view
					// builds the form, so the view sees the converted fields.
					foreach (DynamicForm field in FormFields)
					{
						field.ConvertStoreInfo(text);
					}
					View.BuildFeedbackForm();
				}
			}
			catch (Exception ex)
			{
				App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
				App.Instance.SendExceptionReport();
			}
			View.ShowLoadingScreen(false);
		}

		private async Task PerformSubmitFeedbackAsync()
		{ 
			View.ShowLoadingScreen(true, Message.SubmittingFeedback);
			try
			{ 
				#region Submit to WhatsApp
				// Every path in this branch returns without calling the feedback API. Stores are
				// searched with empty filters around the current location and matched by exact
				// store name; when no store matches, nothing is sent.
				if (View.IsSelectedWhatsApp())
				{
					try
					{
						IList<StoreItemModel> storeItemModels = await WalletService.GetSearchLocator("", "", App.Instance.CurrentLocation);
						if (storeItemModels != null && storeItemModels.Count > 0)
						{
							var selectedStoreName = View.GetStoreName();
							var selectedStoreModel = storeItemModels.Where(i => i.StoreName.Text == selectedStoreName).FirstOrDefault();
							if (selectedStoreModel != null)
							{
								string number = selectedStoreModel.WhatsAppPhone.Text;
								string body = View.ComposeWhatsAppMsg();
								IsSent_WhatsApp = true;
								WhatsAppUtils.GetInstance().Chat(number, body);
							}
						}
						else
						{
							View.ShowLoadingScreen(false);
							return;
						}
					}
					catch(Exception ex)
					{
						App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
						App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
						App.Instance.SendExceptionReport();
					}
					View.ShowLoadingScreen(false);
					return;
				}
				#endregion

				#region Submit to API
				IsSent_WhatsApp = false;
				var feedbackRequestBody = View.CreateSendFeedbackBody();
				await WalletService.SubmitFeedback(feedbackRequestBody);
				View.FeedbackFinished();
				// Only the first field whose code is "comments" is reported to tracking, after
				// FeedbackFinished; the loop stops there.
				foreach (SubmitFeedbackField item in feedbackRequestBody)
				{
					if (item.ItemCode.Equals("comments"))
					{
						TrackingManager.GetInstance().Action_SendFeedback(item.ItemValue);
						break;
					}
				}
				#endregion
			}
			catch (Exception ex)
			{
				App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
				App.Instance.SendExceptionReport();
			}
			View.ShowLoadingScreen(false);
		}
		public async Task SubmitFeedbackAsync()
		{ 
			try
			{
				Error error;
				// When validation fails, nothing is submitted.
				if (View.Validate(out error))
				{
						// PerformSubmitFeedbackAsync is handed to the reCAPTCHA manager as a
						// delegate rather than being called directly.
						await ReCaptchaServiceManager.GetInstance().ExcuteWithAsync(PerformSubmitFeedbackAsync);
				}
			}
			catch(Exception e)
			{
				View.ShowPopupMessage(e.Message);
			}
		}
	}
}
