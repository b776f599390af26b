/*
 * Hands out a single ticket repository that all factory instances share, because the field is
 * static. It is resolved from the container on the first call and reused afterwards.
 */
using Wallet.Core.Interfaces;
using TinyIoC;

namespace Wallet.Droid
{
	public class TicketRepositoryFactory : ITicketRepositoryFactory
	{
		TinyIoCContainer Container { get { return TinyIoCContainer.Current;}}
		static ITicketRepository _repo;

		public ITicketRepository Create ()
		{
			if(_repo == null)
				_repo =	Container.Resolve <ITicketRepository>();	
			return _repo;
		}
	}
}
