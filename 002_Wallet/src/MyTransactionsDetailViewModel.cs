/*
 * View model for the transaction detail page that fetches the SKU items for a transaction.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wallet.Models.Network;
using Wallet.ViewModels;

namespace Wallet
{
    public class MyTransactionsDetailViewModel : HeaderBasePageViewModel<IMyTransactionsDetailView>
    {
        public MyTransactionsDetailViewModel()
        {
        }

        /// <summary>
        /// Awaits WalletService.GetSkuItems; if it throws, the error is sent as an exception report
        /// and null is returned, so callers must handle a null list.
        /// </summary>
        public async Task<IList<SkuItemResponse>> GetData(MemberTransactionResponse body)
        {
            IList<SkuItemResponse> result = null;
            try
            {
                result = await WalletService.GetSkuItems(body);
            }
            catch (Exception e)
            {
                App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                App.Instance.SendExceptionReport();
            }
            return result;
        }
    }
}
