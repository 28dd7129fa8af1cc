using System;
using System.Globalization;
using Xamarin.Forms;

namespace AquaMaster.App.Converters
{
    /// <summary>
    /// Two-way: true gives false and false gives true; a non-bool counts as false.
    /// </summary>
    public class NegateBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
