/*
 * Turns a bound boolean into a colour: true gives red, and false, null or any non-boolean value
 * gives transparent. Converting back throws, so it suits one-way bindings only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace AquaMaster.App.Converters
{
    public class BoolToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var color = Color.Transparent;
            if (!(value is bool)) return color;
            if ((bool)value)
            {
                color = Color.Red;
            }
            return color;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
