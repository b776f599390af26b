/*
 * Carries app configuration read from JSON: a base service URL, an auth value, the iOS store
 * address and a startup location flag; RequestTimeOut defaults to 120 when absent.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Wallet.Models
{
	public class ConfigModel
	{
		public int RequestTimeOut { get; set; } = 120;

		[JsonProperty("BASE_URL")]
		public string BASE_URL { get; set; }

		[JsonProperty("SVC_AUTH")]
		public string SVC_AUTH { get; set; }

		[JsonProperty("iOSAppStoreAddress")]
		public string iOSAppStoreAddress { get; set; }

		[JsonProperty("MustFetchLocationWhenAppStarts")]
		public bool MustFetchLocationWhenAppStarts { get; set; }
	}
}
