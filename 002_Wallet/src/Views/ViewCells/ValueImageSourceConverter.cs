using System;
using Xamarin.Forms;
using Wallet.Models.Network.Responses;
using FFImageLoading.Forms;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using System.Globalization;
using Wallet.Utils;
using Wallet.Models;

namespace Wallet.Views.ViewCells
{
    public class ValueImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be an absolute address; null throws, and a relative or malformed one
            // throws UriFormatException.
            return ImageSource.FromUri(new Uri(value.ToString()));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way binding only.
            throw new NotSupportedException();
        }
    }
}
