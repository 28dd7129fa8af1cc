using System;
using System.Globalization;
using Xamarin.Forms;

namespace AquaMaster.App.Converters
{
    /// <summary>
    /// One-way: true when the value is a string with any non-blank character.
    /// </summary>
    public class StringNotEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrWhiteSpace(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
