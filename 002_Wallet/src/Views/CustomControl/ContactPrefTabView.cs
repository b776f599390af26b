/*
 * Shows contact preferences as tabs of groups over a list. BuildContactOptionsGrid stores the
 * groups in the view model, sizes the control and calls BuildLayout, which adds a TopTabView of
 * group names and a ListView of the selected group's items. Tapping a tab swaps the list's
 * ItemsSource and remembers the group name. BuildContactOptionsGrid must run before PopulateData,
 * because myListView is only assigned in BuildLayout.
 */
using System.Collections.Generic;
using System.Linq;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Scenes.MyPreferences;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Wallet.Views.CustomControl
{
    public class ContactPrefTabView : ContactPreferencesView
    {
        ListView myListView;
        string currentGroupName;

        private ContactPrefTableViewModel viewModel = new ContactPrefTableViewModel();

        public ContactPrefTabView(string id, string pageId, SignUpContentResponse signUpContent = null, bool isProfile = false) : base(id, pageId, isProfile)
        {
            if (signUpContent != null)
            {
                // A null ContactConsent gives a null source, so BuildContactOptionsGrid keeps
                // whatever groups the view model already had.
                var source = signUpContent.ContactConsent?.GetContact3rdTypeFromCountryCode(viewModel.getCountryCode());
                BuildContactOptionsGrid(source, pageId);
            }
        }

        private void BuildLayout() {
            // topTapView
            Children.Add(new TopTabView("MyPref_topTapView", PageId, viewModel.GroupNames, (id, text) => {
                // The name is stored so that PopulateData refreshes the list for the tab the user
                // last picked.
                myListView.ItemsSource = viewModel.ItemSourceForListType(id, text);
                currentGroupName = text;
            }));

            // ListView
            myListView = new ListView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
            };

            // The fixed row height is the same value BuildContactOptionsGrid uses to compute
            // HeightRequest.
            myListView.RowHeight = MyPreferenceCell.CellHeight;

            myListView.ItemTemplate = new DataTemplate(() =>
            {
                return new MyPreferenceCell(PageId, () => { }, false);
            });

            // With no groups, currentGroupName becomes null.
            currentGroupName = currentGroupName = viewModel.GroupNames.FirstOrDefault();
            myListView.ItemsSource = viewModel.ItemSourceForListType(0, currentGroupName);

            Children.Add(myListView);
        }

        public void BuildContactOptionsGrid(IList<ContactInterestGroup> groups, string pageId)
        {
            // Clearing first stops a rebuild from stacking a second tab bar and list under the old
            // ones.
            Children.Clear();
            if (groups != null)
            {
                // With null groups the previous groups are kept, so the layout is rebuilt from old
                // data.
                viewModel.groups = groups;
            }

            var padding = 10;
            // Sized for the largest group, so switching tabs never needs a resize. With 3 items in
            // the largest group: 20 + TopTabView.FixedHeight + 3 × MyPreferenceCell.CellHeight.
            HeightRequest = (padding*2) + TopTabView.FixedHeight + viewModel.MaxItemCount() * MyPreferenceCell.CellHeight;
            BuildLayout();
            // The vertical padding of 10 matches the padding*2 already counted in HeightRequest.
            Padding = new Thickness(10, padding);
            VerticalOptions = LayoutOptions.StartAndExpand;
        }

        /// <summary>
        /// A null Checked shows as unchecked. In a profile view, any toggle sets
        /// App.Instance.Profile_HasChange. On iOS the box fills the row width.
        /// </summary>
        private CustomCheckBox CreateCheckBox(ContactPrefItem item, double height)
        {
            var checkBox = new CustomCheckBox
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = Color.FromHex("#383838"),
                FontSize = 12,
                DefaultText = item.Name,
                Code = item.Code,
                Checked = item.Checked ?? false,
                HeightRequest = height,
            };

            if (this.isProfileView)
            {
                checkBox.CheckedChanged += (sender, e) =>
                {
                    App.Instance.Profile_HasChange = true;
                };
            }

            if (Device.RuntimePlatform == Device.iOS)
            {
                checkBox.HorizontalOptions = LayoutOptions.FillAndExpand;
            }

            return checkBox;
        }

        public override void BuildContactOptions<T>(IList<T> contactOptions, string pageId = "MyAccountPage")
        {
            // If contactOptions is not a List<ContactInterestGroup>, the cast yields null and the
            // grid is rebuilt from the existing groups.
            var groups = contactOptions as List<ContactInterestGroup>;
            BuildContactOptionsGrid(groups, pageId);
        }

        /// <summary>
        /// Wraps every item from all groups, not just the visible tab, in a new ContactPrefItem. If
        /// there are no items, the list is empty.
        /// </summary>
        public override IList<ContactPrefItem> GetContactPrefItems()
        {
            IList<ContactPrefItem> interests = new List<ContactPrefItem>();
            var items = viewModel.ItemSourceAll();

            foreach (var interest in items)
            {
                interests.Add(new ContactPrefItem(interest));
            }

            return interests;
        }

        public override bool PopulateData(IList<Interest> options)
        {
            var checkedOptCount = 0;
            // The loop stops at the first checked option, so the count is only ever 0 or 1. A null
            // Checked counts as unchecked.
            foreach (var opt in options)
            {
                if (opt.Checked.GetValueOrDefault())
                {
                    checkedOptCount += 1;
                    break;
                }
            }

            //Rebuild view to refresh data
            myListView.ItemsSource = viewModel.ItemSourceForListType(0, currentGroupName);
            return checkedOptCount > 0;
        }
    }
}
