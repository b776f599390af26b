/*
 * Describes one field of a server-driven form. For the field named "stores" it also holds a list
 * of selectable stores parsed from Value. For other fields, DataSource splits Value on commas into
 * trimmed options. For "stores", ConvertStoreInfo splits Value on semicolons into
 * StoreInfoDynamicForm entries, and DataSource lists their names. StoreInfoSelectedIndex is -1
 * when nothing is picked, and it is shared by the helpers that read or change the selected store's
 * channel, name and codes.
 */
using System;
using System.Collections.Generic;
using Wallet.Helpers;
using Xamarin.Forms;

namespace Wallet.Models
{
	public class DynamicForm
	{
		public Command extraCommand;


		public string ID { get; set; }
		public bool ReadOnly { get; set; }
		public string Field {get; set;}
		public string Value {get; set;}
        public string RegEx { get; set; }
		public string Caption { get; set; }
        public string Title 
        {
            get 
            {
                // Returns the caption for the current language code when CaptionFrom gives a
                // non-null result, and otherwise returns Caption. Setting Title writes only
                // Caption.
                return CaptionLang.CaptionFrom(AppSettings.Instance.CurrentLanguageCode) ?? Caption;
            }
            set
            {
                Caption = value;
            }
        }

		public IList<LangCaptionPair> CaptionLang { get; set; }

		public bool ShowCaption { get; set; }
		public bool Required { get; set; }


		public DisplayType DisplayType { get; set; }
        public IList<string> DataSource
        {
            get
            {
                
                // Field must not be null, since Equals is called on it. For stores, the options
                // are the parsed names in list order, so a picker index maps by position into
                // StoreInfoDynamicForms.
                if(Field.Equals("stores"))
                {
                    var stores = new List<string>();
                    foreach (StoreInfoDynamicForm storeInfoDynamicForm in StoreInfoDynamicForms)
                    {
                        stores.Add(storeInfoDynamicForm.StoreName);
                    }
                    return stores;
                }
                
                // For example, "A, B ,C" gives ["A","B","C"]. A null Value gives null, and an
                // empty one gives a single empty option.
                var arr =  Value?.Split(',');
                if (arr == null) return null;
				for (int i = 0; i < arr.Length; i++)
				{
					arr[i] = arr[i].Trim();
				}
				return arr;
            }
        }
        public bool IsEnabled { get; set; }
        public int? MaxLength { get; set; } = 50;
		public int Order { get; set; }
		public IList<KeyVal> SubviewIds { get; set; }
		public string FBLinkedField { get; set; }
		public string APIFieldName { get; set; }
		public bool IsApiCall { get; set; }
		public string ImageName { get; set; }
		public string ListLookupName { get; set; }
		public IList<ListItem> ListLookupData { get; set; }
		public Action<int, string> PickerIndexChanged { get; set; }

        public IList<StoreInfoDynamicForm> StoreInfoDynamicForms { get; set; } = new List<StoreInfoDynamicForm>();
        /// <summary>
        /// -1 means no store is picked. The helpers below then return false, empty text or null.
        /// </summary>
        public int StoreInfoSelectedIndex { get; set; } = -1;
        /// <summary>
        /// Only the stores field is handled. For example, "Choose;Shop A|S1|B1|e|wa" yields "text"
        /// as the name of the first entry, because that part has no pipe. It also yields Shop A
        /// with codes S1 and B1 and both channels allowed. Parts whose name ends up empty are
        /// skipped, and each call appends to the list.
        /// </summary>
        public void ConvertStoreInfo(string text)
        {
            if(!Field.Equals("stores"))
            {
                return;
            }
            var arr = Value?.Split(';');
            if (arr == null) return;
            for (int i = 0; i < arr.Length; i++)
            {
                var storeInfoDynamicForm = new StoreInfoDynamicForm(arr[i], i,  text);
                if(!string.IsNullOrEmpty(storeInfoDynamicForm.StoreName))
                    StoreInfoDynamicForms.Add(storeInfoDynamicForm);
            }
        }
        /// <summary>
        /// index must be -1 or a valid position in StoreInfoDynamicForms, since the helpers index
        /// the list with it directly.
        /// </summary>
        public void SelectedStoreInfo(int index)
        {
            if (StoreInfoSelectedIndex == index)
                return;
            StoreInfoSelectedIndex = index;
        }
        public bool IsVisible_EmailWhatsApp()
        {
            if (StoreInfoSelectedIndex == -1) return false;
            var storeInfoDynamicForm = StoreInfoDynamicForms[StoreInfoSelectedIndex];
            if (storeInfoDynamicForm == null) return false;
            return storeInfoDynamicForm.AllowedEmail && storeInfoDynamicForm.AllowedWhatsApp;
        }
        public void ResetOtpIn()
        {
            if (StoreInfoSelectedIndex == -1) return;
            var storeInfoDynamicForm = StoreInfoDynamicForms[StoreInfoSelectedIndex];
            if (storeInfoDynamicForm != null)
                storeInfoDynamicForm.OptedIn = "";
        }
        public void UpdateOtpIn(string value)
        {
            if (StoreInfoSelectedIndex == -1) return;
            var storeInfoDynamicForm = StoreInfoDynamicForms[StoreInfoSelectedIndex];
            if (storeInfoDynamicForm != null)
                storeInfoDynamicForm.OptedIn = value;
        }
        public string GetStoreName()
        {
            if (StoreInfoSelectedIndex == -1) return "";
            var storeInfoDynamicForm = StoreInfoDynamicForms[StoreInfoSelectedIndex];
            if (storeInfoDynamicForm != null)
                return storeInfoDynamicForm.StoreName;
            return "";
        }
		/// <summary>
		/// Returns "StoreCode|BrandCode" for the selected store, e.g. "S1|B1". It is empty when
		/// nothing is selected or both codes are empty, and "S1|" when only the brand code is
		/// empty.
		/// </summary>
		public string GetStoreSelectedValue()
		{
			if (StoreInfoSelectedIndex == -1) return "";
			var storeInfoDynamicForm = StoreInfoDynamicForms[StoreInfoSelectedIndex];
			if (storeInfoDynamicForm == null ||
			   (storeInfoDynamicForm.StoreCode == "" && storeInfoDynamicForm.BrandCode == "") ) return "";

			return storeInfoDynamicForm.StoreCode + "|" + storeInfoDynamicForm.BrandCode;
		}
        /// <summary>
        /// WhatsApp counts as chosen when it is the only allowed channel, or when both channels are
        /// allowed and OptedIn is "wa". Email-only or neither gives false.
        /// </summary>
        public bool IsSelectedWhatsApp()
        {
			if (StoreInfoSelectedIndex == -1) return false;
			var storeInfoDynamicForm = StoreInfoDynamicForms[StoreInfoSelectedIndex];
            if (storeInfoDynamicForm != null)
            {
                if (!storeInfoDynamicForm.AllowedEmail && storeInfoDynamicForm.AllowedWhatsApp) return true;
                if (storeInfoDynamicForm.AllowedEmail && storeInfoDynamicForm.AllowedWhatsApp
                    && storeInfoDynamicForm.IsSelectedWhatsApp())
                    return true;
            }
			return false;
        }
        public StoreInfoDynamicForm GetStoreInfoDynamicForm()
        {
			if (StoreInfoSelectedIndex == -1) return null;
            return StoreInfoDynamicForms[StoreInfoSelectedIndex];
        }
        /// <summary>
        /// Replaces the first entry with the same StoreName and selects it. An unknown name or a
        /// null item changes nothing.
        /// </summary>
        public void UpdateStoreInfoDynamicForm(StoreInfoDynamicForm item)
        {
            if (item == null) return;
            for (int i = 0; i < StoreInfoDynamicForms.Count; i++)
            {
                if (item.StoreName == StoreInfoDynamicForms[i].StoreName)
                {
                    StoreInfoSelectedIndex = i;
                    StoreInfoDynamicForms[i] = item;
					return;
                }
            }
            
        }
    }

    /// <summary>
    /// One store choice parsed from "Name|StoreCode|BrandCode|e|wa". Parts beyond five are ignored,
    /// and missing parts keep their defaults.
    /// </summary>
    public class StoreInfoDynamicForm
    {
        public string StoreName { get; set; } = "";
		public string StoreCode { get; set; } = "";
		public string BrandCode { get; set; } = "";

		public bool AllowedEmail { get; set; }
        public bool AllowedWhatsApp { get; set; }
        public string OptedIn { get; set; } = ""; // e -> email, wa -> whatsapp
   
        public bool IsSelectedWhatsApp()
        {
            return OptedIn == "wa";
        }

        public StoreInfoDynamicForm(string value, int index, string defaultText)
        {
            if (string.IsNullOrEmpty(value)) return;
            var arr = value.Split('|');
            // A first part with no pipe is shown as defaultText. At later positions, a lone "Shop"
            // simply becomes the name.
            if (index == 0 && arr.Length == 1)
            {
                StoreName = defaultText;
                return;
            }
            for (int i = 0; i < arr.Length; i++)
            {
                switch (i)
                {
                    case 0:
                        {
                            StoreName = arr[i];
                            break;
                        }
					case 1:
						{
							StoreCode = arr[i];
							break;
						}
					case 2:
						{
							BrandCode = arr[i];
							break;
						}
					case 3:
                        {
                            // The check ignores case, so "E" also allows email; any other text
                            // disallows it.
                            if (arr[i].ToLower().Equals("e"))
                            {
                                AllowedEmail = true;
                            } else
                            {
                                AllowedEmail = false;
                            }
                           break;
                        }
                    case 4:
                        {
                            if (arr[i].ToLower().Equals("wa"))
                            {
                                AllowedWhatsApp = true;
                            }
                            else
                            {
                                AllowedWhatsApp = false;
                            }
                        }
                        break;
                }
            }
        }
    }

	/// <summary>
	/// Pairs a language with its caption text, as listed in CaptionLang.
	/// </summary>
	public class LangCaptionPair
	{
		public string Lang{ get; set; }
		public string Caption{ get; set; }
	}

}
