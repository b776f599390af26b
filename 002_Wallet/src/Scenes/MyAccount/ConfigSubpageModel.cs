/*
 * Plain settings classes that Newtonsoft.Json fills from config to describe account subpages. They
 * cover which sections and sub-tabs show, their order and top padding, card and item styling, and
 * the columns of transaction lists. JsonProperty attributes map config keys that differ from
 * property names, such as "ShowSection" onto IsShow. The three member section classes each become
 * a CustomSection through GetSection, which copies only the four shared fields (enum, visibility,
 * order, padding), so a caller can handle those sections alike while their styling values stay on
 * the original object. Where no default is written, a missing key leaves the type's zero value.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using Wallet.Views.Custom;
using Wallet.Utils;
using Newtonsoft.Json;

namespace Wallet.Scenes.MyAccount
{
    /// <summary>
    /// Both sub-tabs default to shown, so a config that omits either key still displays it.
    /// </summary>
    public class PointBalanceConfig
    {
        public bool SubTabSummary { get; set; }

        public bool SubTabTransaction { get; set; }

        public PointBalanceConfig()
        {
            this.SubTabSummary = true;
            this.SubTabTransaction = true;
        }
    }

    public class SubTabSetting
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public bool IsVisible { get; set; }

        public int Order { get; set; }

        /// <summary>
        /// Every value comes from the constructor arguments; no property has a default of its own.
        /// </summary>
        public SubTabSetting(String _id, String _name, bool _isVisible, int _order)
        {
            Id = _id;
            Name = _name;
            IsVisible = _isVisible;
            Order = _order;
        }

    }

    public class BenefitSetting
    {
        public bool ShowSection { get; set; }

        public bool ShowBadgeImage { get; set; }

        public bool ShowName { get; set; }

        /// <summary>
        /// Stays -1 when the config gives no OrderSection key.
        /// </summary>
        public int OrderSection { get; set; } = -1;

        [JsonProperty("SectionPaddingTop")]
        public int SectionPaddingTop { get; set; }
    }

    /// <summary>
    /// Property names here are camelCase with no JsonProperty attributes. Newtonsoft matches keys
    /// to property names case-insensitively when reading, so keys in either casing fill them.
    /// </summary>
    public class BenefitMiniCard
    {
        public bool ShowSection { get; set; }

        public int cardBorderWidth { get; set; }

        public int cardBorderRadius { get; set; }


        public int cardContentPadding { get; set; }

        public string cardBorderColor { get; set; }

        public string cardBackgroundColor { get; set; }

        public string nameTextColor { get; set; }


        public int nameFontSize { get; set; }


        public bool nameDisplay { get; set; }


        public int nameHozAlign { get; set; }


        public int namePaddingTop { get; set; }


        public string validityTextColor { get; set; }


        public int validityFontSize { get; set; }


        public bool validityDisplay { get; set; }


        public int validityHozAlign { get; set; }


        public int validityPaddingTop { get; set; }


        public int validityLineSpacing { get; set; }


        public bool imageBgDisplay { get; set; }


        /// <summary>
        /// Unlike the other numeric settings, this one is a double, so fractional ratios are kept.
        /// </summary>
        public double imageBgAspectRatio { get; set; }


        public int bottomLineWidth { get; set; }


        public string bottomLineColor { get; set; }

        /// <summary>
        /// Stays -1 when no OrderSection key is present, as in BenefitSetting.
        /// </summary>
        public int OrderSection { get; set; } = -1;

        [JsonProperty("SectionPaddingTop")]
        public int SectionPaddingTop { get; set; }
    }

    public class ListAccounts
    {
        [JsonProperty("showSection")]
        public bool ShowSection { get; set; }

        /// <summary>
        /// Both category filters are kept as raw strings; nothing here parses them.
        /// </summary>
        [JsonProperty("includeCategories")]
        public string includeCategories { get; set; }

        [JsonProperty("excludeCategories")]
        public string excludeCategories { get; set; }
    }

    /// <summary>
    /// Uses public fields rather than properties; Newtonsoft fills either kind.
    /// </summary>
    public class TransitionConfig
    {
        [JsonProperty("key")]
        public string Key;

        [JsonProperty("caption")]
        public string Caption;

        /// <summary>
        /// Defaults to hidden, with order 0, when the keys are missing.
        /// </summary>
        [JsonProperty("display")]
        public bool Display = false;

        [JsonProperty("order")]
        public int Order = 0;

        /// <summary>
        /// Nullable, so an explicit JSON null yields null, while an absent key leaves -1.
        /// </summary>
        [JsonProperty("width")]
        public int? Width = -1;
    }

    public class DetailAccount
    {
        [JsonProperty("showExpiry")]
        public bool ShowExpiry { get; set; }

        /// <summary>
        /// Each entry describes one transaction column, read from the "transaction" array.
        /// </summary>
        [JsonProperty("transaction")]
        public IList<TransitionConfig> transactionConfigs { get; set; }
    }

    public class StoredValueAccountSection
    {
        /// <summary>
        /// The nested objects are fields; a missing key leaves them null.
        /// </summary>
        [JsonProperty("listAccounts")]
        public ListAccounts listAccounts;

        [JsonProperty("detailAccount")]
        public DetailAccount detailAccount;
    }

    public class MyPointSection
    {
        /// <summary>
        /// Reads the "ListPointHistory" array into the same column type used for stored-value
        /// transactions.
        /// </summary>
        [JsonProperty("ListPointHistory")]
        public IList<TransitionConfig> transactionConfigs { get; set; }
    }

    public class CustomSection
    {
        /// <summary>
        /// Has no JsonProperty attribute; it is set by the constructor below or by GetSection in
        /// the section classes.
        /// </summary>
        public SectionEnum SectionEnum { get; set; }

        [JsonProperty("ShowSection")]
        public bool IsShow { get; set; }

        [JsonProperty("OrderSection")]
        public int Order { get; set; } = -1;

        [JsonProperty("SectionPaddingTop")]
        public int SectionPaddingTop { get; set; }

        /// <summary>
        /// The parameterless constructor lets Newtonsoft create the object before setting keys.
        /// SectionEnum then keeps the enum's default unless a matching key is present.
        /// </summary>
        public CustomSection()
        {

        }

        public CustomSection(SectionEnum _sectionEnum)
        {
            this.SectionEnum = _sectionEnum;
        }
    }

    public class MemberPointVoucherSection
    {
        public SectionEnum SectionEnum { get; set; }

        [JsonProperty("ShowSection")]
        public bool IsShow { get; set; }

        [JsonProperty("OrderSection")]
        public int Order { get; set; } = -1;

        [JsonProperty("SectionPaddingTop")]
        public int SectionPaddingTop { get; set; }

        [JsonProperty("CardBorderRadius")]
        public int CardBorderRadius { get; set; }

        [JsonProperty("CardBorderWidth")]
        public int CardBorderWidth { get; set; }

        /// <summary>
        /// Card defaults are no border color, content padding of 10 and a "transparent" background
        /// when config omits them.
        /// </summary>
        [JsonProperty("CardBorderColor")]
        public string CardBorderColor { get; set; } = "";

        [JsonProperty("CardContentPadding")]
        public int CardContentPadding { get; set; } = 10;

        [JsonProperty("CardBackgroundColor")]
        public string CardBackgroundColor { get; set; } = "transparent";

        [JsonProperty("TextColor")]
        public string TextColor { get; set; } = "";

        public MemberPointVoucherSection()
        {

        }

        public MemberPointVoucherSection(SectionEnum _sectionEnum)
        {
            this.SectionEnum = _sectionEnum;
        }


        /// <summary>
        /// Copies only the shared layout fields. The card border, padding, background and text
        /// color settings are not carried over.
        /// </summary>
        public CustomSection GetSection()
        {
            CustomSection section = new CustomSection()
            {
                SectionEnum = this.SectionEnum,
                IsShow = IsShow,
                Order = Order,
                SectionPaddingTop = SectionPaddingTop
            };
            return section;
        }
    }

    public class MemberCarouselSubMenuSection
    {
        public SectionEnum SectionEnum { get; set; }

        [JsonProperty("ShowSection")]
        public bool IsShow { get; set; }

        [JsonProperty("OrderSection")]
        public int Order { get; set; } = -1;

        [JsonProperty("SectionPaddingTop")]
        public int SectionPaddingTop { get; set; }

        [JsonProperty("BorderRadius")]
        public int BorderRadius { get; set; }

        [JsonProperty("BorderWidth")]
        public int BorderWidth { get; set; }

        [JsonProperty("ItemBorderRadius")]
        public int ItemBorderRadius { get; set; }

        [JsonProperty("ItemBorderWidth")]
        public int ItemBorderWidth { get; set; }

        [JsonProperty("BorderColor")]
        public string BorderColor { get; set; } = "";

        [JsonProperty("ContentPadding")]
        public int ContentPadding { get; set; } = 10;

        [JsonProperty("BackgroundColor")]
        public string BackgroundColor { get; set; } = "transparent";

        [JsonProperty("ItemBorderColor")]
        public string ItemBorderColor { get; set; } = "";

        [JsonProperty("ItemBackgroundColor")]
        public string ItemBackgroundColor { get; set; } = "transparent";

        /// <summary>
        /// Item text defaults to black, unlike the empty default border colors.
        /// </summary>
        [JsonProperty("ItemTextColor")]
        public string ItemTextColor { get; set; } = "#000000";

        /// <summary>
        /// Item size defaults to 50 by 50, with padding of 10 and a boundary width of 70, when
        /// config omits these keys.
        /// </summary>
        [JsonProperty("ItemHeight")]
        public int ItemHeight { get; set; } = 50;

        [JsonProperty("ItemWidth")]
        public int ItemWidth { get; set; } = 50;

        [JsonProperty("ItemPadding")]
        public int ItemPadding { get; set; } = 10;

        [JsonProperty("ItemBoundaryWidth")]
        public int ItemBoundaryWidth { get; set; } = 70;

        public MemberCarouselSubMenuSection()
        {

        }

        public MemberCarouselSubMenuSection(SectionEnum _sectionEnum)
        {
            this.SectionEnum = _sectionEnum;
        }

        /// <summary>
        /// Works the same way as MemberPointVoucherSection.GetSection; the border, item and
        /// background settings stay on this object.
        /// </summary>
        public CustomSection GetSection()
        {
            CustomSection section = new CustomSection()
            {
                SectionEnum = this.SectionEnum,
                IsShow = IsShow,
                Order = Order,
                SectionPaddingTop = SectionPaddingTop
            };

            return section;
        }
    }

    public class MemberVirtualCardSection
	{
		public SectionEnum SectionEnum {
			get;
			set;
		}

		[JsonProperty("ShowSection")]
		public bool IsShow {
			get;
			set;
		}

		[JsonProperty("OrderSection")]
		public int Order {
			get;
			set;
		} = -1;

		[JsonProperty("SectionPaddingTop")]
		public int SectionPaddingTop {
			get;
			set;
		}

		/// <summary>
		/// Defaults to 0.62 when the config has no value for the card image ratio.
		/// </summary>
		[JsonProperty("CardImageHeightWidthRatioAspect")]
        public double CardImageHeightWidthRatioAspect { get; set; } = 0.62;

		public MemberVirtualCardSection()
		{

		}

		public MemberVirtualCardSection(SectionEnum _sectionEnum)
		{
			this.SectionEnum = _sectionEnum;
		}


		/// <summary>
		/// Copies the four shared fields; the image ratio is not carried into the CustomSection.
		/// </summary>
		public CustomSection GetSection()
		{
			CustomSection section = new CustomSection()
			{
				SectionEnum = this.SectionEnum,
				IsShow = IsShow,
				Order = Order,
				SectionPaddingTop = SectionPaddingTop
			};
			return section;
		}
	}


}
