// Stand-in for Android.Support.V4 (App, View, Widget): fragments with their lifecycle, transactions and back stack in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
	using View = Android.Views.View;

	public class FragmentActivity : Activity
	{
		private FragmentManager _fragments;

		public FragmentManager SupportFragmentManager { get { return _fragments ?? (_fragments = new FragmentManager(this, null)); } }

		public override void OnBackPressed()
		{
			if (!SupportFragmentManager.PopBackStack()) base.OnBackPressed();
		}

		internal override void DispatchResume() { SupportFragmentManager.Resume(); }
		internal override void DispatchDestroy() { SupportFragmentManager.DestroyAll(); }
		internal override void DispatchCreateOptionsMenu(IMenu menu) { SupportFragmentManager.ForMenu(f => f.OnCreateOptionsMenu(menu, MenuInflater)); }
		internal override void DispatchPrepareOptionsMenu(IMenu menu) { SupportFragmentManager.ForMenu(f => f.OnPrepareOptionsMenu(menu)); }

		internal override void DispatchOptionsItemSelected(IMenuItem item)
		{
			bool handled = false;
			SupportFragmentManager.ForMenu(f => handled = handled || f.OnOptionsItemSelected(item));
		}
	}

	public class Fragment : Java.Lang.Object
	{
		private FragmentManager _children;
		internal FragmentManager Manager;
		internal int ContainerId;
		internal View RootView;
		internal bool Created;
		internal bool Detached;

		public FragmentActivity Activity { get; internal set; }
		public Bundle Arguments { get; set; }
		public string Tag { get; internal set; }
		public bool HasOptionsMenu { get; set; }
		public Android.Content.Res.Resources Resources { get { return Activity.Resources; } }
		public FragmentManager ChildFragmentManager { get { return _children ?? (_children = new FragmentManager(Activity, this)); } }
		internal bool HasChildren { get { return _children != null; } }

		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnDestroy() { }
		public virtual void OnSaveInstanceState(Bundle outState) { }
		public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
		public virtual void OnPrepareOptionsMenu(IMenu menu) { }
		public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }

		public string GetString(int resId) { return Resources.GetString(resId); }
		public string GetString(int resId, params Java.Lang.Object[] formatArgs) { return Resources.GetString(resId, formatArgs); }
		public void StartActivity(Intent intent) { Activity.StartActivity(intent); }
	}

	public class FragmentManager : Java.Lang.Object
	{
		internal sealed class Op
		{
			public char Kind;   // a(dd), r(emove), d(etach), t (attach)
			public Fragment Fragment;
			public int ContainerId;
			public string Tag;
		}

		private readonly FragmentActivity _activity;
		private readonly Fragment _parent;
		private readonly List<Fragment> _added = new List<Fragment>();
		private readonly Stack<List<Op>> _backStack = new Stack<List<Op>>();

		internal FragmentManager(FragmentActivity activity, Fragment parent)
		{
			_activity = activity;
			_parent = parent;
		}

		public FragmentTransaction BeginTransaction() { return new FragmentTransaction(this); }

		public Fragment FindFragmentByTag(string tag) { return _added.LastOrDefault(f => f.Tag == tag); }

		/// <summary>
		/// The container view: looked up in the parent fragment's view, or in the activity. A container id that no
		/// layout of the activity holds gets a FrameLayout on the activity's content.
		/// </summary>
		private ViewGroup Container(int id)
		{
			if (_parent != null) return (ViewGroup)_parent.RootView.FindViewById(id);
			var container = (ViewGroup)_activity.ContentRoot.FindViewById(id);
			if (container == null)
			{
				// Android's FragmentManager creates no container here: it throws an
				// IllegalArgumentException ("No view found for id") when the id is not in the
				// layout.
				container = new FrameLayout(_activity) { Id = id };
				_activity.ContentRoot.AddView(container);
			}
			return container;
		}

		private bool ActivityResumed { get { return _activity.LifeState == Android.App.Activity.State.Resumed; } }

		internal void Execute(List<Op> ops, bool addToBackStack)
		{
			// A child fragment's work that comes after its parent was taken away is dropped, as on Android.
			if (_parent != null && _parent.RootView == null) return;
			var done = new List<Op>();
			foreach (var op in ops)
			{
				if (op.Kind == 'p')
				{
					foreach (var old in _added.Where(f => f.ContainerId == op.ContainerId).ToList())
					{
						done.Add(Apply(new Op { Kind = 'r', Fragment = old, ContainerId = old.ContainerId, Tag = old.Tag }));
					}
					op.Kind = 'a';
				}
				done.Add(Apply(op));
			}
			if (addToBackStack) _backStack.Push(done);
			_activity.InvalidateOptionsMenu();
		}

		private Op Apply(Op op)
		{
			var f = op.Fragment;
			// As on Android, adding an added fragment, or removing, detaching or attaching one that is
			// already so, changes nothing (a popped back stack entry may meet such a state).
			bool added = _added.Contains(f);
			if ((op.Kind == 'a') == added || (op.Kind == 'd' && f.Detached) || (op.Kind == 't' && !f.Detached))
			{
				return op;
			}
			switch (op.Kind)
			{
				case 'a':
					f.Manager = this;
					f.Activity = _activity;
					f.ContainerId = op.ContainerId;
					f.Tag = op.Tag;
					f.Detached = false;
					_added.Add(f);
					if (!f.Created)
					{
						f.Created = true;
						// OnCreate always gets null here, even when a fragment comes back from the
						// back stack. Android passes the saved state bundle when one exists.
						f.OnCreate(null);
					}
					CreateView(f);
					break;
				case 'r':
					DestroyView(f);
					_added.Remove(f);
					if (f.HasChildren) f.ChildFragmentManager.DestroyAll();
					// Removal goes straight from dropping the view to OnDestroy. Android first
					// calls OnPause on a resumed fragment, then its stop, destroy-view and detach
					// callbacks.
					f.OnDestroy();
					f.Created = false;
					break;
				case 'd':
					DestroyView(f);
					f.Detached = true;
					break;
				case 't':
					f.Detached = false;
					CreateView(f);
					break;
			}
			return op;
		}

		private void CreateView(Fragment f)
		{
			var container = Container(f.ContainerId);
			f.RootView = f.OnCreateView(_activity.LayoutInflater, container, null);
			if (f.RootView != null) container.AddView(f.RootView);
			if (ActivityResumed) f.OnResume();
		}

		private void DestroyView(Fragment f)
		{
			if (f.RootView != null && f.RootView.Parent != null) f.RootView.Parent.RemoveView(f.RootView);
			f.RootView = null;
		}

		/// <summary>Undoes the last transaction put on the back stack; false when there is none.</summary>
		internal bool PopBackStack()
		{
			if (_backStack.Count == 0) return false;
			foreach (var op in _backStack.Pop().AsEnumerable().Reverse())
			{
				var kind = op.Kind == 'a' ? 'r' : op.Kind == 'r' ? 'a' : op.Kind == 'd' ? 't' : 'd';
				Apply(new Op { Kind = kind, Fragment = op.Fragment, ContainerId = op.ContainerId, Tag = op.Tag });
			}
			_activity.InvalidateOptionsMenu();
			return true;
		}

		internal void Resume()
		{
			foreach (var f in _added.Where(f => !f.Detached && f.RootView != null).ToList())
			{
				f.OnResume();
				if (f.HasChildren) f.ChildFragmentManager.Resume();
			}
		}

		internal void DestroyAll()
		{
			foreach (var f in _added.ToList()) Apply(new Op { Kind = 'r', Fragment = f });
		}

		internal void ForMenu(Action<Fragment> action)
		{
			foreach (var f in _added.Where(f => !f.Detached && f.HasOptionsMenu).ToList()) action(f);
		}
	}

	/// <summary>Operations run in order on the main loop after Commit, as on Android.</summary>
	public class FragmentTransaction : Java.Lang.Object
	{
		private readonly FragmentManager _manager;
		private readonly List<FragmentManager.Op> _ops = new List<FragmentManager.Op>();
		private bool _addToBackStack;

		internal FragmentTransaction(FragmentManager manager) { _manager = manager; }

		private FragmentTransaction Op(char kind, Fragment fragment, int containerId = 0, string tag = null)
		{
			_ops.Add(new FragmentManager.Op { Kind = kind, Fragment = fragment, ContainerId = containerId, Tag = tag });
			return this;
		}

		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { return Op('a', fragment, containerViewId, tag); }
		public FragmentTransaction Replace(int containerViewId, Fragment fragment) { return Op('p', fragment, containerViewId); }
		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) { return Op('p', fragment, containerViewId, tag); }
		public FragmentTransaction Remove(Fragment fragment) { return Op('r', fragment, fragment.ContainerId, fragment.Tag); }
		public FragmentTransaction Detach(Fragment fragment) { return Op('d', fragment, fragment.ContainerId, fragment.Tag); }
		public FragmentTransaction Attach(Fragment fragment) { return Op('t', fragment, fragment.ContainerId, fragment.Tag); }

		public FragmentTransaction AddToBackStack(string name)
		{
			// The name is dropped here. Android keeps it with the back stack entry so that popping
			// by name can find it.
			_addToBackStack = true;
			return this;
		}

		public int Commit()
		{
			var ops = _ops.ToList();
			var back = _addToBackStack;
			Looper.MainLooper.Post(() => _manager.Execute(ops, back), 0);
			// Always 0 here. Android returns the back stack entry's identifier after
			// AddToBackStack, and a negative number otherwise.
			return 0;
		}
	}

	/// <summary>Pages are fragments that the pager adds to itself, all at once.</summary>
	public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
	{
		private readonly FragmentManager _manager;

		protected FragmentPagerAdapter(FragmentManager fm) { _manager = fm; }

		public abstract Fragment GetItem(int position);

		internal override void AddPages(Android.Support.V4.View.ViewPager pager)
		{
			var transaction = _manager.BeginTransaction();
			for (int i = 0; i < Count; i++)
			{
				// Android's ViewPager creates only the current page and its neighbours within the
				// offscreen limit, not every page at once.
				transaction.Add(pager.Id, GetItem(i), "android:switcher:" + pager.Id + ":" + i);
			}
			transaction.Commit();
		}
	}

	public class TaskStackBuilder : Java.Lang.Object
	{
		private readonly List<Intent> _intents = new List<Intent>();

		public static TaskStackBuilder Create(Context context) { return new TaskStackBuilder(); }

		public TaskStackBuilder AddNextIntent(Intent nextIntent)
		{
			_intents.Add(nextIntent);
			return this;
		}

		/// <summary>
		/// The flags are ignored here, whereas Android applies them when building the
		/// PendingIntent.
		/// </summary>
		public PendingIntent GetPendingIntent(int requestCode, int flags) { return PendingIntent.ForActivities(requestCode, _intents.ToArray()); }
	}

	public class NotificationCompat
	{
		public abstract class Style : Java.Lang.Object
		{
			internal string Text;
		}

		public class BigTextStyle : Style
		{
			public BigTextStyle BigText(string cs)
			{
				Text = cs;
				return this;
			}
		}

		public class Builder : Java.Lang.Object
		{
			private readonly Notification _notification = new Notification();

			public Builder(Context context) { }

			/// <summary>
			/// Auto-cancel and the small icon are dropped here. Android's builder stores both on
			/// the notification it builds.
			/// </summary>
			public Builder SetAutoCancel(bool autoCancel) { return this; }
			public Builder SetSmallIcon(int icon) { return this; }
			public Builder SetContentTitle(string title) { _notification.Title = title; return this; }
			public Builder SetContentText(string text) { _notification.Text = text; return this; }
			public Builder SetContentIntent(PendingIntent intent) { _notification.ContentIntent = intent; return this; }
			public Builder SetStyle(Style style) { _notification.BigText = style.Text; return this; }
			/// <summary>
			/// Each call returns the same Notification object, so later setters change
			/// notifications that were already built. Android builds a new one each time.
			/// </summary>
			public Notification Build() { return _notification; }
		}
	}
}

namespace Android.Support.V4.View
{
	public abstract class PagerAdapter : Java.Lang.Object
	{
		public abstract int Count { get; }

		internal abstract void AddPages(ViewPager pager);
	}

	public class ViewPager : ViewGroup
	{
		private PagerAdapter _adapter;

		public ViewPager(Context context) : base(context) { }

		public PagerAdapter Adapter
		{
			get { return _adapter; }
			set
			{
				_adapter = value;
				_adapter.AddPages(this);
			}
		}
	}
}

namespace Android.Support.V4.Widget
{
	/// <summary>The side-menu layout: its children are the content, then the drawer.</summary>
	public class DrawerLayout : ViewGroup
	{
		public DrawerLayout(Context context) : base(context) { }
	}
}
