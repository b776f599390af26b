/*
 * Text through MultiSelect (0 to 4) and Label = 18 match DisplayType's numbers, but TextArea is 99
 * here and 5 there.
 */
namespace Wallet.Models
{
	public enum FeedBackDisplayType
	{
		Text,
		Select,
		Date,
		Mobile,
		MultiSelect,
		StoreList,
		Label = 18,
		TextArea = 99
	}
}
