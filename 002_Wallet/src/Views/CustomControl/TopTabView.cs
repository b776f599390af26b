/*
 * Builds a fixed-height horizontal strip of equal-width tabs, one for each title, with the first
 * one selected. Each tab is an absolute layout holding a centred label and a 2-high underline
 * along its bottom edge. views maps each tab index to its label and underline. A tap restyles
 * every entry as selected or unselected, reapplies the theme to each, and then calls the action
 * with the tapped index and title.
 */
using System;
using System.Collections.Generic;
using Wallet.Helpers;
using Wallet.Utils;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet.Views.CustomControl
{
    class TopTabView : CustomStackLayout
    {
        /// <summary>
        /// The height every instance sets in its constructor.
        /// </summary>
        public static double FixedHeight = 55;
		string pageId;
        /// <summary>
        /// Keys run from 0 to titles.Count - 1 in insertion order, and the tap handler depends on
        /// that when it indexes by its loop counter.
        /// </summary>
        Dictionary<int, Tuple<CustomLabel,CustomBoxView>> views = new Dictionary<int, Tuple<CustomLabel, CustomBoxView>>();
        public TopTabView(string id, string pageId, IList<string> titles, Action<int, string> action) : base(id, pageId)
        {
			this.pageId = pageId;
            HeightRequest = FixedHeight;
            base.Orientation = StackOrientation.Horizontal;
            base.Spacing = 0;
            // An empty title list produces a strip with no tabs.
            for (int i = 0; i < titles.Count; i++)
            {
                AddTab(i == 0, titles[i], i, action);
            }
        }

        CustomLabel CreateTab(string control_id, string title, string runtimeStyleClass)
        {
            return new CustomLabel(control_id, pageId, runtimeStyleClass: runtimeStyleClass)
            {
                Text = title,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.End,
                HorizontalTextAlignment = TextAlignment.Center,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3f)
            };
        }

        void AddTab(bool isSelected, string text, int index, Action<int, string> action)
        {
            string styleClass = isSelected ? "sc_myPrefSegmentSelectedText" : "sc_myPrefSegmentText";
            CustomLabel label = new CustomLabel("TopTabLabel", pageId, runtimeStyleClass: styleClass)
            {
                Text = text,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.End,
                HorizontalTextAlignment = TextAlignment.Center,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3f)
            };

            // Centres the label by proportional position while keeping its natural size.
            AbsoluteLayout.SetLayoutBounds(label, new Rectangle(0.5,0.5,AbsoluteLayout.AutoSize,AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(label,AbsoluteLayoutFlags.PositionProportional);


            var underline = new CustomBoxView("TopTabItem_Underline", PageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End,
                RunTimeStyleClass = isSelected ? "sc_myPrefSegmentSelectedUnderline" : "sc_myPrefSegmentUnderline"
            };
            // The underline sits at the bottom (proportional Y 1) and spans the full width
            // (proportional width 1), with a fixed height of 2.
            AbsoluteLayout.SetLayoutBounds(underline, new Rectangle(0,1,1,2));
            AbsoluteLayout.SetLayoutFlags(underline, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);
            // The theme is reapplied here because the style class is set only in the initializer,
            // after construction.
            ThemeHelper.ApplyTheme(underline);

            views.Add(index,new Tuple<CustomLabel, CustomBoxView>(label,underline));

            var cal = new CustomAbsoluteLayout("TopTabItem", PageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            cal.Children.Add(label);
            cal.Children.Add(underline);

            cal.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    // Every tab is restyled, not just the old and new ones, so exactly one tab
                    // ends up selected.
                    for (int i = 0; i < views.Count; i++)
                    {
                        var selected = i == index;
                        views[i].Item1.RunTimeStyleClass = selected ? "sc_myPrefSegmentSelectedText" : "sc_myPrefSegmentText";
                        views[i].Item2.RunTimeStyleClass = selected ? "sc_myPrefSegmentSelectedUnderline" : "sc_myPrefSegmentUnderline";
                        ThemeHelper.ApplyTheme(views[i].Item1);
                        ThemeHelper.ApplyTheme(views[i].Item2);
                    }
                    // Each tab's closure holds its own index and title, which are passed to the
                    // caller after restyling.
                    action?.Invoke(index, text);
                })
            });

            Children.Add(cal);
        }

    }
}
