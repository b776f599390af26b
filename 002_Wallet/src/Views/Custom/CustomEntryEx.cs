/*
 * Extends the Xamarin.Forms Entry with a validation flag and an error display that both work
 * through the Effects collection. Marking the entry invalid inserts one shared BorderColorEffect,
 * and marking it valid removes it. ShowBorderError and HideBorderError clear every effect and add
 * a fresh border: red on error, and light grey after hiding only in classical style. Error text is
 * not drawn here; it goes to the ShowLineError and HideLineError callbacks that the owner assigns.
 * Border color, width, radius and left and right padding are bindable properties, and the
 * constructor sets starting values before the theme and display helpers run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wallet.Helpers;
using Wallet.Models;
using Xamarin.Forms;

namespace Wallet.Views.Custom
{
    public class CustomEntryEx : Entry, ICustomControl
    {
        #region validation 
        bool isValid = false;
        /// <summary>
        /// Created on the first IsValid set and reused after that, so the same instance can be
        /// found and removed later.
        /// </summary>
        BorderColorEffect borderColorEffect;
        public bool IsValid
        {
            get
            {
                return isValid;
            }
            set
            {
                if (borderColorEffect == null)
                {
                    borderColorEffect = new BorderColorEffect();
                }

                // Only the first BorderColorEffect in the collection is compared; if that is
                // already the shared effect, it is not inserted a second time.
                var effectColorCurrent = Effects.FirstOrDefault(e => e is BorderColorEffect);
                if (value == false)
                {
                    if (borderColorEffect != effectColorCurrent)
                    {
                        // Index 0 puts the border ahead of any other effect already in the
                        // collection.
                        Effects.Insert(0, this.borderColorEffect);
                    }
                }
                else
                {
                    // Removing has no effect when the shared effect is not in the collection.
                    this.Effects.Remove(borderColorEffect);
                }

                isValid = value;
            }
        }

        /// <summary>
        /// Callbacks set by the owning layout; each is checked for null before it is called, so an
        /// entry without an owner shows no line error.
        /// </summary>
        public System.Action<string> ShowLineError;
        public System.Action HideLineError;
        public System.Action InputFocused;
        public System.Action InputUnFocused;

        bool mIsShowError = false;
        #endregion

        #region ICustomControl

        public string ControlId { get; set; }
        public string PageId { get; set; }
        public bool HasUnderline { get; set; }

        #region reset value
        public bool IsShowLineError
        {
            get
            {
                return mIsShowError;
            }
            set
            {
                this.mIsShowError = value;
                if (mIsShowError)
                {
                    if (ShowLineError != null)
                    {
                        // The flag alone carries no message, so an empty string is passed.
                        ShowLineError("");
                    }
                }
                else
                {
                    if (HideLineError != null)
                    {
                        HideLineError();
                    }
                }
            }
        }

        public void ShowBorderError(string msg)
        {
            mIsShowError = true;

            if (ShowLineError != null)
            {
                ShowLineError(msg);
            }

            // Clearing first leaves exactly one effect, the red border, whatever was there before,
            // including the shared IsValid effect.
            this.Effects.Clear();
            Color color = Color.FromRgb(233, 95, 80);
            BorderColorEffect effect = new BorderColorEffect { Color = color, BorderWidth = 1 };
            Effects.Add(effect);
        }

        public void HideBorderError()
        {
            mIsShowError = false;


            if (HideLineError != null)
            {
                HideLineError();
            }

            // After clearing, the entry has no border effect at all unless the app runs in
            // classical style.
            this.Effects.Clear();

            if (App.Instance.appConfig.ClassicalStyle)
            {
                Color color = Color.FromHex("#dbdbdb");
                BorderColorEffect effect = new BorderColorEffect { Color = color, BorderWidth = 1 };
                Effects.Add(effect);
            }
        }
        #endregion

        public string ControlType
        {
            get
            {
                // Reports whatever the BaseClassName helper gives for the runtime type, so
                // subclasses go through the same helper.
                return this.GetType().BaseClassName();
            }
        }

        #endregion

        public CustomEntryEx(string id = null, string pageId = null, Theme theme = null)
        {
            this.ControlId = id;
            this.PageId = pageId;
            BorderRadius = 2;
            BorderWidth = 1;
            BorderColor = Color.White;
            this.HasUnderline = false;

            // These run after the border defaults above, so any values they set replace those
            // defaults.
            ThemeHelper.ApplyTheme(this);
            LayoutHelper.ApplyDisplayConfig(this);
        }

        public void FixWidthAndroidUI()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                // Only the left and right margins become 5; top and bottom keep their current
                // values.
                this.Margin = new Thickness(5, Margin.Top, 5, Margin.Bottom);
            }
        }

        #region Border properties
        /// <summary>
        /// These defaults (transparent, zero width, zero radius) are replaced at once by the
        /// constructor's white, width 1 and radius 2.
        /// </summary>
        public static BindableProperty BorderColorProperty = BindableProperty.Create<CustomEntryEx, Color>(o => o.BorderColor, Color.Transparent);

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public static BindableProperty BorderWidthProperty = BindableProperty.Create<CustomEntryEx, float>(w => w.BorderWidth, 0);

        public float BorderWidth
        {
            get { return (float)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        public static BindableProperty BorderRadiusProperty = BindableProperty.Create<CustomEntryEx, float>(w => w.BorderRadius, 0);

        public float BorderRadius
        {
            get { return (float)GetValue(BorderRadiusProperty); }
            set { SetValue(BorderRadiusProperty, value); }
        }
        #endregion

        #region pading
        /// <summary>
        /// Both paddings default to 5 when nothing sets them.
        /// </summary>
        public static BindableProperty LeftPaddingProperty = BindableProperty.Create<CustomEntryEx, Int32>(w => w.LeftPadding, 5);
        public static BindableProperty RightPaddingProperty = BindableProperty.Create<CustomEntryEx, Int32>(w => w.RightPadding, 5);

        public Int32 LeftPadding
        {
            get { return (Int32)GetValue(LeftPaddingProperty); }
            set { SetValue(LeftPaddingProperty, value); }
        }
        public Int32 RightPadding
        {
            get { return (Int32)GetValue(RightPaddingProperty); }
            set { SetValue(RightPaddingProperty, value); }
        }
        #endregion 

        public string RunTimeStyleClass
        {
            get; set;
        }
    }
}
