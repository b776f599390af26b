/*
 * Abstract base for the cipher interface. Subclasses supply initialisation with an IV and key, and
 * the final-block transform.
 */
using System.Security.Cryptography;
using Wallet.Core.Interfaces;

namespace Wallet.Droid.Utilities
{
	public abstract class AESCipher : ICipher
	{
		private ICryptoTransform _transform;

		public abstract void Init(byte[] IV, byte[] key);

		public abstract byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset,
			int inputCount);
	}
}
