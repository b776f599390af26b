/*
 * Lists form field display kinds numbered from Text = 0 through SignInWithAppleButton = 22, with
 * SignUpAgreeCheckBox pinned at 99.
 */
namespace Wallet.Models
{
	public enum DisplayType
	{
		Text,
		Select,
		Date,
		Mobile,
		MultiSelect,
		TextArea,
		CustomControl,
		FacebookSignUpView,
		Email,
		Password,
		SubmitButton,
		Country,
		Gender,
		ContactPreferences,
		MarketAdGroup,
		CheckBox,
		SignUpButton,
		Radio,
		Label,
		Note,
		BODMonthYear,
		ContactUsLink,
		SignInWithAppleButton,
		SignUpAgreeCheckBox = 99
	}
}
