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
            // The value must be an absolute address; null, or a relative or malformed one,
            // gives no image.
            if (value == null || !Uri.TryCreate(value.ToString(), UriKind.Absolute, out var uri))
                return null;
            return ImageSource.FromUri(uri);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way binding only.
            throw new NotSupportedException();
        }
    }
}
