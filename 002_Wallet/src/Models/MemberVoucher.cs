using System;
using System.ComponentModel;

namespace Wallet.Models
{
	/// <summary>
	/// A voucher of the member, or a reward that can be redeemed for points. Status holds one of
	/// the VoucherType / VoucherStatus names; where the server sends none, the type of the voucher
	/// list being shown (CurrentVoucherType) stands for it.
	/// </summary>
	public class MemberVoucher : INotifyPropertyChanged
	{
		public static string CurrentVoucherType = VoucherType.None;

		public event PropertyChangedEventHandler PropertyChanged;

		public int ItemID { get; set; }
		public string VoucherNumber { get; set; }
		public string VoucherCode { get; set; }
		public string VoucherName { get; set; }
		public string VoucherDescription { get; set; }
		public string ShortDescription { get; set; }
		public string Description { get; set; }
		public string VoucherCategory { get; set; }
		public string VoucherForm { get; set; }
		public string Status { get; set; }
		public string RefNumber { get; set; }
		public string Image { get; set; }
		public string AvailableAt { get; set; }
		public string TermsAndConditions { get; set; }
		public string UtilizeLocationName { get; set; }
		public string UtilizationType { get; set; }
		public string RedeemText { get; set; }
		public string RewardDetailUrlLabel { get; set; }
		public string RewardDetailUrlLink { get; set; }
		public string UsualPrice { get; set; }
		public string CostCurrency { get; set; }
		public double? CostValue { get; set; }
		public int StockBalance { get; set; }
		public int RemainingUtilizedQuantity { get; set; }
		public DateTime? ExpiryDate { get; set; }
		public DateTime? EndDate { get; set; }
		public DateTime? CollectedDate { get; set; }
		public DateTime? UtilizeDate { get; set; }

		// Screen state, not sent by the server.
		public bool IsUsed { get; set; }
		public bool IsClicked { get; set; }

		bool isBackView;
		public bool IsBackView
		{
			get { return isBackView; }
			set
			{
				if (isBackView == value) return;
				isBackView = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsBackView)));
			}
		}

		string CurrentStatus()
		{
			return (string.IsNullOrEmpty(Status) ? CurrentVoucherType : Status)?.ToUpper() ?? "";
		}

		public bool isActiveStatus()
		{
			return CurrentStatus() == VoucherType.Active;
		}

		public bool isCollectedStatus()
		{
			return CurrentStatus() == VoucherType.Collected;
		}

		public bool isExpiredStatus()
		{
			return CurrentStatus() == VoucherType.Expired;
		}

		public bool isFullyUtilizedStatus()
		{
			return CurrentStatus() == VoucherType.FullyUtilized;
		}

		public bool isNonUtilizedStatus()
		{
			return CurrentStatus() == VoucherStatus.NONUTILIZED.ToString();
		}

		public bool isRedeemStatus()
		{
			return CurrentStatus() == VoucherType.Redeem;
		}

		/// <summary>
		/// A collected voucher counts as used too; callers tell the two apart by Status where the
		/// date shown differs (CollectedDate or UtilizeDate).
		/// </summary>
		public bool isUsedStatus()
		{
			return CurrentStatus() == VoucherType.Used || CurrentStatus() == VoucherType.Collected;
		}

		/// <summary>
		/// A voucher in an active list that has just been used here (set to USED locally).
		/// </summary>
		public bool isRecentlyUsedVoucher()
		{
			return CurrentStatus() == VoucherType.Used;
		}

		/// <summary>
		/// Redeeming such a voucher uses it at once (UtilizationType "autoutilize").
		/// </summary>
		public bool IsAutoUtilized()
		{
			return "autoutilize".Equals(UtilizationType?.ToLower());
		}

		public bool HasShowReferenceNumber()
		{
			return !string.IsNullOrEmpty(RefNumber);
		}

		/// <summary>
		/// Turns the voucher back to its front, untapped.
		/// </summary>
		public void Reset()
		{
			IsClicked = false;
			IsBackView = false;
		}
	}
}
