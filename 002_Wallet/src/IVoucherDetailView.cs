/*
 * Declares voucher detail callbacks; three of them match IHomeView's signatures exactly, and
 * success and error layouts are added.
 */
using Wallet.ViewModels;

namespace Wallet
{
	public interface IVoucherDetailView : IHeaderBasePageView
	{
		void UseVoucherFinished(bool isSuccessful);

		void ShowQRCodeOrBarCodeImage(bool isShowQRCode, string content, string voucherName);

		void ShowSuccessLayout();

		void ShowErrorLayout(string msg);
		void DisplayNoMoreAvailableQuanlity();
	}
}
