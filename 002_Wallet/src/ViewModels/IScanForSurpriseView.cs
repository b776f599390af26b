/*
 * Adds a scan-result handler and a loading toggle with no message to the shared header page.
 */
using Wallet.Models.Network.Responses;

namespace Wallet.ViewModels
{
    public interface IScanForSurpriseView : IHeaderBasePageView
    {
        void ScanBarcodeFinishAsync(ScanForSurpriseResponse scanForSizeResponse);
        void ShowLoading(bool isShow);
    }
}
