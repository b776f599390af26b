/*
 * Builds actions from home-screen carousel entries through a lazily created shared instance tagged
 * HomeWebContent. It also forwards the top-menu action to an assignable callback.
 */
using System;

using Wallet.Models.Network.Responses;

namespace Wallet.ActionsHandler {
    public class HomeWebActionsHandler : BaseActionsHandler {
        private static HomeWebActionsHandler instance;

		public Action TopMenuAction { get; set; }

        public HomeWebActionsHandler() {
			actionHandlerType = ActionHandlerType.HomeWebContent;
        }

        public static HomeWebActionsHandler getInstance() {
            if (instance == null) {
                instance = new HomeWebActionsHandler();
            }
            return instance;
        }
        protected override ActionModel ParseData(Object data) {
            try {
                var param = (CarouselImage)data;
				// One ActionID fills every id-type field, so the handler uses whichever one the
				// action needs. Bad or null input yields an empty model.
				return new ActionModel() { Action = param.Action, Url = param.LinkContent, VoucherCode = param.ActionID, StoreCode = param.ActionID, MenuID = param.ActionID, BrandCode = param.ActionID };
			}
			catch (Exception) {

			}
			return new ActionModel();
		}

		protected override void OnHomeTopMenuAction() {
			// Does nothing until a caller assigns TopMenuAction.
			TopMenuAction?.Invoke();
		}
	}
}
