/*
 * Upload request carrying a user token, member number, image data and device name, keyed by
 * property name.
 */
using Newtonsoft.Json;
namespace Wallet.Models.Network.Requests
{
	public class UploadReceiptBody
	{
		public string UserToken { get; set; }

		public string MemberNumber { get; set; }

		public string ImageData { get; set; }

		public string DeviceName { get; set; }
	}
}
