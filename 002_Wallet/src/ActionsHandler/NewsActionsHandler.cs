/*
 * Builds actions from news carousel entries through a lazily created shared instance tagged News.
 */
using System;

using Wallet.Models.Network.Responses;

namespace Wallet.ActionsHandler {
	public class NewsActionsHandler : BaseActionsHandler {
		private static NewsActionsHandler instance;

		public NewsActionsHandler() {
			actionHandlerType = ActionHandlerType.News;
		}

		public static NewsActionsHandler getInstance() {
			if (instance == null) {
				instance = new NewsActionsHandler();
			}
			return instance;
		}
		protected override ActionModel ParseData(Object data) {
			try {
				var param = (CarouselImage)data;
				var actionID = param.ActionID;
				// For a WebView action the Url comes from LinkContent; for any other action it is
				// ActionID. Example: Action WebView, ActionID "x" and LinkContent "y" give Url
				// "y", while the other id fields stay "x".
				if (ParseToActionEnum(param.Action) == ActionsHandlerEnum.WebView)
                {
					actionID = param.LinkContent;
				}
				return new ActionModel() { Action = param.Action, Url = actionID, VoucherCode = param.ActionID, StoreCode = param.ActionID, MenuID = param.ActionID, BrandCode = param.ActionID };
			}
			catch (Exception) {

			}
			return new ActionModel();
		}
	}
}
