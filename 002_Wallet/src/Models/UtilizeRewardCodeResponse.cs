/*
 * JSON payload with a background color, description and image URL, each kept as a plain string.
 */
using Newtonsoft.Json;

namespace Wallet.Models
{
    public class UtilizeRewardCodeResponse
    {
		[JsonProperty("backgroundColor")]
		public string BackgroundColor { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }

		[JsonProperty("imageUrl")]
		public string ImageUrl { get; set; }
    }
}
