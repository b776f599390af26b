/*
 * Renders one transaction-detail line as a ViewCell: a title label above a one-row grid of value
 * labels, each half of MyTransactionsDetailPage.HeightItem tall. The grid's columns come from the
 * parent page and hold one label per TransactionDetailTableModel, aligned as that model specifies.
 * When a SkuItemResponse is bound, each label shows the string property named by its model's code,
 * read by reflection. The title is built from TableRowGroupFieldNamesFormat by substituting one
 * property of the item.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Wallet.Views.Custom
{
    public class TransactionDetailCell : ViewCell
    {
        CustomLabel lbName;

        private String pageId;
        private MyTransactionsDetailPage parentView;
        private Grid grid;
        /// <summary>
        /// Index-aligned with tableItemLists; label i sits in grid column i.
        /// </summary>
        private IList<CustomLabel> labelLists = new List<CustomLabel>();
        private IList<TransactionDetailTableModel> tableItemLists = new List<TransactionDetailTableModel>();

        Color focusBg = Color.White;
        Color unfocusBg = Color.White;



        /// <summary>
        /// Title template that names a property of the bound item; SetItemNameValue fills it in.
        /// </summary>
        private String TableRowGroupFieldNamesFormat = "";


        public TransactionDetailCell(String _TableRowGroupFieldNamesFormat, MyTransactionsDetailPage parentView, IList<TransactionDetailTableModel> tableItemLists, string pageId)
        {
            this.TableRowGroupFieldNamesFormat = _TableRowGroupFieldNamesFormat;

            this.tableItemLists = tableItemLists;
            this.pageId = pageId;


            this.parentView = parentView;


            // The row is half an item tall; the title label above takes the other half.
            grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = MyTransactionsDetailPage.HeightItem / 2 }
                },
                ColumnDefinitions = parentView.GetColumnDefinitions(),
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            for (int i = 0; i < tableItemLists.Count; i++)
            {
                CustomLabel lb = new CustomLabel("Content", pageId)
                {
                    TextColor = Color.FromHex("#121212"),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = tableItemLists[i].GetHorAligement(),
                    VerticalTextAlignment = TextAlignment.Start,
                    FontSize = 14,
                    Opacity = 0.9,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 1
                };
                labelLists.Add(lb);
                grid.Children.Add(lb, i, 0);
            }

            CustomStackLayout stackCell = new CustomStackLayout()
            {
                Orientation = StackOrientation.Vertical
            };

            lbName = new CustomLabel("Title", pageId)
            {
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.End,
                FontSize = 14,
                MaxLines = 1,
                HeightRequest = MyTransactionsDetailPage.HeightItem / 2
            };
            stackCell.Children.Add(lbName);
            stackCell.Children.Add(grid);


            View = stackCell;
        }
        /// <summary>
        /// Reads the public property whose name equals key. A missing property, a null value or a
        /// non-string value all give an empty label, because of the ?. and the as string cast. An
        /// empty key leaves the label unchanged.
        /// </summary>
        private void SetLabelValue(Label lb, string key, SkuItemResponse item)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            var value = item.GetType().GetProperty(key)?.GetValue(item) as string ?? "";
            lb.Text = value;
        }

        /// <summary>
        /// Takes the first property, in GetProperties order, whose name occurs in the format,
        /// replaces every occurrence of that name with 0, and formats the property's string value
        /// into the result. For the format "{P} item" and a property P holding "Tea", the format
        /// becomes "{0} item" and the title reads "Tea item".
        /// </summary>
        private void SetItemNameValue(SkuItemResponse item)
        {
            if (item == null)
            {
                return;
            }

            String strItemName = "";
            String strKey = "";
            String format = TableRowGroupFieldNamesFormat;

            Type typeObject = item.GetType();
            IEnumerable<PropertyInfo> listFieldName = typeObject.GetProperties();
            foreach (PropertyInfo field in listFieldName)
            {
                // Contains is a substring test, so a property name that appears inside a longer
                // word in the format also matches.
                if (TableRowGroupFieldNamesFormat.Contains(field.Name))
                {
                    strKey = field.Name;
                    format = format.Replace(field.Name, "0");
                    break;
                }
            }
            if (!string.IsNullOrEmpty(strKey ))
            {
                // A non-string or null property value is formatted as an empty string.
                var value = typeObject.GetProperty(strKey)?.GetValue(item) as string ?? "";
                strItemName = string.Format(format , value);
            }
            // When no property name was found, or formatting produced empty text, the title shows
            // the raw format text.
            lbName.Text = (strItemName == "" ? TableRowGroupFieldNamesFormat : strItemName);
        }


        /// <summary>
        /// A null context changes nothing; any other context must be a SkuItemResponse, or the cast
        /// throws.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (this.BindingContext != null)
            {
                SkuItemResponse item = (SkuItemResponse)this.BindingContext;

                for (int i = 0; i < labelLists.Count; i++)
                {
                    CustomLabel lb = labelLists[i];
                    TransactionDetailTableModel config = tableItemLists[i];
                    SetLabelValue(lb, config.GetCode(), item);
                }

                // The title is set after the value labels, from the same item.
                SetItemNameValue(item);
            }

        }
    }
}
