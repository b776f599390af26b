/*
 * Checks that AESCipherBc encrypts one 16-byte block so that a bare BouncyCastle AesEngine, given
 * only the same key, decrypts it back to the plaintext.
 */
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Wallet.Droid.Utilities;
using Xunit;

namespace WalletDroid.Tests
{
    public class AESCipherBcTests
    {
        [Fact]
        public void TransformFinalBlock_EncryptsAesEcbBlockThatDecryptsBack()
        {
            var key = new byte[16];
            // Key bytes run i*7+1, so 1, 8, 15 and on up to 106 at index 15.
            for (int i = 0; i < key.Length; i++) key[i] = (byte)(i * 7 + 1);
            var plain = System.Text.Encoding.ASCII.GetBytes("0123456789ABCDEF");
            var cipher = new AESCipherBc();
            cipher.Init(new byte[16], key);

            var encrypted = cipher.TransformFinalBlock(plain, 0, plain.Length);

            Assert.Equal(16, encrypted.Length);
            Assert.NotEqual(plain, encrypted);
            var aes = new AesEngine();
            // false puts the engine in decrypt mode; one ProcessBlock call handles exactly one
            // 16-byte block.
            aes.Init(false, new KeyParameter(key));
            var back = new byte[16];
            aes.ProcessBlock(encrypted, 0, back, 0);
            Assert.Equal(plain, back);
        }
    }
}
