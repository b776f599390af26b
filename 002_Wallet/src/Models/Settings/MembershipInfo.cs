/*
 * Holds the membership links and term code, with one settable string property per value.
 */
namespace Wallet.Models.Settings
{
	public class MembershipInfo
	{
        public string TCUrl { get; set; }
        public string AboutUrl { get; set; }
        public string ConsentUrl { get; set; }
        public string TermCode { get; set; }
	    public string SignupURL { get; set; }
	}
}
