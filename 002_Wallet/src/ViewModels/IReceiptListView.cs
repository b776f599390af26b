/*
 * Adds to the header page contract one handler that receives the loaded receipts as a list.
 */
using System.Collections.Generic;
using Wallet.Models.Network.Responses;

namespace Wallet.ViewModels
{
    public interface IReceiptListView: IHeaderBasePageView
    {
        void FinishLoadDataHandler(IList<ReceiptResponse> receipts);
    }
}
