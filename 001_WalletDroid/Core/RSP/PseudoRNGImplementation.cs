/*
 * Turns any seed into a repeatable stream of 32-bit values: Seed hashes it into four state words,
 * then each Next call shifts and mixes them, so Seed must run first.
 */
using System;
using System.Security.Cryptography;

namespace Wallet.Core.RSP
{
	/// <summary>xorshift128 started from the SHA-256 of the seed.</summary>
	public class PseudoRNGImplementation : IPseudoRNG
	{
		private uint _x, _y, _z, _w;

		public void Seed(byte[] seed)
		{
			byte[] hash;
			using (var sha = SHA256.Create())
				hash = sha.ComputeHash(seed);
			// Only the hash's first 16 bytes are used, read in the machine's byte order.
			_x = BitConverter.ToUInt32(hash, 0);
			_y = BitConverter.ToUInt32(hash, 4);
			_z = BitConverter.ToUInt32(hash, 8);
			_w = BitConverter.ToUInt32(hash, 12);
			// xorshift never leaves the all-zero state.
			if ((_x | _y | _z | _w) == 0)
			{
				_w = 1;
			}
		}

		public uint Next()
		{
			uint t = _x ^ (_x << 11);
			_x = _y;
			_y = _z;
			_z = _w;
			_w = _w ^ (_w >> 19) ^ t ^ (t >> 8);
			return _w;
		}
	}
}
