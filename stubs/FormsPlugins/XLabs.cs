// Stand-in for XLabs: the CheckBox control and EventArgs<T> that 002_Wallet uses; the box shows as "[x] text" or "[ ] text".
using System;
using Xamarin.Forms;

namespace XLabs
{
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}

namespace XLabs.Forms.Controls
{
    // The box is drawn as a button reading "[x] text" or "[ ] text"; tapping it toggles Checked.
    public class CheckBox : ContentView
    {
        readonly Button box = new Button();
        bool isChecked;
        string defaultText;

        public CheckBox()
        {
            box.Clicked += (sender, e) => Checked = !Checked;
            Content = box;
            UpdateBox();
        }

        public event EventHandler<EventArgs<bool>> CheckedChanged;

        /// <summary>
        /// A plain property here, so bindings cannot target it, unlike XLabs, where Checked is a
        /// bindable property.
        /// </summary>
        public bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                UpdateBox();
                CheckedChanged?.Invoke(this, new EventArgs<bool>(value));
            }
        }

        public string DefaultText
        {
            get { return defaultText; }
            set
            {
                defaultText = value;
                UpdateBox();
            }
        }

        public string Text => defaultText;

        public Color TextColor
        {
            get { return box.TextColor; }
            set { box.TextColor = value; }
        }

        public double FontSize
        {
            get { return box.FontSize; }
            set { box.FontSize = value; }
        }

        public string FontName
        {
            get { return box.FontFamily; }
            set { box.FontFamily = value; }
        }

        void UpdateBox()
        {
            box.Text = (isChecked ? "[x] " : "[ ] ") + defaultText;
        }
    }
}
