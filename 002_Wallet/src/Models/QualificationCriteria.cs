/*
 * Rule for going from a current to a target membership: action type, required amount, total
 * spending, rule amount and currency. The amounts are nullable, and the currency key is
 * capitalized, unlike the others.
 */
using Newtonsoft.Json;

namespace Wallet.Models
{
	public class QualificationCriteria
	{
		[JsonProperty("currentMembership")]
		public string CurrentMembership { get; set; }

		[JsonProperty("targetMembership")]
		public string TargetMembership { get; set; }

		[JsonProperty("actionType")]
		public string ActionType { get; set; }

		[JsonProperty("amountRequired")]
		public double? AmountRequired { get; set; }

		[JsonProperty("totalSpending")]
		public double? TotalSpending { get; set; }

		[JsonProperty("QualificationCurrency")]
		public string QualificationCurrency { get; set; }

		[JsonProperty("ruleAmount")]
		public double? RuleAmount { get; set; }
	}
}
