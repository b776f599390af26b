/*
 * An Editor that carries a control id, a page id and a validity flag, and turns a red 1-width
 * border effect on or off to show an error. ShowBorderError and HideBorderError first call the
 * ShowLineError and HideLineError delegates, so both must be assigned beforehand. Otherwise the
 * call throws a NullReferenceException before the border changes. The constructor stores the ids,
 * then applies the theme and display config through the helpers.
 */
using System;
using Wallet.Helpers;
using Xamarin.Forms;

namespace Wallet.Views
{
    /// <summary>
    /// UI: Custom TextEntry
    /// </summary>
    public class CustomEditor : Editor, Custom.ICustomControl
    {
        public string ControlId { get; set; }

        public string PageId { get; set; }

        bool isValid = false;

        public bool IsValid
        {
            get
            {
                return this.isValid;
            }
            set
            {
                this.isValid = value;
            }
        }

        public string ControlType
        {
            get
            {
                return this.GetType().BaseClassName();
            }
        }

        public string RunTimeStyleClass { get; set; }

        public Action<string> ShowLineError;
        public Action HideLineError;

        public void ShowBorderError(string msg)
        {
            ShowLineError(msg);

            // Clearing removes every effect on the editor, not only an earlier border, before the
            // red one is added.
            Effects.Clear();

            Color borderColor = Color.FromRgb(233, 95, 80);

            BorderColorEffect effect = new BorderColorEffect
            {
                Color = borderColor,
                BorderWidth = 1
            };
            Effects.Add(effect);
        }

        public void HideBorderError()
        {
            HideLineError();

            Effects.Clear();

            // Only the classical style puts back a grey 1-width border; in any other style the
            // editor is left with no border effect after hiding.
            if (App.Instance.appConfig.ClassicalStyle)
            {
                Color borderColor = Color.FromHex("#dbdbdb");
                BorderColorEffect effect = new BorderColorEffect
                {
                    Color = borderColor,
                    BorderWidth = 1
                };
                Effects.Add(effect);
            }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">Identifier.</param>
        public CustomEditor(string id = null, string pageId = null, Models.Theme theme = null)
        {
            ControlId = id;
            PageId = pageId;

            Helpers.ThemeHelper.ApplyTheme(this);
            Helpers.LayoutHelper.ApplyDisplayConfig(this);
        }

        public void FixWidthAndroidUI()
        {
            // On Android only, the left and right margins are zeroed while top and bottom are
            // kept.
            if (Device.RuntimePlatform == Device.Android)
            {
                Margin = new Thickness(0, Margin.Top, 0, Margin.Bottom);
            }
        }

    }
}
