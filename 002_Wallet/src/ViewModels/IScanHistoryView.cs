/*
 * Adds members for loading and deleting scan history, plus a loading toggle, to the shared header
 * page.
 */
using Wallet.Views;
using System.Collections.Generic;

namespace Wallet.ViewModels
{
    public interface IScanHistoryView : IHeaderBasePageView
    {
        void LoadScanHistoryFinished(List<ScanForSizeResponse> scanItems);
        void DeleteScanHistoryFinished();
        void ShowLoading(bool isShow);
    }
}
