/*
 * Request body that extends GetProfileBody with a mobile number, IC, email, password question and
 * answer, and the new password. Each is serialized under a camelCase JSON key.
 */
using Wallet.Utils;
using Newtonsoft.Json;

namespace Wallet.Models.Network.Requests
{
	public class CreatePasswordBody : GetProfileBody
	{
		[JsonProperty("mobileNumber")]
		public string MobileNumber { get; set; }
		[JsonProperty("ic")]
		public string Ic { get; set; }
		[JsonProperty("email")]
		public string Email { get; set; }
		[JsonProperty("passwordQuestion")]
		public string PasswordQuestion { get; set; }
		[JsonProperty("passwordAnswer")]
		public string PasswordAnswer { get; set; }
		[JsonProperty("password")]
		public string Password { get; set; }
	}
}
