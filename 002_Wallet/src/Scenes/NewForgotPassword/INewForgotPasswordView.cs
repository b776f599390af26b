/*
 * Forgot-password screen contract: validates ControlContainer inputs, shows errors, signals
 * success.
 */
using System.Collections.Generic;
using Wallet.Helpers;
using Wallet.ViewModels;

namespace Wallet.Scenes.NewForgotPassword
{
    public interface INewForgotPasswordView: IHeaderBasePageView
    {
        bool Validate(List<ControlContainer> controls);
        void ShowError(string message);
        void ForgotPasswordSuccessfully();
    }
}
