/*
 * A picker of country names. The list comes from the supplied data, or, when none is given, from
 * the static country list filtered by the app's CountryCodes. The country named by
 * FirstDisplayCountryName, or "Singapore" if that setting is null, is listed first when present.
 * source maps each name to the first entry of its list. source_2 maps it to the second entry when
 * there is one. Value, FindAndSelectItem and getKey all read source_2. The picker starts with
 * nothing selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wallet.Helpers;
using Wallet.Views.Custom;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Wallet.Views.CustomControl
{
    public class CustomCountryPicker: Picker, ICustomControl
    {
        Dictionary<string, string> source;
        Dictionary<string, string> source_2;
        /// <summary>
        /// Write-only. Each assignment adds another handler rather than replacing the previous one.
        /// </summary>
        public EventHandler PickerSelectedIndexChanged
        {
            set
            {
                SelectedIndexChanged += value;
            }
        }

        public string Text
        {
            get
            {
                // Index 0 and -1 both return Title.
                return SelectedIndex > 0 ? Items[SelectedIndex] : Title;
            }
        }

        public string Value
        {
            get
            {
                if (SelectedIndex == -1)
                    return "";
                string _value = "";
                // TryGetValue leaves _value null when the name has no second entry, so Value can
                // return null instead of "".
                source_2.TryGetValue(Items[SelectedIndex], out _value);
                return _value;
            }
        }

        /// <summary>
        /// Selects a name found among source's keys. An unknown name leaves the selection
        /// unchanged.
        /// </summary>
        public string CountryNameSelected {
            
            set
            {
                var selected = (from x in source where x.Key == value select x).ToList();
                if (selected != null && selected.Count() > 0)
                {
                    var index = Items.IndexOf(selected[0].Key);
                    if(index >= 0)
                        SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Searches by source_2 value and selects the first matching name. If nothing matches, it
        /// returns the previously selected name, or "" when nothing is selected.
        /// </summary>
        public string FindAndSelectItem(string value)
        {
            var selected = (from x in source_2 where x.Value == value select x).ToList();
            if (selected != null && selected.Count() > 0)
            {
                var index = Items.IndexOf(selected[0].Key);
                if (index >= 0)
                    SelectedIndex = index;
            }
            return SelectedIndex >= 0 ? Items[SelectedIndex] : "";
        }

        /// <summary>
        /// Looks the name up among source_2's keys and returns its second entry, or "" if absent.
        /// </summary>
        public string getKey(string value)
        {
            var selected = (from x in source_2 where x.Key == value select x).ToList();
            if (selected != null && selected.Count() > 0)
            {
                return selected[0].Value;
            }

            return "";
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

        string ICustomControl.RunTimeStyleClass { get; set; }

        #endregion
        public CustomCountryPicker(string title = "", Dictionary<string, IList<string>> data = null, EventHandler pickerSelectedIndexChanged = null, bool isRequired = true, bool isSelectPicker = false)
        {
            // For example, "Country-*" becomes "Country*".
            if (title.Contains("-*"))
            {
                title = title.Replace("-*", "*");
            }
            Title = !String.IsNullOrEmpty(title)? title : Helpers.Message.CountryPickerDefaultText;
            IsVisible = false; // display the title first
            Dictionary<string, IList<string>> sourceCountryNCode;
            if (data == null || data.Count == 0)
            {
                // A select picker with no data starts empty. Otherwise the static list is filtered
                // to the configured codes, in their configured order.
                if(isSelectPicker){
                    sourceCountryNCode = new Dictionary<string, IList<string>>();
                }else{
                    var countryAndCode = Helpers.StaticDataSourceHelper.GetCountryAndCode();
                    string[] countryCodes = App.Instance.AppSettings.MobileSettings.CountryCodes;
                    var selectedCountry = new Dictionary<string, IList<string>>();
                    foreach (var item in countryCodes)
                    {
                        // FirstOrDefault on key/value pairs yields a pair with a null Key when the
                        // code is unknown, so that code is skipped. A code listed twice makes Add
                        // throw.
                        var pair = countryAndCode.Where(src => src.Key == item).FirstOrDefault();
                        if (!string.IsNullOrEmpty(pair.Key))
                        {
                            selectedCountry.Add(item, pair.Value);
                        }
                    }
                    sourceCountryNCode = selectedCountry;
                }
            }
            else
            {
                // Supplied data is used as is, so the Remove below deletes the first-display
                // country from the caller's dictionary.
                sourceCountryNCode = data;
            }

            source = new Dictionary<string, string>();
            source_2 = new Dictionary<string, string>();

            string firstDisplayCountryName = App.Instance.AppSettings.MobileSettings.FirstDisplayCountryName ?? "Singapore";
            IList<string> firstDisplayCountry = null;
            sourceCountryNCode.TryGetValue(firstDisplayCountryName, out firstDisplayCountry);
            if (firstDisplayCountry != null)
            {
                sourceCountryNCode.Remove(firstDisplayCountryName);
                // With a two-entry list, both dictionaries store entry [1]. With a one-entry list,
                // both store entry [0]. Other countries store entry [0] in source.
                source.Add(firstDisplayCountryName, firstDisplayCountry.Count > 1 ? firstDisplayCountry[1] : firstDisplayCountry[0]);
                source_2.Add(firstDisplayCountryName, firstDisplayCountry.Count > 1 ? firstDisplayCountry[1] : firstDisplayCountry[0]);
                Items.Add(firstDisplayCountryName);

            }
           
            // The remaining countries follow in dictionary enumeration order. A country with an
            // empty list throws at Value[0], and one with a single entry is left out of source_2.
            foreach (var item in sourceCountryNCode)
            {
                source.Add(item.Key, item.Value[0]);
                if (item.Value.Count > 1)
                {
                    source_2.Add(item.Key, item.Value[1]);
                }
                Items.Add(item.Key);
            }

            if (pickerSelectedIndexChanged != null)
            {
                this.SelectedIndexChanged += pickerSelectedIndexChanged;
            }
            // -1 leaves the picker unselected, so Value returns "".
            SelectedIndex = -1;
        }

        public void UpdateDataSource(Dictionary<string, IList<string>> data)
        {
            Items.Clear();
            // Empty data clears Items but keeps the old dictionaries.
            if(data.Count == 0)
                return;
            
            var sourceCountryNCode = data;
            source = new Dictionary<string, string>();
            source_2 = new Dictionary<string, string>();

            string firstDisplayCountryName = App.Instance.AppSettings.MobileSettings.FirstDisplayCountryName ?? "Singapore";
            IList<string> firstDisplayCountry = null;
            sourceCountryNCode.TryGetValue(firstDisplayCountryName, out firstDisplayCountry);
            if (firstDisplayCountry != null)
            {
                // As in the constructor, this removes the first-display country from the caller's
                // dictionary.
                sourceCountryNCode.Remove(firstDisplayCountryName);
                source.Add(firstDisplayCountryName, firstDisplayCountry.Count > 1 ? firstDisplayCountry[1] : firstDisplayCountry[0]);
                source_2.Add(firstDisplayCountryName, firstDisplayCountry.Count > 1 ? firstDisplayCountry[1] : firstDisplayCountry[0]);
                Items.Add(firstDisplayCountryName);

            }
                        
            foreach (var item in sourceCountryNCode)
            {
                source.Add(item.Key, item.Value[0]);
                if (item.Value.Count > 1)
                {
                    source_2.Add(item.Key, item.Value[1]);
                }
                Items.Add(item.Key);
            }
            SelectedIndex = -1;
        }

    }
}
