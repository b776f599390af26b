/*
 * Receipt as returned by the server, with the same image, number, amount, date and status fields
 * as MemberReceipt plus a qualified status and a comment; no property declares a JSON attribute.
 */
using System;
namespace Wallet.Models.Network.Responses
{
    public class ReceiptResponse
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

        public string QualifiedStatus { get; set; }
        public string Comment { get; set; }
    }
}
