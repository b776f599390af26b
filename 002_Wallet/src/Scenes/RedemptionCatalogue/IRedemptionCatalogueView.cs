/*
 * Catalogue view receiving the loaded MemberVoucher list for display.
 */
using System.Collections.Generic;
using Wallet.Models;
using Wallet.ViewModels;

namespace Wallet.Scenes.RedemptionCatalogue
{
    public interface IRedemptionCatalogueView : IHeaderBasePageView
    {
        void LoadDataFinished(IList<MemberVoucher> vouchers);
    }
}
