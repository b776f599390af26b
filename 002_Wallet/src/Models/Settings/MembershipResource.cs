/*
 * Describes how one membership card is drawn, with Newtonsoft.Json mapping camelCase JSON keys
 * onto each property. Each record ties a membership type to a card image, plus a color and a font
 * size for each text element: the name, customer number, expiry, tier and the captions of the last
 * three. Colors stay strings and sizes are doubles, so no check or conversion happens here. A font
 * size that is missing from the JSON stays at 0.
 */
using Newtonsoft.Json;

namespace Wallet.Models.Settings
{
	public class MembershipResource
	{
		/// <summary>
		/// MembershipType is the key that tells one card layout from another in the
		/// MobileSetting.MembershipResources list.
		/// </summary>
		[JsonProperty("membershipType")]
		public string MembershipType { get; set; }
		
		[JsonProperty("membershipImageURL")]
		public string MembershipImageURL { get; set; }
		
		[JsonProperty("nameDisplayColor")]
		public string NameDisplayColor { get; set; }
		
		[JsonProperty("customerNoDisplayColor")]
		public string CustomerNoDisplayColor { get; set; }
		
		[JsonProperty("customerNoCaptionDisplayColor")]
		public string CustomerNoCaptionDisplayColor { get; set; }
		
		[JsonProperty("expiryDisplayColor")]
		public string ExpiryDisplayColor { get; set; }
		
		[JsonProperty("expiryCaptionDisplayColor")]
		public string ExpiryCaptionDisplayColor { get; set; }
		
		[JsonProperty("nameDisplayFontSize")]
		public double NameDisplayFontSize { get; set; }
		
		[JsonProperty("customerNoDisplayFontSize")]
		public double CustomerNoDisplayFontSize { get; set; }

		[JsonProperty("customerNoCaptionDisplayFontSize")]
		public double CustomerNoCaptionDisplayFontSize { get; set; }
		
		[JsonProperty("expiryDisplayFontSize")]
		public double ExpiryDisplayFontSize { get; set; }
		
		[JsonProperty("expiryCaptionDisplayFontSize")]
		public double ExpiryCaptionDisplayFontSize { get; set; }
		
		[JsonProperty("tierDisplayColor")]
		public string TierDisplayColor { get; set; }
		
		[JsonProperty("tierDisplayFontSize")]
		public double TierDisplayFontSize { get; set; }
		
		[JsonProperty("tierCaptionDisplayColor")]
		public string TierCaptionDisplayColor { get; set; }

		[JsonProperty("tierCaptionDisplayFontSize")]
		public double TierCaptionDisplayFontSize { get; set; }
	}
}
