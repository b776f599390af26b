/*
 * Renders one transaction as a list cell with up to two rows, each holding a left and a right
 * single-line label. The constructor reads formats, minimum widths, colours and flags from
 * throwaway CustomLabel and CustomAbsoluteLayout instances built with config ids, then assembles
 * the layout once. On each binding, OnBindingContextChanged picks the row background by index
 * parity and hides all four labels. SetLabelValue then fills each template's placeholders and
 * shows the label it completes. A tap opens a detail page for the last bound item when a config
 * flag allows it.
 */
using System;
using Wallet.Utils;
using Xamarin.Forms;

namespace Wallet.Views.Custom
{
    public class TransactionItemCell : ViewCell
    {
        CustomLabel lbLeft_L1;
        CustomLabel lbRight_L1;
        CustomLabel lbLeft_L2;
        CustomLabel lbRight_L2;
        /// <summary>
        /// Templates for the four labels, read from config. They may contain tokens such as {date},
        /// {point} or {amount} that SetLabelValue substitutes; a null or empty template leaves its
        /// label hidden.
        /// </summary>
        string mTransactionItemLeftContentL1Format;
        string mTransactionItemLeftContentL2Format;
        string mTransactionItemRightContentL1Format;
        string mTransactionItemRightContentL2Format = "";
        string mTransactionDateFormat = "";
        string mTransactionAmountFormat = "N0";
        /// <summary>
        /// Wrapper for the converted point value: its {point} token is replaced by the number, then
        /// the whole result replaces {point} in a label template.
        /// </summary>
        string mTransactionPointDataFormat;
        /// <summary>
        /// Wrapper around the formatted date; it defaults to the bare {date} token so the formatted
        /// date stands alone.
        /// </summary>
        string mTransactionDateDataFormat;
        /// <summary>
        /// Configured minimum label widths, where 0 means none is applied.
        /// </summary>
        int mTransactionItemLeftContentLine1MinWidth;
        int mTransactionItemLeftContentLine2MinWidth;
        int mTransactionItemRightContentLine1MinWidth;
        int mTransactionItemRightContentLine2MinWidth;
        bool isDateCapital;
        private string pageId;
        //----------------------------------------------
        Color focusBg = Color.White;
        /// <summary>
        /// Backgrounds for even- and odd-indexed items, read from config and alternated per row on
        /// binding.
        /// </summary>
        Color unfocusBg = Color.White;
        CustomAbsoluteLayout mainContent;
        CustomBoxView lineView;
        /// <summary>
        /// Last bound item, passed to the detail page on tap.
        /// </summary>
        MemberTransactionResponse data;

        /// <summary>
        /// isTwoLines decides whether the second row is shown at all. isOldVersion adds a bottom
        /// margin of 10 and a left padding of 5. Every cell instance builds many throwaway controls
        /// only to read configured values.
        /// </summary>
        public TransactionItemCell(bool isTwoLines, string pageId, bool isOldVersion)
        {
            this.pageId = pageId;

            //Read transaction config from web config------------
            focusBg = (new CustomAbsoluteLayout("Focus", pageId)).BackgroundColor;
            // Only BackgroundColor is kept from the Focus and UnFocus layouts; their constructor
            // helpers supply it.
            unfocusBg = (new CustomAbsoluteLayout("UnFocus", pageId)).BackgroundColor;
            mTransactionItemLeftContentL1Format = new CustomLabel("TransactionItemLeftContentLine1Format", pageId).Text;
            mTransactionItemLeftContentL2Format = new CustomLabel("TransactionItemLeftContentLine2Format", pageId).Text;
            mTransactionItemRightContentL1Format = new CustomLabel("TransactionItemRightContentL1Format", pageId).Text;
            mTransactionItemRightContentL2Format = new CustomLabel("TransactionItemRightContentL2Format", pageId).Text;
            mTransactionItemLeftContentLine1MinWidth = GetMinimumWidth("TransactionItemLeftContentLine1MinWidth");
            mTransactionItemLeftContentLine2MinWidth = GetMinimumWidth("TransactionItemLeftContentLine2MinWidth");
            mTransactionItemRightContentLine1MinWidth = GetMinimumWidth("TransactionItemRightContentLine1MinWidth");
            mTransactionItemRightContentLine2MinWidth = GetMinimumWidth("TransactionItemRightContentLine2MinWidth");
            // This label's configured visibility serves as the flag for upper-casing dates.
            isDateCapital = new CustomLabel("TransactionDateIsCapital", pageId).IsVisible;
            mTransactionPointDataFormat = new CustomLabel("TransactionPointDataFormat", pageId).Text;
            // No fallback follows this read, so the field's N0 initial value is replaced by
            // whatever the config holds, even null.
            mTransactionAmountFormat = new CustomLabel("TransactionAmountFormat", pageId).Text;
            mTransactionDateDataFormat = new CustomLabel("TransactionDateDataFormat", pageId).Text;
            if (string.IsNullOrEmpty(mTransactionDateDataFormat))
            {
                mTransactionDateDataFormat = "{date}";
            }
            mTransactionDateFormat = new CustomLabel("TransactionDateFormat", pageId).Text;

            if (string.IsNullOrEmpty(mTransactionDateFormat))
            {
                // Fallback .NET pattern: day/month/year, 24-hour time, then the AM/PM designator,
                // whose case SetLabelValue later sets.
                mTransactionDateFormat = "dd/MM/yyyy HH:mm tt";
            }

            //---------------------------------------------------
            mainContent = new CustomAbsoluteLayout("TransactionItemCell", pageId);

            // Example: with isOldVersion true the content gets Margin (0,0,0,10) and Padding
            // (5,0,0,0); with false both stay zero.
            mainContent.Margin = new Thickness(0, 0, 0, isOldVersion ? 10 : 0);
            mainContent.Padding = new Thickness(isOldVersion ? 5 : 0, 0, 0, 0);

            lineView = new CustomBoxView("sc_LineBg", pageId)
            {
                HeightRequest = 1
            };

            //Line1
            var lineOne = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Both first-row labels share one config id, so they get the same styling. Their
            // placeholder text never shows: they start hidden, and only SetLabelValue reveals
            // them, after setting real text.
            lbLeft_L1 = new CustomLabel("TransactionItemCell_Line1", pageId)
            {
                Text = "Left Line 1",
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1),
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
            };
            lineOne.Children.Add(lbLeft_L1);

            lbRight_L1 = new CustomLabel("TransactionItemCell_Line1", pageId)
            {
                Text = "Right Line 1",
                HorizontalTextAlignment = TextAlignment.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1),
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation

            };
            lineOne.Children.Add(lbRight_L1);

            //Line2
            var lineTwo = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = isTwoLines
            };

            // Second-row labels are still filled on binding when isTwoLines hid their row, but
            // they stay out of view.
            lbLeft_L2 = new CustomLabel("TransactionItemCell_Line2", pageId)
            {
                Text = "Left Line 2",
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            lineTwo.Children.Add(lbLeft_L2);

            lbRight_L2 = new CustomLabel("TransactionItemCell_Line2", pageId)
            {
                Text = "Right Line 2",
                HorizontalTextAlignment = TextAlignment.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            lineTwo.Children.Add(lbRight_L2);


            //Apply minimum width for labels
            Apply_MinimumWidth(lbLeft_L1, mTransactionItemLeftContentLine1MinWidth);
            Apply_MinimumWidth(lbLeft_L2, mTransactionItemLeftContentLine2MinWidth);

            Apply_MinimumWidth(lbRight_L1, mTransactionItemRightContentLine1MinWidth);
            Apply_MinimumWidth(lbRight_L2, mTransactionItemRightContentLine2MinWidth);

            //Main
            mainContent.Children.Add(new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    lineOne,
                    lineTwo
                },
                BackgroundColor = Color.Transparent
            },
            new Rectangle(0, 0, 1, 1),
            AbsoluteLayoutFlags.All);

            // The content stack above fills the whole cell through fully proportional bounds. This
            // separator has proportional X, Y and width, so it sits at the bottom (Y 1), spans the
            // full width and keeps an absolute height of 1.
            mainContent.Children.Add(lineView,
            new Rectangle(0, 1, 1, 1),
            AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional
            );

            View = mainContent;
            View.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(HandleTapGesture)
            });
        }

        /// <summary>
        /// The whole check runs through TapManager's AllowOneShortDuration.
        /// </summary>
        public void HandleTapGesture()
        {
            TapManager.GetInstance().AllowOneShortDuration(() =>
            {
                // The flag is read with the fixed page id MyTransactionsPage, not the cell's own
                // pageId.
                if (new CustomLabel("TransactionItemDetailsPageClicking", "MyTransactionsPage").IsVisible)
                {
                    // Navigation is queued on the UI thread and awaited inside the async lambda.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        MyTransactionsDetailPage navPage = new MyTransactionsDetailPage(data);
                        await App.Instance.PushPageAsync(navPage);
                    });
                }
            });
        }

        /// <summary>
        /// A value of 0 means no configured width, so the label's existing MinimumWidthRequest is
        /// kept.
        /// </summary>
        void Apply_MinimumWidth(CustomLabel lb, int value)
        {
            if (value != 0)
            {
                lb.MinimumWidthRequest = value;
            }
        }

        /// <summary>
        /// Parses a configured integer from a label's Text. For example, "120" gives 120, while
        /// empty text or a non-number such as "12px" yields 0 via the catch.
        /// </summary>
        int GetMinimumWidth(string key)
        {
            var noToConvert = new CustomLabel(key, pageId).Text;
            if (string.IsNullOrEmpty(noToConvert))
            {
                return 0;
            }

            try
            {
                return int.Parse(noToConvert);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Each loop pass finds the first token type present, in the order date, point, location,
        /// receiptno, amount, currency, paymentmode, description. It replaces every occurrence of
        /// that token, and the loop ends on a pass that finds none. An empty or null template
        /// returns early, leaving the label hidden.
        /// </summary>
        void SetLabelValue(Label lb, string key, MemberTransactionResponse itemValue)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            while (true)
            {
                if (key.Contains("{date}"))
                {
                    var dateValue = mTransactionDateDataFormat;

                    // If the date wrapper has no {date} token, the wrapper itself is inserted as
                    // literal text instead of a formatted date.
                    if (dateValue.Contains("{date}"))
                    {
                        dateValue = mTransactionDateFormat;
                        // Formatting with the en-US culture keeps month and AM/PM names
                        // independent of the device locale.
                        dateValue = itemValue.Date.ToString(dateValue, new System.Globalization.CultureInfo("en-US")).ToLower();
                        // The net result is all upper case when the flag is set and all lower case
                        // otherwise, so the designator reads PM or pm.
                        if (isDateCapital)
                        {
                            dateValue = dateValue.ToUpper();
                        }
                        else
                        {
                            dateValue = dateValue.ToLower();
                        }

                        // Example: the wrapper "on {date}" yields "on " followed by the formatted
                        // date.
                        dateValue = mTransactionDateDataFormat.Replace("{date}", dateValue);
                    }

                    key = key.Replace("{date}", dateValue);
                }
                else if (key.Contains("{point}"))
                {
                    // A null point data format throws here. OnBindingContextChanged catches it,
                    // and the labels not yet set stay hidden.
                    var point = mTransactionPointDataFormat.Replace("{point}", CommonUtils.ConvertNumber((double)itemValue.Point) ?? "");
                    // Example: point format "{point} pts" and template "Earned {point}" give
                    // "Earned " plus the converted number plus " pts".
                    key = key.Replace("{point}", point);
                }
                else if (key.Contains("{location}"))
                {
                    // A null Location makes Replace remove the token, leaving the rest of the
                    // template.
                    key = key.Replace("{location}", itemValue.Location);
                }
                else if (key.Contains("{receiptno}"))
                {
                    key = key.Replace("{receiptno}", itemValue.ReceiptNo);
                }
                else if (key.Contains("{amount}"))
                {
                    // The amount is converted with the configured amount format, and a null result
                    // becomes empty text.
                    key = key.Replace("{amount}", CommonUtils.ConvertNumberInTransaction((double)itemValue.Amount, mTransactionAmountFormat) ?? "");
                }
                else if (key.Contains("{currency}"))
                {
                    key = key.Replace("{currency}", itemValue.Currency);
                }
                else if (key.Contains("{paymentmode}"))
                {
                    key = key.Replace("{paymentmode}", itemValue.PaymentMode);
                }
                else if (key.Contains("{description}"))
                {
                    key = key.Replace("{description}", itemValue.Description);
                }
                else break;
            }

            // Reached only after every token is replaced without error, so a label is shown only
            // with finished text.
            lb.Text = key;
            lb.IsVisible = true;
        }

        /// <summary>
        /// Runs on each rebind as the list reuses cells. A null context leaves the previous content
        /// in place.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            //Dont remove, we need
            base.OnBindingContextChanged();
            if (BindingContext != null)
            {
                try
                {
                    // A context of another type throws here and is swallowed by the empty catch,
                    // so nothing below runs.
                    var itemValue = (MemberTransactionResponse)BindingContext;
                    // Stored for the tap handler. The row colour then alternates by Index: Index 4
                    // gets focusBg and Index 3 gets unfocusBg, and a negative odd index (remainder
                    // -1) also gets unfocusBg.
                    data = itemValue;

                    //focus and unfocus---------------------
                    if ((itemValue.Index) % 2 == 0)
                        mainContent.BackgroundColor = focusBg;
                    else
                        mainContent.BackgroundColor = unfocusBg;
                    //---------------------                                     

                    // Hidden first: SetLabelValue shows each label it fills, so none keeps an
                    // earlier item's text.
                    lbLeft_L1.IsVisible = false;
                    lbRight_L1.IsVisible = false;
                    lbLeft_L2.IsVisible = false;
                    lbRight_L2.IsVisible = false;
                    // Right labels are filled before left ones, so a failing right template also
                    // keeps both left labels hidden.
                    SetLabelValue(lbRight_L1, mTransactionItemRightContentL1Format, itemValue);
                    SetLabelValue(lbRight_L2, mTransactionItemRightContentL2Format, itemValue);
                    SetLabelValue(lbLeft_L1, mTransactionItemLeftContentL1Format, itemValue);
                    SetLabelValue(lbLeft_L2, mTransactionItemLeftContentL2Format, itemValue);
                }
                catch (Exception)
                {
                    
                }
            }
        }
    }
}
