using Newtonsoft.Json;

namespace Wallet.Core.Json
{
	/// <summary>How Wallet.Core writes and reads JSON, for the server and for the device's store alike.</summary>
	public static class JsonSettings
	{
		public static readonly JsonSerializerSettings Default = new JsonSerializerSettings
		{
			NullValueHandling = NullValueHandling.Ignore,
			DateTimeZoneHandling = DateTimeZoneHandling.Local
		};
	}
}
