/*
 * Declares what a store-finder page offers beyond the shared header page: refreshing brands and
 * lists, showing store details, opening maps and placing calls.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using Wallet.Models;

namespace Wallet.ViewModels
{
    public interface IFindUsView : IHeaderBasePageView
    {
        void UpdateBrands();
        void UpdateAll();
        Task OpenFindUsDetailPage(StoreItemModel item);
        void ShowStoreInfo(StoreItemModel item);
        void MoveToStoreAsync(string address, string position, string brandName);
        Task OpenMapPageAsync(string address, string position, string brandName);
        /// <summary>
        /// This overload takes a whole list of stores instead of a single address, position and
        /// brand name.
        /// </summary>
        Task OpenMapPageAsync(IList<StoreItemModel> listItems);
        void MakeCall(string address, string number);
        void ShowEmptyData();
    }
}
