/*
 * Shows a validation error as an overlay on top of a form: an icon, a small arrow and a message
 * placed at the failing control's position through this layout's padding. Each ShowError call
 * builds a fresh inner AbsoluteLayout and, for the View overloads, stores the failing control's Id
 * in CurrentControlID. The handlers attached by the RegisterCheckError methods compare the
 * sender's Id with that value and call HideError, which hides the overlay or shrinks it to the
 * icon alone. The checkbox variants write the message into the checkbox view's own label instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using XLabs.Forms.Controls;
using CheckBox = XLabs.Forms.Controls.CheckBox;
using Wallet.Views.Custom;

namespace Wallet.Views.CustomLayout
{
	public class CustomErrorLayout : CustomStackLayout
	{
		/// <summary>
		/// Replaced by every show call; the field always refers to the panel currently held in
		/// Children.
		/// </summary>
		AbsoluteLayout panelError;
		CustomImage iconError;
		CustomImage iconArrow;
		CustomLabel labelError;
        /// <summary>
        /// Extra red message line created only by ShowErrorTermAndConditions; the other show calls
        /// take it out of Children before redrawing.
        /// </summary>
        CustomLabel lbTermError;

		/// <summary>
		/// Id of the view whose error is shown, Guid.Empty until the first ShowError or
		/// ShowErrorTermAndConditions call with a View. The Rectangle overload leaves it unchanged.
		/// </summary>
		public Guid CurrentControlID { get; private set; }

		/// <summary>
		/// Top offset used in the padding of the last show call, including the boundary element's Y
		/// when one was given.
		/// </summary>
		public double CurrentYErrorControl { get; private set; }

		public CustomErrorLayout():base()
		{
            VerticalOptions = LayoutOptions.FillAndExpand;
			HorizontalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = Color.Transparent;
			IsVisible = false;
			// Starts hidden and lets touches pass through, so the overlay does not block the
			// controls it covers.
			InputTransparent = true;

            panelError = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.Fill
            };

            panelError.InputTransparent = true;

            this.iconError = new CustomImage("Error_Icon", "CommonPage")
			{
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = 16,
				HeightRequest = 16,
				Margin = new Thickness(10, 0)
			};

            this.iconArrow = new CustomImage("Error_Arrow", "CommonPage")
			{
				Aspect = Aspect.AspectFit,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.End,
				WidthRequest = 6.2,
				HeightRequest = 4,
				Margin = new Thickness(14, 0)
			};

			this.labelError = new CustomLabel("Error_Message_Label", "CommonPage")
			{ 
				HorizontalOptions = LayoutOptions.End
			};
            
            // These positions are only a starting point; each ShowError call detaches these
            // children and re-adds them with bounds worked out from the control's height.
            // WidthProportional makes a width of 1 span the whole panel, while X, Y and height
            // stay in device units.
            panelError.Children.Add(iconError, new Rectangle(0, 0, 1, 30), AbsoluteLayoutFlags.WidthProportional);
			panelError.Children.Add(iconArrow, new Rectangle(0, 20, 1, 5), AbsoluteLayoutFlags.WidthProportional);
			panelError.Children.Add(labelError, new Rectangle(0, 32, 1, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.WidthProportional);

			this.Children.Add(panelError);
			this.CurrentControlID = Guid.Empty;
		}

		public void ShowError(
			View e, string msg, 
			View boundaryElement = null, bool isSplitControlInBoundary = false,  bool isFirstControl = false,
			double yPos = 0, double rightPadding = 0)
		{
			this.IsVisible = true;
            labelError.IsVisible = true;
            iconArrow.IsVisible = true;
            
            this.CurrentControlID = e.Id;
			// The message gets two spaces on each side.
			labelError.Text = String.Format("  {0}  ", msg);

			//destroy elements
			panelError.Children.Remove(iconError);
			panelError.Children.Remove(iconArrow);
			panelError.Children.Remove(labelError);
			// The same icon, arrow and label instances are taken off the old panel here so they
			// can be added to the new one below.
			this.Children.Remove(panelError);
			if (lbTermError != null)
				this.Children.Remove(lbTermError);

			//rebuild ui
			panelError = null;
			panelError = new AbsoluteLayout()
			{
				HorizontalOptions = LayoutOptions.Fill,
				HeightRequest = 200
			};

			panelError.InputTransparent = true;

            double elementHeight = e.Height;
            double _spaceToArrow = 7;

            // A control taller than the panel's default height grows the panel and keeps the fixed
            // gap of 7. Otherwise the gap is worked out so that the arrow ends exactly at the
            // control's bottom edge.
            if (elementHeight > panelError.HeightRequest)
            {
                panelError.HeightRequest = elementHeight;
            }
            else
            {
                _spaceToArrow = (elementHeight / 2) - (iconError.Height / 2) - iconArrow.Height;
            }

            // With the computed gap this comes to elementHeight minus the arrow height. For a
            // 40-high control, a 16-high icon and a 4-high arrow, the gap is 20 - 8 - 4 = 8, the
            // arrow starts at 20 + 8 + 8 = 36 and the message starts at 40, just under the
            // control.
            double yIconArrow = (elementHeight / 2) + (iconError.Height / 2) + _spaceToArrow;
            double yMessageLabel = yIconArrow + iconArrow.Height;

			// The icon's box spans the control's full height, and the arrow and message are
			// stacked below it.
			panelError.Children.Add(iconError, new Rectangle(0, 0, 1, elementHeight), AbsoluteLayoutFlags.WidthProportional);
			panelError.Children.Add(iconArrow, new Rectangle(0, yIconArrow, 1, iconArrow.Height), AbsoluteLayoutFlags.WidthProportional);
			panelError.Children.Add(labelError, new Rectangle(0, yMessageLabel, 1, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.WidthProportional);

            // yPos lets a caller push the overlay below the control's own Y. With the default of
            // 0, the control's Y is used whenever it is not negative.
            double _y = Math.Max(e.Y, yPos);

            // When the control sits inside a boundary element, that element's X and Y are added to
            // the control's coordinates.
            if (boundaryElement != null)
            {
                if (isSplitControlInBoundary)
                {
                    // For the first of two controls split across the boundary, the right inset
                    // covers the width the control does not use. For example, boundary X 10, width
                    // 300 and control width 140 give a left inset of 10 + e.X and a right inset of
                    // 170. For the second control, the right inset is just the boundary's X.
                    double _boundaryWidth = isFirstControl ? boundaryElement.Width - e.Width : 0;
                    this.Padding = new Thickness(
                        boundaryElement.X + e.X,
                        boundaryElement.Y + _y,
                        boundaryElement.X + _boundaryWidth, 0);
                }
                else
                {
                    // The right inset mirrors the left offset, plus any extra rightPadding from
                    // the caller.
                    this.Padding = new Thickness(
                        boundaryElement.X + e.X,
                        boundaryElement.Y + _y,
                        boundaryElement.X + e.X + rightPadding, 0);
                }

                CurrentYErrorControl = boundaryElement.Y + _y;
            }
            else
            {
                // Without a boundary, the left and right insets are both the control's X.
                this.Padding = new Thickness(e.X, _y, e.X, 0);
                CurrentYErrorControl = _y;
            }


			this.Children.Add(panelError);
        }

        public CustomCheckBoxView _checkBoxView{ get; set; }

        /// <summary>
        /// Puts the message in the checkbox view's own error label rather than the overlay. e must
        /// be a CustomCheckBoxView or the cast throws InvalidCastException. The view is kept so
        /// HideErrorCheckBox can hide the label later.
        /// </summary>
        public void ShowErrorTermAndConditions_1(View e, string msg)
        {
            _checkBoxView = (CustomCheckBoxView)e;
            _checkBoxView.lbError.Text = msg;
            _checkBoxView.lbError.IsVisible = true;
        }

        public CustomCheckBoxView_v2 _checkBoxViewV2 { get; set; }
        
        /// <summary>
        /// Same as ShowErrorTermAndConditions_1 but for CustomCheckBoxView_v2, paired with
        /// HideErrorCheckBoxV2.
        /// </summary>
        public void ShowErrorTermAndConditions_2(View e, string msg)
        {
            _checkBoxViewV2 = (CustomCheckBoxView_v2)e;
            _checkBoxViewV2.lbError.Text = msg;
            _checkBoxViewV2.lbError.IsVisible = true;
        }

        /// <summary>
        /// Uses a default panel height of 70 and leaves the message unpadded. The new panel is
        /// added back without the icon, arrow and label, and the message appears instead in a new
        /// red lbTermError label indented by 35, which is added after the panel.
        /// </summary>
        public void ShowErrorTermAndConditions(
            View e, string msg,
            View boundaryElement = null, bool isSplitControlInBoundary = false, bool isFirstControl = false,
            double yPos = 0, double rightPadding = 0)
        {
            this.IsVisible = true;
            labelError.IsVisible = true;
            iconArrow.IsVisible = true;

            this.CurrentControlID = e.Id;
            labelError.Text = String.Format("{0}", msg);

            //destroy elements
            panelError.Children.Remove(iconError);
            panelError.Children.Remove(iconArrow);
            panelError.Children.Remove(labelError);
            this.Children.Remove(panelError);

            //rebuild ui
            panelError = null;
            panelError = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.Fill,
                HeightRequest = 70
            };

            panelError.InputTransparent = true;

            double elementHeight = e.Height;
            double _spaceToArrow = 7;

            if (elementHeight > panelError.HeightRequest)
            {
                panelError.HeightRequest = elementHeight;
            }
            else
            {
                _spaceToArrow = (elementHeight / 2) - (iconError.Height / 2) - iconArrow.Height;
            }

            double _y = Math.Max(e.Y, yPos);

            if (boundaryElement != null)
            {
                if (isSplitControlInBoundary)
                {
                    double _boundaryWidth = isFirstControl ? boundaryElement.Width - e.Width : 0;
                    this.Padding = new Thickness(
                        boundaryElement.X + e.X,
                        boundaryElement.Y + _y,
                        boundaryElement.X + _boundaryWidth, 0);
                }
                else
                {
                    this.Padding = new Thickness(
                        boundaryElement.X + e.X,
                        boundaryElement.Y + _y,
                        boundaryElement.X + e.X + rightPadding, 0);
                }

                CurrentYErrorControl = boundaryElement.Y + _y;
            }
            else
            {
                this.Padding = new Thickness(e.X, _y, e.X, 0);
                CurrentYErrorControl = _y;
            }

            this.Children.Add(panelError);

            // Any earlier term label is removed first, so repeated calls leave only one.
            if (lbTermError != null)
                this.Children.Remove(lbTermError);
            
            lbTermError = new CustomLabel()
            {
                Text = msg,
                TextColor = Color.Red,
                Padding = new Thickness(35,0,0,0),
            };

            this.Children.Add(lbTermError);
        }

        /// <summary>
        /// Variant for a region given as a Rectangle: it places the overlay directly from e.X and
        /// e.Y and uses a default panel height of 60. It does not change CurrentControlID, so the
        /// focus and change handlers keep comparing against the last view that was passed.
        /// </summary>
        public void ShowError(Rectangle e, string msg, View boundaryElement = null, bool isSplitControlInBoundary = false, bool isFirstControl = false)
		{
			this.IsVisible = true;
            labelError.IsVisible = true;
            iconArrow.IsVisible = true;

			labelError.Text = String.Format("  {0}  ", msg);

			//destroy elements
			panelError.Children.Remove(iconError);
			panelError.Children.Remove(iconArrow);
			panelError.Children.Remove(labelError);
			this.Children.Remove(panelError);
			if (lbTermError != null)
				this.Children.Remove(lbTermError);

			//rebuild ui
			panelError = null;
			panelError = new AbsoluteLayout()
			{
				HorizontalOptions = LayoutOptions.Fill,
				HeightRequest = 60

			};

			panelError.InputTransparent = true;

            double elementHeight = e.Height;
            double _spaceToArrow = 7;

            if (elementHeight > panelError.HeightRequest)
            {
                panelError.HeightRequest = elementHeight;
            }
            else
            {
                _spaceToArrow = (elementHeight / 2) - (iconError.Height / 2) - iconArrow.Height;
            }

            double yIconArrow = (elementHeight / 2) + (iconError.Height / 2) + _spaceToArrow;
            double yMessageLabel = yIconArrow + iconArrow.Height;

			panelError.Children.Add(iconError, new Rectangle(0, 0, 1, elementHeight), AbsoluteLayoutFlags.WidthProportional);
            panelError.Children.Add(iconArrow, new Rectangle(0, yIconArrow, 1, iconArrow.Height), AbsoluteLayoutFlags.WidthProportional);
            panelError.Children.Add(labelError, new Rectangle(0, yMessageLabel, 1, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.WidthProportional);

			if (boundaryElement != null)
			{
				if (isSplitControlInBoundary)
				{
					double _boundaryWidth = isFirstControl ? boundaryElement.Width - e.Width : 0;
					this.Padding = new Thickness(
						boundaryElement.X + e.X,
						boundaryElement.Y + e.Y,
						boundaryElement.X + _boundaryWidth, 0);
				}
				else
				{
					// Unlike the View overload, this one takes no rightPadding, so the right inset
					// equals the left one.
					this.Padding = new Thickness(
						boundaryElement.X + e.X,
						boundaryElement.Y + e.Y,
						boundaryElement.X + e.X, 0);
				}

				CurrentYErrorControl = boundaryElement.Y + e.Y;
			}
			else
			{
				this.Padding = new Thickness(e.X, e.Y, e.X, 0);
				CurrentYErrorControl = e.Y;
			}

			this.Children.Add(panelError);

		}
        
        /// <summary>
        /// Hides the overlay when e is the control that owns the error; for any other control it
        /// shrinks the error to the icon.
        /// </summary>
        public void HideErrorWithChange(View e)
        {
			this.HideError(e.Id != this.CurrentControlID);
		}

		/// <summary>
		/// When a callback is given, it runs after the built-in handler on each text change.
		/// </summary>
		public void RegisterCheckErrorEntry(Entry e, Action actTextChange = null)
		{
			e.Focused += Entry_Focused;
            if (actTextChange != null)
                e.TextChanged += (s,ev)=> {
                    Entry_TextChanged(s,ev);
                    actTextChange();
                };
            else
                e.TextChanged += Entry_TextChanged;
		}

		public void RegisterCheckErrorEditor(CustomEditor e)
		{
			e.Focused += Entry_Focused;
			e.TextChanged += Entry_TextChanged;
		}

		/// <summary>
		/// When a callback is given, it runs after the built-in handler on each check change.
		/// </summary>
		public void RegisterCheckErrorCheckBox(CheckBox e, Action actCheckedChange = null)
		{
            if (actCheckedChange != null)
                e.CheckedChanged += (s, ev) => { Chk_CheckedChanged(s,ev); actCheckedChange(); };
            else
                e.CheckedChanged += Chk_CheckedChanged;
        }
        
		/// <summary>
		/// The sender is matched by the suffix of its type name, so a subclass with another name
		/// leaves _id as Guid.Empty. Focusing the control that has the error hides the overlay if
		/// the control already holds text, and shrinks it to the icon if the text is empty.
		/// Focusing any other control shrinks it to the icon.
		/// </summary>
		void Entry_Focused(object sender, FocusEventArgs e)
		{
			var _id = Guid.Empty;
            var _text = "";


			var _typeName = sender.GetType().FullName;

			if (_typeName.EndsWith(".CustomEditor"))
			{
				var _textBox = sender as CustomEditor;
				_id = _textBox.Id;
                _text = _textBox.Text;
			}
			else if (_typeName.EndsWith(".Entry") || _typeName.EndsWith(".CustomEntry"))
			{
				var _textBox = sender as Entry;
				_id = _textBox.Id;
                _text = _textBox.Text;
			}

			if (_id == this.CurrentControlID)
            {
                HideError(String.IsNullOrWhiteSpace(_text));
			}
			else
			{
				this.HideError(true);
			}
		}

		/// <summary>
		/// Any edit in the control that has the error hides the overlay; edits elsewhere leave it
		/// as it is.
		/// </summary>
		void Entry_TextChanged(object sender, TextChangedEventArgs e)
		{
			var _id = Guid.Empty;

			var _typeName = sender.GetType().FullName;

			if (_typeName.EndsWith(".CustomEditor"))
			{
				_id = (sender as CustomEditor).Id;
			}
			else if (_typeName.EndsWith(".Entry") || _typeName.EndsWith(".CustomEntry"))
			{
				_id = (sender as Entry).Id;
			}

			if (_id == this.CurrentControlID)
            {
                HideError(false);
			}
		}

		/// <summary>
		/// Checking the box that has the error hides the overlay, and unchecking it leaves only the
		/// icon. A change on any other box shrinks the error to the icon.
		/// </summary>
		void Chk_CheckedChanged(object sender, XLabs.EventArgs<bool> e)
		{
			var _chk = sender as CheckBox;
			if (_chk.Id == this.CurrentControlID)
			{
				this.HideError(!_chk.Checked);
			}
			else
			{
				this.HideError(true);
			}
		}

        /// <summary>
        /// The parameter works in reverse: true hides the checkbox view's error label and false
        /// shows it. It does nothing until ShowErrorTermAndConditions_1 has stored a view.
        /// </summary>
        public void HideErrorCheckBox(bool IsVisible)
        {
            if (_checkBoxView != null)
                _checkBoxView.lbError.IsVisible = !IsVisible;
        }

        public void HideErrorCheckBoxV2(bool IsVisible)
        {
            if (_checkBoxViewV2 != null)
                _checkBoxViewV2.lbError.IsVisible = !IsVisible;
        }


        /// <summary>
        /// false hides the whole overlay. true keeps only the icon, and only while the overlay is
        /// visible, so it never shows a hidden error again.
        /// </summary>
        public void HideError(bool isShowIcon)
		{
            if (!isShowIcon)
            {
                this.IsVisible = false;
            }

            if (isShowIcon && this.IsVisible)
            {
                iconError.IsVisible = true;
                iconArrow.IsVisible = false;
                labelError.IsVisible = false;
            }
		}
	}
}
