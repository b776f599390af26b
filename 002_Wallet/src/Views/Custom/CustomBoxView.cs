/*
 * A BoxView that stores an id, a page id and a run-time style class, then applies theme and
 * display settings once both ids are set.
 */
using Wallet.Helpers;

namespace Wallet.Views.Custom
{
	public class CustomBoxView : Xamarin.Forms.BoxView, ICustomControl
	{
		#region ICustomControl implementation
		public string ControlId { get; set; }
		public string ControlType { get { return GetType().BaseClassName(); } }
		public string PageId { get; set; }
		public string RunTimeStyleClass { get; set; }
		#endregion
		public CustomBoxView (string id = null, string pageId = null)
		{
			this.ControlId = id;
			this.PageId = pageId;
			this.ApplyTheme();
			this.ApplyDisplayConfig();
		}
	}
}
