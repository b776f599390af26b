/*
 * Static factories build the Error values the network layer hands back for known outcomes, each
 * pairing a fixed ErrorCode with a text from the Message helper. Every call returns a new
 * instance, so a caller can change one result without touching another. Most failure cases share
 * code 500, so those differ only by message. The codes 201, 200, 9009, 9 and 3 mark the other
 * cases, and two factories set no code at all.
 */
using Wallet.Helpers;

namespace Wallet.Models.Network.Base
{
	public class Errors
	{
		public static Error NetworkIssue()
		{
			return new Error()
			{
				ErrorCode = 500,
				Message = Message.NetworkIssue
			};
		}

		public static Error RequestTimeOut()
		{
			return new Error()
			{
				ErrorCode = 500,
				Message = Message.RequestTimeOut
			};
		}


		public static Error SomethingWrong()
		{
			return new Error()
			{
				ErrorCode = 500,
				Message = Message.SomethingWrong
			};
		}

		public static Error NoStoreFound()
		{
			return new Error()
			{
				ErrorCode = 201,
				Message = Message.NoStoreFound
			};
		}

		/// <summary>
		/// A success outcome is carried by the same Error type with code 200, so callers must read
		/// the code rather than treat every Error as a failure.
		/// </summary>
		public static Error ProfileUpdateSuccess()
		{
			return new Error()
			{
				ErrorCode = 200,
				Message = Message.ProfileUpdateSuccess
			};
		}

		public static Error InternalError()
		{
			return new Error()
			{
				ErrorCode = 500,
				Message = Message.InternalError
			};
		}

		public static Error StoreDetailNoInfoFound()
		{
			return new Error()
			{
				ErrorCode = 201,
				Message = Message.StoreDetailNoInfoFound
			};
		}

		public static Error PleaseGPS()
		{
			return new Error()
			{
				ErrorCode = 9009,
				Message = Message.PleaseGPS
			};
		}

		public static Error HomeNoDataReturned()
		{
			return new Error()
			{
				ErrorCode = 9,
				Message = Message.HomeNoDataReturned
			};
		}

		public static Error HtmlNoDataReturned()
		{
			return new Error()
			{
				ErrorCode = 500,
				Message = Message.HtmlNoDataReturned
			};
		}

		/// <summary>
		/// No ErrorCode is set, so the result keeps whatever default Error gives it. The msg text
		/// is appended straight after the InvalidOperation text with no separator added.
		/// </summary>
		public static Error InvalidOperation(string msg)
		{
			return new Error()
			{
                Message = Message.InvalidOperation + msg
			};
		}
        
		public static Error CustomMsg(string msg)
		{
			return new Error()
			{
                Message = msg
			};
		}

		public static Error MyAccountNoData()
		{
			return new Error()
			{
				ErrorCode = 500,
				Message = Message.MyAccountNoData
			};
		}

		/// <summary>
		/// The message here is a literal string rather than an entry from the Message helper.
		/// </summary>
		public static Error InvalidMembership()
		{
			return new Error()
			{
				ErrorCode = 3,
				Message = "Invalid Membership"
			};
		}

		public static Error SignUpFailed()
		{
			return new Error()
			{
				ErrorCode = 500,
				Message = Message.SignUpFailed
			};
		}

		public static Error ScanForSizeNoData()
		{
			return new Error()
			{
				ErrorCode = 500,
				Message = Message.ScanForSizeNoData
			};
		}

		public static Error ScanForSurpriseNoData()
		{
			return new Error()
			{
				ErrorCode = 500,
				Message = Message.ScanForSurpriseNoData
			};
		}

		public static Error SignUpNoData()
		{
			return new Error()
			{
				ErrorCode = 500,
				Message = Message.SignUpNoData
			};
		}

	}
}
