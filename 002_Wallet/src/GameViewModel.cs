/*
 * Lets the game page's view model open the success, failure and how-to-play dialogs by forwarding
 * each call to its IGameView. Each call does nothing when no view is attached.
 */
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Newtonsoft.Json;
using Xamarin.Essentials;
using XLabs;

using Wallet.Models;
using Wallet.Helpers;

namespace Wallet
{
    /// <summary>
    /// View model class for game page.
    /// </summary>
    public class GameViewModel : ViewModels.HeaderBasePageViewModel<IGameView>
	{
	
		public void ShowDialogSuccess(string message)
		{
			View?.ShowDialogSuccess(message);
		}

		public void ShowDialogFailed(string message)
		{
			View?.ShowDialogFailed(message);
		}

		public void ShowDialogHowToPlay(string how_to_play, string term_and_conditions)
		{
			View?.ShowDialogHowToPlay(how_to_play, term_and_conditions);
		}
	}
}
