/*
 * Empty view model for the transactions page; all of its behaviour comes from
 * HeaderBasePageViewModel.
 */
using System.Resources;

using Wallet.Models;
using Wallet.Utils;
using Wallet.ViewModels;


namespace Wallet.Scenes.MyTransactions
{
    public class MyTransactionViewModel : HeaderBasePageViewModel<IMyTransactionsView>
    {
        public MyTransactionViewModel()
        {
        }
    }

}
