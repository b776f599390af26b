/*
 * Empty view model for the consent page; its behavior comes from HeaderBasePageViewModel.
 */
using Wallet.Helpers;
using Wallet.ViewModels;
using Xamarin.Forms;

namespace Wallet.Scenes.ContactConsentAgreement
{
    public class ContactConsentAgreementViewModel : Wallet.ViewModels.HeaderBasePageViewModel<Wallet.Scenes.ContactConsentAgreement.IContactConsentAgreementView>
    {
    }
}
