/*
 * Shows a caption above a fixed-height, scrollable list of InterestViewCell rows. The Caption
 * setter splits the text on '-' and rebuilds it as formatted spans, with "*" pieces in red.
 * Setting ItemsSource passes the items to the inner ScrollListView and resizes the box. Selecting
 * any row sets App.Instance.Profile_HasChange. ScrollListView adds a hook that ScrollToTop runs
 * before it returns CanAutoScroll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;
using Plugin.SimpleLogger;
using Wallet.Views.ViewCells;
using Wallet.Models.Network.Requests;
using Wallet.Utils;
using Wallet.Helpers;
using Wallet.Views.Custom;

namespace Wallet.Views.CustomControl
{
    public class MultiSelectBoxView : CustomStackLayout
    {
        ScrollListView listBox;
        /// <summary>
        /// Used both as the list's row height and as the unit for the box height.
        /// </summary>
        int rowHeight = 40;
        public CustomLabel lblCaption;
        CustomStackLayout boxInterest;

        /// <summary>
        /// Null or empty is ignored. For example, "Interests-*" becomes a span "Interests" in the
        /// label colour and a red "*"; the hyphens are dropped.
        /// </summary>
        public string Caption
        {
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    lblCaption.Text = value;

                    FormattedString str = new FormattedString();
                    var texts = value.Split('-');
                    foreach (var text in texts)
                    {
                        var color = lblCaption.TextColor;
                        if (text.Equals("*"))
                        {
                            color = Color.Red;
                        }
                        str.Spans.Add(new Span { Text = text, TextColor = color, FontFamily = lblCaption.FontFamily, FontSize = lblCaption.FontSize });
                    }
                    lblCaption.FormattedText = str;

                }

            }
        }

        public string CaptionControlId
        {
            set
            {
                lblCaption.ControlId = value;
            }
        }

        public IEnumerable ItemsSource
        {
            get
            {
                return listBox.ItemsSource;
            }
            set
            {
                listBox.ItemsSource = value;
                // Replaces the constructor height with 8 rows, 8 × 40 = 320, whatever
                // rowsToBeVisible was.
                boxInterest.HeightRequest = 8 * rowHeight;

            }
        }

        /// <summary>
        /// The default rowsToBeVisible of 4.5 gives an initial height of 4.5 × 40 = 180.
        /// </summary>
        public MultiSelectBoxView(string id = null, string pageId = null, double rowsToBeVisible = 4.5) : base(id, pageId)
        {
            // The caption id is always "InterestLabel", whatever id is passed in.
            lblCaption = new CustomLabel("InterestLabel", pageId)
            {
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0, 10),
                Opacity = .8,
                FontSize = 14,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.0)
            };

            var cell = new DataTemplate(() => new InterestViewCell());


            listBox = new ScrollListView(ListViewCachingStrategy.RecycleElement)
            {
                ItemTemplate = cell,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                SeparatorVisibility = SeparatorVisibility.None,
                RowHeight = rowHeight,
                BackgroundColor = Color.White
            };

            if (!App.Instance.appConfig.ThemeName.Equals("dalviLix"))
                listBox.BackgroundColor = Color.FromHex("#ffffff");
            else
                listBox.BackgroundColor = Color.FromHex("#FFFBF5");
            boxInterest = new CustomStackLayout("InterestsBox", pageId)
            {
                Padding = new Thickness(0, 0),
                HeightRequest = rowsToBeVisible * rowHeight,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                { listBox }
            };

            HorizontalOptions = LayoutOptions.Fill;
            Spacing = 0;
            Margin = new Thickness(0, 0, 0, 0);
            Children.Add(lblCaption);
            Children.Add(boxInterest);
            // Any selection marks the profile as changed, without checking which row was chosen.
            listBox.ItemSelected += (sender, e) =>
            {
                App.Instance.Profile_HasChange = true;
            };
            // This check runs only once, so a caption set later through Caption does not make the
            // hidden label visible.
            if (string.IsNullOrEmpty(lblCaption.Text))
                lblCaption.IsVisible = false;

        }
        /// <summary>
        /// ItemsSource must be a List&lt;Interest&gt;, because "as" gives null for any other type
        /// and foreach then throws. Returns true when no item is checked, including when the list
        /// is empty.
        /// </summary>
        public bool IsUnCheckAll()
        {
            foreach(var interest in (listBox.ItemsSource as List<Interest>))
            {
                if(interest.Checked == true)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class ScrollListView : ListView
    {
        public bool CanAutoScroll = false;
        public Action ScrollToRequestedEvent;
        public bool IsScroll;
      
        public ScrollListView() : base()
        {

        }
        public ScrollListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {

        }

        /// <summary>
        /// Runs ScrollToRequestedEvent if one is set, then returns CanAutoScroll, which is false
        /// unless changed.
        /// </summary>
        public bool ScrollToTop()
        {
            if(ScrollToRequestedEvent != null)
            {
                ScrollToRequestedEvent();
            }
            return CanAutoScroll;
        }
    }
}
