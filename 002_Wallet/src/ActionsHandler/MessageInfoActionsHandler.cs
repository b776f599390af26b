/*
 * Builds actions from a MessageInfo through a lazily created shared instance tagged MessageInfo.
 */
using System;

using Wallet.Models;
using Wallet.Models.Network.Responses;

namespace Wallet.ActionsHandler {
    public class MessageInfoActionsHandler : BaseActionsHandler {
        private static MessageInfoActionsHandler instance;

        public MessageInfoActionsHandler() {
			actionHandlerType = ActionHandlerType.MessageInfo;
        }

        public static MessageInfoActionsHandler getInstance() {
            if (instance == null) {
                instance = new MessageInfoActionsHandler();
            }
            return instance;
        }
        protected override ActionModel ParseData(Object data) {
            try {
                var param = (MessageInfo)data;
				// Each parameter is read by name with GetValueFromParamName. A non-MessageInfo or
				// null input falls through to an ActionModel whose fields are all null.
				return new ActionModel() { Action = param.Action, Url = param.GetValueFromParamName("Url"), VoucherCode = param.GetValueFromParamName("VoucherCode"), StoreCode = param.GetValueFromParamName("StoreCode"), MenuID = param.GetValueFromParamName("MenuID"), BrandCode = param.GetValueFromParamName("BrandCode") };
			}
			catch (Exception) {

			}
			return new ActionModel();
		}
	}
}
