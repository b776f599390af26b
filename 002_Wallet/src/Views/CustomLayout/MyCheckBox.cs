/*
 * Places a CustomCheckBox and a text label side by side in one row, and tapping the label flips
 * the box's checked state.
 */
using Xamarin.Forms;
using Wallet.Views.Custom;
using Wallet.Views.CustomControl;
using Wallet.Views.ViewCells;



namespace Wallet.Views.CustomLayout
{
	public class MyCheckBox : CustomStackLayout
    {
        CustomCheckBox _checkBox;
        CustomLabel lb;

		public CustomCheckBox GetCheckBoxControl()
		{
			return _checkBox;
        }

        public MyCheckBox(string displayText, LayoutOptions hozOpt,string code):base()
		{
            this.VerticalOptions = LayoutOptions.Center;
            this.Orientation = StackOrientation.Horizontal;
            this.Spacing = 0;
            // iOS gets 3 units of spacing between the box and the label; other platforms get none.
            if (Device.RuntimePlatform == Device.iOS)
            {
                this.Spacing = 3;
            }
            this.Padding = new Thickness(0, 0, 5, 0);
            // The box itself is created with empty text; displayText goes to the separate label.
            _checkBox = UserEntryCell.CreateCustomCheckBox("", hozOpt, code);

            lb = new CustomLabel("CheckBoxLabel", "CommonPage");
            lb.Text = displayText;

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                // Toggles through the Checked property, the same property a direct tap on the box
                // changes.
                _checkBox.Checked = !_checkBox.Checked;   
            };

            lb.GestureRecognizers.Add(tapGestureRecognizer);

            this.Children.Add(_checkBox);
            this.Children.Add(lb);
        }

        public void SetDefaultText(string text)
        {
            lb.Text = text;
        }
    }
}
