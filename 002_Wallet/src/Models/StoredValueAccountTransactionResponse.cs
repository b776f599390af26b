/*
 * A stored-value account from JSON: name, amount, currency, account number, nullable expiry, and
 * its transactions. The JSON "transactions" list maps to the Transitions property. Each
 * StoredValueTransition holds a nullable date, a location, an action, a reason and an amount.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

namespace Wallet.Models
{
    public class StoredValueAccountTransactionResponse
    {
		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("amount")]
		public double Amount { get; set; }

		[JsonProperty("currency")]
		public string Currency { get; set; }

		[JsonProperty("accountNumber")]
		public string AccountNumber { get; set; }

		[JsonProperty("expiry")]
		public DateTime? Expiry { get; set; }

		[JsonProperty("transactions")]
		public IList<StoredValueTransition> Transitions { get; set; }
    }

    public class StoredValueTransition
    {
		[JsonProperty("date")]
		public DateTime? Date { get; set; }

		[JsonProperty("location")]
		public string Location { get; set; }

		[JsonProperty("action")]
		public string Action { get; set; }

		[JsonProperty("reason")]
		public string Reason { get; set; }

		[JsonProperty("amount")]
		public double Amount { get; set; }
    }
}
