/*
 * Holds a brand's social page links, description, content URL and lookbook page as plain settable
 * strings.
 */
namespace Wallet.Models
{
	public class BrandDetailResponse
	{
		public string FacebookPage { get; set; }
		public string TwitterPage { get; set; }
		public string InstagramPage { get; set; }
		public string Description { get; set; }

		public string ContentUrl { get; set; }
		public string LookbookPage { get; set; }
	}
}
