/*
 * Binds IFindUsDetailView to HeaderBasePageViewModel and adds no members of its own.
 */
namespace Wallet.ViewModels
{
    public class FindUsDetailViewModel : HeaderBasePageViewModel<IFindUsDetailView>
    {
        public FindUsDetailViewModel()
        {
        }
    }
}
