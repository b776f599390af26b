/*
 * One point history entry read from JSON: category, nullable date, balance and description. Index
 * carries no JSON attribute.
 */
using System;
using Newtonsoft.Json;

namespace Wallet.Models
{ 
	public class PointHistory
	{
		[JsonProperty("category")]
		public string Category { get; set; }

		[JsonProperty("date")]
		public DateTime? Date { get; set; }

		[JsonProperty("balance")]
		public double Balance { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }

        public int Index { get; set; }
	}
}
