/*
 * Adds a loading display and a result handler for receipt uploads to the shared header page.
 */
using Wallet.Models.Network.Responses;

namespace Wallet.ViewModels
{
    public interface IReceiptUploadView: IHeaderBasePageView
    {
        void ShowLoading(bool isShow, string msg = null);
        void UploadReceiptFinishedHandler(UploadReceiptResponse result);
    }
}
