/*
 * Extends the profile page contract with a customized profile result, a builder for its update
 * body, and password validation.
 */
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;

namespace Wallet.ViewModels.Customize
{
    public interface ICustomizeProfileView : IProfileView
    {
        void GetProfileFinished(CustomizeProfileResponse result);
        UpdateCustomizeProfileBody GetUpdateCustomizeProfileBody();
        bool ValidatePassword();
    }
}
