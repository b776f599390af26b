/*
 * Declares UI enums for control kind, horizontal and vertical alignment, and keyboard type, all
 * numbered implicitly from zero.
 */
namespace Wallet.Models
{
	public enum ControlType
	{
		Entry,
		Button,
		Image
	}

	public enum HorizontalAlignment
	{
		Left,
		Center,
		Right
	}

	public enum VerticalAlignment
	{
		Top,
		Center,
		Bottom
	}

	public enum KeyboardType
	{
		Chat,
		Default,
		Email,
		Numeric,
		Plain,
		Telephone,
		Text,
		Url
	}
	
}
