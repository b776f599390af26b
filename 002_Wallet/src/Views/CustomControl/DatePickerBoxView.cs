/*
 * Builds a date-of-birth field with an optional caption, a tappable label, a dropdown arrow, an
 * underline and a hidden DatePicker that does the actual picking. Taps on the label or arrow focus
 * the picker on the main thread, but only while IsTapped is true. A picked date goes through one
 * shared lambda, first to SetDateOfBirth and then to the ActDateSelected callback. SetDateOfBirth
 * keeps IsDateSelected, SelectedDoBTime, the label text and Picker.Date in step. The latest
 * selectable date is today minus App.Instance.AgeRequired years.
 */
using Wallet.Utils;
using System;
using Xamarin.Forms;
using Plugin.SimpleLogger;
using Wallet.Helpers;
using Wallet.Views.Custom;

namespace Wallet.Views.CustomControl
{
	public class DatePickerBoxView : CustomStackLayout
	{
		public DatePicker Picker;
		public CustomLabel LblBirthDate;
		public DateTime SelectedDoBTime;
		public bool IsDateSelected = false;
		public Action<DateTime> ActDateSelected;
		public Action ActDateSelect;

		/// <summary>
		/// Write-only: the format is read only by later SetDateOfBirth calls, so text already shown
		/// keeps its old format.
		/// </summary>
		public string TimeFormartter
		{
			set
			{
				timeFormartter = value;
			}
		}

		public string timeFormartter = "dd-MM-yyyy";

		public DatePickerBoxView(string labelId = null, string id = null, string pageId = null, bool showCaption = false, string caption = null) : base()
		{
			IsTapped = true;
			var maxYear = DateTime.Now.Year - App.Instance.AgeRequired;
			var maxMonth = DateTime.Now.Month;
			var maxDay = DateTime.Now.Day;

			// Despite its name this is the latest allowed date: with AgeRequired 18 it is the day
			// exactly 18 years before today.
			var minimumDay = DateTime.Now.Date.AddYears(-App.Instance.AgeRequired);

			// The picker is never shown itself; the label and the arrow call Focus on it to bring
			// up the date dialog.
			Picker = new DatePicker
			{
				IsVisible = false,
                MaximumDate = minimumDay
            };
			string packageId = Hardware.GetPackageName();
			bool IsGaldevel = false;
			// IsGaldevel is true only for these two package ids; it raises the caption font from
			// 11 to 13 and makes the underline fully opaque.
			if (packageId.Equals("com.velridex.zendevan.uat") || packageId.Equals("com.velridex.zendevan"))
			{
				IsGaldevel = true;
			}
			// Used as the label's horizontal padding: 5 in classical style, otherwise 0.
			int height = 0;
            if(App.Instance.appConfig.ClassicalStyle)
            {
                height = 5;
            }
			LblBirthDate = new CustomLabel(labelId, pageId) { VerticalOptions = LayoutOptions.Fill, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(height, 0) };
			var tapGestureRecognizer = new TapGestureRecognizer();
			// IsTapped is read when the tap happens, so setting it to false after construction
			// stops the picker from opening.
			tapGestureRecognizer.Tapped += (s, e) =>
			{
				if (IsTapped)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						Picker.Focus();
						ActDateSelect?.Invoke();
					});

				}
			};

			LblBirthDate.GestureRecognizers.Add(tapGestureRecognizer);


			var imgArrow = new CustomImage { WidthRequest = 28, HeightRequest = 28, Margin = new Thickness(0, 0, 10, 0) };
			imgArrow.Source = ThemeHelper.ImageResourceForImageName("arrow_dropdown_blue.png");

			imgArrow.GestureRecognizers.Add(tapGestureRecognizer);

			var stackDateField = new CustomStackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.White,
				Padding = new Thickness(0, 0),
				Children = { LblBirthDate, imgArrow, }
			};
			if (!App.Instance.appConfig.ThemeName.Equals("dalviLix"))
				stackDateField.BackgroundColor = Color.FromHex("#ffffff");
			else
				stackDateField.BackgroundColor = Color.FromHex("#FFFBF5");

			var stackParent = new CustomStackLayout(id, pageId)
			{
				Padding = new Thickness(0, 0),
				Children = { stackDateField, Picker },
				Spacing = 0
			};

			Action<DateTime> dateSelected = (DateTime newDate) =>
			{
				SetDateOfBirth(newDate);
				ActDateSelected?.Invoke(newDate);
			};


			Picker.DateSelected += (object sender, DateChangedEventArgs e) => dateSelected(e.NewDate);
			// If the label text does not parse as a date, for example while it still shows the
			// caption, closing the picker commits the picker's current date.
			Picker.Unfocused += (object sender, FocusEventArgs e) =>
			{
				DateTime date;
				if (!DateTime.TryParse(LblBirthDate.Text, out date))
					dateSelected(Picker.Date);
			};
			HorizontalOptions = LayoutOptions.FillAndExpand;
			Margin = new Thickness(0, 0, 0, 0);
			Spacing = 2;

			var lblCaption = new CustomLabel(id + "_caption", pageId)
			{
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Fill,
				Margin = new Thickness(0, 0, 0, 3),
				Opacity = .8,
				FontSize = IsGaldevel ? 13 : 11,
				CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.2)
			};

			BoxView lineView;

			// Requires a non-null caption, since it is split on '-'; a "*" piece becomes a red
			// asterisk label, and any other piece becomes the text of lblCaption.
			if (showCaption)
			{
				var labelStackLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Spacing = 0
				};
				Children.Add(labelStackLayout);
				var textList = caption.Split('-');
				foreach (var text in textList)
				{
					if (text.Equals("*"))
					{
						var lblMandatory = new CustomLabel(id + "_caption", pageId)
						{
							VerticalTextAlignment = TextAlignment.End,
							VerticalOptions = LayoutOptions.Fill,
							Margin = new Thickness(0, 0, 0, 5),
							Opacity = .8,
							FontSize = 11,
							TextColor = Color.Red,
							Text = "*"
						};
						labelStackLayout.Children.Add(lblMandatory);
					}
					else
					{
						lblCaption.Text = text;
						labelStackLayout.Children.Add(lblCaption);
					}
				}

			}
			else
			{
				// Without a caption row, the caption is shown inside the field itself until a date
				// is set.
				LblBirthDate.Text = caption;
			}


			// The line takes its colour from lblCaption even when that label is never added to the
			// view.
			lineView = new BoxView
			{
				Color = lblCaption.TextColor,
				HeightRequest = 1,
				Opacity = IsGaldevel ? 1 : 0.3

			};

			stackParent.Children.Add(lineView);
			Children.Add(stackParent);
			stackParent.BackgroundColor = Color.White;

			// Classical style swaps the underline for a light grey one-pixel border and fixes the
			// height at 40.
			if(App.Instance.appConfig.ClassicalStyle)
			{
				lineView.IsVisible = false;
				stackParent.HeightRequest = 40;
				LblBirthDate.HeightRequest = stackParent.HeightRequest;
				LblBirthDate.VerticalOptions = LayoutOptions.Center;
				LblBirthDate.VerticalTextAlignment = TextAlignment.Center;
				Margin = new Thickness(0, 0, 0, 0);
				stackDateField.Effects.Add(new BorderColorEffect
				{
					Color = Color.FromHex("#dbdbdb"),
					BorderWidth = 1
				});
			}
		}

		/// <summary>
		/// Assigning a new Picker.Date raises DateSelected, which re-enters here with the same date
		/// and then calls ActDateSelected; the nested call sets an unchanged date, so it stops
		/// there.
		/// </summary>
		public void SetDateOfBirth(DateTime time)
		{
			IsDateSelected = true;
			SelectedDoBTime = time;
			LblBirthDate.Text = SelectedDoBTime.ToString(timeFormartter);
			Picker.Date = time;

			// The grey is applied only at the moment a date is set while IsTapped is false;
			// changing IsTapped later does not recolour the text.
			if(!IsTapped)
			{
				LblBirthDate.TextColor = Color.FromHex("#b5b5b5");
			}
		}

		public bool IsTapped { get; set; }
	}
}
