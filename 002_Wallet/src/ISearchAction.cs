/*
 * Declares a single callback that receives the keyword of a completed search.
 */
namespace Wallet
{
	public interface ISearchAction
	{
		void OnSearchCompleted(string keyword);
	}
}
