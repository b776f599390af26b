/*
 * A store entry from JSON whose fields are mostly wrapped in small objects. Name, address, phone,
 * position and WhatsApp number each hold a "text" string, store info holds "html", and the enabled
 * flag sits under a "bool" key. Distance is nullable, and brand name is a plain string.
 */
using Newtonsoft.Json;

namespace Wallet.Models
{
    public class StoreItemModel
    {
        [JsonProperty("storeName")]
        public StoreName StoreName { get; set; }

        [JsonProperty("address")]
        public Address Address { get; set; }

        [JsonProperty("phone")]
        public Phone Phone { get; set; }

		[JsonProperty("position")]
		public Position Position { get; set; }

		[JsonProperty("distance")]
		public double? Distance { get; set; }

		[JsonProperty("isEnabled")]
        public IsEnabled IsEnabled { get; set; }

        [JsonProperty("brandName")]
        public string BrandName { get; set; }

        [JsonProperty("storeInfo")]
        public StoreInfo StoreInfo { get; set; }

        [JsonProperty("whatsAppPhone")]
        public WhatsApp WhatsAppPhone { get; set; }
    }

	public class StoreName
	{
		[JsonProperty("text")]
		public string Text { get; set; }
	}

	public class StoreInfo
    {
        [JsonProperty("html")]
        public string Html { get; set; }
    }

    public class Address
    {
        [JsonProperty("text")]
        public string Text { get; set; }
    }

    public class Phone
    {
        [JsonProperty("text")]
        public string Text { get; set; }
    }

	public class WhatsApp
	{
		[JsonProperty("text")]
		public string Text { get; set; }
	}

    /// <summary>
    /// Position arrives as one text value, not as separate numbers.
    /// </summary>
    public class Position
    {
        [JsonProperty("text")]
        public string Text { get; set; }
    }

    /// <summary>
    /// A missing "bool" key leaves BoolValue false.
    /// </summary>
    public class IsEnabled
    {
        [JsonProperty("bool")]
        public bool BoolValue { get; set; }
    }
}
