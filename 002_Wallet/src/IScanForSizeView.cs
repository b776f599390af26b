/*
 * Extends IHeaderBasePageView with an awaitable scan result carrying the response and a geolocator
 * position, plus a loading toggle.
 */
namespace Wallet
{
	using System.Threading.Tasks;
	using Wallet.ViewModels;
	using Plugin.Geolocator.Abstractions;

	public interface IScanForSizeView : IHeaderBasePageView
	{

		Task ScanBarcodeFinish(ScanForSizeResponse scanForSizeResponse, Position current);
		void ShowLoading(bool isShow);

	}
}
