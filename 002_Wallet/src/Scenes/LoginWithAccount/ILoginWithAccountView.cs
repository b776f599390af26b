/*
 * Account login contract: exposes typed credentials, validates a list of ControlContainer inputs,
 * runs login asynchronously and shows error messages.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Wallet.Helpers;
using Wallet.Models.JsonModels;
using Wallet.Utils;
using Wallet.ViewModels;

namespace Wallet.Scenes.LoginWithAccount
{
    public interface ILoginWithAccountView : IHeaderBasePageView
    {
        string UserName { get; }
        string Password { get; }
        bool Validate(List<ControlContainer> controls);
        Task HandleLoginAsync();
        void ShowLoginError(string message);

    }
}
