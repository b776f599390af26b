/*
 * Builds modal popups as an overlay on a page's AbsoluteLayout. BaseDialog lays out the shared
 * frame, top icon and OK button, and each subclass supplies the box size, the icon name and the
 * body. Each subclass has a static Create that constructs the dialog and calls
 * CreateTemplateDialog, which adds the hidden overlay to the root layout straight away; Show then
 * only makes it visible. Pressing OK runs the subclass's OnActionOK hook and then removes the
 * overlay, so each instance is shown and dismissed once. The concrete dialogs are a text-entry
 * search prompt, failure and success messages, a store detail card with a call button, and a
 * how-to-play text with terms.
 */
using System;
using Xamarin.Forms;

using Wallet.Views.Custom;
using Wallet.Models;
using Wallet.Helpers;

namespace Wallet
{
    public abstract class BaseDialog
    {
        /// <summary>
        /// Page layout that hosts the overlay: CreateTemplateDialog adds the overlay to it and
        /// ButtonClicked removes it again.
        /// </summary>
        protected AbsoluteLayout _rootLayout;
        /// <summary>
        /// Protected so CreateBodyLayout overrides can reach the icon; it is assigned before
        /// CreateBodyLayout runs.
        /// </summary>
        protected Image imgDialogIcon;
        string _iconImg;

        /// <summary>
        /// Read once in the constructor from the subclass overrides, then applied to the white
        /// content box in CreateTemplateDialog.
        /// </summary>
        int _contentLayout_MinHeight;
        int _contentLayout_Width;

        protected CustomButton _btnOk;

        /// <summary>
        /// Starts as an empty layout that is not attached to the page, so calling Show before
        /// CreateTemplateDialog shows nothing; CreateTemplateDialog replaces it with the real
        /// overlay.
        /// </summary>
        StackLayout _popupGameLayout = new StackLayout();
        StackLayout _contentLayout;

        //################################################################
        //
        //      Constructors.
        //
        //################################################################
        public BaseDialog(AbsoluteLayout rootLayout)
        {
            _rootLayout = rootLayout;

            // These abstract calls run from the base constructor, before the subclass constructor
            // body has stored its own arguments. Overrides therefore must not read subclass
            // fields; every override shown returns a constant.
            _contentLayout_MinHeight = GetContentLayoutMinHeight();
            _contentLayout_Width = GetContentLayoutWidth();

            _iconImg = GetIconImageName();
        }

        /// <summary>
        /// Call once, before Show. A second call would add another overlay to the root layout. The
        /// content box gets its children in this order: icon, then body, then OK button, so each
        /// subclass body sits between the icon and the button.
        /// </summary>
        public void CreateTemplateDialog()
        {
            var frame = new Frame
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                CornerRadius = 5
            };

            // Full-screen backdrop colored from an eight-digit hex value with an alpha part, so
            // the page stays faintly visible behind the dialog. It is hidden until Show is called.
            _popupGameLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.FromHex("b0000000"),
                IsVisible = false
            };
            // Proportional bounds 0,0,1,1 with AbsoluteLayoutFlags.All stretch the overlay over
            // the whole root layout, whatever the root's size in pixels.
            _rootLayout.Children.Add(_popupGameLayout, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            // The subclass values become the content box's minimum height request and width
            // request. For example, DialogFailed gives a minimum height of 200 and a width of 280.
            _contentLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                MinimumHeightRequest = _contentLayout_MinHeight,
                WidthRequest = _contentLayout_Width
            };
            // The Frame wraps the content box and supplies the rounded corners (radius 5).
            frame.Content = _contentLayout;
            _popupGameLayout.Children.Add(frame);

            // The icon is created before CreateBodyLayout runs, so a subclass body can hide it, as
            // the text-entry and store dialogs do.
            imgDialogIcon = new Image
            {
                Source = Helpers.ThemeHelper.ImageResourceForImageName(_iconImg),
                HeightRequest = 50,
                WidthRequest = 50,
                Margin = new Thickness(0, 5, 0, 5)
            };
            _contentLayout.Children.Add(imgDialogIcon);

            // The subclass adds its body views to the content box here, after the icon.
            CreateBodyLayout(_contentLayout);

            // The OK button is added last, so it sits below the body.
            CreateButtonOK();
        }

        /// <summary>
        /// Virtual. This base version wires Clicked to ButtonClicked, and that handler is what runs
        /// OnActionOK and closes the dialog; a replacement that skips the wiring leaves nothing
        /// that removes the overlay.
        /// </summary>
        protected virtual void CreateButtonOK()
        {
            _btnOk = new CustomButton("PopupButton", "CommonPage")
            {
                Text = Helpers.Message.OK,
                HeightRequest = 40,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 5, 0, 0),
                FontSize = 18,
                FontAttributes = FontAttributes.Bold
            };
            _btnOk.Clicked += ButtonClicked;
            _contentLayout.Children.Add(_btnOk);
        }

        /// <summary>
        /// Runs the subclass hook first, while the dialog's controls are still in the page, so
        /// OnActionOK can read them. After removal, Show cannot bring this instance back, because
        /// Show only toggles visibility.
        /// </summary>
        void ButtonClicked(object sender, EventArgs e)
        {
            OnActionOK();
            _rootLayout.Children.Remove(_popupGameLayout);
        }

        //################################################################
        //
        //      Methods.
        //
        //################################################################
        public void Show()
        {
            // Only toggles visibility; the overlay is already in the root layout from
            // CreateTemplateDialog.
            _popupGameLayout.IsVisible = true;
        }

        //################################################################
        //
        //      Abstract methods.
        //
        //################################################################
        protected abstract void CreateBodyLayout(StackLayout _contentLayout);
        protected abstract int GetContentLayoutMinHeight();
        protected abstract int GetContentLayoutWidth();
        /// <summary>
        /// Name passed to ThemeHelper.ImageResourceForImageName to load the top icon.
        /// </summary>
        protected abstract string GetIconImageName();
        //################################################################
        //
        //      Events
        //
        //################################################################
        protected virtual void OnActionOK()
        {
            //Do whatever you want. Will be call when ok button click.
        }
    }

    /// <summary>
    /// Prompt with a title and one text entry. On OK, non-empty entry text is passed to the
    /// ISearchAction callback.
    /// </summary>
    public class DialogEditText : BaseDialog
    {
        /// <summary>
        /// Assigned through an out parameter in CreateSearchByNameBox while CreateTemplateDialog
        /// runs; OnActionOK depends on that having happened.
        /// </summary>
        CustomEntryEx searchEntry;
        ISearchAction _action;

        string _title;
        //Result value
        string _searchText;

        public DialogEditText(AbsoluteLayout rootLayout, string title, ISearchAction action) : base(rootLayout)
        {
            _title = title;
            _action = action;
        }

        /// <summary>
        /// Builds the whole view tree before returning, but the dialog stays hidden until the
        /// caller calls Show. The other dialogs' Create methods follow the same pattern.
        /// </summary>
        public static DialogEditText Create(AbsoluteLayout rootLayout, string title, ISearchAction action)
        {
            var inst = new DialogEditText(rootLayout, title, action);
            inst.CreateTemplateDialog();

            return inst;
        }

        protected override string GetIconImageName()
        {
            return "icon_help.png";
        }

        protected override int GetContentLayoutMinHeight()
        {
            return 120;
        }
        protected override int GetContentLayoutWidth()
        {
            return 240;
        }

        protected override void CreateBodyLayout(StackLayout _contentLayout)
        {
            // The help icon is hidden, so this dialog shows only the title, the entry and the OK
            // button.
            imgDialogIcon.IsVisible = false;

            StackLayout LayoutBody = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                WidthRequest = 200
            };

            // The scroll area's height of 120 and width of 240 match this dialog's minimum height
            // and width. The inner body asks for 200 of that width.
            ScrollView scrollView = new ScrollView
            {
				HeightRequest = 120,
				WidthRequest = 240,
                Orientation = ScrollOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            scrollView.Content = LayoutBody;

            Label searchTitleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = GameDataManager.GetInstance().DiaglogTitleTextColor,
                Text = _title,
                FontSize = 24,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(5, 0)
            };
            // The title and the entry stack vertically inside the scrolling body.
            LayoutBody.Children.Add(searchTitleLabel);

            //Input name to search.
            CustomStackLayout entryStackLayout = CreateSearchByNameBox();
            LayoutBody.Children.Add(entryStackLayout);

            // The whole body goes in as one scroll view, between the hidden icon and the OK
            // button.
            _contentLayout.Children.Add(scrollView);
        }

        /// <summary>
        /// Reads the entry again instead of relying on the Completed handler, so text typed without
        /// pressing return is still used. Null or empty text returns without notifying anyone. The
        /// dialog closes either way, because ButtonClicked removes the overlay after this hook
        /// returns.
        /// </summary>
        protected override void OnActionOK()
        {
            base.OnActionOK();

            _searchText = searchEntry.Text;

            if (string.IsNullOrEmpty(_searchText))
            {
                return;
            }

            // The action is optional. When it is null, the text is only kept in _searchText.
            if (_action != null)
            {
                _action.OnSearchCompleted(_searchText);
            }
        }

        CustomStackLayout CreateSearchByNameBox()
        {
            View row;

            // The out parameters give back the entry control, stored in searchEntry, and a row
            // view that is not used further here. The entry uses the text keyboard.
            CustomStackLayout entryStackLayout = Views.ViewCells.UserEntryCell.BuildEntryLayout(out searchEntry, out row, "", null, true,
                                                                                          nameof(Views.FindUsPage), keyboardType: Keyboard.Text);
            searchEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
            // Pressing return only records the text; it does not notify the action or close the
            // dialog.
            searchEntry.Completed += (sender, e) =>
            {
                _searchText = searchEntry.Text;
            };

            return entryStackLayout;
        }
    }

    /// <summary>
    /// Error popup with the failure icon, a title line and a centered message; OK just closes it.
    /// </summary>
    public class DialogFailed : BaseDialog
    {
        string _title;
        string _message;

        public DialogFailed(AbsoluteLayout rootLayout, string title, string message) : base(rootLayout)
        {
            _title = title;
            _message = message;
        }

        public static DialogFailed Create(AbsoluteLayout rootLayout, string title, string message)
        {
            var inst = new DialogFailed(rootLayout, title, message);
            inst.CreateTemplateDialog();

            return inst;
        }

        protected override string GetIconImageName()
        {
            return "pop_icon_failed.png";
        }

        protected override int GetContentLayoutMinHeight()
        {
            return 200;
        }
        protected override int GetContentLayoutWidth()
        {
            return 280;
        }

        protected override void CreateBodyLayout(StackLayout _contentLayout)
        {
            // The title is 20 point and not bold. The message below is 14 point and centered both
            // ways.
            Label titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = GameDataManager.GetInstance().DiaglogTitleTextColor,
                Text = _title,
                FontSize = 20,
                Margin = new Thickness(10, 0)
            };
            _contentLayout.Children.Add(titleLabel);

            Label messageLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = GameDataManager.GetInstance().DiaglogTitleTextColor,
                Text = _message,
                FontSize = 14,
                Margin = new Thickness(10, 10)
            };
            _contentLayout.Children.Add(messageLabel);
        }
    }

    /// <summary>
    /// Store detail card: name, address, a phone row with a call button, and HTML store info, all
    /// inside a 300-high scroll area in a 320-wide box.
    /// </summary>
    public class DialogStoreInfo : BaseDialog
    {

        /// <summary>
        /// Page id passed, together with its key, to each CustomLabel in this dialog.
        /// </summary>
        string pageId => nameof(Views.FindUsPage);
		ViewModels.FindUsViewModel _viewModel;

        StoreItemModel _storeItemModel;

        string _title;

        public DialogStoreInfo(AbsoluteLayout rootLayout, string title, StoreItemModel storeItemModel, ViewModels.FindUsViewModel viewModel) : base(rootLayout)
        {
            _title = title;
            _storeItemModel = storeItemModel;
            _viewModel = viewModel;
        }

        public static DialogStoreInfo Create(AbsoluteLayout rootLayout, string title, StoreItemModel storeItemModel, ViewModels.FindUsViewModel viewModel)
        {
            var inst = new DialogStoreInfo(rootLayout, title, storeItemModel, viewModel);
            inst.CreateTemplateDialog();

            return inst;
        }

        protected override string GetIconImageName()
        {
            return "icon_help.png";
        }

        protected override int GetContentLayoutMinHeight()
        {
            return 350;
        }
        protected override int GetContentLayoutWidth()
        {
            return 320;
        }

        protected override void CreateBodyLayout(StackLayout _contentLayout)
        {
            // The help icon is hidden so the scroll area gets the top of the box.
            imgDialogIcon.IsVisible = false;

            StackLayout LayoutBody = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                WidthRequest = 350
            };

            ScrollView scrollView = new ScrollView
            {
                HeightRequest = 300,
                WidthRequest = 320,
                Orientation = ScrollOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            scrollView.Content = LayoutBody;

            // store name 
			CustomLabel storeNameLabel = new CustomLabel("Dialog_StoreNameLabel", pageId)
			{
				Text = _storeItemModel.StoreName?.Text,
				LineBreakMode = LineBreakMode.WordWrap,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Start
			};
			// StoreName, Address and Phone may each be null. The ?. access then gives the label
			// null text instead of throwing.
			LayoutBody.Children.Add(storeNameLabel);
            
			// address 
			CustomLabel addressLabel = new CustomLabel("StoreInfoCell_StoreAddressLabel", pageId)
			{
				Text = _storeItemModel.Address?.Text,
				LineBreakMode = LineBreakMode.WordWrap,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Start,
				HeightRequest = 50
			};
			LayoutBody.Children.Add(addressLabel);

            // Horizontal row holding the phone caption, the number and the call button. The
            // button's EndAndExpand pushes it to the right edge.
            var phoneLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Xamarin.Forms.Thickness(0, 0, 0, 5)
            };
            LayoutBody.Children.Add(phoneLayout);

			CustomLabel phoneLabel = new CustomLabel("StoreInfoCell_PhoneLabel", pageId)
			{
				VerticalOptions = LayoutOptions.Center,
			};
			phoneLayout.Children.Add(phoneLabel);

			// phone number 
			CustomLabel phoneNumberLabel = new CustomLabel("StoreInfoCell_PhoneNumberLabel", pageId)
			{
				Text = _storeItemModel.Phone?.Text,
				VerticalOptions = LayoutOptions.Center,
			};
			phoneLayout.Children.Add(phoneNumberLabel);

			// call action button

			CustomButton callButton = new CustomButton("PopupButton", "CommonPage")
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.End,
				CornerRadius = 10,
				FontSize = 10,
				HeightRequest = 32,
                Margin = new Xamarin.Forms.Thickness(0, 0, 5, 10)
			};
            phoneLayout.Children.Add(callButton);

			// The call button's text is taken from a CustomLabel built with this key and page id.
			// That label is never added to any layout.
			CustomLabel labelCall = new CustomLabel("StoreInfoCell_CallButton", pageId);
			callButton.Text = labelCall.Text;
			// The handler reads the model when the button is tapped and passes the address and
			// phone, either of which may be null, to the view model. The dialog stays open.
			callButton.Clicked += (sender, e) =>
			{ 
				_viewModel.HandleCellCallPressed(_storeItemModel.Address?.Text, _storeItemModel.Phone?.Text);
			};

            // store info
            CustomHtmlLabel storeInfoLabel = new CustomHtmlLabel(null, null, null)
            {
                Text = _storeItemModel.StoreInfo?.Html.WrappedByFontFamilyDiv()
            };
			// The HTML body is null when StoreInfo is null, because ?. skips the rest of the
			// chain, including WrappedByFontFamilyDiv.
			LayoutBody.Children.Add(storeInfoLabel);

            // The scroll view is the only body view added to the content box, so the OK button
            // follows it directly.
            _contentLayout.Children.Add(scrollView);
        }

        protected override void OnActionOK()
        {
            base.OnActionOK();
        }
    }

    /// <summary>
    /// Help popup with the fixed English headings "How To Play" and "Term and Condition" over texts
    /// supplied by the caller, inside a 340-high scroll area. The icon stays visible here.
    /// </summary>
    public class DialogHowToPlay : BaseDialog
    {
        string _str_HowToPlay, _str_TermAndCondition;

        public DialogHowToPlay(AbsoluteLayout rootLayout, string str_HowToPlay, string str_TermAndCondition) : base(rootLayout)
        {
            _str_HowToPlay = str_HowToPlay;
            _str_TermAndCondition = str_TermAndCondition;
        }

        public static DialogHowToPlay Create(AbsoluteLayout rootLayout, string str_HowToPlay, string str_TermAndCondition)
        {
            var inst = new DialogHowToPlay(rootLayout, str_HowToPlay, str_TermAndCondition);
            inst.CreateTemplateDialog();

            return inst;
        }

        protected override string GetIconImageName()
        {
            return "icon_help.png";
        }

        protected override int GetContentLayoutMinHeight()
        {
            return 360;
        }
        protected override int GetContentLayoutWidth()
        {
            return 280;
        }

        protected override void CreateBodyLayout(StackLayout _contentLayout)
        {
            StackLayout LayoutHowToPlay = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            // Only the scroll view's content scrolls. The icon and the OK button stay fixed above
            // and below it in the content box.
            ScrollView scrollView = new ScrollView
            {
				HeightRequest = 340,
				WidthRequest = 280,
                Orientation = ScrollOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            scrollView.Content = LayoutHowToPlay;

            Label howToPlayTitleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = GameDataManager.GetInstance().DiaglogTitleTextColor,
                Text = "How To Play",
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(5, 0)
            };
            LayoutHowToPlay.Children.Add(howToPlayTitleLabel);

            // Detail texts are left-aligned and gray, which sets them apart from the centered,
            // colored headings.
            Label howToPlayDetailLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.Gray,
                Text = _str_HowToPlay,
                FontSize = 14,
                Margin = new Thickness(5, 5)
            };
            LayoutHowToPlay.Children.Add(howToPlayDetailLabel);

            Label termAndConditionTitleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = GameDataManager.GetInstance().DiaglogTitleTextColor,
                Text = "Term and Condition",
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(5, 0)
            };
            LayoutHowToPlay.Children.Add(termAndConditionTitleLabel);

            Label termAndConditionDetailLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.Gray,
                Text = _str_TermAndCondition,
                FontSize = 14,
                Margin = new Thickness(5, 5)
            };            
            LayoutHowToPlay.Children.Add(termAndConditionDetailLabel);

            _contentLayout.Children.Add(scrollView);
        }
    }

    /// <summary>
    /// Same layout as DialogFailed, but with the success icon, a bold title and a 16-point message.
    /// </summary>
    public class DialogSuccess : BaseDialog
    {
        string _title;
        string _message;

        public DialogSuccess(AbsoluteLayout rootLayout, string title, string message) : base(rootLayout)
        {
            _title = title;
            _message = message;
        }

        public static DialogSuccess Create(AbsoluteLayout rootLayout, string title, string message)
        {
            var inst = new DialogSuccess(rootLayout, title, message);
            inst.CreateTemplateDialog();

            return inst;
        }

        protected override string GetIconImageName()
        {
            return "pop_icon_success.png";
        }

        protected override int GetContentLayoutMinHeight()
        {
            return 200;
        }
        protected override int GetContentLayoutWidth()
        {
            return 280;
        }

        protected override void CreateBodyLayout(StackLayout _contentLayout)
        {
            Label titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = GameDataManager.GetInstance().DiaglogTitleTextColor,
                Text = _title,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(10, 0)
            };
            _contentLayout.Children.Add(titleLabel);

            Label messageLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = GameDataManager.GetInstance().DiaglogTitleTextColor,
                Text = _message,
                FontSize = 16,
                Margin = new Thickness(10, 10)
            };
            _contentLayout.Children.Add(messageLabel);
        }
    }
}
