/*
 * Response with membership detail text, an FAQ link label and FAQ content as strings, plus an
 * isCapital flag, each mapped to a named JSON key.
 */
using Newtonsoft.Json;
namespace Wallet.Models.Network.Responses
{
    public class GetMembershipDetailAndFaqContentResponse
    {
        [JsonProperty("membershipDetails")]
        public string MembershipDetails { get; set; }

        [JsonProperty("faqLinkText")]
        public string FaqLinkText { get; set; }

        [JsonProperty("membershipFaq")]
        public string MembershipFaq { get; set; }

        [JsonProperty("isCapital")]
        public bool IsCapital { get; set; }
    }
}
