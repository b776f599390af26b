/*
 * Grid view that stores its control and page ids, then applies display configuration and theme in
 * its constructor; ControlType is derived from its runtime type.
 */
using Wallet.Controls;
using Wallet.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Wallet.Views.Custom
{
	public class CustomGridView : GridView , ICustomControl 
	{
		public CustomGridView(string id = null , string pageId = null)
		{
			this.ControlId = id;
			this.PageId = pageId;
            LayoutHelper.ApplyDisplayConfig(this);
			ThemeHelper.ApplyTheme(this);
		}
		public string ControlId {get;set;}
		public string PageId {get;set;}
		public string ControlType => GetType().BaseClassName();
		public string RunTimeStyleClass {get;set;}
	}
}
