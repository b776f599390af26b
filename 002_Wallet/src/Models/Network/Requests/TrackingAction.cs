/*
 * One tracked action: an InteractionCode, the time it happened and free-form data, under camelCase
 * JSON keys.
 */
using System;
using Wallet.Utils;
using Newtonsoft.Json;
namespace Wallet.Models.Network.Requests
{
	public class TrackingAction
	{
		[JsonProperty("actionCode")]
		public InteractionCode ActionCode { get; set; }
		[JsonProperty("actionDateTime")]
		public DateTime ActionDateTime { get; set; }
		[JsonProperty("interactionData")]
		public string InteractionData { get; set; }
	}
}
