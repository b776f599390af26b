/*
 * JSON payload holding a single code, read from the capitalized "Code" key.
 */
using Newtonsoft.Json;

namespace Wallet.Models
{
    public class MemberOTCIdentifierResponse
    {
		[JsonProperty("Code")]
        public string Code { get; set; }
    }
}
