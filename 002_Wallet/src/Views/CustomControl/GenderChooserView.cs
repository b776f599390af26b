/*
 * Shows a caption and one checkbox per Gender in a horizontal row, and keeps at most one of them
 * checked. Each CustomCheckBox is stored in CheckBoxes under its own Id. SelectedCheckboxId
 * records the checked box, and the empty Guid means none. Both the UI CheckedChanged handler and
 * the SelectedValue setter uncheck the previous box before recording the new one. SelectedValue
 * reads and writes the Code of the selected box.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using XLabs.Forms.Controls;
using Wallet.Views.CustomLayout;
using Wallet.Views.Custom;

namespace Wallet.Views.CustomControl
{
    /// <summary>
    /// Name and Value are passed to MyCheckBox, which builds the checkbox for this option.
    /// </summary>
    public class Gender
    {
        public string Name { get; set; }
        public string Value { get; set; }

        public Gender(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }

    public class GenderChooserView : CustomStackLayout
    {
        /// <summary>
        /// Keyed by checkbox Id; Dictionary.Add throws if two boxes ever share an Id.
        /// </summary>
        public Dictionary<Guid, CustomCheckBox> CheckBoxes;

        /// <summary>
        /// Receives every checked or unchecked change from any box, before the selection id is
        /// updated.
        /// </summary>
        public Action<bool> CheckboxCheckedHandler;

        public string SelectedValue
        {
            // Returns null when SelectedCheckboxId matches no stored box, as the empty Guid
            // normally does.
            get
            {
                CustomCheckBox checkbox = null;
                CheckBoxes.TryGetValue(SelectedCheckboxId, out checkbox);

                return checkbox?.Code;
            }
            set
            {
                // Null or empty clears the selection: the current box is unchecked and the id is
                // reset to the empty Guid.
                if (string.IsNullOrEmpty(value))
                {
                    CustomCheckBox currentCheckbox = null;
                    CheckBoxes.TryGetValue(SelectedCheckboxId, out currentCheckbox);
                    if (currentCheckbox != null)
                    {
                        currentCheckbox.Checked = false;
                    }
                    SelectedCheckboxId = new Guid();
                    return;
                }

                // A value matching no box's Code leaves the selection as it is. With duplicate
                // codes, the last match wins.
                CustomCheckBox checkbox = null;
                foreach (var item in CheckBoxes)
                {
                    if (item.Value.Code.Equals(value))
                    {
                        checkbox = item.Value;
                    }
                }
                // Selecting the box that is already selected does nothing.
                if (checkbox == null || checkbox.Id == SelectedCheckboxId)
                {
                    return;
                }

                // The old box is unchecked before the new one is checked, so at most one stays
                // checked; the id is recorded last.
                CustomCheckBox originalCheckbox = null;
                CheckBoxes.TryGetValue(SelectedCheckboxId, out originalCheckbox);
                if (originalCheckbox != null)
                {
                    originalCheckbox.Checked = false;
                }

                checkbox.Checked = true;
                SelectedCheckboxId = checkbox.Id;
            }
        }

        public Guid SelectedCheckboxId { get; set; }

        public GenderChooserView(IList<Gender> genders, string id = null, string pageId = null, string labelId = null) : base(id, pageId)
        {
            CheckBoxes = new Dictionary<Guid, CustomCheckBox>();

            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.Center;

            var captionLabel = new CustomLabel(labelId, pageId)
            {
                VerticalTextAlignment = TextAlignment.Center,

                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(5, 0, 10, 0)
            };

            Children.Add(captionLabel);
            // The label's Text must be non-null here. A "*" is moved into a separate red label;
            // that label then takes the expansion, so the checkboxes are pushed to the end.
            if (captionLabel.Text.Contains("*"))
            {
                captionLabel.Text = captionLabel.Text.Replace("*","");
                captionLabel.HorizontalOptions = LayoutOptions.Start;
                captionLabel.Margin = new Thickness(5, 0, 0, 0);
                var lblMandatory = new CustomLabel(labelId, pageId)
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Fill,
                    Margin = new Thickness(0, 0, 10, 0),
                    Opacity = .8,
                    FontSize = 11,
                    TextColor = Color.Red,
                    Text = "*"
                };
                Children.Add(lblMandatory);
                Spacing = 0;
            }
            

            foreach (var gender in genders)
            {
                var myChecker = new MyCheckBox(gender.Name, LayoutOptions.End, gender.Value);
                var checkBox = myChecker.GetCheckBoxControl();

                // If unchecking the old box raises its own false event, that event clears the id
                // first; the assignment at the end of this handler runs afterwards, so the new
                // box's id wins.
                checkBox.CheckedChanged += (s, e) =>
                {
                    var cb = s as CustomCheckBox;
                    CheckboxCheckedHandler?.Invoke(e.Value);
                    // Any box being unchecked clears the selection, whichever box it is.
                    if (!e.Value)
                    {
                        SelectedCheckboxId = new Guid();
                        return;
                    }

                    CustomCheckBox originalCheckbox = null;
                    CheckBoxes.TryGetValue(SelectedCheckboxId, out originalCheckbox);
                    if (originalCheckbox != null)
                    {
                        originalCheckbox.Checked = false;
                    }
                    SelectedCheckboxId = cb.Id;
                };
                CheckBoxes.Add(checkBox.Id, checkBox);
                Children.Add(myChecker);
            }
            if(App.Instance.appConfig.ClassicalStyle)
            {
                BackgroundColor = Color.White;
                HeightRequest = 35;
            }
            // This theme check runs last, so it decides the final background even in classical
            // style.
            if (!App.Instance.appConfig.ThemeName.Equals("dalviLix"))
                BackgroundColor = Color.FromHex("#ffffff");
            else
                BackgroundColor = Color.FromHex("#FFFBF5");
        }
    }
}
