/*
 * Renders one row of a points-history list as a ViewCell. The constructor builds a single 30-high
 * grid whose columns come from the parent page and places one label per TransitionConfig, in
 * column order. OnBindingContextChanged treats the binding context as a PointHistory, fills each
 * label from the field named by the matching config's Key, and shades the row by the item's Index.
 * Tapping the row passes the currently bound item to callBack, if one is set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Scenes.MyAccount;
using Wallet.Scenes.MyPoints;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet.Views.Custom
{
    public class PointHistoryCell : ViewCell
    {
        private string pageId = null;

        /// <summary>
        /// If null, taps are ignored. It receives data, which stays null until a binding context
        /// has arrived.
        /// </summary>
        public Action<PointHistory> callBack;
        private PointHistory data;
        private MyPointsPage parentView;
        private Grid grid;
        /// <summary>
        /// One label per config, index-aligned: OnBindingContextChanged pairs labelLists[i] with
        /// transitionConfigList[i].
        /// </summary>
        private IList<CustomLabel> labelLists = new List<CustomLabel>();
        private IList<TransitionConfig> transitionConfigList = new List<TransitionConfig>();

        Color focusBg = Color.White;
        Color unfocusBg = Color.White;
        public PointHistoryCell(MyPointsPage parentView, IList<TransitionConfig> transitionConfigList, string pageId)
        {
            this.transitionConfigList = transitionConfigList;
            this.pageId = pageId;


            this.parentView = parentView;

            // The two row colours are read from the BackgroundColor of layouts built with the ids
            // "Focus" and "UnFocus"; those layouts are not kept.
            focusBg = new CustomAbsoluteLayout("Focus", pageId).BackgroundColor;
            unfocusBg = new CustomAbsoluteLayout("UnFocus", pageId).BackgroundColor;
            grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = 30 }
                },
                ColumnDefinitions = parentView.GetColumnDefinitions(),
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            grid.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(HandleTapGesture)
            });
            // Label i goes into grid column i, so the config order must match the column order
            // parentView returns.
            for (int i = 0; i < transitionConfigList.Count; i++)
            {
                CustomLabel lb = new CustomLabel("Exp",pageId)
                {
                    TextColor = Color.FromHex("#121212"),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize =12,
                    Opacity=0.4,
                    LineBreakMode= LineBreakMode.TailTruncation,
                    MaxLines=1
                };
                labelLists.Add(lb);
                grid.Children.Add(lb, i, 0);
            }

            View = grid;
        }

        public void HandleTapGesture()
        {
            if (callBack != null)
            {
                callBack(data);
            }
        }

        /// <summary>
        /// Only the keys Date, Category, Balance and Description write text. An empty key or any
        /// other key leaves the label unchanged, so if the cell is reused it keeps the previous
        /// row's text.
        /// </summary>
        private void SetLabelValue(Label lb, string key, PointHistory item)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            switch (key)
            {
                case "Date":
                    // A null Date sets the label text to null.
                    lb.Text = item.Date?.ToString(DateTimeExtension.DefaultDateTimeFormat);
                    break;
                case "Category":
                    lb.Text = item.Category;
                    break;
                case "Balance":
                    lb.Text = item.Balance.ToString() ?? "";
                    break;
                case "Description":
                    lb.Text = item.Description;
                    break;

            }
        }

        /// <summary>
        /// A null context leaves the labels and data unchanged. Any other context must be a
        /// PointHistory, or the cast throws InvalidCastException.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (this.BindingContext != null)
            {
                PointHistory data = (PointHistory)this.BindingContext;
                this.data = data;

                for (int i = 0; i < labelLists.Count; i++)
                {
                    CustomLabel lb = labelLists[i];
                    TransitionConfig config = transitionConfigList[i];
                    SetLabelValue(lb, config.Key, data);
                }
                // Even Index values use focusBg and odd ones use unfocusBg, so indexes 0, 1, 2
                // give focus, unfocus, focus.
                if (this.data.Index % 2 == 0)
                {
                    this.grid.BackgroundColor = focusBg;
                }
                else
                {
                    this.grid.BackgroundColor = unfocusBg;
                }
            }

        }
    }
}
