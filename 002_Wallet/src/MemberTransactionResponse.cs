/*
 * Holds one transaction record with its date, receipt, location, payment mode, description,
 * currency amount, points, status and index.
 */
using System;
namespace Wallet
{
    public class MemberTransactionResponse
    {
        public DateTime Date { get; set; }

        public string ReceiptNo { get; set; }

        public string Location { get; set; }

        public string LocationCode { get; set; }

        public string PaymentMode { get; set; }

        public string Description { get; set; }

        public string Currency { get; set; }

        public decimal Amount { get; set; }

        /// <summary>
        /// Nullable, so a transaction can come without a rating.
        /// </summary>
        public int? Rating { get; set; }

        public decimal Point { get; set; }

        public string Status { get; set; }

        public int Index { get; set; }
    }
}
