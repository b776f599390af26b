/*
 * A frame that stores its control and page ids, then applies display configuration and theme
 * styling to itself when constructed.
 */
using Wallet.Helpers;

namespace Wallet.Views.Custom
{
	public class CustomFrame:Xamarin.Forms.Frame,ICustomControl
	{
		public CustomFrame(string id=null,string pageId=null)
		{
			ControlId=id;
			PageId = pageId;

			//CR 12122018
			LayoutHelper.ApplyDisplayConfig(this);

			ThemeHelper.ApplyTheme(this);
		}
		#region ICustomControl implementation

		public string ControlId {
			get;
			set;
		}

        public string PageId
		{
            get;
            set;
		}

		/// <summary>
		/// Computed from the instance's runtime type on every read rather than stored.
		/// </summary>
		public string ControlType { get { return WalletExtension.BaseClassName(this.GetType());  } }
		public string RunTimeStyleClass { get; set; }
		#endregion
	}
}
