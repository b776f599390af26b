using System.Resources;

using Wallet.DataAccess;
using Wallet.DataAccess.Servers.Wallet;
using Wallet.DataAccess.Api.Wallet;
using Wallet.Models;
using Wallet.Resources;
using Wallet.Session;
using Wallet.Utils;
using Wallet.Controllers;
using Wallet.Cells;
using Wallet.Scenes.Placeholders;
using Wallet.Utils.Helpers;
using Wallet.ViewModels;

using Wallet.Services;

namespace Wallet.Scenes.MyTransactions
{
    /// <summary>
    /// An empty subclass binding HeaderBasePageViewModel to IMyTransactionsView. The list is driven
    /// by the view's MyAccountViewModel.
    /// </summary>
    public class MyTransactionViewModel : HeaderBasePageViewModel<IMyTransactionsView>
    {
        public MyTransactionViewModel()
        {
        }
    }

}
