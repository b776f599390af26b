using System;
using System.Threading.Tasks;

namespace Wallet.Core.Interfaces
{
	public interface ISeedService
	{
		Task Initialise();

		/// <summary>The seed of the day of now, or an empty array when none has been fetched.</summary>
		byte[] GetCurrentSeed(DateTime now);
	}
}
