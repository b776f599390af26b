/*
 * One feedback entry as an item code and its value.
 */
using Newtonsoft.Json;
using Wallet.Utils;

namespace Wallet.Models.Network.Requests
{	
	public class SubmitFeedbackField
	{
		public string ItemCode { get; set; }
		public string ItemValue { get; set; }
	}
}
