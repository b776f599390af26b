/*
 * Holds the JSON-bound layout settings for the My Account sub tab, with each section read from its
 * own JSON key. GetListOrderedSections turns the two benefit settings and the section properties
 * into CustomSection entries, drops the hidden ones and sorts the rest by Order.
 * CreateSubTabSettings supplies a fixed default list of three sub tabs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Wallet.Scenes.MyAccount
{
    public class MyAccountSubTabConfig
    {
		/// <summary>
		/// Has no initializer, so it is null unless set; GetListOrderedSections reads it directly
		/// and requires it to be non-null, as does BenefitBadge.
		/// </summary>
		[JsonProperty("benefitMiniCardSection")]
		public BenefitMiniCard BenefitMiniCard { get; set; }

		[JsonProperty("benefitSummarySection")]
        public BenefitSetting BenefitBadge { get; set; }


		/// <summary>
		/// When the key is absent from the JSON, this default instance is kept, so these sections
		/// are still present with their SectionEnum.
		/// </summary>
		[JsonProperty("memberProgressBarSection")]
		public CustomSection MemberProgressBarSection { get; set; } = new CustomSection(SectionEnum.MemberProgressBarSection);


		[JsonProperty("memberVirtualCardSection")]
		public MemberVirtualCardSection MemberVirtualCardSection { get; set; } = new MemberVirtualCardSection(SectionEnum.MemberVirtualCardSection);

		[JsonProperty("memberPointChancesSection")]
		public CustomSection MemberPointChancesSection { get; set; } = new CustomSection(SectionEnum.MemberPointChancesSection);

		[JsonProperty("memberSubMenuSection")]
		public CustomSection MemberSubMenuSection { get; set; } = new CustomSection(SectionEnum.MemberSubMenuSection);


		[JsonProperty("memberPointVoucherSection")]
		public MemberPointVoucherSection MemberPointVoucherSection { get; set; } = new MemberPointVoucherSection(SectionEnum.MemberPointVoucherSection);

		[JsonProperty("memberCarouselSubMenuSection")]
		public MemberCarouselSubMenuSection MemberCarouselSubMenuSection { get; set; } = new MemberCarouselSubMenuSection(SectionEnum.MemberCarouselSubMenuSection);

		[JsonProperty("memberDynamicSectionCardSection")]
		public CustomSection MemberDynamicSectionCardSection { get; set; } = new CustomSection(SectionEnum.MemberDynamicSectionCardSection);

		/// <summary>
		/// Has no JsonProperty, so Newtonsoft matches it by property name, as with SubTabSettings.
		/// </summary>
		public PointBalanceConfig ShowPointBalance { get; set; }

		public IList<SubTabSetting> SubTabSettings { get; set; }

		[JsonProperty("storedValueAccountSection")]
		public StoredValueAccountSection StoredValueAccountSection { get; set; }

		[JsonProperty("myPointSection")]
		public MyPointSection MyPointSection { get; set; }

		/// <returns>The sub tab settings.</returns>
		public static List<SubTabSetting> CreateSubTabSettings()
        {
            // Builds a new list on every call, so callers can change it without affecting other
            // callers.
            return new List<SubTabSetting>()
            {
                new SubTabSetting("SegmentSummary", "Summary", true, 1),
                new SubTabSetting("SegmentTransactions", "Transaction", true, 2),
                new SubTabSetting("SegmentProfile", "Profile", true, 3)
            };
        }

		public List<CustomSection> GetListOrderedSections()
		{
			var temp = new List<CustomSection>();

			// The benefit settings are not CustomSection objects, so their show flag, order and
			// padding are copied into new entries.
			var section1 = new CustomSection
			{
				SectionEnum = SectionEnum.BenefitMiniCardSection,
				IsShow = BenefitMiniCard.ShowSection,
				Order = BenefitMiniCard.OrderSection,
				SectionPaddingTop = BenefitMiniCard.SectionPaddingTop
			};
			temp.Add(section1);
			var section2 = new CustomSection
			{
				SectionEnum = SectionEnum.BenefitSummarySection,
				IsShow = BenefitBadge.ShowSection,
				Order = BenefitBadge.OrderSection,
				SectionPaddingTop = BenefitBadge.SectionPaddingTop
			};
			temp.Add(section2);
			temp.Add(MemberProgressBarSection);
			// These section types supply their CustomSection through GetSection.
			temp.Add(MemberVirtualCardSection.GetSection());
			temp.Add(MemberPointChancesSection);
			temp.Add(MemberSubMenuSection);
			temp.Add(MemberPointVoucherSection.GetSection());
			temp.Add(MemberCarouselSubMenuSection.GetSection());
			temp.Add(MemberDynamicSectionCardSection);

			// Keeps only visible sections; if none are shown, the result is an empty list.
			var listSectionShowAndOrdered = temp.FindAll(item => item.IsShow);
			// List.Sort is not stable, so sections with equal Order may swap; orders 3, 1, 2 come
			// back as 1, 2, 3.
			listSectionShowAndOrdered.Sort((a, b) => a.Order.CompareTo(b.Order));
			return listSectionShowAndOrdered;
		}
    }
}
