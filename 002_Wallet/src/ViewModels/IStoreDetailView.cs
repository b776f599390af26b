/*
 * Adds UI refresh, opening a map from an address and position string, and calling a number to the
 * header page.
 */
using System.Threading.Tasks;

namespace Wallet.ViewModels
{
    public interface IStoreDetailView : IHeaderBasePageView
    {
        void UpdateUI();
        Task OpenMapPageAsync(string address, string positionString);
        void MakeCall(string number);
    }
}
