using System;
using System.Globalization;
using Xamarin.Forms;

namespace AquaMaster.App.Converters
{
    /// <summary>
    /// One-way: an image file name gives its ImageSource; an empty name gives no image.
    /// </summary>
    public class StringToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var file = value as string;
            return string.IsNullOrEmpty(file) ? null : ImageSource.FromFile(file);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
