/*
 * Brand detail contract: binds UI data and asynchronously opens store locations or news.
 */
using System.Threading.Tasks;

namespace Wallet.ViewModels
{
    public interface IBrandDetailView : IHeaderBasePageView
    {
        void BindingUIData();
        Task ShowStoreLocationsAsync(string brandCode, string brandName);
        Task ShowNewsAndPromotionsAsync(string brandCode);
    }
}
