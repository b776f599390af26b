/*
 * A cipher that is set up with an IV and a key, then applied once to a range of a buffer.
 */
namespace Wallet.Core.Interfaces
{
	public interface ICipher
	{
		void Init(byte[] IV, byte[] key);

		byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);
	}
}
