/*
 * Store detail contract: refreshes the view, opens maps, places calls.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Wallet.Models;

namespace Wallet.ViewModels
{
    public interface IFindUsDetailView : IHeaderBasePageView
    {
        void UpdateAll();
        /// <summary>
        /// Overloads open a map for one address with its position, or for a whole list of stores.
        /// </summary>
        Task OpenMapPageAsync(string address, string position, string brandName);
        Task OpenMapPageAsync(IList<StoreItemModel> listItems);
        void MakeCall(string address, string number);
    }
}
