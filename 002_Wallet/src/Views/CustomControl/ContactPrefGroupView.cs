/*
 * Builds a padded vertical list of consent checkboxes, with a heading label and a box of rows for
 * each contact-interest group, and reads or writes their checked states. The constructor and
 * BuildContactOptions both hand groups to BuildContactOptionsGrid. That method clears the previous
 * content, adds the labels and checkbox boxes, and adds up HeightRequest as it goes. Each inner
 * checkbox control it creates is kept in checkBoxes, which GetContactPrefItems reads and
 * PopulateData writes, so both work only on the latest build. Heading labels wait in tempLabels
 * until a SizeChanged event adds their measured heights to HeightRequest.
 */
using System;
using System.Collections.Generic;
using Wallet.Helpers;
using Wallet.Models.Network.Responses;
using Wallet.Views.Custom;
using Wallet.Views.CustomLayout;
using Xamarin.Forms;

namespace Wallet.Views.CustomControl
{
    public class ContactPrefGroupView : ContactPreferencesView
    {
        /// <summary>
        /// Inner checkbox controls in build order; GetContactPrefItems and PopulateData read this
        /// list and no other.
        /// </summary>
        List<CustomCheckBox> checkBoxes = new List<CustomCheckBox>();
        /// <summary>
        /// Heading labels whose measured height has not yet been added to HeightRequest; null until
        /// a build reaches a non-empty group list.
        /// </summary>
        private List<CustomLabel> tempLabels;
        /// <summary>
        /// Groups from the latest build, stored even when null or empty.
        /// </summary>
        private IList<ContactInterestGroup> groups;
        /// <summary>
        /// With no signUpContent nothing is built, so BuildContactOptions must be called later to
        /// show any rows.
        /// </summary>
        public ContactPrefGroupView(string id, string pageId, SignUpContentResponse signUpContent = null, bool isProfile = false) : base(id, pageId, isProfile)
        {
            if (signUpContent != null)
            {
                // Uses the built-in sample groups when ContactConsent is null or the lookup
                // returns null.
                IList<ContactInterestGroup> groups = signUpContent.ContactConsent?.GetContact3rdTypeFromCountryCode("") ?? CreateContactInterestGroupsMockData();
                BuildContactOptionsGrid(groups, pageId);
            }
        }

        /// <summary>
        /// Two sample groups, SMS then Email, each with seven unchecked items sharing the same
        /// display names.
        /// </summary>
        IList<ContactInterestGroup> CreateContactInterestGroupsMockData()
        {
            var countryGroups = new List<ContactInterestGroup>();

            var smsGroup = new ContactInterestGroup
            {
                GroupName = "ContactInterest SMS",
                Items = new List<ContactPrefItem>
                {
                new ContactPrefItem("FENRIVEL_SMS", false, "Brand One Family", ""),
                new ContactPrefItem("KIDS21_SMS", false, "Junior Brand Family", ""),
                new ContactPrefItem("SN_SMS", false, "Natural Store", ""),
                new ContactPrefItem("CULINA_SMS", false, "Garden Bistro", ""),
                new ContactPrefItem("GARVOLIA_DEMPSEY_SMS", false, "Hillside Dining", ""),
                new ContactPrefItem("CSUE_SMS", false, "City Spa Retreat", ""),
                new ContactPrefItem("GARVOLIA_HOTELS_AND_RESORTS_SMS", false, "Seaside Stays Collection", "")
                }
            };

            countryGroups.Add(smsGroup);

            var emailGroup = new ContactInterestGroup
            {
                GroupName = "ContactInterest Email",
                Items = new List<ContactPrefItem>
                {
                new ContactPrefItem("FENRIVEL_EMAIL", false, "Brand One Family", ""),
                new ContactPrefItem("KIDS21_EMAIL", false, "Junior Brand Family", ""),
                new ContactPrefItem("SN_EMAIL", false, "Natural Store", ""),
                new ContactPrefItem("CULINA_EMAIL", false, "Garden Bistro", ""),
                new ContactPrefItem("GARVOLIA_DEMPSEY_EMAIL", false, "Hillside Dining", ""),
                new ContactPrefItem("CSUE_EMAIL", false, "City Spa Retreat", ""),
                new ContactPrefItem("GARVOLIA_HOTELS_AND_RESORTS_EMAIL", false, "Seaside Stays Collection", "")
                }
            };
            countryGroups.Add(emailGroup);

            return countryGroups;
        }

        /// <summary>
        /// The height is summed by hand: 20 per heading plus 32 per item row, plus 10 per group on
        /// iOS. For example, one named group with 3 items on Android gives 20 + 96 = 116, and the
        /// heading's measured height is added once the view is sized.
        /// </summary>
        public void BuildContactOptionsGrid(IList<ContactInterestGroup> groups, string pageId)
        {
            // Clearing first makes a second call replace the content instead of appending to it.
            Children.Clear();
            checkBoxes?.Clear();
            tempLabels?.Clear();
            HeightRequest = 0;
            this.groups = groups;
            // Adds the measured label heights, then empties tempLabels so later size changes add
            // nothing more, and forces a new layout pass with the larger height.
            this.SizeChanged += (o, e) =>
            {
                if (tempLabels != null && tempLabels.Count > 0)
                {
                    foreach (var lbl in tempLabels)
                    {
                        HeightRequest += lbl.Height;
                    }
                    tempLabels.Clear();
                    ForceLayout();
                }
            };

            // A null or empty list leaves the view with no children and a height of 0.
            if (groups == null || groups.Count == 0)
            {
                return;
            }

            Padding = new Thickness(10, 0);
            VerticalOptions = LayoutOptions.StartAndExpand;
            var rowHeight = 32;
            tempLabels = new List<CustomLabel>();
            foreach (ContactInterestGroup data in groups)
            {
                if (!String.IsNullOrEmpty(data.GroupName))
                {
                    var label = new CustomLabel("GroupLabel", pageId)
                    {
                        Margin = new Thickness(0, 10),
                        Text = data.GroupName
                    };
                    tempLabels.Add(label);
                    Children.Add(label);
                    // Fixed allowance for the heading's margin; its text height is added later in
                    // the SizeChanged handler.
                    HeightRequest += 20;
                }

                if (data.Items != null && data.Items.Count > 0)
                {
                    // The box is sized to exactly one row per item, so 7 items give 224.
                    var interestGroupBox = new CustomStackLayout("InterestsGroupBox", pageId)
                    {
                        Padding = new Thickness(0, 0),
                        HeightRequest = data.Items.Count * rowHeight,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };

                    // On iOS the box gets 5 of padding on each side, so 10 is added to the total
                    // height.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        int iosPad = 5;
                        interestGroupBox.Padding = new Thickness(5, iosPad);
                        HeightRequest += (iosPad * 2);
                    }
                    var i = 0;
                    foreach (ContactPrefItem item in data.Items)
                    {
                        var cb = CreateCheckBox(item, rowHeight);
                        // The inner control is stored because its Code, Checked and Text are what
                        // later calls read and set.
                        checkBoxes.Add(cb.GetCheckBoxControl());
                        interestGroupBox.Children.Add(cb);
                        i++;
                    }
                    Children.Add(interestGroupBox);
                    HeightRequest += interestGroupBox.HeightRequest;
                }
            }
        }

        /// <summary>
        /// A null Checked becomes unchecked. In profile view, any toggle sets the app-wide
        /// Profile_HasChange flag.
        /// </summary>
        private MyCheckBox CreateCheckBox(ContactPrefItem item, double height)
        {
            var cb = new MyCheckBox(item.Name, LayoutOptions.Start, item.Code);
            var cbc = cb.GetCheckBoxControl();
            cbc.TextColor = Color.FromHex("#383838");
            cbc.Checked = item.Checked.HasValue ? item.Checked.Value : false;
            cb.HeightRequest = height;
            if (isProfileView)
            {
                EventHandler<XLabs.EventArgs<bool>> checkedChanged = (sender, e) =>
                {
                    App.Instance.Profile_HasChange = true;
                };
                cbc.CheckedChanged += checkedChanged;
            }

            return cb;
        }

        /// <summary>
        /// The as-cast yields null for anything other than a List&lt;ContactInterestGroup&gt;, and
        /// the grid is then cleared to empty.
        /// </summary>
        public override void BuildContactOptions<T>(IList<T> contactOptions, string pageId = "MyAccountPage")
        {
            var groups = contactOptions as List<ContactInterestGroup>;
            BuildContactOptionsGrid(groups, pageId: pageId);
        }

        /// <summary>
        /// Builds a new item for each checkbox from its current code, checked state and text, with
        /// an empty description.
        /// </summary>
        public override IList<ContactPrefItem> GetContactPrefItems()
        {
            IList<ContactPrefItem> list = new List<ContactPrefItem>();
            foreach (var checkBox in checkBoxes)
            {
                var item = new ContactPrefItem(checkBox.Code, checkBox.Checked, checkBox.Text, "");
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// An option matches a checkbox when the codes are equal ignoring case, or when the
        /// checkbox text equals the option code. A null Checked sets the box to false. The method
        /// returns true if any matched box ends up checked. A later matching option overwrites an
        /// earlier one for the same box.
        /// </summary>
        public override bool PopulateData(IList<Models.Network.Requests.Interest> options)
        {
            bool populated_checked = false;
            foreach (var checkBox in checkBoxes)
            {
                foreach (var option in options)
                {
                    if (checkBox.Code?.ToLower() == option.Code.ToLower() || checkBox.Text.ToLower().Equals(option.Code.ToLower()))
                    {
                        checkBox.Checked = option.Checked.HasValue ? option.Checked.Value : false;
                        if (checkBox.Checked)
                        {
                            populated_checked = true;
                        }
                    }
                }
            }
            return populated_checked;
        }
    }
}
