// Stand-in for the company's Common.Droid.SimpleSlideMenu library: an activity with a side menu that lists its items and starts their activity or action.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Common.Droid.SimpleSlideMenu.Models;

namespace Common.Droid.SimpleSlideMenu.Models
{
	public class DrawerMenuItem
	{
		public DrawerMenuItem(int titleResId, int iconResId, Type activityType)
		{
			TitleResId = titleResId;
			IconResId = iconResId;
			ActivityType = activityType;
		}

		public DrawerMenuItem(int titleResId, int iconResId, Action onClick)
		{
			TitleResId = titleResId;
			IconResId = iconResId;
			OnClick = onClick;
		}

		public int TitleResId { get; private set; }
		public int IconResId { get; private set; }
		public Type ActivityType { get; private set; }
		public Action OnClick { get; private set; }
	}
}

namespace Common.Droid.SimpleSlideMenu
{
	/// <summary>
	/// Lays out a DrawerLayout with the content area (the app's id "main_content") and the drawer: its title,
	/// then one entry per menu item, whose view id is the item's title string id.
	/// </summary>
	public abstract class MenuActivity : FragmentActivity
	{
		private LinearLayout _content;

		protected abstract string GetDrawerTitle();

		protected abstract IList<DrawerMenuItem> GetMenuItems();

		protected virtual void UpdateIntent(Intent aIntent) { }

		protected virtual void PostStartActivity(Intent aIntent) { }

		protected virtual void PreSetContentView() { }

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			PreSetContentView();
			var drawer = new DrawerLayout(this);
			_content = new LinearLayout(this)
			{
				Id = Resources.GetIdentifier("main_content", "id", null),
				LayoutParameters = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
			};
			drawer.AddView(_content);
			var menu = new LinearLayout(this);
			menu.AddView(new TextView(this) { Text = GetDrawerTitle() });
			foreach (var item in GetMenuItems())
			{
				var entry = new Button(this) { Id = item.TitleResId, Text = GetString(item.TitleResId) };
				var menuItem = item;
				entry.Click += (sender, args) => OnMenuItemClick(menuItem);
				menu.AddView(entry);
			}
			drawer.AddView(menu);
			base.SetContentView(drawer);
		}

		/// <summary>Layouts set by the activity go into the content area, beside the drawer.</summary>
		public override void SetContentView(int layoutResID)
		{
			_content.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, _content, true);
		}

		public override void SetContentView(View view)
		{
			_content.RemoveAllViews();
			_content.AddView(view);
		}

		public override void SetContentView(View view, ViewGroup.LayoutParams @params)
		{
			view.LayoutParameters = @params;
			SetContentView(view);
		}

		private void OnMenuItemClick(DrawerMenuItem item)
		{
			if (item.ActivityType == null)
			{
				item.OnClick();
				return;
			}
			var intent = new Intent(this, item.ActivityType);
			UpdateIntent(intent);
			StartActivity(intent);
			PostStartActivity(intent);
		}
	}
}
