/*
 * Defines ActionModel, a flat holder for an action name and its optional brand, voucher, menu, URL
 * and store parameters. ExternalActionsHandler is a lazily created shared instance tagged as
 * External, and it builds an ActionModel from a string dictionary.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

namespace Wallet.ActionsHandler {
	public class ActionModel {
		public string Action { get; set; }
		public string BrandCode { get; set; }
		public string VoucherCode { get; set; }
		public string MenuID { get; set; }
		public string Url { get; set; }
		public string StoreCode { get; set; }

		public ActionModel() {
		}
	}

	public class ExternalActionsHandler : BaseActionsHandler {
		private static ExternalActionsHandler instance;

		public ExternalActionsHandler() {
			actionHandlerType = ActionHandlerType.External;
		}

		public static ExternalActionsHandler getInstance() {
			if (instance == null) {
				instance = new ExternalActionsHandler();
			}
			return instance;
		}

		protected override ActionModel ParseData(Object data) {
			try {
				// A key that is absent leaves its field null. If data is null or not an
				// IDictionary<string, string>, the exception is caught and an ActionModel with all
				// fields null is returned.
				var dictModel = ((IDictionary<string, string>)data);
				dictModel.TryGetValue("Action", out var action);
				dictModel.TryGetValue("BrandCode", out var brandCode);
				dictModel.TryGetValue("VoucherCode", out var voucherCode);
				dictModel.TryGetValue("MenuID", out var menuID);
				dictModel.TryGetValue("Url", out var url);
				dictModel.TryGetValue("StoreCode", out var storeCode);
				return new ActionModel() { Action = action, BrandCode = brandCode, VoucherCode = voucherCode, MenuID = menuID, Url = url, StoreCode = storeCode };
			}
			catch (Exception) {

			}
			return new ActionModel();
		}

		/// <summary>
		/// These overrides only delegate to the base behaviour.
		/// </summary>
		protected override void OnLoginAction() {
			base.OnLoginAction();
		}
		protected override void OnSignUpAction() {
			base.OnSignUpAction();
		}
		protected override void OnForgetPasswordAction() {
			base.OnForgetPasswordAction();
		}
	}
}
