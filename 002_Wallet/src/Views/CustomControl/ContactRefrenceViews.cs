/*
 * Provides the consent and contact-preference views for the sign-up and account pages.
 * CheckBoxView is a horizontal row with a linked label and an optional checkbox, and it reports
 * taps through its Action callbacks. ContactPreferencesView is the shared base for two subclasses.
 * The picker variant builds one Yes/No picker row per option and maps each selection to a
 * ContactPrefItem. The box variant lays checkboxes in a grid and can set them from saved Interest
 * values. Both rebuild from scratch in BuildContactOptionsGrid, clearing their tracking lists
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Utils;
using Wallet.Views.Custom;
using Wallet.Views.CustomLayout;
using Wallet.Views.ViewCells;
using XLabs.Forms.Controls;
using CheckBox = XLabs.Forms.Controls.CheckBox;
using Xamarin.Forms;
using XLabs;
using static Wallet.Helpers.WalletExtension;

namespace Wallet.Views.CustomControl
{
    #region CheckBoxView controls all the CheckBox under Signup Page, MyAccount Page

    public class CheckBoxView : CustomStackLayout
    {
        /// <summary>
        /// Created in the constructor but added to Children only when ShowCheckBoxAd is set to
        /// true.
        /// </summary>
        CheckBox chkAgreeMarket;
        public Action<bool> ActCheckBoxTap;
        public Action<string> ActTap;
        bool showCheckBoxAd = false;
        public bool ShowCheckBoxAd
        {
            get
            {
                return showCheckBoxAd;
            }

            set
            {
                // Inserting at index 0 puts the checkbox ahead of the label in the horizontal row.
                // Setting false does not remove a checkbox that is already inserted.
                if (value)
                    Children.Insert(0, chkAgreeMarket);
                
                showCheckBoxAd = value;
            }
        }

        public string LinkContent;

        public CheckBoxView(string id = null, string pageId = null) : base(id, pageId)
        {
            chkAgreeMarket = UserEntryCell.CreateCheckBox("", LayoutOptions.Start);
            chkAgreeMarket.WidthRequest = 30;
            // Forwards the new checked state to ActCheckBoxTap, if one is assigned.
            chkAgreeMarket.CheckedChanged += (s, e) => { ActCheckBoxTap?.Invoke(e.Value); };

            var lbl = new CustomSpannableLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 13,
                TextColor = Color.FromHex("#383838"),
                SpannableOnClickedDelegate = delegate (CustomSpannableLabel view)
                {
                    // LinkContent is read at tap time, so it can be assigned after construction.
                    ActTap?.Invoke(LinkContent);
                }
            };

            if (Device.RuntimePlatform == Device.Android && ShowCheckBoxAd)
                lbl.Margin = new Thickness(7, 0, 0, 0);

            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS a tap anywhere on the label also reports LinkContent, in addition to the
                // span click delegate.
                lbl.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(delegate (object obj)
                    {
                        ActTap?.Invoke(LinkContent);
                    })
                });
            }
            

            HorizontalOptions = LayoutOptions.Fill;
            VerticalOptions = LayoutOptions.Start;
            Margin = new Thickness(0, 5);
            ExtraHeight = 12;
            Orientation = StackOrientation.Horizontal;

            
            Spacing = 0;
            // iOS uses spacing 5 and extra height 48 in place of 0 and 12.
            if (Device.RuntimePlatform == Device.iOS)
            {
                Spacing = 5;
                ExtraHeight = 48;
            }

            Children.Add(lbl);
        }
    }

    #endregion

    #region Contact preferences
    public class ContactPrefItem
    {
        public string Code { get; set; }
        /// <summary>
        /// Null means unanswered: the picker view produces null for its "[Select]" entry, and
        /// CheckError treats null as a missing answer.
        /// </summary>
        public bool? Checked { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public IList<string> Countries { get; set; } = new List<string>();

        public ContactPrefItem()
        {

        }

        public ContactPrefItem(string _code, bool? _checked, string _text, string _value)
        {
            Code = _code;
            Checked = _checked;
            Name = _text;
            Value = _value;
        }

        public ContactPrefItem(Interest item)
        {
            this.Code = item.Code;
            this.Checked = item.Checked;
            this.Name = item.DisplayText;
            this.Value = item.Value;
        }

        public bool HasAllCountries()
        {
            // An empty Countries list means the item applies to every country.
            return Countries.Count == 0;
        }

        public bool HasSomeCountries(string countryCode)
        {
            // Returns false for an empty list, so HasSomeCountries and HasAllCountries are never
            // both true. The match is exact and case-sensitive.
            if (string.IsNullOrEmpty(countryCode) || Countries.Count == 0)
                return false;

            return Countries.Contains(countryCode);
        }
    }

    public abstract class ContactPreferencesView : CustomStackLayout
    {
        /// <summary>
        /// Defaults to true; ContactPreferencesBoxView.PopulateData reads it when no box ends up
        /// checked.
        /// </summary>
        public bool showCheckBoxAd
        {
            get;
            set;
        } = true;
        protected bool isProfileView;
        /// <summary>
        /// Column count for the box view's grid; AddCheckboxes and BuildContactOptionsGrid both
        /// depend on it.
        /// </summary>
        protected int numberOfColumns = 2;
        protected CustomGridLayout optionsGrid;

        public ContactPreferencesView(string id, string pageId, bool isProfile = false) : base(id, pageId)
        {
            this.isProfileView = isProfile;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            // Non-profile pages indent the options by 37 units; the profile page uses no left
            // margin.
            Margin = new Thickness(isProfile ? 0 : 37, 0, 0, 0);
            if (Device.RuntimePlatform == Device.iOS)
            {
                Spacing = 0;
                Padding = new Thickness(0);
            }
        }

        public abstract IList<ContactPrefItem> GetContactPrefItems();

        public abstract void BuildContactOptions<T>(IList<T> contactOptions, string pageId = "MyAccountPage");

        public abstract bool PopulateData(IList<Interest> options);
    }

    public class ContactPreferencesPickerView : ContactPreferencesView
    {
        /// <summary>
        /// Set by CheckError to the index of the first unanswered row; it keeps its old value when
        /// every row is answered.
        /// </summary>
        public int errIdx;
        /// <summary>
        /// listLayout, listPicker, listLabel and listPickerContainer gain one entry per row
        /// together, so index i refers to the same row in each. GetContactPrefItems relies on that
        /// alignment.
        /// </summary>
        public List<CustomStackLayout> listLayout = new List<CustomStackLayout>();
        public List<Picker> listPicker = new List<Picker>();
        public List<CustomLabel> listLabel = new List<CustomLabel>();
        public List<View> listPickerContainer = new List<View>();

        public ContactPreferencesPickerView(string id, string pageId, SignUpContentResponse signUpContent = null, bool isProfile = false) : base(id, pageId, isProfile)
        {
            if (signUpContent != null)
            {
                // An empty country code is passed, and the returned type strings become the option
                // rows.
                IList<string> contactTypes = signUpContent?.ContactConsent?.GetContactTypeFromCountryCode("");
                BuildContactOptionsGrid(contactTypes);
            }
        }

        private CustomStackLayout CreatePicker(Object obj)
        {
            Interest item = null;
            // A string becomes an Interest holding only DisplayText. Any other type leaves item
            // null, and the row gets a null code and text with a label of just ":".
            if (obj is string)
            {
                item = new Interest { DisplayText = obj as string };
            }
            else if (obj is Interest)
            {
                item = obj as Interest;
            }

            CustomStackLayout valuePicker = new CustomStackLayout()
            {
                Code = item?.TextCode(),
                Checked = item?.Checked ?? false,
                DefaultText = item?.TextSplit(),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            CustomLabel label = new CustomLabel()
            {
                Text = item?.TextSplit().Trim() + ":",
                FontSize = 14,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontFamily = "OpenSans-SemiBold".DeviceFontFamilyValue(),
                WidthRequest = 80
            };
            valuePicker.Children.Add(label);

            List<string> dataList = new List<string>();
            // The order is relied on: index 0 "[Select]", 1 Yes, 2 No. GetContactPrefItems maps
            // these same indexes.
            dataList.Add("[Select]");
            dataList.Add(Message.Yes);
            dataList.Add(Message.No);
            
            CustomAbsoluteLayout layout = CreateBoxView(dataList);
            valuePicker.Children.Add(layout);

            return valuePicker;
        }

        private CustomAbsoluteLayout CreateBoxView(List<string> dataList)
        {
            CustomLabel lblCountry = new CustomLabel() { };
            CustomCountryPicker picker = new CustomCountryPicker(Message.PleaseChooseOption)
            //With Please choose option
            {
                ItemsSource = dataList,
                SelectedIndex = 0
            };

            // The picker is laid over the returned entry view at full size, so a tap opens the
            // picker while the entry's label shows the chosen text.
            View entryType = UserEntryCell.BuildCountryEntry(picker, out lblCountry);
            picker.SelectedIndexChanged += (object sender, EventArgs e) =>
            {
                lblCountry.Text = picker.Text;
                // The text is grey while "[Select]" (index 0) is chosen and turns dark once Yes or
                // No is picked.
                lblCountry.TextColor = picker.SelectedIndex == 0 ? Color.FromHex("7d7d7d") : Color.FromHex("383838");
            };

            CustomAbsoluteLayout layout = new CustomAbsoluteLayout();
            layout.Children.Add(entryType, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            layout.Children.Add(picker, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            listPicker.Add(picker);
            listLabel.Add(lblCountry);
            listPickerContainer.Add(entryType);

            return layout;
        }

        #region Contact Option - Boxes Version v2

        void AddListPickers<T>(IList<T> contactOptions)
        {
            if (contactOptions == null || contactOptions.Count == 0)
                return;

            for (int i = 0; i < contactOptions.Count; i++)
            {
                CustomStackLayout box = CreatePicker(contactOptions[i]);
                Children.Add(box);
                listLayout.Add(box);
            }
        }

        public void BuildContactOptionsGrid<T>(IList<T> contactOptions)
        {
            // All lists are cleared along with Children, so a rebuild keeps the index alignment
            // and leaves no stale rows.
            Children.Clear();
            listLayout.Clear();
            listPicker.Clear();
            listLabel.Clear();
            listPickerContainer.Clear();

            this.AddListPickers(contactOptions);
            ForceLayout();
        }

        /// <summary>
        /// Stops at the first row with no answer. For example, rows answered Yes, [Select], No set
        /// errIdx to 1 and return true.
        /// </summary>
        public bool CheckError()
        {
            var valueList = GetContactPrefItems();
            for (int i = 0; i < valueList.Count; i++)
            {
                if (!valueList[i].Checked.HasValue)
                {
                    errIdx = i;
                    return true;
                }
            }
            return false;
        }

        public override IList<ContactPrefItem> GetContactPrefItems()
        {
            IList<ContactPrefItem> result = new List<ContactPrefItem>();
            for (int i = 0; i < listLayout.Count; i++)
            {
                CustomStackLayout layout = listLayout[i];
                Picker picker = listPicker[i];
                bool? Checked = null;
                string Value = "";
                // Maps index 0 to "NA" and null, index 1 to "Y" and true, and index 2 to "N" and
                // false. Any other index, including -1 for no selection, is treated like 0.
                switch (picker.SelectedIndex)
                {
                    case 0: // Please select default
                        Value = "NA";
                        Checked = null;
                        break;
                    case 1: // Yes value 
                        Value = "Y";
                        Checked = true;
                        break;
                    case 2: // No value
                        Value = "N";
                        Checked = false;
                        break;
                    default:
                        Value = "NA";
                        Checked = null;
                        break;
                }

                // The row's DefaultText becomes the item's Name.
                ContactPrefItem item = new ContactPrefItem(layout.Code, Checked, layout.DefaultText, Value);
                result.Add(item);
            }
            return result;
        }

        public override void BuildContactOptions<T>(IList<T> contactOptions, string pageId = "MyAccountPage")
        {
            BuildContactOptionsGrid(contactOptions);
        }

        public override bool PopulateData(IList<Interest> options)
        {
            // The picker view does not load saved answers; it always reports false.
            return false;
        }

        #endregion
    }

    public class ContactPreferencesBoxView : ContactPreferencesView
    {
        /// <summary>
        /// Holds each checkbox control in grid order, filled by AddCheckboxes and read by
        /// GetContactPrefItems and PopulateData.
        /// </summary>
        private List<CustomCheckBox> checkBoxes = new List<CustomCheckBox>();
        public ContactPreferencesBoxView(string id, string pageId, SignUpContentResponse signUpContent = null, bool isProfile = false) : base(id, pageId, isProfile)
        {
            if (signUpContent != null)
            {
                IList<string> contactTypes = signUpContent?.ContactConsent?.GetContactTypeFromCountryCode("");
                BuildContactOptionsGrid(contactTypes);
            }
        }

        private MyCheckBox CreateCheckBox(Object obj)
        {
            Interest item = null;
            if (obj is string)
            {
                item = new Interest { DisplayText = obj as string };
            }
            else if (obj is Interest)
            {
                item = obj as Interest;
            }

            MyCheckBox box = new MyCheckBox(item?.TextSplit(), LayoutOptions.Start, item?.TextCode());
            var cbx = box.GetCheckBoxControl();
            cbx.TextColor = Color.FromHex("#383838");
            // The initial value is set before the change handler is attached, so loading a saved
            // state does not flag the profile as changed.
            cbx.Checked = item?.Checked ?? false;
            if (isProfileView)
            {
                EventHandler<XLabs.EventArgs<bool>> eventHandler = (object sender, XLabs.EventArgs<bool> e) =>
                {
                    // Any toggle in the profile view marks the profile as changed; nothing here
                    // resets the flag.
                    App.Instance.Profile_HasChange = true;
                };
                cbx.CheckedChanged += eventHandler;
            }
            if (Device.RuntimePlatform == Device.iOS)
            {
                box.VerticalOptions = LayoutOptions.Center;
                box.HeightRequest = 20;
                box.WidthRequest = 100;
            }
            return box;
        }

        void AddCheckboxes<T>(IList<T> contactOptions)
        {
            int count = contactOptions?.Count ?? 0;
            if (contactOptions != null && count > 0)
            {
                int current = 0;
                // The row loop runs while row is below count / numberOfColumns. With 5 options and
                // 2 columns it runs for rows 0, 1 and 2, and because current carries across rows,
                // row 2 holds a single box in column 0.
                for (int row = 0; row < (count * 1.0f) / (numberOfColumns); row++)
                {
                    for (int col = 0; col < numberOfColumns && current < contactOptions.Count; current++, col++)
                    {
                        MyCheckBox box = CreateCheckBox(contactOptions[current]);
                        optionsGrid.Children.Add(box, col, row);
                        checkBoxes.Add(box.GetCheckBoxControl());
                    }
                }
            }
        }

        public void BuildContactOptionsGrid<T>(IList<T> contactOptions)
        {
            Children.Clear();
            checkBoxes.Clear();

            // A new grid replaces optionsGrid on every rebuild, after Children has been cleared.
            optionsGrid = new CustomGridLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 5, 0, 5),
                RowSpacing = 10,
                ColumnSpacing = 20
            };

            // Each column gets an equal star share of the width.
            for (int i = 0; i < numberOfColumns; i++)
            {
                ColumnDefinition columnDefinition = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
                optionsGrid.ColumnDefinitions.Add(columnDefinition);
            }

            Children.Add(optionsGrid);
            this.AddCheckboxes(contactOptions);
            ForceLayout();
        }

        public override IList<ContactPrefItem> GetContactPrefItems()
        {
            IList<ContactPrefItem> result = new List<ContactPrefItem>();
            foreach (var checkBox in checkBoxes)
            {
                ContactPrefItem item = new ContactPrefItem(checkBox.Code, checkBox.Checked, checkBox.Text, "");
                result.Add(item);
            }
            return result;
        }

        public override bool PopulateData(IList<Interest> options)
        {
            bool result = false;
            foreach (var checkBox in checkBoxes)
            {
                foreach (var item in options)
                {
                    // A box matches on its code, ignoring case, or on its text compared with the
                    // item code. A null box code never equals a string. Every box is compared with
                    // every option, so a later match overwrites an earlier one.
                    if (checkBox.Code?.ToLower() == item.Code.ToLower() || checkBox.Text.ToLower().Equals(item.Code.ToLower()))
                    {
                        checkBox.Checked = item.Checked.HasValue ? item.Checked.Value : false;
                        if (checkBox.Checked)
                            result = true;
                    }
                }
            }

            // When no box ends up checked and the advert checkbox is not shown, the method still
            // returns true.
            if (!result && !showCheckBoxAd)
                return true;

            return result;
        }

        public override void BuildContactOptions<T>(IList<T> contactOptions, string pageId = "MyAccountPage")
        {
            BuildContactOptionsGrid(contactOptions);
        }
    }

    #endregion
}
