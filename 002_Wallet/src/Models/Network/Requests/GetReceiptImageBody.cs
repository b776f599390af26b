/*
 * Names a receipt image by member number, image name and an optional capture date.
 */
using System;


using Newtonsoft.Json;
namespace Wallet.Models.Network.Requests
{
	public class GetReceiptImageBody
	{
		public string MemberNumber { get; set; }

		public string ImageName { get; set; }

		public DateTime? ReceiptCaptureDate { get; set; }
	}
}
