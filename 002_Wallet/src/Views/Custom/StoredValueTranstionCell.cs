/*
 * Renders one stored-value transaction as a single grid row, with one label per configured column
 * and the column layout taken from the parent view. Each label first shows its config's caption.
 * When a transaction becomes the binding context, each label is refilled from the field its config
 * key names, and the item is kept for taps. A tap anywhere on the row passes that item to
 * callBack.
 */
using System;

using Xamarin.Forms;
using Wallet.Models;
using Wallet.Scenes.MyAccount;
using Wallet.Helpers;
using System.Collections.Generic;
using System.Globalization;

namespace Wallet.Views.Custom
{
    public class StoredValueTranstionCell: ViewCell
    {
        private string pageId;
        /// <summary>
        /// Entry i pairs with transitionConfigList[i]; the binding handler relies on both lists
        /// keeping the same order and length.
        /// </summary>
        private IList<CustomLabel> labelLists = new List<CustomLabel>();
        private IList<TransitionConfig> transitionConfigList = new List<TransitionConfig>();
        /// <summary>
        /// Set by the owner; while it is null, taps do nothing.
        /// </summary>
        public Action<StoredValueTransition> callBack;
        StoredValueTransition data;

        private Wallet.Scenes.MyAccount.StoredValueAccountView parentView;
        public StoredValueTranstionCell(Wallet.Scenes.MyAccount.StoredValueAccountView parentView, IList<TransitionConfig> transitionConfigList, string pageId)
        {
            this.transitionConfigList = transitionConfigList;
            this.pageId = pageId;
            this.parentView = parentView;

            var layout = new Grid()
            {
                RowDefinitions = {
                    new RowDefinition{ Height = GridLength.Auto },
                },
                ColumnDefinitions = parentView.GetColumnDefinitions(),

				RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
            };

            //for tap gesture on whole cell
            layout.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(HandleTapGesture)
            });

            // Config i's label goes in grid column i of row 0. The caption stays visible for any
            // key that SetLabelValue does not recognize.
            for (int i = 0; i < transitionConfigList.Count; i++)
            {
                var customLabelItem = new CustomLabel("Exp",pageId)
                {
                    Text = transitionConfigList[i].Caption,
                    TextColor = Color.FromHex("#121212"),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 12,
                    Opacity = 0.4,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 1,
                };
                labelLists.Add(customLabelItem);
                layout.Children.Add(customLabelItem, i, 0);
            }

            this.View = layout;
        }

        /// <summary>
        /// Before any binding, data is null, so callBack would receive null.
        /// </summary>
        public void HandleTapGesture()
        {
            if (callBack != null)
            {
                callBack(this.data);
            }
        }

        /// <summary>
        /// An unknown or empty key leaves the label unchanged. Amount is shown with two decimals in
        /// invariant formatting, so 12.5 shows as "12.50". A null Date sets the text to null.
        /// </summary>
        void SetLabelValue(Xamarin.Forms.Label lb, string key, StoredValueTransition item)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            switch (key)
            {
                case "Date":
                    lb.Text = item.Date?.ToString(DateTimeExtension.DefaultDateTimeFormat);
                    break;
                case "Location":
                    lb.Text = item.Location;
                    break;
				case "Action":
					lb.Text = item.Action;
                    break;
                case "Reason":
                    lb.Text = item.Reason;
                    break;
                case "Amount":
                    lb.Text = item.Amount.ToString("0.00", CultureInfo.InvariantCulture);
                    break;

            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext != null)
            {
                // Direct cast: a binding context of any other type throws.
                var item = (StoredValueTransition)BindingContext;
                this.data = item;

                for (int i = 0; i < labelLists.Count; i++)
                {
                    var lb = labelLists[i];
                    var transitionConfig = transitionConfigList[i];
                    SetLabelValue(lb, transitionConfig.Key, item);
                }

            }
        }
    }
}
