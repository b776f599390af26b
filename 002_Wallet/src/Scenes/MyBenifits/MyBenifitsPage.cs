/*
 * Shows the member's benefits in a pull-to-refresh list. MyBenifitsPage builds the list inside the
 * base page's content container, and on each appearance or refresh checks connectivity, then runs
 * LoadData with the view model's LoadMyBenefit as loader and FinisLoadBenefit as completion, which
 * calls back into DisplayBenefitInfo or the error display. BenifitViewCell lays out each row with
 * an image on the left and the name, description, issue date and address on the right; the name,
 * description and address are bound, while the image and date are set in code when the binding
 * context changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CarouselView.FormsPlugin.Abstractions;
using FFImageLoading.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Messaging;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Wallet.Helpers;
using Wallet.Models.Network;
using Wallet.Utils;
using Plugin.SimpleLogger;
using Wallet.Models;
using Wallet.Views.Custom;
using Xamarin.Forms;
using Wallet.Views;

namespace Wallet.Scenes.MyBenifits
{
	public class BenifitViewCell : ViewCell
	{
		/// <summary>
		/// Used for the container height, the description label height and the list's RowHeight.
		/// </summary>
		public static int RowHeight = 172;

		Image checkMark { get; set; }
        /// <summary>
        /// Image width is 110 on screens narrower than 375 units and 120 otherwise, evaluated when
        /// each cell is created.
        /// </summary>
        int imageWidth = App.ScreenWidth < 375 ? 110 : 120;
        CustomLabel dateLb;
        Image img;
        string pageId = "MyBenifitsPage";

		public BenifitViewCell()
		{
            var absoluteLayOut = new AbsoluteLayout
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0, 0),
                Padding = new Thickness(0, 0)
            };

			var container = new StackLayout
			{
                BackgroundColor = Color.White,
                Margin = new Thickness(0, 16, 0, 16),
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = RowHeight
			};
            // Container fills the whole cell with all flags proportional; its top and bottom
            // margins of 16 leave a gap between rows.
            absoluteLayOut.Children.Add(container, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);

            var border = new CustomBoxView
            {
                Color = Color.FromRgba(0, 0, 0, 0.2),
                HeightRequest = 1
            };
            // A 1-unit line at 20% black sits at the cell's bottom across its full width; the
            // height is absolute because it lacks HeightProportional.
            absoluteLayOut.Children.Add(border, new Rectangle(.5, 1.0, 1, 1), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);

			var _img = new Image
			{
                WidthRequest = imageWidth,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(5, 0)
			};
			img = _img;
			container.Children.Add(img);

			// Three rows split the height 1:3:1, holding the name, the description and the
			// date/address stack.
			var rowContainer = new Grid
			{
				Margin = new Thickness(3, 3)
			};
			rowContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			rowContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
			rowContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			container.Children.Add(rowContainer);

            var nameLb = new CustomLabel
			{
				MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
				FontSize = 14.85,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(0.6f),
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000"))
			};
			nameLb.SetBinding(Label.TextProperty, "Name");
			rowContainer.Children.Add(nameLb, 0, 0);

            // HeightRequest uses integer division: 172 / 3 gives 57, times 2 gives 114.
            var descLb = new CustomLabel
			{
				LineBreakMode = LineBreakMode.WordWrap,
                HeightRequest = RowHeight / 3 * 2,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                FontSize = 13,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                Opacity = 0.8
			};
			descLb.SetBinding(Label.TextProperty, "Description");
			rowContainer.Children.Add(descLb, 0, 1);

            var bottomContainer = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.End,
                Spacing = 0
			};
            rowContainer.Children.Add(bottomContainer, 0, 2);

            dateLb = new CustomLabel
			{
                VerticalOptions = LayoutOptions.Center,
                FontSize = 11,
                FontFamily = WalletExtension.DeviceFontFamilyValue("OpenSans-Regular"),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1),
                TextColor = Color.Gray
			};
            bottomContainer.Children.Add(dateLb);

            var addressLb = new CustomLabel
			{
                VerticalOptions = LayoutOptions.Center,
                FontSize = 11,
                FontFamily = WalletExtension.DeviceFontFamilyValue("OpenSans-Regular"),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1),
                TextColor = Color.Gray
			};
            addressLb.SetBinding(Label.TextProperty, "Address");
            bottomContainer.Children.Add(addressLb);

            View = absoluteLayOut;
		}

		/// <summary>
		/// Image and date need method calls, so they are assigned here instead of bound; GetImage
		/// decodes the base64 again on every context change, and invalid data throws from here. A
		/// context of another type keeps the previous image and date.
		/// </summary>
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			if (BindingContext != null && BindingContext is BenifitModel)
			{
				var item = (BindingContext as BenifitModel);
				if (item != null)
				{
					img.Source = item.GetImage();
					dateLb.Text = item.GetIssueDate();
				}
			}
		}
	}

	/// <summary>
	/// Serves as its own MVVM view: GetMvvmView returns this page.
	/// </summary>
	public class MyBenifitsPage : HeaderBasePage<IBenifitView, BenifitsViewModel>, IBenifitView
	{
		ListView listView;
		private string selectedLangCode = AppSettings.Instance.CurrentLanguageCode;

		protected override string pageId
		{
			get
			{
				return "MyBenifitsPage";
			}
		}

		public override IBenifitView GetMvvmView()
		{
			return this;
		}

		/// <summary>
		/// Sets the container's ControlId and PageId before ApplyTheme runs, then builds the list
		/// and reports the page visit through TrackingManager.
		/// </summary>
		protected override void BuildContentContainer()
		{
            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = pageId;
			contentContainer.ApplyTheme();

			BuildListView();
			TrackingManager.GetInstance().Access_My_Benefits();
		}

		/// <summary>
		/// Reloads on every appearance; without connectivity it returns before showing the loading
		/// screen, and the list keeps its current items.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
            if (!WalletService.CheckNetworkConnectivity())
            {
                return;
            }
            ShowLoadingScreen(true);
			LoadData("MyBenefitInfo", async () =>
			{
				return await viewModel.LoadMyBenefit();
			}, viewModel.FinisLoadBenefit);
		}

		private void BuildListView()
		{
			// RetainElement keeps one cell per item, so each cell's OnBindingContextChanged runs
			// when its item is bound.
			listView = new ListView(ListViewCachingStrategy.RetainElement)
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = contentContainer.BackgroundColor,
				IsPullToRefreshEnabled = true
			};

			listView.RowHeight = BenifitViewCell.RowHeight;
			listView.SeparatorVisibility = SeparatorVisibility.None;
			listView.ItemTemplate = new DataTemplate(typeof(BenifitViewCell));
			listView.ItemSelected += ListView_ItemSelected;
			listView.ItemTapped += ListView_ItemTapped;
            // Pull-to-refresh repeats the appearance load with an extra true argument; without
            // connectivity it only stops the refresh spinner.
            listView.Refreshing += (s, e) =>
            {
                if (!WalletService.CheckNetworkConnectivity())
                {
                    ShowPullToRefresh(false);
                    return;
                }
				LoadData("MyBenefitInfo", async () =>
				{
					return await viewModel.LoadMyBenefit();
				}, viewModel.FinisLoadBenefit, true);
            };

			contentContainer.Children.Add(listView);
		}


		/// <summary>
		/// Clearing SelectedItem after a tap leaves no row highlighted and lets the same row be
		/// tapped again.
		/// </summary>
		void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			listView.SelectedItem = null;
		}


		void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
		}

		/// <summary>
		/// Called from FinisLoadBenefit with a non-null list; replacing ItemsSource rebuilds the
		/// rows, and the refresh spinner is stopped.
		/// </summary>
		public void DisplayBenefitInfo(IList<BenifitModel> benefitItems)
		{
			listView.ItemsSource = benefitItems;
			ShowPullToRefresh(false);
		}

		public void ShowPullToRefresh(bool isShow)
		{
			this.listView.IsRefreshing = isShow;
		}
	} 
}
