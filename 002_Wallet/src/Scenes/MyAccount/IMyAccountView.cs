/*
 * Lists the section kinds a my-account page can show and the view contract that displays
 * MemberInfoResponse data and benefits, rebuilds its UI and offers logout.
 */
using System.Collections.Generic;
using Wallet.Models;
using Wallet.Models.Settings;
using Wallet.Scenes.MyBenifits;
using Wallet.ViewModels;

namespace Wallet.Scenes.MyAccount
{
    /// <summary>
    /// None is zero, so an unset SectionEnum reads as None.
    /// </summary>
    public enum SectionEnum
    {
        None,
        MemberProgressBarSection,
        MemberVirtualCardSection,
        BenefitMiniCardSection,
        BenefitSummarySection,
        MemberPointChancesSection,
        MemberSubMenuSection,
        MemberPointVoucherSection,
        MemberCarouselSubMenuSection,
        MemberDynamicSectionCardSection
    }
    public interface IMyAccountView: IHeaderBasePageView
    {
        void DisplayUserInfo(MemberInfoResponse response);
        void DisplayBenefitInfo(IList<BenifitModel> benefitItems);
        void ShowAccountSummary();
        void RebuildUI();
        /// <summary>
        /// Read-only page identifier the view supplies to callers.
        /// </summary>
        string PageId { get; }
        void ShowLogoutPopup();
    }
}
