using System;
using System.Linq;
using System.Text;
using Wallet.Core.Models;

namespace Wallet.Core.RSP
{
	/// <summary>
	/// The three validation colours of a ticket on a day: the same day's seed and ticket always
	/// give the same colours.
	/// </summary>
	public class TriColourBuilder
	{
		private readonly IPseudoRNG _rng;
		private byte[] _seed;
		private Ticket _ticket;

		public TriColourBuilder(IPseudoRNG rng)
		{
			_rng = rng;
		}

		public TriColourBuilder WithSeed(byte[] seed)
		{
			_seed = seed;
			return this;
		}

		public TriColourBuilder WithTicket(Ticket ticket)
		{
			_ticket = ticket;
			return this;
		}

		/// <summary>Three colours as 0xRRGGBB.</summary>
		public int[] Build()
		{
			if (_seed == null || _seed.Length == 0 || _ticket == null)
			{
				throw new InvalidOperationException("A seed and a ticket are needed to build the colours.");
			}
			_rng.Seed(_seed.Concat(Encoding.UTF8.GetBytes(_ticket.IssuerRef ?? "")).ToArray());
			return new[] { (int)(_rng.Next() & 0xFFFFFF), (int)(_rng.Next() & 0xFFFFFF), (int)(_rng.Next() & 0xFFFFFF) };
		}
	}
}
