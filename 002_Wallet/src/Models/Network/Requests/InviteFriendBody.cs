/*
 * Invitation request body holding template, promotion and award text plus an email and a phone
 * number, each under a PascalCase key.
 */
using Newtonsoft.Json;

namespace Wallet.Models.Network.Requests
{
	public class InviteFriendBody
	{
		[JsonProperty("Template")]
		public string Template { get; set; }
		[JsonProperty("Promotion")]
		public string Promotion { get; set; }
		[JsonProperty("Award")]
		public string Award { get; set; }
		[JsonProperty("Email")]
		public string Email { get; set; }
		[JsonProperty("Phone")]
		public string Phone { get; set; }
	}
}
