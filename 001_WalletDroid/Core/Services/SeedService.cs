/*
 * Caches the validation seed per day, keyed by date. Initialise asks the server for today, then
 * tomorrow, and stores each seed it gets, decoded from base64. A day that fails is skipped, and
 * any seed already held for that day stays. GetCurrentSeed looks up the date of the given time, so
 * after midnight the seed fetched as tomorrow's is used.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;

namespace Wallet.Core.Services
{
	/// <summary>The day's seed of the colour validation, fetched from the server for today and tomorrow.</summary>
	public class SeedService : ServerClient, ISeedService
	{
		private readonly ITimeService _time;
		private readonly Dictionary<DateTime, byte[]> _seeds = new Dictionary<DateTime, byte[]>();

		public SeedService(IHttpClientProxyFactory httpClientFactory, IEndpointBuilder endpointBuilder, IResponseParser parser, ITimeService time)
			: base(httpClientFactory, endpointBuilder, parser)
		{
			_time = time;
		}

		public async Task Initialise()
		{
			var today = _time.Now.Date;
			foreach (var day in new[] { today, today.AddDays(1) })
			{
				var answer = await Send<SeedResponse>(HttpMethod.Get, "api/seed?date=" + day.ToString("yyyy-MM-dd")).ConfigureAwait(false);
				if (answer.Status == HttpStatusCode.OK && answer.Value != null && !string.IsNullOrEmpty(answer.Value.Seed))
				{
					// The lock lets GetCurrentSeed read while Initialise is still writing.
					lock (_seeds)
						_seeds[day] = Convert.FromBase64String(answer.Value.Seed);
				}
			}
		}

		public byte[] GetCurrentSeed(DateTime now)
		{
			byte[] seed;
			// Returns an empty array rather than null for a missing day; TriColourBuilder refuses
			// an empty seed.
			lock (_seeds)
				return _seeds.TryGetValue(now.Date, out seed) ? seed : new byte[0];
		}
	}
}
