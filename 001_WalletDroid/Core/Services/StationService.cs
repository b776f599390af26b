/*
 * Loads the station list from the server's api/stations endpoint and keeps it in memory, sorted by
 * name. GetStations hands out that same list object, which stays empty until Initialise succeeds.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;

namespace Wallet.Core.Services
{
	public class StationService : ServerClient, IStationService
	{
		private List<Station> _stations = new List<Station>();

		public StationService(IHttpClientProxyFactory httpClientFactory, IEndpointBuilder endpointBuilder, IResponseParser parser)
			: base(httpClientFactory, endpointBuilder, parser)
		{
		}

		public async Task<bool> Initialise()
		{
			var answer = await Send<List<Station>>(HttpMethod.Get, "api/stations").ConfigureAwait(false);
			// A non-OK status or a missing body returns false and keeps whatever list was held
			// before.
			if (answer.Status != HttpStatusCode.OK || answer.Value == null)
			{
				return false;
			}
			// Names are compared in the current culture, ignoring case.
			answer.Value.Sort((a, b) => string.Compare(a.Name, b.Name, System.StringComparison.CurrentCultureIgnoreCase));
			_stations = answer.Value;
			return true;
		}

		public IList<Station> GetStations()
		{
			return _stations;
		}
	}
}
