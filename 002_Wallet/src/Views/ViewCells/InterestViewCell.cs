/*
 * Shows one Interest as a checkbox with its display text and writes the user's changes back into
 * that Interest. A change that differs from the stored value sets the app-wide Profile_HasChange
 * flag, which this cell never resets. When a cell is rebound to an Interest with no stored value,
 * the box is cleared without that counting as a change.
 */
using System;
using Wallet.Models.Network.Requests;
using Wallet.Views.CustomLayout;
using XLabs.Forms.Controls;
using CheckBox = XLabs.Forms.Controls.CheckBox;
using Xamarin.Forms;

namespace Wallet.Views.ViewCells
{
    public class InterestViewCell : ViewCell
    {
        Interest interest;
        CheckBox checkBox;
        MyCheckBox layoutCk;

        public InterestViewCell()
        {
            layoutCk = new MyCheckBox("", LayoutOptions.Start, "");
            checkBox = layoutCk.GetCheckBoxControl();
            checkBox.CheckedChanged += CheckBox_CheckedChanged;
            View = layoutCk;
        }

        void CheckBox_CheckedChanged(object sender, XLabs.EventArgs<bool> e)
        {
            // The flag is only ever raised here: once true it stays true, even if the user later
            // restores the original value.
            if (!App.Instance.Profile_HasChange)
                App.Instance.Profile_HasChange = interest.Checked != e.Value;
            interest.Checked = e.Value;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext != null)
            {
                interest = (Interest)BindingContext;
                layoutCk.SetDefaultText(interest.DisplayText);

                // With the handler detached, clearing the box neither flags a change nor writes
                // false into an unset interest. A stored value instead fires the handler with an
                // equal value, so nothing is flagged.
                if (!interest.Checked.HasValue)
                {
                    checkBox.CheckedChanged -= CheckBox_CheckedChanged;
                    checkBox.Checked = false;
                    checkBox.CheckedChanged += CheckBox_CheckedChanged;
                    return;
                }
                checkBox.Checked = interest.Checked.Value;
            }
        }
    }
}
