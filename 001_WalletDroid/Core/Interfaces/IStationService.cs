/*
 * The station list: Initialise loads it and reports success, and GetStations hands it out.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Wallet.Core.Models;

namespace Wallet.Core.Interfaces
{
	public interface IStationService
	{
		Task<bool> Initialise();

		IList<Station> GetStations();
	}
}
