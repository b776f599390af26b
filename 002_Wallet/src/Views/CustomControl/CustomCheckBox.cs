/*
 * An XLabs checkbox with an extra Code string, used to match preferences.
 */
using System;
using XLabs.Forms.Controls;

namespace Wallet.Views.CustomControl
{
    public class CustomCheckBox : CheckBox
    {
        public String Code { get; set; }
    }
}
