using System;
using Wallet.Core.Interfaces;

namespace Wallet.Core
{
	/// <summary>
	/// The live settings: the ticket server's address comes from the setting TICKET_API_URL
	/// (default http://127.0.0.1:5090); the database path is set by the app at start.
	/// </summary>
	public class LiveConfiguration : IConfiguration
	{
		public const string ApiUrlSetting = "TICKET_API_URL";
		public const string DefaultApiUrl = "http://127.0.0.1:5090";

		public bool isUAT
		{
			get { return false; }
		}

		public string databasePath { get; set; }

		public string apiUrl
		{
			get
			{
				var url = Environment.GetEnvironmentVariable(ApiUrlSetting);
				return string.IsNullOrEmpty(url) ? DefaultApiUrl : url;
			}
		}
	}
}
