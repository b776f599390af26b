/*
 * Builds one list row that shows an item's DisplayText beside a switch bound to its Checked value,
 * and can run a page-supplied callback on each toggle. The page passes its page id, the callback
 * and a linking flag. The callback runs only when the flag is true and the callback is non-null.
 */
using System;
using Xamarin.Forms;
using CustomLayout = Wallet.Views.Custom.CustomStackLayout;
using CustomLabel = Wallet.Views.Custom.CustomLabel;

namespace Wallet.Scenes.MyPreferences
{
    class MyPreferenceCell : ViewCell
    {
        /// <summary>
        /// Supplied by the page as its CheckboxLogicAction. If it is null, toggling has no side
        /// effect beyond the binding.
        /// </summary>
        private Action CheckBoxLogicAction;
        private bool HasLinkedChannelAndCheckboxContactConsent;
        public CustomLabel TitleLabel { get; set; }
        public Switch OptionSwitch { get; set; }
        public MyPreferenceCell(string pageId, Action _action,bool _HasLinkedChannelAndCheckboxContactConsent)
        {
            CheckBoxLogicAction = _action;
            HasLinkedChannelAndCheckboxContactConsent = _HasLinkedChannelAndCheckboxContactConsent;

            TitleLabel = new CustomLabel("MyPrefCell_label", pageId)
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };

            // DisplayText is filled by the view model's ItemSourceForListType from the group
            // item's name before the list is shown.
            TitleLabel.SetBinding(CustomLabel.TextProperty, "DisplayText");

            OptionSwitch = new Switch
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            OptionSwitch.Toggled += OptionSwitch_Toggled;
            OptionSwitch.OnColor = Color.FromHex(Wallet.Utils.ThemeManager.ConvertBlackToGreenColor("#000000"));
            // Checked is the flag on the Interest copy in tempContactPrefs. The view model reads
            // it to validate, save and detect changes.
            OptionSwitch.SetBinding(Switch.IsToggledProperty, "Checked");

          
            var layout = new CustomLayout("MyPrefCell_layout",pageId)
            {
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 10),
                Children = { TitleLabel, new BoxView { Color = Color.Transparent, WidthRequest = 5 }, OptionSwitch }
            };
            // Only the dalviLix theme gets this row background; the page gives the list the same
            // colour for that theme.
            if (App.Instance.appConfig.ThemeName.Equals("dalviLix")) {
                layout.BackgroundColor = Color.FromHex("#FFFBF5");
            }
            View = layout;
        } 

        private void OptionSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            // Both conditions must hold, so with linking off a toggle never touches the consent
            // checkbox.
            if (HasLinkedChannelAndCheckboxContactConsent && CheckBoxLogicAction !=null)
            {
                CheckBoxLogicAction.Invoke();
            }

        }
        /// <summary>
        /// The page uses this as the list's RowHeight and to size the list: 50 + 20 per row.
        /// </summary>
        public static int CellHeight = 50;
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext == null)
            {
                return;
            }

            var data = BindingContext;

        }
    }
}
