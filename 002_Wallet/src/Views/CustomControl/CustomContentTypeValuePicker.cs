/*
 * A picker whose first entry is a placeholder, with TypeCode set to the title and an empty
 * TypeCodeValue, followed by the supplied ContentTypeValue entries. Entries in source sit at the
 * same indices as their labels in Items. Value reads and writes through that shared index. Every
 * selection change after construction is passed to the supplied action.
 */
using System;
using System.Collections.Generic;
using Wallet.Helpers;
using Wallet.Models.Network.Responses;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet.Views.CustomControl
{
    public class CustomContentTypeValuePicker : Picker, ICustomControl
    {
        Action<object> action;
        IList<ContentTypeValue> source;

        /// <summary>
        /// The setter appends copies to source and Items in the same order rather than replacing
        /// them, which keeps indices aligned. A null value is ignored.
        /// </summary>
        public IList<ContentTypeValue> Source
        {
            get
            {
                return source;
            }
            set
            {
                if (value != null)
                {
                    foreach (var item in value)
                    {
                        source.Add(new ContentTypeValue
                        {
                            TypeCode = item.TypeCode,
                            TypeCodeValue = item.TypeCodeValue,
                        });
                        Items.Add(item.TypeCodeValue);
                    }
                }
            }
        }

        public string Text
        {
            get
            {
                // Index 0 is the placeholder, so it shows Title instead. Both results start with
                // two spaces.
                return SelectedIndex > 0 ? "  " + Items[SelectedIndex] : "  " + Title;
            }
        }

        public string Value
        {
            get
            {
                // At index 0 this returns the placeholder's empty TypeCodeValue.
                return source[SelectedIndex].TypeCodeValue;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    return;

                // Matches on TypeCode, not TypeCodeValue, and selects the first hit. If nothing
                // matches, the selection is left unchanged. A value equal to the title selects the
                // placeholder.
                for (var index = 0; index < source.Count; index++)
                {
                    if (source[index].TypeCode.Equals(value))
                    {
                        SelectedIndex = index;
                        return;
                    }
                }
            }
        }

        #region ICustomControl implementation

        public string ControlId { get; set; }

        public string ControlType
        {
            get
            {
                return Helpers.WalletExtension.BaseClassName(this.GetType());
            }
        }

        public string PageId { get; set; }

        public string RunTimeStyleClass { get; set; }

        #endregion

        public CustomContentTypeValuePicker(System.Action<object> selectedAction, string title = "", IList<ContentTypeValue> data = null)
        {
            // Title falls back to the default text, but the placeholder item added below uses the
            // raw title, which may be empty.
            Title = !string.IsNullOrEmpty(title) ? title : Helpers.Message.CountryPickerDefaultText;
            IsVisible = false; // display the title first

            // Adding the placeholder first puts data entries at index 1 and above.
            source = new List<ContentTypeValue>();
            source.Add(new ContentTypeValue
            {
                TypeCode = title,
                TypeCodeValue = "",
            });
            Items.Add(title);

            Source = data;
            // The initial selection is set before the handler is attached, so the action does not
            // fire for it.
            SelectedIndex = 0;

            action = selectedAction;
            this.SelectedIndexChanged += CustomPicker_SelectedIndexChanged;
        }

        private void CustomPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            action.Invoke(sender);
        }
    }
}
