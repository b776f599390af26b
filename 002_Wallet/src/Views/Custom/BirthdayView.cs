/*
 * Builds a birth-date input from two side-by-side dropdowns, month on the left and year on the
 * right, each shown as a tappable label with an arrow above a separator line. The constructor
 * creates each picker with a change callback. That callback copies the picker's BirthDayText into
 * its label, clears any error shown on errorLayout for that label, and flags the profile as
 * changed. Tapping a label or its arrow focuses the matching picker on the main thread, but only
 * while IsTapped is true and the label is enabled. Month entries come from a fixed twelve-key
 * table and year entries from the caller's data. SetDateOfBirth moves both pickers to a given date
 * after construction, and the app config's style and theme settings adjust padding, borders and
 * backgrounds at the end of the constructor.
 */
using System;
using System.Collections.Generic;
using Wallet.Helpers;
using Wallet.Utils;
using Wallet.Views.CustomControl;
using Wallet.Views.CustomLayout;
using Xamarin.Forms;

namespace Wallet.Views.Custom
{
    public class BirthdayView : CustomStackLayout
    {
        /// <summary>
        /// The tap and change handlers read these properties each time they run, so assigning a
        /// different picker or label after construction also changes what those handlers act on.
        /// </summary>
        public CustomMobileCodePicker MonthPicker { get; set; }
        public CustomLabel MonthLabel { get; set; }
        /// <summary>
        /// Each stack holds its row (label plus arrow) above a one-unit separator; the two stacks
        /// fill the grid's two columns.
        /// </summary>
        public StackLayout MonthStack { get; private set; }
        public CustomMobileCodePicker YearPicker { get; set; }
        public CustomLabel YearLabel { get; set; }
        public StackLayout YearStack { get; private set; }

        /// <summary>
        /// Wraps the two-column grid and is the last child added to this view; controlYPos reports
        /// its Y.
        /// </summary>
        private CustomStackLayout controlLayout;
        /// <summary>
        /// Maps month short names to a two-item list whose second item is the two-digit month
        /// number; it is handed to the month picker.
        /// </summary>
        private Dictionary<string, IList<string>> monthLists;
        /// <summary>
        /// Holds the caller's year data; SetDateOfBirth searches its keys for the year as text.
        /// </summary>
        private Dictionary<string, IList<string>> yearLists;

        /// <summary>
        /// Returns the inner control row's Y within this view, or 0 if controlLayout is null.
        /// </summary>
        public double controlYPos
        {
            get
            {
                return this.controlLayout?.Y ?? 0;
            }
        }            

        /// <summary>
        /// Selects the picker entries that match the given date and, when taps are disabled, shows
        /// both labels in grey.
        /// </summary>
        public void SetDateOfBirth(DateTime time)
        {
            int tempMonth = time.Month;
            int tempYear = time.Year;

            // The month index is the month minus one, so March (3) selects index 2, the position
            // of "Mar" among the keys added in the constructor.
            MonthPicker.SelectedIndex = tempMonth - 1;
            int selectIndex = 0;
            // Counts keys in enumeration order until one equals the year as text. For keys "2001",
            // "2000" and the year 2000 the index is 1. If no key matches, the index ends equal to
            // the number of keys. The loop needs yearLists to be non-null.
            foreach (var item in yearLists)
            {
                if(item.Key.Equals(tempYear + ""))
                { 
                    break;
                }
                selectIndex += 1;
            }
            YearPicker.SelectedIndex = selectIndex;
            // Grey text marks the date as read-only only when IsTapped is false; otherwise the
            // label colours are left as they are.
            if (!IsTapped)
            {
                MonthLabel.TextColor = Color.FromHex("#b5b5b5");
                YearLabel.TextColor = Color.FromHex("#b5b5b5");
            }
        }
        /// <summary>
        /// Set to true in the constructor. When false, tapping a label or arrow does nothing and
        /// SetDateOfBirth greys the labels.
        /// </summary>
        public bool IsTapped { get; set; }

        ///<summary>
        /// ErrorView(customLayout) should be provided for removing error (function call: HideErrorWithChange)
        /// If not, there is no way to remove error when data is changed correctly
        ///</summary>
        public BirthdayView(
            string id = null,
            string monthCaption = null,
            string yearCaption = null,
            CustomErrorLayout errorLayout = null,
            Dictionary<string, IList<string>> data = null,
            bool showCaption = false,
            string pageId = null,
            string defaultKey = ""
        ) : base(id, pageId)
        {

            // Taps are enabled by default; callers turn them off by setting IsTapped.
            IsTapped = true;
            // data may be null here, but SetDateOfBirth enumerates it and then needs it non-null.
            yearLists = data;
            this.monthLists = new Dictionary<string, IList<string>>();
            // Twelve keys are added in calendar order, so a month number minus one is its key's
            // position.
            monthLists.Add("Jan", new List<string> {
				"", "01"
			});
            monthLists.Add("Feb", new List<string> {
				"", "02"
			});
            monthLists.Add("Mar", new List<string> {
				"", "03"
			});
            monthLists.Add("Apr", new List<string> {
				"", "04"
			});
            monthLists.Add("May", new List<string> {
				"", "05"
			});
            monthLists.Add("Jun", new List<string> {
				"", "06"
			});
            monthLists.Add("Jul", new List<string> {
				"", "07"
			});
            monthLists.Add("Aug", new List<string> {
				"", "08"
			});
            monthLists.Add("Sep", new List<string> {
				"", "09"
			});
            monthLists.Add("Oct", new List<string> {
				"", "10"
			});
            monthLists.Add("Nov", new List<string> {
				"", "11"
			});
            monthLists.Add("Dec", new List<string> {
				"", "12"
			});

            // An index of -1 means nothing is selected and empties the label; any other index
            // shows the picker's BirthDayText. Then any error errorLayout shows for the label is
            // cleared, if errorLayout was given, and the app-wide profile change flag is set.
            Action<object> onMonthChanged = (sender) =>
            {
                if (MonthPicker.SelectedIndex == -1)
                {
                    MonthLabel.Text = "";
                }
                else
                {
                    MonthLabel.Text = MonthPicker.BirthDayText;
                }

                errorLayout?.HideErrorWithChange(MonthLabel);
                App.Instance.Profile_HasChange = true;
            };
            // monthCaption is passed for both caption arguments, and defaultKey is passed through
            // to the picker.
            MonthPicker = new CustomMobileCodePicker(onMonthChanged, monthCaption, monthCaption, monthLists, defaultKey);

            // The checks run inside the main-thread callback, so the IsTapped and IsEnabled values
            // that count are the ones in force when it executes, not at the moment of the tap.
            EventHandler onMonthLabelTapHandler = (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (!IsTapped)
                    {
                        return;
                    }
                    if (MonthLabel.IsEnabled == false)
                    {
                        return;
                    }

                    MonthPicker.Focus();
                });
            };
            String defaultKey1 = MonthPicker.Value;
            // The "+" text built from the picker's Value is only a starting value; the branch
            // right after replaces it with either empty text or BirthDayText.
            MonthLabel = new CustomLabel($"{id}_label", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 5, 0),
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = "+" + defaultKey1,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black
            };

            // Applies the change callback's rule once, for the picker's initial selection.
            if (MonthPicker.SelectedIndex == -1)
            {
                MonthLabel.Text = "";
            }
            else
            {
                MonthLabel.Text = this.MonthPicker.BirthDayText;
            }

            // The same recognizer is later added to the month arrow image, so tapping either one
            // runs the same handler.
            TapGestureRecognizer tapGestureRecognizer1 = new TapGestureRecognizer();
            tapGestureRecognizer1.Tapped += onMonthLabelTapHandler;
            MonthLabel.GestureRecognizers.Add(tapGestureRecognizer1);

            // Mirrors the month callback for the year picker, clearing the error tied to
            // YearLabel.
            Action<object> onYearphanged = (sender) =>
            {
                if (YearPicker.SelectedIndex == -1)
                {
                    YearLabel.Text = "";
                }
                else
                {
                    YearLabel.Text = YearPicker.BirthDayText;
                }

                errorLayout?.HideErrorWithChange(YearLabel);
                App.Instance.Profile_HasChange = true;
            };
            // The year picker lists the caller's data, with yearCaption for both caption
            // arguments.
            YearPicker = new CustomMobileCodePicker(onYearphanged, yearCaption, yearCaption, data, defaultKey);

            // Works the same way as the month tap handler, but checks YearLabel and focuses
            // YearPicker.
            EventHandler onYearLabelTapHandler = (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (!IsTapped)
                    {
                        return;
                    }
                    if (YearLabel.IsEnabled == false)
                    {
                        return;
                    }

                    YearPicker.Focus();
                });

            };
            String defaultKey2 = YearPicker.Value;
            // Built like the month label; its initial "+" text is likewise replaced just below.
            YearLabel = new CustomLabel($"{id}_label", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 5, 0),
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = "+" + defaultKey2,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black
            };

            if (YearPicker.SelectedIndex == -1)
            {
                YearLabel.Text = "";
            }
            else
            {
                YearLabel.Text = this.YearPicker.BirthDayText;
            }

            // This recognizer is shared with the year arrow image.
            TapGestureRecognizer tapGestureRecognizer2 = new TapGestureRecognizer();
            tapGestureRecognizer2.Tapped += onYearLabelTapHandler;
            YearLabel.GestureRecognizers.Add(tapGestureRecognizer2);

            this.ControlId = id;
            this.PageId = pageId;
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.Spacing = 0;

            // isTriples is true only for two specific package names, and it only changes the
            // caption font size from 11 to 13.
            bool isTriples = false;
            var packageName = Hardware.GetPackageName();
            if (packageName.Equals("com.velridex.zendevan.uat") || packageName.Equals("com.velridex.zendevan"))
            {
                isTriples = true;
            } 
            // captionLabel is created even when showCaption is false, because both separators take
            // their colour from its TextColor.
            CustomLabel captionLabel = new CustomLabel($"{id}_caption", pageId)
            {
                VerticalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Fill,
                Text = monthCaption,
                Margin = new Thickness(0, 0, 0, 5),
                Opacity = 0.8,
                FontSize = isTriples ? 13 : 11,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1),
            };
            // The caption row is added before controlLayout, so it sits above the pickers.
            // monthCaption is split on '-'. For "Date of birth-*" the row shows "Date of birth"
            // followed by a red "*". monthCaption must be non-null when showCaption is true, since
            // Split is called on it.
            if (showCaption == true)
            {
                StackLayout st = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };
                this.Children.Add(st);

                var arr = monthCaption.Split('-');

                foreach (String str in arr)
                {
                    if (str.Equals("*"))
                    {
                        CustomLabel captionLabelStar = new CustomLabel($"{id}_caption", pageId)
                        {
                            VerticalTextAlignment = TextAlignment.End,
                            VerticalOptions = LayoutOptions.Fill,
                            Margin = new Thickness(0, 0, 0, 5),
                            Opacity = 0.8,
                            FontSize = 11,
                            TextColor = Color.Red,
                            Text = "*"
                        };
                        st.Children.Add(captionLabelStar);
                    }
                    else 
                    {
                        // Every non-star piece reuses the single captionLabel instance and assigns
                        // its text.
                        captionLabel.Text = str;
                        st.Children.Add(captionLabel);
                    }
                }
            }

            // The arrow uses the month tap recognizer, so tapping the arrow opens the month picker
            // just as tapping the label does.
            var arrowImage1 = new CustomImage
            {
                WidthRequest = 28,
                HeightRequest = 28,
                Margin = new Thickness(0, 0, 10, 0),
            };
            arrowImage1.Source = ThemeHelper.ImageResourceForImageName("arrow_dropdown_blue.png");
            arrowImage1.GestureRecognizers.Add(tapGestureRecognizer1);

            // The label fills the row's width with the arrow to its right; the white background
            // may be changed by the theme check at the end.
            CustomStackLayout monthLayout = new CustomStackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };
            monthLayout.Children.Add(MonthLabel);
            monthLayout.Children.Add(arrowImage1);

            // The separator takes its colour from captionLabel's text colour.
            var Seperator1 = new BoxView()
            {
                Color = captionLabel.TextColor,
                HeightRequest = 1
            };

            // Stacks the month row directly on its separator with no spacing.
            MonthStack = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            MonthStack.Children.Add(monthLayout);
            MonthStack.Children.Add(Seperator1); //Sperator



            var arrowImage2 = new CustomImage
            {
                WidthRequest = 28,
                HeightRequest = 28,
                Margin = new Thickness(0, 0, 10, 0),
            };
            arrowImage2.Source = ThemeHelper.ImageResourceForImageName("arrow_dropdown_blue.png");
            arrowImage2.GestureRecognizers.Add(tapGestureRecognizer2);

            CustomStackLayout yearLayout = new CustomStackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
            };
            yearLayout.Children.Add(YearLabel);
            yearLayout.Children.Add(arrowImage2);

            var Seperator2 = new BoxView()
            {
                Color = captionLabel.TextColor,
                HeightRequest = 1
            };

            YearStack = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,

            };
            YearStack.Children.Add(yearLayout);
            YearStack.Children.Add(Seperator2); //Sperator

            // For one named theme, both labels get 5 units of horizontal padding.
            if (App.Instance.appConfig.ThemeName.Equals("ALTEMEX"))
            {
                this.MonthLabel.Padding = new Thickness(5, 0);
                this.YearLabel.Padding = new Thickness(5, 0);
            }
            // Two equal star columns with 5 units between them put the month in column 0 and the
            // year in column 1, in a 45-high row.
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 5,
                HeightRequest = 45,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            grid.Children.Add(MonthStack, 0, 0);
            grid.Children.Add(YearStack, 1, 0);

            // controlLayout receives this view's id and pageId.
            this.controlLayout = new CustomStackLayout(id, pageId)
            {
                Orientation = StackOrientation.Horizontal,
            };
            this.controlLayout.Children.Add(grid);
            this.Children.Add(controlLayout);

            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.Margin = new Thickness(0, 0, 0, 0);
            this.Spacing = 0;
            // Classical style hides the separators and instead draws a 1-wide light grey border
            // around each row. It also fixes each stack's height at 40 and pads the labels 5 units
            // horizontally. Its white stack backgrounds are overwritten by the theme check that
            // follows.
            if (App.Instance.appConfig.ClassicalStyle == true)
            {
                Seperator1.IsVisible = false;
                Seperator2.IsVisible = false;
                MonthStack.BackgroundColor = Color.White;
                YearStack.BackgroundColor = Color.White;
                MonthStack.HeightRequest = 40;
                YearStack.HeightRequest = 40;
                monthLayout.Effects.Add(new BorderColorEffect()
                {
                    Color = Color.FromHex("#dbdbdb"),
                    BorderWidth = 1
                });
                yearLayout.Effects.Add(new BorderColorEffect()
                {
                    Color = Color.FromHex("#dbdbdb"),
                    BorderWidth = 1
                });

                this.MonthLabel.Padding = new Thickness(5, 0);
                this.YearLabel.Padding = new Thickness(5, 0);
            }
            // This check runs last, so its colours win over any backgrounds set earlier: one named
            // theme tints both stacks and both rows, and every other theme makes them white.
            if (App.Instance.appConfig.ThemeName.Equals("dalviLix"))
            {
                this.MonthStack.BackgroundColor = Color.FromHex("#FFFBF5");
                this.YearStack.BackgroundColor = Color.FromHex("#FFFBF5");
                monthLayout.BackgroundColor = Color.FromHex("#FFFBF5");
                yearLayout.BackgroundColor = Color.FromHex("#FFFBF5");
            }
            else
            {
                this.MonthStack.BackgroundColor = Color.White;
                this.YearStack.BackgroundColor = Color.White;
                monthLayout.BackgroundColor = Color.White;
                yearLayout.BackgroundColor = Color.White;
            }
        }
    }

}
