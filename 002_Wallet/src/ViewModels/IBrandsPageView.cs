/*
 * Brands list contract: reloads data and asynchronously opens a brand's detail.
 */
using System.Threading.Tasks;

namespace Wallet.ViewModels
{
    public interface IBrandsPageView : IHeaderBasePageView
    {
        void ReloadData();
        Task ShowDetailPageAsync(string brandCode, string brandName);
    }
}
