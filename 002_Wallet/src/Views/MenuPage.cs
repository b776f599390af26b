/*
 * Builds a side menu page with a configurable header, a list of menu items and a row of tappable
 * text links along the bottom. The constructor pulls styling and options from custom controls
 * created under the "MenuPage" page id. Remote tab-bar icons are preloaded into an invisible
 * layout before anything else is assembled. UpdateMenuList refreshes both the list and the bottom
 * row from App.Instance. The constructor leaves the bottom row empty, so that row only appears
 * after UpdateMenuList runs.
 */
using System;

using Xamarin.Forms;
using Wallet.Models;
using Wallet.Views.Custom;
using Wallet.Utils;
using Wallet.Helpers;

namespace Wallet.Views
{
	public class MenuPage : ContentPage
	{
		private DataTemplate MenuCellTemplate;
		private DataTemplate MenuHeaderCellTemplate;

		private string pageId;
		private ListView listView;
		private Color backgroundColor;

		private StackLayout bottomLayout;
		private BoxView lineMenuBottom;
		/// <summary>
		/// Filled by LoadImages and placed first in the page content; holds the hidden icon preload
		/// images.
		/// </summary>
		private CustomAbsoluteLayout tempLayout;
		enum MenuStyle
		{
			IMAGE = 0,
			TEXT = 1,
			EMPTY = 2
		}

		public ListView ListView
		{
			get
			{
				return listView;
			}
		}

		public MenuPage ()
		{
			pageId = "MenuPage";

			backgroundColor = Color.FromHex("212121");

			// Must run before tempLayout is added to stackContent below, because it is the only
			// place tempLayout is assigned.
			LoadImages();

			var mylist = App.Instance.GetListMenuItemForMenuPage();

			CustomImage customLogo = new CustomImage("CommonPage_Header_MenuIcon", pageId, null)
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Aspect = Aspect.AspectFit
			};

			CustomStackLayout imageHeader = new CustomStackLayout("MenuPage_HeaderImage", pageId) { HeightRequest = 100 };

			CustomLabel headerLabel = new CustomLabel ("MenuHeaderTitleLabel", pageId)
			{
				VerticalOptions = LayoutOptions.CenterAndExpand
			};

			CustomLabel header = new CustomLabel("HeaderInfo", pageId);

			// Text "0" selects IMAGE, "1" selects TEXT, and "2" selects EMPTY. Text that does not
			// parse also leaves EMPTY. A number outside 0–2 still casts but matches no case, so
			// the header stays empty.
			MenuStyle headerInfoStyle = MenuStyle.EMPTY;
			try { headerInfoStyle = (MenuStyle)int.Parse(header.Text); }
			catch (Exception ex) { }

			switch (headerInfoStyle)
			{
				case MenuStyle.EMPTY:
					headerLabel.Text = "";
					imageHeader.Children.Add (headerLabel);
					break;
				case MenuStyle.IMAGE:
					imageHeader.Children.Add (customLogo);
					break;
				case MenuStyle.TEXT:
					imageHeader.Children.Add(headerLabel);
					break;
			}

			CustomStackLayout backgroundLayout = new CustomStackLayout ("MenuPage_Background", pageId);
			// The list takes its background from the configured background layout, replacing the
			// hex colour set earlier.
			backgroundColor = backgroundLayout.BackgroundColor;
			
			listView = new ListView (ListViewCachingStrategy.RetainElement) { VerticalOptions = LayoutOptions.FillAndExpand };
			listView.BackgroundColor = backgroundColor;
			listView.SeparatorVisibility = SeparatorVisibility.None;
			listView.HasUnevenRows = true;
			

			// Must come before the selector is built, since the selector copies the template
			// references at this point.
			SetUpDateTemplate();
			ListView.ItemTemplate = new MenuDataTemplateSelector()
			{
				MenuCellTemplate = MenuCellTemplate,
				MenuHeaderCellTemplate = MenuHeaderCellTemplate
			};

			if (mylist != null) {
				listView.ItemsSource = mylist;
			}

			Padding = new Thickness (0, 0, 0, 0);
			Icon = "hamburger.png";
			Title = "Menu";

			// Add Bottom Menu
			bottomLayout = new StackLayout 
			{
				Margin = new Thickness(20, 15, 15, 15),
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = getBottomCakeRightAlignment() ? LayoutOptions.EndAndExpand : LayoutOptions.StartAndExpand,
			};

			// Line above Bottom Menu
			lineMenuBottom = new BoxView();
			// The divider above the bottom row takes the header's colour.
			lineMenuBottom.Color = imageHeader.BackgroundColor;
			lineMenuBottom.HeightRequest = 2;

			CustomStackLayout stackContent = new CustomStackLayout("MenuPage_Background", pageId) { Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand};
			stackContent.Children.Add(tempLayout);
			stackContent.Children.Add(imageHeader);
			stackContent.Children.Add(new CustomBoxView("LineTop", pageId));
			stackContent.Children.Add(listView);
			stackContent.Children.Add(lineMenuBottom);
			stackContent.Children.Add(bottomLayout);

			Content = stackContent;
		}

		/// <summary>
		/// Adds a zero-size, fully transparent CachedImage for every tab-bar icon whose URL starts
		/// with "http" (which includes https), so the images load at highest priority before they
		/// are shown. Both the selected and normal icon of an item may be added. A malformed URL
		/// makes the Uri constructor throw.
		/// </summary>
		public void LoadImages()
		{
			tempLayout = new CustomAbsoluteLayout();
			foreach(Models.MenuItem menuItem in App.Instance.TabBarItems)
			{
				if (menuItem.IconNameSelected != null && menuItem.IconNameSelected.StartsWith("http"))
				{					
					var imageObj1 = new FFImageLoading.Forms.CachedImage()
					{
						WidthRequest = 0,
						HeightRequest = 0,
						Source = ImageSource.FromUri(new Uri(menuItem.IconNameSelected)),
						DownsampleToViewSize = true,
						LoadingPriority = FFImageLoading.Work.LoadingPriority.Highest,
						Opacity = 0.0,
					};
					tempLayout.Children.Add(imageObj1, new Rectangle(0, 0, 1.0, 1.0), AbsoluteLayoutFlags.None);
				}
				if (menuItem.IconName != null && menuItem.IconName.StartsWith("http"))
				{
					var imageObj2 = new FFImageLoading.Forms.CachedImage()
					{
						WidthRequest = 0,
						HeightRequest = 0,
						Source = ImageSource.FromUri(new Uri(menuItem.IconName)),
						DownsampleToViewSize = true,
						LoadingPriority = FFImageLoading.Work.LoadingPriority.Highest,
						Opacity = 0.0,
					};
					tempLayout.Children.Add(imageObj2, new Rectangle(0, 0, 1.0, 1.0), AbsoluteLayoutFlags.None);
				}
			}
		}

		private void SetUpDateTemplate()
		{
			// Each template call creates a new MenuCell, which binds Title, IconName, BgColorHex
			// and IsPublic from the menu item.
			MenuCellTemplate = new DataTemplate(() =>
			{
				return new MenuCell(pageId);
			});
			MenuCellTemplate.SetBinding(MenuCell.TitleProperty, "Title");
			MenuCellTemplate.SetBinding(MenuCell.ImageProperty, "IconName");
			MenuCellTemplate.SetBinding(MenuCell.BgColorProperty, "BgColorHex");
			MenuCellTemplate.SetBinding(MenuCell.IsPublicProperty, "IsPublic");


			MenuHeaderCellTemplate = new DataTemplate(() =>
			{
				return new MenuHeaderCell (pageId);
			});
			MenuCellTemplate.SetBinding(MenuCell.TitleProperty, "Title");
			MenuCellTemplate.SetBinding(MenuCell.BgColorProperty, "BgColorHex");
		}

		public void UpdateMenuList()
		{
			UpdateMenuListOnLeft();
			UpdateMenuListOnBottom();
		}

		private void UpdateMenuListOnLeft()
		{
			var mylist = App.Instance.GetListMenuItemForMenuPage();

			if (mylist != null) {
				// Clearing the source first makes the ListView reload even when the same list
				// instance is returned, since a bindable property ignores a value equal to the
				// current one.
				listView.ItemsSource = null;
				listView.ItemsSource = mylist;
			}
		}

		/// <summary>
		/// Only the item with id "menu_appversion" gets the app version appended after a space.
		/// </summary>
		private string getBottomMenuTitle(Models.MenuItem item)
		{
			if (item.Id.Equals ("menu_appversion"))
			{
				return item.Title + " " + Hardware.GetAppVersion();
			}
			return item.Title;
		}

		/// <summary>
		/// Uses 16 when the configured label text is missing or not an integer.
		/// </summary>
		private int getBottomMenuFontSize()
		{
			int fontSize = 16;
			try
			{
				CustomLabel bottomCakeTextFontSize = new CustomLabel("BottomCakeTextFontSize", pageId);
				fontSize = int.Parse(bottomCakeTextFontSize.Text);
			}
			catch (Exception ex) {}
			return fontSize;
		}

		/// <summary>
		/// The visibility of the configured label serves as the flag, and it defaults to false
		/// (left-aligned) if building that label throws.
		/// </summary>
		private bool getBottomCakeRightAlignment()
		{
			bool rightAlignment = false;
			try 
			{
				CustomLabel bottomCakeRightAlignmentLabel = new CustomLabel("BottomCakeRightAlignment", pageId);
				rightAlignment = bottomCakeRightAlignmentLabel.IsVisible;
			}
			catch (Exception ex) {}
			return rightAlignment;
		}


		private void UpdateMenuListOnBottom()
		{
			var mylist = App.Instance.GetListMenuItemForBottom();

			if (mylist != null) 
			{
				// An empty list hides the divider, while a null list leaves the row and divider
				// unchanged.
				if (mylist.Count <= 0)
				{
					lineMenuBottom.IsVisible = false;
				}
				else
				{
					lineMenuBottom.IsVisible = true;
				}

				bottomLayout.Children.Clear();

				for (int i = 0; i < mylist.Count; i ++) 
				{
					var item = mylist[i];

					CustomLabel bottomMenuLabel = new CustomLabel("BottomMenuLabel", pageId) 
					{ 
						Text = getBottomMenuTitle(item),
						FontSize = getBottomMenuFontSize()
					};
					bottomLayout.Children.Add(bottomMenuLabel);

					// A " | " separator follows every label except the last, so three items give
					// five children: label, separator, label, separator, label.
					if (i != mylist.Count - 1)
					{
						CustomLabel spacing = new CustomLabel("BottomMenuLabel", pageId) { Text = " | ", FontSize = getBottomMenuFontSize()};
						bottomLayout.Children.Add(spacing);
					}

					TapGestureRecognizer tapGesture = new TapGestureRecognizer();
					// `item` is declared inside the loop, so each closure keeps its own menu item.
					// The tap goes through TapManager before the item is passed to the main page's
					// selection handler. Only the title label gets the recognizer, so separators
					// are not tappable.
					tapGesture.Tapped += (s, e) => {
						TapManager.GetInstance().AllowOneShortDuration(
							() => {
								App.Instance.MainContentPage.OnItemSelected(null, new SelectedItemChangedEventArgs(item));
							}	
						);
					};
					bottomMenuLabel.GestureRecognizers.Add(tapGesture);
				}
			}
		}
	}
}
