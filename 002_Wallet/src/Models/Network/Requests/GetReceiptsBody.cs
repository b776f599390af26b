/*
 * Request body with a user token and member number, keyed by property name.
 */
using Newtonsoft.Json;
namespace Wallet.Models.Network.Requests
{
	public class GetReceiptsBody
	{
		public string UserToken { get; set; }

		public string MemberNumber { get; set; }
	}
}
