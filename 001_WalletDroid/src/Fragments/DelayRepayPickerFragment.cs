/*
 * Lets the user pick a station by name from an autocomplete field and returns its code to the
 * hosting activity as the action of the result intent. All stations are loaded from the station
 * service when the view is created. Their names feed the dropdown, and a name-to-code map resolves
 * the choice. The direction, one of the picker activity's request codes, only chooses the title.
 */
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Java.Util;
using TinyIoC;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;

namespace Wallet.Droid.Fragments
{
	public class DelayRepayPickerFragment : Fragment, AdapterView.IOnItemClickListener, AdapterView.IOnItemSelectedListener
	{
		private TextView _mTitle;
		private AutoCompleteTextView _mEditText;
		private IStationService _mStationService;
		private IList<Station> _mStations;
		private HashMap _mStationHash;
		private int _direction;

		/// <summary>
		/// Used by the framework when it re-creates the fragment; the direction is read back
		/// from the arguments.
		/// </summary>
		public DelayRepayPickerFragment() : base()
		{
		}

		/// <summary>
		/// Stores the direction in the arguments so it survives re-creation from saved state.
		/// </summary>
		public DelayRepayPickerFragment(int aDirection) : base()
		{
			_direction = aDirection;
			var args = new Bundle ();
			args.PutInt ("direction", aDirection);
			Arguments = args;
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Arguments take precedence over the field, so a fragment re-created through the
			// parameterless constructor still knows its direction.
			if (Arguments != null) {
				_direction = Arguments.GetInt ("direction");
			}
			var view = inflater.Inflate (Resource.Layout.delay_repay_picker, container, false);
			_mTitle = view.FindViewById <TextView> (Resource.Id.title);
			_mEditText = view.FindViewById <AutoCompleteTextView> (Resource.Id.editText);

			_mStationService = TinyIoCContainer.Current.Resolve<IStationService> ();
			_mStations = _mStationService.GetStations ();

			// Names are put into the map in list order, so when two stations share a name, the
			// later one's code wins.
			_mStationHash = new HashMap ();
			var arrayOfStations = new Java.Lang.String[_mStations.Count];
			for (var index = 0; index < _mStations.Count; index++) {
				arrayOfStations [index] = new Java.Lang.String (_mStations [index].Name);
				_mStationHash.Put (new Java.Lang.String (_mStations [index].Name), new Java.Lang.String (_mStations [index].Code));
			}
				
			var adapterForStatins = new ArrayAdapter<Java.Lang.String> (Activity, Android.Resource.Layout.SimpleDropDownItem1Line, arrayOfStations);

			_mEditText.Adapter = adapterForStatins;

			// Any other direction leaves the title as the layout defines it.
			if (_direction == DelayRepayPickerActivity.REQUEST_ORIGIN) {
				_mTitle.Text = GetString (Resource.String.txt_return_picker_origin);
			}

			if (_direction == DelayRepayPickerActivity.REQUEST_DEST) {
				_mTitle.Text = GetString (Resource.String.txt_return_picker_destination);
			}

			_mEditText.OnItemClickListener = this;
			_mEditText.OnItemSelectedListener = this;

			return view;
		}

		public void OnItemClick (AdapterView parent, View view, int position, long id)
		{
			HandleClick (parent, view, position, id);
		}

		private void HandleClick(AdapterView parent, View view, int position, long id) {

			// The position is looked up in the adapter, so it matches what the dropdown showed,
			// and the chosen name is then mapped back to its code.
			Java.Lang.String selectedStation = (Java.Lang.String) _mEditText.Adapter.GetItem (position);
			Java.Lang.String correspondingStationCode = (Java.Lang.String)_mStationHash.Get (selectedStation);

			// The station code travels as the intent's action string; the activity is then
			// finished with result Ok.
			Intent resultData = new Intent (new string (correspondingStationCode.ToCharArray()));
			Activity.SetResult (Android.App.Result.Ok, resultData);
			Activity.Finish ();
		}

		public void OnItemSelected (AdapterView parent, View view, int position, long id)
		{
			// Selection is handled the same way as a click, so either one finishes the activity
			// with the chosen station.
			HandleClick (parent, view, position, id);
		}

		/// <summary>
		/// Nothing is returned when the selection is cleared.
		/// </summary>
		public void OnNothingSelected (AdapterView parent)
		{
		}
	}
}
