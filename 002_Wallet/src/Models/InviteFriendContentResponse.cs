/*
 * JSON payload with a personal code, a description and an image URL, all kept as plain strings.
 */
using Newtonsoft.Json;


namespace Wallet.Models
{
    public class InviteFriendContentResponse
    {
        [JsonProperty("personalCode")]
        public string PersonalCode { get; set; }
		[JsonProperty("description")]
		public string Description { get; set; }
		[JsonProperty("imageUrl")]
		public string ImageUrl { get; set; }
    }
}
