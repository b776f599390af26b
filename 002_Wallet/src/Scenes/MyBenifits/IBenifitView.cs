/*
 * Benefit display kinds, string benefit-type constants, and a benefit list view contract.
 */
using System.Collections.Generic;
using Wallet.Models;
using Wallet.ViewModels;

namespace Wallet.Scenes.MyBenifits
{
    public enum BenefitDisplayType
    {
        BADGE, 
        MINI_CARD,
        MY_BENEFIT
    }

    /// <summary>
    /// Holds string constants rather than enum members, so they fit wherever a string is expected.
    /// </summary>
    public struct BenefitType
    {
        public const string AccountSummary = "AccountSummary";
        public const string MyBenefit = "MyBenefit";
    }
    public interface IBenifitView : IHeaderBasePageView
    {
        void DisplayBenefitInfo(IList<BenifitModel> benefitItems);
    }
}
