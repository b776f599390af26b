/*
 * Serves as the view model for the template preview page.
 */
namespace Wallet.Scenes.TemplatePreview
{
	public class TemplatePreviewViewModel: ViewModels.HeaderBasePageViewModel<ITemplatePreviewView>
	{
		public TemplatePreviewViewModel()
		{
		}
	}
}
