/*
 * Dispatches an incoming action payload to a handler method chosen by the payload's action name.
 * OnProcess is the entry point: the derived class's ParseData turns the raw object into an
 * ActionModel, and OnActionsHandler maps its Action string to an ActionsHandlerEnum member. It
 * then calls the matching On…Action member, passing only the model fields that action needs, such
 * as a voucher code, store code, URL, menu ID or brand code. Names that match no member, and
 * members with no case of their own, go to OnDefaultAction.
 */
using System;

namespace Wallet.ActionsHandler
{
    public abstract class BaseActionsHandler : ActionsHandler
    {
        /// <summary>
        /// Read only by the MenuPage case, which passes it along with the model's MenuID.
        /// </summary>
        protected ActionHandlerType actionHandlerType;
        protected abstract ActionModel ParseData(object data);

        public BaseActionsHandler()
        {
        }

        /// <summary>
        /// Runs ParseData and then the dispatch. Any exception from either step is caught here, so
        /// OnProcess returns normally even when parsing or a handler throws. A null model also ends
        /// here, because the dispatch reads model.Action.
        /// </summary>
        public void OnProcess(object data)
        {
            try
            {
                var model = ParseData(data);
                OnActionsHandler(model);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Matching ignores case, so "login" and "LOGIN" both give Login. A null or unknown name
        /// such as "foo" makes TryParse return false, which gives DefaultNone.
        /// </summary>
        protected ActionsHandlerEnum ParseToActionEnum(string actionName)
        {
            ActionsHandlerEnum result;

            // Enum.TryParse also accepts a numeric string such as "2", giving the member with that
            // value; a number with no named member falls to the default case.
            if (!Enum.TryParse(actionName, true, out result))
            {
                return ActionsHandlerEnum.DefaultNone;
            }

            return result;
        }

        protected void OnActionsHandler(ActionModel model)
        {
            // Handlers with no arguments ignore the rest of the model; only the cases below that
            // read a model field use it.
            switch (ParseToActionEnum(model.Action))
            {
                case ActionsHandlerEnum.Login:
                    OnLoginAction();
                    break;
                case ActionsHandlerEnum.SignUp:
                    OnSignUpAction();
                    break;
                case ActionsHandlerEnum.ForgetPassword:
                    OnForgetPasswordAction();
                    break;
                case ActionsHandlerEnum.Message:
                    OnMessageAction();
                    break;
                case ActionsHandlerEnum.AccountNotification:
                    OnAccountNotificationAction();
                    break;
                case ActionsHandlerEnum.MyAccount:
                    OnMyAccountAction();
                    break;
                case ActionsHandlerEnum.MyVouchers:
                    OnMyVoucherAction();
                    break;
                case ActionsHandlerEnum.AllRewards:
                    OnAllRewardsAction();
                    break;
                case ActionsHandlerEnum.RewardDetail:
                    OnRewardDetailAction(model.VoucherCode);
                    break;
                case ActionsHandlerEnum.News:
                    OnNewsAction();
                    break;
                case ActionsHandlerEnum.FindUs:
                    OnFindUsAction(model.StoreCode);
                    break;
                case ActionsHandlerEnum.WebView:
                    OnWebViewAction(model.MenuID, model.Url);
                    break;
                case ActionsHandlerEnum.Url:
                    OnUrlAction(model.Url);
                    break;
                case ActionsHandlerEnum.UrlBrowser:
                    OnUrlBrowserAction(model.Url);
                    break;
                case ActionsHandlerEnum.HomeTopMenu:
                    OnHomeTopMenuAction();
                    break;
                case ActionsHandlerEnum.Voucher:
                    OnVoucherAction(model.VoucherCode);
                    break;
                case ActionsHandlerEnum.Profile:
                    OnProfileAction();
                    break;
                case ActionsHandlerEnum.BrandsNews:
                    OnBrandNewsAction(model.BrandCode);
                    break;
                case ActionsHandlerEnum.MenuPage:
                    OnMenuPageAction(model.MenuID, actionHandlerType);
                    break;
                default:
                    OnDefaultAction();
                    break;
            }
        }
    }
}
