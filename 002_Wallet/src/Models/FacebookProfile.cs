/*
 * Holds a Facebook user profile read from JSON; first_name, last_name and email map through
 * explicit JSON names, and the remaining properties map by their own property names.
 */
using Newtonsoft.Json;

namespace Wallet.Models
{
	public class FacebookProfile
	{
		public string Name { get; set; }
		public string Locale { get; set; }

		[JsonProperty("first_name")]
		public string FirstName { get; set; }
		[JsonProperty("email")]
		public string Email { get; set; }

		[JsonProperty("last_name")]
		public string LastName { get; set; }
		public string Gender { get; set; }
		public bool IsVerified { get; set; }
		public string Id { get; set; }

		public string Link { get; set; }
		public string Token { get; set; }
	}
}
