/*
 * Profile view adding a builder for the UpdateCustomizeProfileBody payload.
 */
using Wallet.Models;
using Wallet.Models.Network.Requests;

namespace Wallet.ViewModels
{
	public interface IDemoProfileView : IProfileView
	{
		UpdateCustomizeProfileBody GetUpdateCustomizeProfileBody();

	}
}
