/*
 * Empty view model; its behavior comes from HeaderBasePageViewModel, typed to the stored-value
 * detail view.
 */
using Newtonsoft.Json.Linq;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.ViewModels;
using Xamarin.Forms;

namespace Wallet.Scenes.StoredValueAccountDetail
{
    public class StoredValueAccountDetailViewModel : Wallet.ViewModels.HeaderBasePageViewModel<IStoredValueAccountDetailView>
    {
    }
}
