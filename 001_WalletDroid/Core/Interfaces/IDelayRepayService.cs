/*
 * Claims delay compensation for a ticket, given the delay in minutes.
 */
using System.Threading.Tasks;
using Wallet.Core.Models;

namespace Wallet.Core.Interfaces
{
	public interface IDelayRepayService
	{
		Task<DelayRepayResponse> Submit(Ticket ticket, int delayMinutes);
	}
}
