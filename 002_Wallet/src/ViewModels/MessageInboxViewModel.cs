/*
 * Loads inbox messages from the wallet service and toggles a message open or closed, marking it
 * read on the server. LoadData returns the response for the caller to pass to FinishLoadData.
 * FinishLoadData keeps the previous MessageItems when the response carries no messages.
 */
using System;
using Wallet.Helpers;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Responses;


namespace Wallet.ViewModels
{
    public class MessageInboxViewModel : HeaderBasePageViewModel<IMessageInboxView>
    {
        public IList<MessageInfo> MessageItems { get; set; }

        public async Task<GetMessagesResponse> LoadData()
        {
            GetMessagesResponse result = null;
            try
            {
                this.View.ShowLoadingScreen(true, Message.LoadingMessages);
                result = await WalletService.GetMessages();
                this.View.ShowLoadingScreen(false);

            }
            catch (Exception err)
            {
                App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
                App.Instance.SendExceptionReport();
				
				// On failure the empty state is shown and null is returned; FinishLoadData then
				// keeps any earlier items.
				View.ShowEmptyUI();
            }
            return result;
        }

		public void FinishLoadData(GetMessagesResponse result)
		{
			if (result?.Messages != null)
			{
				this.MessageItems = result.Messages;
			}

			if (this.MessageItems != null && this.MessageItems.Count > 0)
			{
				View.ReloadData();
			}
			else
			{
				View.ShowEmptyUI();
			}
		}

		public async void ShowHideMessage(MessageInfo messageInfo)
		{
			MessageInfo msg = messageInfo;

			// msg must be in MessageItems, because otherwise IndexOf gives -1 and RemoveAt throws.
			// Removing and reinserting at the same index replaces the entry while keeping the list
			// order unchanged.
			int index = MessageItems.IndexOf(msg);
            MessageItems.RemoveAt(index);
			MessageItems.Insert(index, msg);
			msg.IsExpand = !msg.IsExpand;

			if (!msg.IsRead)
			{
				// The message is marked read locally before the server call, so a failed call
				// still leaves it read here.
				msg.IsRead = true;

				try
				{
					await WalletService.ReadMessage(msg.ID);
					App.Instance.GetNumberUnreadMsgAndUpdateUI();
				}
				catch (Exception err)
				{
					App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
					App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
					App.Instance.SendExceptionReport();
				}
			}

			View.UpdateListView();
		}
    }
}
