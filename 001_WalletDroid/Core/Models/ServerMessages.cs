using System;

namespace Wallet.Core.Models
{
	// Requests and answers exchanged with the ticket server, beside the models above.

	public class LoginRequest
	{
		public string Email { get; set; }
		public string Password { get; set; }
	}

	public class LoginResponse
	{
		public string Token { get; set; }
		public string FirstName { get; set; }
		/// <summary>Set when the server wants a reCAPTCHA before it takes more attempts.</summary>
		public bool RecaptchaRequired { get; set; }
	}

	public class DeviceNameRequest
	{
		public string DeviceGuid { get; set; }
		public string DeviceDescription { get; set; }
	}

	public class DelayRepayRequest
	{
		public string IssuerRef { get; set; }
		public string Direction { get; set; }
		public string OrigCRS { get; set; }
		public string DestCRS { get; set; }
		public DateTime TravelDate { get; set; }
		public int DelayMinutes { get; set; }
	}

	public class SeedResponse
	{
		public DateTime Date { get; set; }
		/// <summary>The day's seed, base64.</summary>
		public string Seed { get; set; }
	}
}
