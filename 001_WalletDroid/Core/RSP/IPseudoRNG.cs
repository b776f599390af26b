namespace Wallet.Core.RSP
{
	/// <summary>A pseudo-random sequence that is the same for the same seed on every device.</summary>
	public interface IPseudoRNG
	{
		void Seed(byte[] seed);

		/// <summary>The next 32 random bits.</summary>
		uint Next();
	}
}
