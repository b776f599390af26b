/*
 * Models for preloaded content sections. PreLoadResourcesInfo describes one section (layout sizes,
 * link targets, overlay styling) and holds CarouselImage entries. GetListImages chooses which of
 * those entries to show from the app's login state. PreLoadIntroductionInfo carries introduction
 * text and an optional page-section variant. Apart from SectionID, the string properties of
 * CarouselImage and PreLoadResourcesInfo have initializers, so keys absent from the JSON leave ""
 * (or "#ffffff" for the overlay color) instead of null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Wallet.Models.Network.Responses
{
    /// <summary>
    /// One carousel entry. IsPublic defaults to true, so an entry without isPublic is also shown to
    /// logged-out users.
    /// </summary>
    public class CarouselImage
    {
        [JsonProperty("imageID")]
        public string ImageID { get; set; } = "";

        [JsonProperty("header")]
        public string Header { get; set; } = "";

        [JsonProperty("linkContent")]
        public string LinkContent { get; set; } = "";

        [JsonProperty("imageUrl")]
        public string ImageUrl { get; set; } = "";

        [JsonProperty("description")]
        public string Description { get; set; } = "";

        [JsonProperty("quickMenuID")]
        public string QuickMenuId { get; set; } = "";

        [JsonProperty("topMenuID")]
        public string TopMenuId { get; set; } = "";

        [JsonProperty("isPublic")]
        public bool IsPublic { get; set; } = true;

        [JsonProperty("action")]
        public string Action { get; set; } = "";

        [JsonProperty("actionID")]
        public string ActionID { get; set; } = "";

        [JsonProperty("actionLabel")]
        public string ActionLabel { get; set; } = "";

        /// <summary>
        /// The datetime value is kept as raw text and is not parsed into a date here.
        /// </summary>
        [JsonProperty("datetime")]
        public string DateTime { get; set; } = "";

        [JsonProperty("shortDescription")]
        public string ShortDesc { get; set; } = "";

        [JsonProperty("actionAccessDeniedLabel")]
        public string ActionAccessDeniedLabel { get; set; } = "";

        /// <summary>
        /// Has no initializer, so it is false unless the JSON sets it.
        /// </summary>
        [JsonProperty("isActionMemberAccessed")]
        public bool IsActionMemberAccessed { get; set; }
    }

    public class PreLoadResourcesInfo
    {
        [JsonProperty("sectionID")]
        public string SectionID { get; set; } 

        [JsonProperty("sectionName")]
        public string SectionName { get; set; } = "";

        [JsonProperty("sectionType")]
        public string SectionType { get; set; } = "";

        [JsonProperty("sectionLinkName")]
        public string SectionLinkName { get; set; } = "";

        [JsonProperty("sectionLinkUrl")]
        public string SectionLinkUrl { get; set; } = "";

        [JsonProperty("sectionLinkTopMenu")]
        public string SectionLinkTopMenu { get; set; } = "";

        [JsonProperty("sectionLinkQuickMenu")]
        public string SectionLinkQuickMenu { get; set; } = "";

        /// <summary>
        /// Width, height and card height arrive as doubles and stay 0 when their keys are absent.
        /// </summary>
        [JsonProperty("sectionWidth")]
        public Double SectionWidth { get; set; }

        [JsonProperty("sectionHeight")]
        public Double SectionHeight { get; set; }

        [JsonProperty("sectionCardHeight")]
        public Double SectionCardHeight { get; set; }

        [JsonProperty("isPublic")]
        public bool IsPublic { get; set; } = true;

        /// <summary>
        /// Interval is an int and stays 0 when absent.
        /// </summary>
        [JsonProperty("interval")]
        public int Interval { get; set; }

        [JsonProperty("images")]
        public IList<CarouselImage> ListImages { get; set; }

        /// <summary>
        /// White by default; it is the only string in this class with a non-empty default.
        /// </summary>
        [JsonProperty("sectionOverlayHeaderBGColor")]
        public string SectionOverlayHeaderBGColor { get; set; } = "#ffffff";

        [JsonProperty("sectionOverlayHeaderBGOpacity")]
        public int SectionOverlayHeaderBGOpacity { get; set; }

        [JsonProperty("sectionShowHeaderOverlayImage")]
        public bool SectionShowHeaderOverlayImage { get; set; }

        [JsonProperty("sectionLinkUrlOpenBrowser")]
        public bool SectionLinkUrlOpenBrowser { get; set; }

        /// <summary>
        /// Logged-out users get a new list holding only the IsPublic entries. Logged-in users get
        /// ListImages itself, so changes to the returned list then change the section. ListImages
        /// has to be set before this call: one branch enumerates it and the other returns it as is.
        /// </summary>
        public IList<CarouselImage> GetListImages()
        {
            if (!AppSettings.Instance.IsUserLoggedIn())
            {
                return ListImages.Where(item => item.IsPublic == true).ToList();
            }
            return ListImages;
        }

    }

    public class PreLoadIntroductionInfo
    {
        public string Header { get; set; }
        public string SubHeader { get; set; }
        public string ContentURL { get; set; }

        /// <summary>
        /// IsPageSection defaults to false. The PageSection properties carry a logo URL, header,
        /// description and skip-button flag for the page-section case.
        /// </summary>
        public bool IsPageSection { get; set; } = false;
        public string PageSectionLogoUrl { get; set; }
        public string PageSectionHeader { get; set; }
        public string PageSectionDescription { get; set; }
        public bool PageSectionSkipButton { get; set; }
    }
}
