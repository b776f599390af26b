/*
 * Extends IHeaderBasePageView with a picture-taken callback receiving an image path, and a loading
 * toggle.
 */
namespace Wallet
{
	using Wallet.ViewModels;

	public interface IStockInfoView : IHeaderBasePageView
	{
		void TakeAPictureFinished(string imagePath);
		void ShowLoading(bool isShow);
	}
}
