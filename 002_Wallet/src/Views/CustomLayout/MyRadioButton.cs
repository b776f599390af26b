/*
 * A radio group built from plain buttons: MyRadioButtonGroup creates one MyRadioButton for each
 * string in DataList and keeps the selected position in Index, where -1 means nothing is selected.
 * A tap on a button's ring, its row or its label calls OnChecked, which checks the button and
 * invokes BtnAction. The group's action then unchecks the previous selection and records the new
 * index. Setting Checked directly changes only the drawing and leaves the group's Index as it was.
 */
using System;
using Wallet.Views.Custom;
using Xamarin.Forms;


using System.Collections.Generic;

namespace Wallet.Views.CustomLayout
{
    public class MyRadioButtonGroup : Grid
    {

     
        /// <summary>
        /// Must be assigned before BuildUI; if the list is null, BuildUI throws
        /// NullReferenceException.
        /// </summary>
        public List<string> DataList { get; set; }
        List<MyRadioButton> BtnList { get; set; } = new List<MyRadioButton>();

        /// <summary>
        /// -1 until the user picks a button; after that it is the position in BtnList of the
        /// checked button.
        /// </summary>
        public int Index { get; set; } = -1;

        public MyRadioButtonGroup()
        {
            this.Padding = new Thickness(12, 0);
            this.Margin = new Thickness(0, 1);
            this.HeightRequest = 45;

            this.RowSpacing = 5;
            this.ColumnSpacing = 15;
            this.BackgroundColor = Color.White;

            this.ColumnDefinitions.Add(new ColumnDefinition());
            this.ColumnDefinitions.Add(new ColumnDefinition());

        }

        public void ResetUnChecked()
        {
            // Guards against the initial -1; after a selection, Index always points at a button in
            // BtnList.
            if (Index >= 0)
                BtnList[Index].Checked = false;
        }

        
        /// <summary>
        /// Each item goes in column _id of row 0, so the first two items fill the two defined
        /// columns. Calling this again adds a second set of buttons to both Children and BtnList.
        /// </summary>
        public void BuildUI()
        {
            if (DataList.Count > 0)
            {

                int _id = 0;
                foreach (var item in DataList)
                {

                    var _button = new MyRadioButton()
                    {
                        CheckedColor = Color.Black,
                        UncheckedColor = Color.Black,
                        Text = item,
                        Index = _id
                    };

                    _button.BuildUI();
                    // The old selection is cleared before Index moves; otherwise the button just
                    // checked would be the one reset. For example, with item 0 selected, tapping
                    // item 1 unchecks BtnList[0] and then sets Index to 1.
                    _button.BtnAction += () =>
                    {
                        this.ResetUnChecked();
                        this.Index = _button.Index;
                    };


                    this.Children.Add(_button, _id, 0);

                    BtnList.Add(_button);

                    _id++;
                }
            }
        }
    }
    
    /// <summary>
    /// One radio option: an 18-unit ring with an 8-unit dot centred over it in an AbsoluteLayout,
    /// followed by a label.
    /// </summary>
    public class MyRadioButton : StackLayout
    {
        bool isChecked;
        AbsoluteLayout radioLayout = new AbsoluteLayout();
        Button circle1, circle2;
        TapGestureRecognizer tap = new TapGestureRecognizer();
        public int Index { get; set; } = -1;
        /// <summary>
        /// Invoked only when OnChecked switches an unchecked button on.
        /// </summary>
        public Action BtnAction { get; set; }

        /// <summary>
        /// These are read when BuildUI and the Checked setter run, so they must be set before
        /// BuildUI to affect the initial ring colour.
        /// </summary>
        public Color CheckedColor { get; set; } = Color.Black;
        public Color UncheckedColor { get; set; } = Color.Black;
        public string Text { get; set; } = "";

        public MyRadioButton()
        {
            this.Orientation = StackOrientation.Horizontal;
            this.HorizontalOptions = LayoutOptions.Center;
            this.VerticalOptions = LayoutOptions.Center;
            
            this.Children.Add(radioLayout);

            tap.Tapped += (s, e) =>
            {
                OnChecked();
            };

            // The same recognizer is attached to the label in BuildUI, so taps on the row or the
            // label both reach OnChecked.
            this.GestureRecognizers.Add(tap);
        }

        public void BuildUI()
        {
            this.circle1 = new Button()
            {
                WidthRequest = 18,
                HeightRequest = 18,
                CornerRadius = 9,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                BorderColor = UncheckedColor,
                BorderWidth = 3
            };

            // PositionProportional with 0.5 centres the ring while its size stays 18 by 18 units;
            // a corner radius of half that size makes the button round.
            radioLayout.Children.Add(circle1, new Rectangle(0.5, 0.5, 18, 18), AbsoluteLayoutFlags.PositionProportional);

            circle1.Clicked += (s, e) =>
            {
                OnChecked();
            };


            // The inner dot stays hidden and disabled until the button is checked, so it does not
            // act as a second button.
            this.circle2 = new Button()
            {
                WidthRequest = 8,
                HeightRequest = 8,
                CornerRadius = 4,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = UncheckedColor,
                IsVisible = false,
                IsEnabled = false
            };

            radioLayout.Children.Add(circle2, new Rectangle(0.5, 0.5, 8, 8), AbsoluteLayoutFlags.PositionProportional);

            var _lb = new CustomLabel("CheckBoxLabel", "CommonPage")
            {
                Text = Text,
                VerticalTextAlignment = TextAlignment.Center,
            };

            this.Children.Add(_lb);

            _lb.GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// BuildUI must have run first, because the setter uses circle1 and circle2.
        /// </summary>
        public bool Checked
        {
            get { return isChecked; }
            set {

                isChecked = value;

                //Change Color
                if (isChecked)
                {
                    circle2.IsVisible = true;
                    circle1.BorderColor = this.CheckedColor;
                    circle2.BackgroundColor = this.CheckedColor;
                }
                else
                {
                    circle2.IsVisible = false;
                    circle1.BorderColor = this.UncheckedColor;
                }
            }
        }

        /// <summary>
        /// Tapping a button that is already checked does nothing, so the user cannot clear a
        /// selection.
        /// </summary>
        public void OnChecked()
        {
            if (!isChecked)
            {
                Checked = true;

                if (BtnAction != null)
                {
                    BtnAction();
                }
            }
        }
    }
}
