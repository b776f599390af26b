/*
 * Binds the map view to the shared header page view model base and adds no members of its own.
 */
using CocosSharp;
using Xamarin.Forms.Maps;
using Xamarin.Forms;
using Wallet.Models;

using Wallet.Views;
using Wallet.Helpers;
using Plugin.Geolocator.Abstractions;
using Wallet.Utils;

namespace Wallet.ViewModels
{
	public class MapViewModel:HeaderBasePageViewModel<IMapView>
	{

	}
}
