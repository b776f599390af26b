/*
 * The member's account on the device: password login with a LoginResult, an optional PIN login, a
 * device name, and sending feedback.
 */
using System.Threading.Tasks;
using Wallet.Core.Models;

namespace Wallet.Core.Interfaces
{
	public interface IUserService
	{
		string Email { get; set; }

		Task<LoginResult> Login(string email, string password);

		bool HasPin();

		bool LoginWithPin(int[] pin);

		void AddPin(int[] pin);

		void RemovePin();

		bool CheckDeviceName();

		string GetDeviceName();

		Task<bool> AddDeviceName(string deviceGuid, string deviceDescription);

		Task<bool> SendFeedback(string name, string feedback);
	}
}
