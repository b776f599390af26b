using System.Threading.Tasks;
using Wallet.Core.Models;

namespace Wallet.Core.Interfaces
{
	public interface ILoginService
	{
		/// <summary>The server's answer, or null when there was none.</summary>
		Task<LoginResponse> Login(string email, string password);

		Task<bool> AddDeviceName(string token, string deviceGuid, string deviceDescription);
	}
}
