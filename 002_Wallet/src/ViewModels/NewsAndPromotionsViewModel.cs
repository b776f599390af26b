/*
 * Builds the carousel items for the news and promotions page and notifies bindings when the
 * carousel position changes. InitializeData picks one of three sources: mobile exclusives when
 * IsMobileExclusive is set, brand news when BrandCode is not blank, and home page news otherwise.
 * Each result becomes a CarouselViewCell whose BindingContext is its index in the result list.
 * Taps on a cell go back to the view through HandleCellGesture.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using Wallet.Views;
using Wallet.Utils;
using Wallet.Models;
using Wallet.Helpers;
using Wallet.Models.Network;
using Wallet.Views.ViewCells;

using Xamarin.Forms;
using System.Linq;

namespace Wallet.ViewModels
{
	public class NewsAndPromotionsViewModel : HeaderBasePageViewModel<INewsAndPromotionsView>, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public string BrandCode { get; set; }
		public bool IsMobileExclusive { get; set; }

		private int _position;


		/// <summary>
		/// These header and subheader heights are passed to every cell created here, so changes
		/// affect only cells built by a later InitializeData.
		/// </summary>
		public double Height_HeaderLabel = 30;
		public double Height_SubHeaderLabel = 30;


		public async Task InitializeData()
		{
			try
			{ 
				IList<NewsPromotionResponse> result; 
				if (IsMobileExclusive)
				{
					result = await WalletService.GetMobileExclusives();
				}
				else if (!string.IsNullOrWhiteSpace(BrandCode))
				{
					result = await WalletService.GetNewsAndPromotionByBrand(BrandCode);
				}
				else
				{
					result = await WalletService.GetNewsAndPromotionHomePage();
				}
				if (result != null && result.Count() > 0)
				{
					// A new collection is created on each successful load, so earlier items are
					// replaced, not appended to.
					ItemsSource = new ObservableCollection<View>();
					for (int i = 0; i < result.Count; i++)
					{
						ItemsSource.Add(new CarouselViewCell(Height_HeaderLabel, Height_SubHeaderLabel, result[i].Header, result[i].SubHeader, result[i].ContentURL, HandleCellGesture) { BindingContext = i });
					}
					//Workaround: News & Promotion carousel should be ring-shape
					if (Device.RuntimePlatform.Equals(Device.Android) && result.Count == 2)
					{
						// Example: with results A and B on Android the cells are A, B, A, B with
						// BindingContext 0, 1, 0, 1, so each duplicate maps back to the same
						// result index.
						for (int i = 0; i < result.Count; i++)
						{
							ItemsSource.Add(new CarouselViewCell(Height_HeaderLabel, Height_SubHeaderLabel, result[i].Header, result[i].SubHeader, result[i].ContentURL, HandleCellGesture) { BindingContext = i });
						}
					}

					// PropertyChanged is raised here only if the previous position was not already
					// 0.
					Position = 0;
					View.UpdateTopUILabels();
				}
				else
				{
					View.UpdateEmptyMessagePage();
				}
			}
			catch (Exception ex)
			{
				App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
				App.Instance.SendExceptionReport();
			}
		}
		public void HandleCellGesture()
		{
			View.HandleCellGesture();
		}

		/// <summary>
		/// List of ViewCell that the carousel view can render items from
		/// </summary>
		public ObservableCollection<View> ItemsSource { get; set; }
		public int Position
		{
			get { return _position; }
			set { 
				SetObservableProperty(ref _position, value);
			}
		}

		#region INotifyPropertyChanged

		protected void OnPropertyChanged(string propertyName)
		{
			var changed = PropertyChanged;
			if (changed == null)
				return;

			changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// CallerMemberName supplies the calling property's name, so Position raises "Position"; a
		/// value equal under the default comparer raises nothing.
		/// </summary>
		protected void SetObservableProperty<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
			{
				return;
			}

			field = value;
			this.OnPropertyChanged(propertyName);
		}
		#endregion
	}
}
