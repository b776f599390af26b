using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Wallet.Views.Custom;

namespace Wallet.Models
{
	/// <summary>
	/// One entry of the side menu or the tab bar, as the menu list returns it. TargetPageName names
	/// the page class to open (or, for web content tabs, the URL); SubMenus are its tabs.
	/// </summary>
	public class MenuItem
	{
		public const string LoginMenuId = "menu_login";
		public const string GameId = "menu_game";

		public MenuItem()
		{
		}

		public MenuItem(string id)
		{
			Id = id;
		}

		public string Id { get; set; }
		public string Name { get; set; }
		public string Title { get; set; }
		public string URL { get; set; }
		public string CustomURL { get; set; }
		public string TargetPageName { get; set; }
		public string IconName { get; set; }
		public string IconNameSelected { get; set; }
		public bool IsPublic { get; set; }
		public bool IsVisible { get; set; }
		public bool OpenInBrowser { get; set; }
		public bool IsSelected { get; set; }
		public bool IsTabItem { get; set; }
		public bool IsBottomMenuItem { get; set; }
		public bool IsCakeMenu { get; set; }
		public bool IsOverrideURL { get; set; }
		public bool IsAnonymousHomePage { get; set; }
		public bool IsMemberHomePage { get; set; }
		public MenuType MenuType { get; set; }
		public MenuActionType ActionType { get; set; }
		public HeaderLayout.HeaderInfoType AnonymousHeaderInfo { get; set; }
		public IList<MenuItem> SubMenus { get; set; }
		public IList<MenuChildPage> MenuChildPage { get; set; }

		/// <summary>
		/// The page class named by TargetPageName, or null when it names none.
		/// </summary>
		[JsonIgnore]
		public Type TargetType => string.IsNullOrEmpty(TargetPageName) ? null : Type.GetType(TargetPageName);

		[JsonIgnore]
		public IList<MenuItem> Items => SubMenus;

		/// <summary>
		/// The back button stays hidden on the item's own pages: its URL, its custom URL and the
		/// pages of its tabs.
		/// </summary>
		public bool IsHiddenBackButtonInWebViewPage(string url)
		{
			if (string.IsNullOrEmpty(url)) return false;
			var pages = new List<string> { URL, CustomURL };
			if (SubMenus != null)
			{
				pages.AddRange(SubMenus.Select(m => m?.TargetPageName));
			}
			return pages.Any(p => !string.IsNullOrEmpty(p) && string.Equals(p.TrimEnd('/'), url.TrimEnd('/'), StringComparison.OrdinalIgnoreCase));
		}
	}
}
