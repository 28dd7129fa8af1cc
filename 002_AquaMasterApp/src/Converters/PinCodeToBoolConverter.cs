using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace AquaMaster.App.Converters
{
    /// <summary>
    /// One-way: true when the text is a complete PIN of four digits.
    /// </summary>
    public class PinCodeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var pin = value as string;
            return pin != null && pin.Length == 4 && pin.All(char.IsDigit);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
