/*
 * Extends GetProfileBody with a media code, media source and device ID, and batches any number of
 * TrackingAction entries into one request.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Wallet.Models.Network.Requests
{
	public class TrackingActionBody : GetProfileBody
	{
		[JsonProperty("mediaCode")]
		public string MediaCode { get; set; }
		[JsonProperty("mediaSource")]
		public string MediaSource { get; set; }
		[JsonProperty("deviceId")]
		public string DeviceId { get; set; }
		[JsonProperty("actions")]
		public IList<TrackingAction> Actions { get; set; }
	}
}
