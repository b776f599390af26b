/*
 * Transaction detail page contract; it adds no members to IHeaderBasePageView.
 */
using Wallet.ViewModels;

namespace Wallet
{
    public interface IMyTransactionsDetailView : IHeaderBasePageView
    {
    }
}
