/*
 * Adds loading, scan-result and failure members for QR receipt scanning to the shared header page.
 */
using Wallet.Models.Network.Responses;

namespace Wallet.ViewModels
{
    public interface IReceiptScanQrView: IHeaderBasePageView
    {
        void ShowLoading(bool isShow, string msg = null);
        void ScanQrReceiptFinishedHandler(UploadReceiptResponse result);
        void OnFailure(Error e);
    }
}
