/*
 * Implements the cipher interface with Bouncy Castle AES in ECB mode without padding, set up for
 * encryption only.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Wallet.Core.Interfaces;

namespace Wallet.Droid.Utilities
{
	public class AESCipherBc : Wallet.Core.Interfaces.ICipher
	{
	    IBufferedCipher _cipher;

		public void Init(byte[] IV, byte[] key)
		{
            // ECB uses no IV, so the IV argument is ignored. The key length, 16, 24 or 32 bytes,
            // selects the AES variant.
            _cipher = CipherUtilities.GetCipher("AES/ECB/NoPadding");
            ICipherParameters keyParameter = new KeyParameter(key);
  
            // The true flag selects encryption.
            _cipher.Init(true, keyParameter);

		}

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
            // Returns output only for complete 16-byte blocks; any trailing partial block stays
            // buffered inside the cipher.
            return _cipher.ProcessBytes(inputBuffer, inputOffset, inputCount);
        }
	}
}
