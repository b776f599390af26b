/*
 * A picker of mobile-code labels. source maps each label to the second entry of its list, which is
 * what Value returns. Without data, labels are built as the country code, a space, "+" and that
 * entry, from the static list filtered by CountryCodes. sourceCountryNCode is kept for
 * CountrySelected. An optional defautKey preselects a label. Selection changes after construction
 * are passed to the supplied action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wallet.Helpers;
using Wallet.Models.Network.Responses;
using Wallet.Views.Custom;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Wallet.Views.CustomControl
{
    public class CustomMobileCodePicker : Picker, ICustomControl
    {
        Action<object> action;
        Dictionary<string, string> source;
        Dictionary<string, IList<string>> sourceCountryNCode;

        public string BirthDayText
        {
            get
            {
                // Unlike Text, index 0 counts as a selection here.
                return SelectedIndex < 0 ? DefaultText : Items[SelectedIndex];    
            }
        }
        public string Text
        {
            get
            {
                // Index 0 and -1 both show DefaultText, and either result starts with two spaces.
                return SelectedIndex > 0 ? "  " + Items[SelectedIndex]: "  " + DefaultText;
            }
        }

        public string Value
        {
            get
            {
                return SelectedIndex < 0 ? "" : source[Items[SelectedIndex]];
            }
        }
        private string DefaultText
        {
            get;
            set;
        }
        /// <summary>
        /// The constructor removes the first-display country from sourceCountryNCode, so passing
        /// its name throws even though it is listed in Items. Lists with fewer than two entries are
        /// not selected.
        /// </summary>
        public string CountrySelected
        {
            set {
                
                // Throws KeyNotFoundException for a key that is not present. Otherwise it selects
                // the item equal to that key.
                var selected = sourceCountryNCode[value];
                if (selected != null && selected.Count() > 1)
                {
                    
                    var index = Items.IndexOf(value);
                    if (index >= 0)
                        SelectedIndex = index;
                }
            }
        }

        public string MobileCodeSelected
        {
            set
            {
                // Matches on the code value. When several labels share a code, the first one in
                // dictionary order is selected.
                var selected = (from x in source where x.Value == value select x).ToList();
                if (selected != null && selected.Count() > 0)
                {
                    var index = Items.IndexOf(selected[0].Key);

                    if (index >= 0)
                        SelectedIndex = index;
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

        #endregion

        #region ICustomControl Members


        public string RunTimeStyleClass { get; set; }

        #endregion

        public CustomMobileCodePicker(System.Action<object> selectedAction, string title = null, string caption = null, Dictionary<string, IList<string>> data = null, string defautKey = "")
        {
            Title = !string.IsNullOrEmpty(title) ? title : Helpers.Message.MobileCodePickerDefaultText;
            IsVisible = false; // display the title first
            if (data == null || data.Count == 0)
            {
                var countryAndCode = Helpers.StaticDataSourceHelper.GetCountryAndCode();
                string[] countryCodes = App.Instance.AppSettings.MobileSettings.CountryCodes;
                var selectedCountry = new Dictionary<string, IList<string>>();
                foreach (var item in countryCodes)
                {
                    var pair = countryAndCode.Where(src => src.Key == item).FirstOrDefault();
                    if (!string.IsNullOrEmpty(pair.Key))
                    {
                        // With code "XX" and entry [1] "123", the label is "XX +123". Each list
                        // needs at least two entries.
                        selectedCountry.Add(item + " +" +  pair.Value[1], pair.Value);
                    }
                }

                sourceCountryNCode = selectedCountry;
            }
            else
            {
                sourceCountryNCode = data;
            }

            source = new Dictionary<string, string>();
            DefaultText = string.IsNullOrEmpty(caption) ? "Mobile Code*" : caption;

            string firstDisplayCountryName = App.Instance.AppSettings.MobileSettings.FirstDisplayCountryName ?? "Singapore";
            IList<string> firstDisplayCountry = null;
            // Generated keys carry the " +code" suffix, so a bare country name only matches keys
            // in supplied data.
            sourceCountryNCode.TryGetValue(firstDisplayCountryName, out firstDisplayCountry);
            if (firstDisplayCountry != null)
            {
                sourceCountryNCode.Remove(firstDisplayCountryName);
                source.Add(firstDisplayCountryName, firstDisplayCountry[1]);
                Items.Add(firstDisplayCountryName);
            }

            int defaultIndex = 0;
            // currentIndex is incremented before each add, so it equals the new item's index. With
            // the first-display country present, the first loop item gets index 1.
            var currentIndex = Items.Count - 1;

            //itemResult = "UAE +971"
            foreach (var itemResult in sourceCountryNCode)
            {
                currentIndex += 1;
                source.Add(itemResult.Key, itemResult.Value[1]);
                Items.Add(itemResult.Key);
                // Uses Contains, so the last label containing defautKey wins. With no match,
                // defaultIndex stays 0.
                if (!string.IsNullOrEmpty(defautKey) && itemResult.Key.Contains(defautKey))
                {
                    defaultIndex = currentIndex;
                }
            }

			if (string.IsNullOrEmpty(defautKey))
			{
				SelectedIndex = -1;
			}
			else
			{
				SelectedIndex = defaultIndex;
			}
            // The handler is attached after the initial selection, so the action does not fire for
            // it.
            action = selectedAction;
            this.SelectedIndexChanged += CustomMobileCodePicker_SelectedIndexChanged;
        }

        private void CustomMobileCodePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            action.Invoke(sender);
        }
    }
}
