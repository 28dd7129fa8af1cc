using System;
using System.Globalization;
using Xamarin.Forms;

namespace AquaMaster.App.Converters
{
    /// <summary>
    /// One-way: a date-time value as the converter's hex text (DateTime binary form) gives the
    /// local date and time to show; text that is not such a value passes unchanged.
    /// </summary>
    public class DateTimeHexToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var date = DateTimeHexConverter.FromHex(value as string);
            return date.HasValue ? date.Value.ToLocalTime().ToString("g", culture) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
