namespace Wallet.Helpers {
	using System.Threading.Tasks;

	/// <summary>
	/// Verify yields the token and Validate checks it. Verify falls back to the localhost default
	/// when no domain is passed.
	/// </summary>
	public interface IReCaptchaService
	{
		/// <summary>
		/// Evaluates the reCaptcha to produce a token.  This token should be validated by your backend for relying on its answer.
		/// </summary>
		/// <returns>The token.</returns>
		/// <param name="siteKey">GoogleRecaptchaKey.</param>
		/// <param name="domainUrl">Domain url (ex: https://www.yourapp.com).</param>
		Task<string> Verify (string siteKey, string domainUrl = "https://localhost");

		/// <summary>
		/// Validate the specified google Captcha Token.
		/// </summary>
		/// <param name="captchaToken">Google Captcha Token.</param>
		Task<bool> Validate (string captchaToken);
	}
}
