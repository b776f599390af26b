/*
 * Shows a list of tickets in a fragment, with an optional pull-down gesture that reloads them from
 * the ticket repository. NewInstance fixes the ticket list, ticket type, adapter kind, group id
 * and overscroll mode before the view is built. OnCreateView then picks a ListView or
 * OverscrollListView and a TicketAdapter or DelayRepayAdapter from those flags. A tap either
 * raises TicketClick or opens GroupedTicketsActivity for a group of tickets. The list is reloaded
 * on resume, on a TicketsLoadedNotification message and after a completed pull, each time
 * replacing the adapter while keeping the scroll position.
 */
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Linq;
using TinyIoC;
using Wallet.Core;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;
using Wallet.Core.Notifications;
using Wallet.Droid.Adapters;
using Wallet.Droid.Interfaces;
using Wallet.Droid.Utilities;
using Wallet.Droid.Views;

namespace Wallet.Droid.Fragments {
    public class TicketListFragment : Android.Support.V4.App.Fragment {
        private List<Ticket> _tickets = new List<Ticket>();
        private event EventHandler<TicketClickEventArgs> TicketClickEvent;
        private Ticket.TicketType _type;
        private BaseAdapter<Ticket> _adapter;
        private View _layout;
        private ListView _listview;
        private TextView _noTicketsTv;
        private FrameLayout _noTicketContainer;
        /// <summary>
        /// True while the swipe indicator is showing; ShowSwipeDown does its one-time setup only
        /// when this is false, and HideSwipeDown clears it.
        /// </summary>
        private bool _setup;
        /// <summary>
        /// Set when a pull reaches the threshold so that one gesture starts only one reload; only
        /// the ScrollCanceled handler clears it.
        /// </summary>
        private bool _triggered;
        /// <summary>
        /// Pull distance so far, in the same units as the progress bars: positive means pulled
        /// down, and reaching _bar1.Max starts a reload.
        /// </summary>
        private int _accumulatedDeltaY;
        /// <summary>
        /// The swipe text as inflated, saved so ShowSwipeDown can put it back after
        /// SwipeActionTriggered swaps in the updating message.
        /// </summary>
        private string _swipeTextMsg;
        private ObjectAnimator _bar1Fade, _bar2Fade;
        private LinearLayout _loadingBars;
        private ProgressBar _bar1, _bar2;
        private TextView _swipeText;
        private int _actionBarSize;
        private bool _isOverscroll;
        public const string Name = "TicketListFragment";
        /// <summary>
        /// When true, TicketAdapter is used and tickets are looked up by type; when false,
        /// DelayRepayAdapter shows delay-repay tickets.
        /// </summary>
        private bool _normalAdapter;
        /// <summary>
        /// Null or empty means the full list; otherwise only this group's tickets are shown, the
        /// count line appears and taps never open a grouped view.
        /// </summary>
        private string _groupId;
        
        public event EventHandler<TicketClickEventArgs> TicketClick {
            add { TicketClickEvent += value; }
            remove { TicketClickEvent -= value; }
        }

        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);

            DensityHelper.Init(Resources.DisplayMetrics);
            // The empty-list message is built once in code and later added as the list's header
            // row, so it scrolls with the tickets and is shown or hidden rather than removed.
            _noTicketContainer = new FrameLayout(Activity);
            _noTicketContainer.LayoutParameters = new AbsListView.LayoutParams(AbsListView.LayoutParams.MatchParent, AbsListView.LayoutParams.WrapContent);
            _noTicketsTv = new TextView(Activity);
            _noTicketsTv.SetTextAppearance(Activity, Resource.Style.SubHeader);
            _noTicketsTv.LayoutParameters = new AbsListView.LayoutParams(AbsListView.LayoutParams.MatchParent, AbsListView.LayoutParams.WrapContent);
            _noTicketsTv.Text = GetString(Resource.String.noTickets);
            _noTicketContainer.AddView(_noTicketsTv);

            // Paired with the Unsubscribe in OnDestroy; while the subscription lasts, every
            // loaded-tickets message reloads the list.
            Xamarin.Forms.MessagingCenter.Subscribe<TicketsLoadedNotification>(this, "TicketsLoadedNotification", (msg) => {
                Console.WriteLine("TicketListFragment refresh");
                RefreshListData();
            });
        }

        public override void OnDestroy() {
            base.OnDestroy();
            Xamarin.Forms.MessagingCenter.Unsubscribe<TicketsLoadedNotification>(this, "TicketsLoadedNotification");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            _layout = inflater.Inflate(Resource.Layout.TicketListFragment, container, false);
            var layout = _layout.FindViewById<RelativeLayout>(Resource.Id.ticket_cell_layout_relative);
            _listview = CreateListView();
            _listview.Focusable = true;
            _listview.LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            var space = TypedValue.ApplyDimension(ComplexUnitType.Dip, 8, Resources.DisplayMetrics);
            _listview.Divider = new ColorDrawable(Color.Transparent);
            layout.AddView(_listview);

            // The header is added before the adapter is assigned, as older ListView versions
            // require, and it takes position 0, which the click handler offsets.
            _listview.AddHeaderView(_noTicketContainer);
            if (_tickets.Count == 0) {
                _noTicketsTv.Visibility = ViewStates.Visible;
            } else {
                _noTicketsTv.Visibility = ViewStates.Gone;
            }

            _adapter = CreateAdapter();
            _listview.Adapter = _adapter;

            _listview.DividerHeight = (int)space;

            _listview.ItemClick += (sender, args) => {
                // Position 0 is the no-tickets header, so list position 3 is adapter index 2; a
                // tap on the header gives -1 and is ignored.
                var index = args.Position - 1;
                if (index < _adapter.Count && index >= 0) {
                    var t = _adapter[index];
                    var group = string.IsNullOrEmpty(_groupId);
                    // A single ticket, a fragment already showing one group, or the delay-repay
                    // list raises TicketClick; otherwise a group of several tickets opens
                    // GroupedTicketsActivity with the ticket type and that group's id.
                    if (t.GroupingCount == 1 ||  !group || !_normalAdapter) {
                        OnTicketClick(new TicketClickEventArgs() { Ticket = t });
                    } else {
                        var groupId = t.GroupId;
                        var intent = new Intent(Activity, typeof(GroupedTicketsActivity));
                        intent.PutExtra("Type", (int)_type);
                        intent.PutExtra("GroupId", groupId);
                        StartActivity(intent);
                    }
                }
            };

            var count = _layout.FindViewById<TextView>(Resource.Id.ticket_totals_count);
            if (!string.IsNullOrEmpty(_groupId)) {
                count.Visibility = ViewStates.Visible;
                count.Text = string.Format(GetString(Resource.String.ticketList_viewing), _tickets.Count);
            } else {
                count.Visibility = ViewStates.Gone;
            }
            if (_isOverscroll) {
                _loadingBars = _layout.FindViewById<LinearLayout>(Resource.Id.loading_bars);
                _bar1 = _layout.FindViewById<ProgressBar>(Resource.Id.progressbarOrange);
                _bar2 = _layout.FindViewById<ProgressBar>(Resource.Id.progressbarRed);
                _swipeText = _layout.FindViewById<TextView>(Resource.Id.swipe_text);
                var empty = _layout.FindViewById<View>(Resource.Id.loading_bars_empty);
                // The theme's action bar height sets the spacer's height and how far the swipe
                // text slides in from.
                var styledAttributes = Activity.Theme.ObtainStyledAttributes(new[] { Android.Resource.Attribute.ActionBarSize });
                _actionBarSize = (int)styledAttributes.GetDimension(0, 0);

                empty.LayoutParameters.Height = _actionBarSize;

                SetupSwipeToRefresh();
            }
            // Grouped or plain lists get an 8dp inset on every side; the top-level overscroll list
            // is left edge to edge.
            if (!string.IsNullOrEmpty(_groupId) || !_isOverscroll) {
                int margin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 8, Resources.DisplayMetrics);
                layout.SetPadding(margin, margin, margin, margin);
            }
            return _layout;
        }

        private CustomBaseAdapter<Ticket> CreateAdapter() {
            // Called from OnCreateView and after each reload, so the adapter is built over
            // whichever list _tickets holds at that moment.
            if (_normalAdapter) {
                return new TicketAdapter(Activity, _tickets, _type);
            } else {
                return new DelayRepayAdapter(Activity, _tickets);
            }
        }

        private ListView CreateListView() {
            // Only OverscrollListView raises the overscroll events that SetupSwipeToRefresh
            // listens to.
            if (_isOverscroll) {
                return new OverscrollListView(Activity);
            } else {
                return new ListView(Activity);
            }
        }

        public override void OnResume() {
            base.OnResume();
            // Reloads on every resume, including a return from GroupedTicketsActivity.
            RefreshListData();
        }

        public static TicketListFragment NewInstance(List<Ticket> aTickets, Ticket.TicketType aType, bool aNormalAdapter, string aGroupId, bool aOverscroll = true) {
            // Settings are written straight to fields rather than to Arguments; a null list
            // becomes empty, and overscroll defaults to on.
            if (aTickets == null) {
                aTickets = new List<Ticket>();
            }
            return new TicketListFragment() { _tickets = aTickets, _type = aType, _isOverscroll = aOverscroll, _groupId = aGroupId, _normalAdapter = aNormalAdapter };
        }

        protected virtual void OnTicketClick(TicketClickEventArgs e) {
            // No event is raised while the fragment's ticket list is empty.
            if (_tickets.Count > 0) {
                var handler = TicketClickEvent;
                if (handler != null) {
                    handler(this, e);
                }
            }
        }

        void SetupSwipeToRefresh() {
            // Does nothing for a plain ListView, so the swipe views stay unused.
            if (_listview is OverscrollListView) {
                _swipeTextMsg = _swipeText.Text;
                foreach (var progressBar in new[] { _bar1, _bar2 }) {
                    var drawable = progressBar.ProgressDrawable as LayerDrawable;
                    if (drawable != null) {
                        // A transparent background layer leaves only the filled part of each bar
                        // visible.
                        drawable.SetDrawableByLayerId(Android.Resource.Id.Background, new ColorDrawable(Color.Transparent));
                    }
                }

                ((OverscrollListView)_listview).OverScrolled += (deltaY) => {
                        // deltaY is negated and divided by DensityHelper.ScalingFactor, so a
                        // deltaY of -30 with a factor of 2 adds 15 and a positive deltaY shrinks
                        // the total.
                        _accumulatedDeltaY += -(int)(deltaY / DensityHelper.ScalingFactor);
                        _bar1.Progress = _bar2.Progress = _accumulatedDeltaY;
                        // At or below zero the indicator hides and the total is clamped to 0; at
                        // or past the bar maximum a reload starts; in between the indicator is
                        // shown.
                        if (_accumulatedDeltaY <= 0) {
                            HideSwipeDown();
                            _accumulatedDeltaY = 0;
                        } else if(_accumulatedDeltaY >= _bar1.Max) {
                            SwipeActionTriggered();
                        }
                        else {
                            ShowSwipeDown();
                        }
                };
                ((OverscrollListView)_listview).ScrollCanceled += () => {
                        // The end of the gesture hides the indicator and clears _triggered, which
                        // is the only place a new reload is re-armed.
                        HideSwipeDown();
                        _triggered = false;
                        _accumulatedDeltaY = 0;
                };
                ((OverscrollListView)_listview).OverScrollCanceled += () => {
                    // The end of an overscroll only resets the distance; _triggered stays set
                    // until ScrollCanceled.
                    _accumulatedDeltaY = 0;
                };
            }
        }

        private void ShowSwipeDown() {
            // Runs once per showing: HideSwipeDown clears _setup, so the next pull repeats this
            // setup.
            if (!_setup) {
                Activity.ActionBar.Hide();
                // Fades left over from an earlier hide are cancelled so they stop pulling the bars
                // back to 0 while the user drags.
                if (_bar1Fade != null) {
                    _bar1Fade.Cancel();
                    _bar1Fade = null;
                }

                if (_bar2Fade != null) {
                    _bar2Fade.Cancel();
                    _bar2Fade = null;
                }

                _swipeText.Text = _swipeTextMsg;
                // The text starts above its place by the action bar height plus its own height
                // plus 4 pixels, then slides to 0 after 50 ms.
                _swipeText.TranslationY = -(_actionBarSize + _swipeText.Height + 4);
                _swipeText.Visibility = ViewStates.Visible;
                _swipeText.Animate().TranslationY(0).SetStartDelay(50).Start();

                // The distance gathered before the indicator appeared is dropped, so the threshold
                // counts from this point.
                _accumulatedDeltaY = 0;

                _setup = true;
            }
            _loadingBars.Visibility = ViewStates.Visible;
        }

        private void HideSwipeDown() {
            Activity.ActionBar.Show();
            _swipeText.Visibility = ViewStates.Invisible;
            // Each bar animates from its current progress to 0 over 250 ms; the bar container is
            // hidden only when the second fade ends.
            _bar1Fade = ObjectAnimator.OfInt(_bar1, "progress", new[] { _bar1.Progress, 0 });
            _bar1Fade.SetDuration(250);
            _bar1Fade.Start();

            _bar2Fade = ObjectAnimator.OfInt(_bar2, "progress", new[] { _bar2.Progress, 0 });
            _bar2Fade.SetDuration(250);
            _bar2Fade.Start();

            _bar2Fade.AnimationEnd += (sender, e) => {
                _loadingBars.Visibility = ViewStates.Gone;
            };
            _setup = false;
        }

        private void SwipeActionTriggered() {
            // OverScrolled keeps calling this while the total stays at or above the maximum, so
            // later calls in the same gesture return here.
            if (_triggered) {
                return;
            }
            _triggered = true;
            ShowLoading();
            LoadData();

            // The updating message stays until the next ShowSwipeDown restores _swipeTextMsg.
            _swipeText.SetText(Resource.String.tickets_updating);
        }

        private void ShowLoading() {
            // Activity is null once the fragment is detached, which can happen before an awaited
            // load finishes.
            if (Activity != null) {
                Activity.SetProgressBarIndeterminateVisibility(true);
            }
        }

        private void HideLoading() {
            if (Activity != null) {
                Activity.SetProgressBarIndeterminateVisibility(false);
            }
        }

        /// <summary>
        /// The caller does not wait on this. After the awaited repository load, the spinner is
        /// hidden. The list then reloads on success, or a long toast reports the failure if the
        /// fragment is still attached.
        /// </summary>
        async void LoadData() {
            var container = TinyIoCContainer.Current;
            var repository = container.Resolve<ITicketRepository>();
            var success = await repository.Initialise(UserDefaults.GetUsersEmail());
            HideLoading();
            if (success) {
                RefreshListData();
            } else if (Activity != null) {
                Toast.MakeText(Activity, Activity.GetString(Resource.String.tickets_load_error), ToastLength.Long).Show();
            }
        }

        private void RefreshListData() {
            // Only attached overscroll fragments reload; others keep the list given to
            // NewInstance.
            if (Activity != null && _isOverscroll) {
                var repository = TinyIoCContainer.Current.Resolve<ITicketRepository>();
                repository.Initialise(UserDefaults.GetUsersEmail(), false, false);
                // A group id takes priority. Otherwise the normal adapter picks current, previous
                // or all tickets by _type, and the delay-repay adapter takes delay-repay tickets.
                if (string.IsNullOrEmpty(_groupId)) {
                    if (_normalAdapter) {
                        if (_type == Ticket.TicketType.Current) {
                            _tickets = repository.GetCurrentTickets();
                        } else if (_type == Ticket.TicketType.Previous) {
                            _tickets = repository.GetPreviousTickets();
                        } else {
                            _tickets = repository.GetTickets();
                        }
                    } else {
                        _tickets = repository.GetDelayRepayTickets();
                    }
                }else{
                    _tickets = repository.GetTicketsByGroupId(_groupId);
                }
                // The first visible position and its row's top offset are saved so the new adapter
                // reopens at the same spot. The position is restored only if it is below the new
                // count: index 5 is skipped when the list shrank to 3.
                var index = _listview.FirstVisiblePosition;
                var v = _listview.GetChildAt(0);
                var top = (v == null) ? 0 : v.Top;
                
                _adapter = CreateAdapter();
                _listview.Adapter = _adapter;
                if (index < _adapter.Count) {
                    _listview.SetSelectionFromTop(index, top);
                }

                if (_tickets.Count == 0) {
                    _noTicketsTv.Visibility = ViewStates.Visible;
                } else {
                    _noTicketsTv.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Carries the tapped ticket to TicketClick subscribers.
        /// </summary>
        public class TicketClickEventArgs : EventArgs {
            public Ticket Ticket;
        }
    }
}
