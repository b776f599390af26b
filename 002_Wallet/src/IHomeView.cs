/*
 * Extends IHeaderBasePageView with home screen callbacks: user, membership and qualification info,
 * member vouchers or an empty state, pull-to-refresh, voucher use results, and a QR or barcode
 * image.
 */
namespace Wallet
{
	using System.Collections.Generic;
	using Wallet.Helpers;
	using Wallet.Models;
	using Wallet.ViewModels;

	public interface IHomeView : IHeaderBasePageView
	{
		void DisplayUserInfo(ProfileSummary profileSummary, MembershipSummary membership, QualificationCriteria QualificationInfo);
		void DisplayMemberVoucher(IList<MemberVoucher> MemberVouchers);

		void DisplayEmpty();

		void ShowPullToRefresh(bool isShow);

		void UseVoucherFinished(bool isSuccessful);

		void ShowQRCodeOrBarCodeImage(bool isShowQRCode, string content, string voucherName);

		void DisplayNoMoreAvailableQuanlity();
	}
}
