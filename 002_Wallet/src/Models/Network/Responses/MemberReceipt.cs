/*
 * Receipt record for a member: image name, location and data, plus receipt number, decimal amount,
 * status, and nullable transaction and capture dates.
 */
using System;

namespace Wallet.Models.Network.Responses
{
	public class MemberReceipt
	{
        public string ImageName { get; set; }
        public string ImageLocation { get; set; }
        public string MemberNumber { get; set; }
        public string ImageData { get; set; }

        public string ReceiptNo { get; set; }
        public decimal Amount { get; set; }
        public DateTime? TransactionDate { get; set; }
        public DateTime? ReceiptCaptureDate { get; set; }
        public string ReceiptStatus { get; set; }
	}
}
