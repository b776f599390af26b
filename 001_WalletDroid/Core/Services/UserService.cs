/*
 * Logs the member in through the login service and keeps the e-mail and session token in the
 * database settings, where the ticket update reads the token. The PIN verifier and device name are
 * stored under keys built from the current Email, so each member on the device has separate ones.
 * Email is held in memory and, when unset, read once from the stored setting.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;
using Wallet.Core.Notifications;
using Xamarin.Forms;

namespace Wallet.Core.Services
{
	/// <summary>
	/// The member on this device: login against the ticket server, the session kept on the
	/// device, a 4-digit PIN and the device's name (both kept per member), and feedback.
	/// </summary>
	public class UserService : IUserService
	{
		public const string TokenSetting = "session.token";
		private const string EmailSetting = "session.email";
		/// <summary>
		/// These are prefixes with the current Email appended. When Email is null, the key is the
		/// prefix alone.
		/// </summary>
		private const string PinSetting = "pin:";
		private const string DeviceNameSetting = "device:";

		private readonly ILoginService _loginService;
		private readonly IDatabaseService _database;
		private readonly ICipher _cipher;
		private readonly IFeedbackBuilder _feedbackBuilder;
		private readonly IFeedbackService _feedbackService;
		private string _email;

		public UserService(ILoginService loginService, IDatabaseService database, ICipher cipher, IFeedbackBuilder feedbackBuilder, IFeedbackService feedbackService)
		{
			_loginService = loginService;
			_database = database;
			_cipher = cipher;
			_feedbackBuilder = feedbackBuilder;
			_feedbackService = feedbackService;
		}

		public string Email
		{
			// The stored e-mail is read only while none is held. The setter does not store
			// anything; Login writes the setting separately.
			get { return _email ?? (_email = _database.GetSetting(EmailSetting)); }
			set { _email = value; }
		}

		public async Task<LoginResult> Login(string email, string password)
		{
			var response = await _loginService.Login(email, password);
			if (response == null)
			{
				return LoginResult.UnknownError;
			}
			// A required reCAPTCHA is reported to the app but does not end the login: a returned
			// token still counts as success.
			if (response.RecaptchaRequired)
			{
				MessagingCenter.Send(new ErrorNotification { Error = ErrorNotification.ErrorType.Recaptcha }, "ErrorNotification");
			}
			// Without a token the result is Failed and no setting changes.
			if (string.IsNullOrEmpty(response.Token))
			{
				return LoginResult.Failed;
			}
			Email = email;
			_database.SetSetting(EmailSetting, email);
			_database.SetSetting(TokenSetting, response.Token);
			return LoginResult.Success;
		}

		public bool HasPin()
		{
			return !string.IsNullOrEmpty(_database.GetSetting(PinSetting + Email));
		}

		public bool LoginWithPin(int[] pin)
		{
			var stored = _database.GetSetting(PinSetting + Email);
			// An unset PIN never matches, so every entry fails until AddPin runs.
			return !string.IsNullOrEmpty(stored) && stored == PinVerifier(pin);
		}

		public void AddPin(int[] pin)
		{
			_database.SetSetting(PinSetting + Email, PinVerifier(pin));
		}

		public void RemovePin()
		{
			// Passing null makes the database service delete the setting, so HasPin then returns
			// false.
			_database.SetSetting(PinSetting + Email, null);
		}

		public bool CheckDeviceName()
		{
			return !string.IsNullOrEmpty(GetDeviceName());
		}

		public string GetDeviceName()
		{
			return _database.GetSetting(DeviceNameSetting + Email);
		}

		public async Task<bool> AddDeviceName(string deviceGuid, string deviceDescription)
		{
			// The device name is kept locally only after the server accepts it with the stored
			// session token.
			var saved = await _loginService.AddDeviceName(_database.GetSetting(TokenSetting), deviceGuid, deviceDescription);
			if (saved)
			{
				_database.SetSetting(DeviceNameSetting + Email, deviceDescription);
			}
			return saved;
		}

		public Task<bool> SendFeedback(string name, string feedback)
		{
			var email = _feedbackBuilder.Build(feedback, new UserAttributes { FirstName = name, Email = Email });
			return _feedbackService.Send(email);
		}

		/// <summary>
		/// The PIN is kept only as its block encrypted with the registered cipher under a key made
		/// from the member's e-mail, so the digits are not stored.
		/// </summary>
		private string PinVerifier(int[] pin)
		{
			var block = new byte[16];
			// Example: the PIN {1, 2, 3, 4} becomes the ASCII bytes of "1234" at the start of a
			// zeroed 16-byte block. Characters past the sixteenth are dropped.
			var digits = Encoding.ASCII.GetBytes(string.Concat(pin.Select(d => d.ToString())));
			Array.Copy(digits, block, Math.Min(digits.Length, block.Length));
			byte[] key;
			using (var sha = SHA256.Create())
				key = sha.ComputeHash(Encoding.UTF8.GetBytes(Email ?? "")).Take(16).ToArray();
			_cipher.Init(new byte[16], key);
			return Convert.ToBase64String(_cipher.TransformFinalBlock(block, 0, block.Length));
		}
	}
}
