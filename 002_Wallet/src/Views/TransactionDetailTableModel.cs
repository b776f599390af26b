/*
 * Stores four trimmed strings and converts two of them on request: the alignment code to a
 * TextAlignment and the width to a non-negative int.
 */
using System;
using Xamarin.Forms;


namespace Wallet.Views
{
	
	public class TransactionDetailTableModel
	{
		private string aligement = "0";
		private string code = "";
		private string maxWidth = "0";
		private string name = "";

		/// <summary>
		/// Each argument is trimmed, so a null argument throws here.
		/// </summary>
		public TransactionDetailTableModel(string _aligement, string _code, string _maxWidth, string _name) {
			aligement = _aligement.Trim ();
			code = _code.Trim ();
			maxWidth = _maxWidth.Trim ();
			name = _name.Trim ();


		}

		/// <summary>
		/// "1" gives Center, "2" gives End, and any other value gives Start.
		/// </summary>
		public TextAlignment GetHorAligement()
		{
			switch (aligement) {
			case "1":
				return TextAlignment.Center;
			
			case "2":
				return TextAlignment.End;


			default:
				return TextAlignment.Start;
			}
		}

		public string GetCode ()
		{
			return code;
		}

		/// <summary>
		/// Unparsable or negative values give 0. For example, " 120 " is stored as "120" and
		/// returns 120, while "-5" returns 0.
		/// </summary>
		public int GetMaxWidth()
		{
			int returnValue = 0;

			try {
				returnValue = int.Parse (maxWidth);

				if (returnValue < 0) {

					returnValue = 0;
				}
			
			
			} catch (Exception ignored) {



				returnValue = 0;
			
			}


			return returnValue;
		}

		public string GetName ()
		{
			return name;
		}

	}
}
