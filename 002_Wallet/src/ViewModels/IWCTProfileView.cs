/*
 * Extends the profile contract with a builder for the customized profile update body.
 */
using Wallet.Models.Network.Requests;

namespace Wallet.ViewModels
{
    public interface IWCTProfileView : IProfileView
    {
        UpdateCustomizeProfileBody GetUpdateCustomizeProfileBody();
    }
}
