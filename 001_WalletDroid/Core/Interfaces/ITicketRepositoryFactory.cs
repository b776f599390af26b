/*
 * Makes the ITicketRepository instances that the app works with.
 */
namespace Wallet.Core.Interfaces
{
	public interface ITicketRepositoryFactory
	{
		ITicketRepository Create();
	}
}
