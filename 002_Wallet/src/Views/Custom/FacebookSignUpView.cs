/*
 * Vertical stack of a top label, an image and a bottom label, each created with its own control id
 * on the given page. The optional handler runs when the image is tapped.
 */
using System;
using Wallet.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Wallet.Views.Custom
{
	public class FacebookSignUpView : CustomStackLayout
	{
		public CustomLabel TopLabel {get;set;}
		public CustomLabel NoFBLabel {get;set;}
        public CustomImage ButtonImage
        {
            get;
            set;
        }
		public FacebookSignUpView (EventHandler actTapFB = null , string id = null , string pageId = null,string SignupFbLabelId=null,string DontHaveFBLabelId=null,string SignupFbImgId=null) : base (id , pageId)
		{
			TopLabel = new CustomLabel (SignupFbLabelId, pageId) { Margin = new Thickness (0, 5, 0, 5) };
			NoFBLabel = new CustomLabel (DontHaveFBLabelId, pageId) { Margin = new Thickness (0, 0, 0, 10) };
			ButtonImage = new CustomImage (SignupFbImgId, pageId){ HorizontalOptions = LayoutOptions.FillAndExpand, Aspect = Aspect.AspectFill, Margin = new Thickness (0, 0, 0, 5) };
			// Without a handler no recognizer is attached, so the image does not respond to taps.
			if (actTapFB != null) {
				var tapGestureRecognizer = new TapGestureRecognizer ();
				tapGestureRecognizer.Tapped += actTapFB;
				ButtonImage.GestureRecognizers.Add (tapGestureRecognizer);
			}

			this.HorizontalOptions = LayoutOptions.Fill;
			this.Spacing = 0;
			this.Margin = 0;

			// Child order sets the vertical order: top label, then the image, then the second
			// label.
			this.Children.Add (TopLabel);
			this.Children.Add (ButtonImage);
			this.Children.Add (NoFBLabel);

		}
	}    
}
