/*
 * Shows contact preferences as one labelled Yes/No radio row per option and turns the answers back
 * into ContactPrefItem values. BuildContactOptionsGrid rebuilds the rows from plain strings or
 * Interest items. Each row goes into listLayout and its radio group into listRadio in the same
 * order, so the two lists must always be cleared and filled together. GetContactPrefItems reads
 * each group's selected index, and CheckError uses those results to find the first unanswered
 * option.
 */
using System;
using System.Collections.Generic;
using Wallet.Helpers;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Views.Custom;
using Wallet.Views.CustomLayout;
using Xamarin.Forms;

namespace Wallet.Views.CustomControl
{
    /// <summary>
    /// The contact preferences as one Yes/No radio group per contact type. listLayout and
    /// listRadio run in parallel, one entry per option at the same index.
    /// </summary>
    public class ContactPreferencesRadioBtnView : ContactPreferencesView
    {
        /// <summary>
        /// Position of the first unanswered option. It is written only when CheckError returns true
        /// and otherwise keeps its previous value.
        /// </summary>
        public int errIdx;
        public List<CustomStackLayout> listLayout = new List<CustomStackLayout>();
        public List<MyRadioButtonGroup> listRadio = new List<MyRadioButtonGroup>();

        public ContactPreferencesRadioBtnView(string id, string pageId, SignUpContentResponse signUpContent = null, bool isProfile = false) : base(id, pageId, isProfile)
        {
            // Rows are built here only when sign-up content is given; otherwise they wait for
            // BuildContactOptions.
            if (signUpContent != null)
            {
                // If ContactConsent is null this yields null, and BuildContactOptionsGrid then
                // leaves the view empty.
                IList<string> contactTypes = signUpContent?.ContactConsent?.GetContactTypeFromCountryCode("");
                BuildContactOptionsGrid(contactTypes);
            }
        }

        private CustomStackLayout CreateRadioRow(Object obj)
        {
            // An Interest is used as is, and a string becomes an Interest holding only its display
            // text. Any other type leaves item null, giving a row with null Code and DefaultText,
            // unchecked, labelled just ":".
            Interest item = obj as Interest;
            if (obj is string)
            {
                item = new Interest { DisplayText = obj as string };
            }

            CustomStackLayout row = new CustomStackLayout()
            {
                Code = item?.TextCode(),
                Checked = item?.Checked ?? false,
                DefaultText = item?.TextSplit(),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            row.Children.Add(new CustomLabel()
            {
                Text = item?.TextSplit().Trim() + ":",
                FontSize = 14,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                WidthRequest = 80
            });

            // Index 0 is Yes and 1 is No; GetContactPrefItems maps by index.
            MyRadioButtonGroup radio = new MyRadioButtonGroup()
            {
                DataList = new List<string> { Message.Yes, Message.No },
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            radio.BuildUI();
            row.Children.Add(radio);
            // Adding the group here keeps listRadio index-aligned with listLayout, which the
            // caller fills with the returned row.
            listRadio.Add(radio);

            return row;
        }

        public void BuildContactOptionsGrid<T>(IList<T> contactOptions)
        {
            // All three collections are cleared together so the parallel lists never hold rows
            // from an earlier build.
            Children.Clear();
            listLayout.Clear();
            listRadio.Clear();

            if (contactOptions != null)
            {
                for (int i = 0; i < contactOptions.Count; i++)
                {
                    CustomStackLayout row = CreateRadioRow(contactOptions[i]);
                    Children.Add(row);
                    listLayout.Add(row);
                }
            }
            ForceLayout();
        }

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
            // Loops over listLayout but also indexes listRadio, so both lists must have the same
            // length.
            for (int i = 0; i < listLayout.Count; i++)
            {
                bool? isChecked = null;
                string value = "NA";
                // Index 0 maps to "Y" with Checked true and index 1 to "N" with false. Any other
                // index gives "NA" with a null Checked, which CheckError reports as unanswered.
                switch (listRadio[i].Index)
                {
                    case 0:
                        value = "Y";
                        isChecked = true;
                        break;
                    case 1:
                        value = "N";
                        isChecked = false;
                        break;
                }
                result.Add(new ContactPrefItem(listLayout[i].Code, isChecked, listLayout[i].DefaultText, value));
            }
            return result;
        }

        /// <summary>
        /// pageId is not used; the grid is rebuilt the same way for every page.
        /// </summary>
        public override void BuildContactOptions<T>(IList<T> contactOptions, string pageId = "MyAccountPage")
        {
            BuildContactOptionsGrid(contactOptions);
        }

        public override bool PopulateData(IList<Interest> options)
        {
            // Like the picker variant, saved values are not applied.
            return false;
        }
    }
}
