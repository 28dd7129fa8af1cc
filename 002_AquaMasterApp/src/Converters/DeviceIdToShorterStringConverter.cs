using System;
using System.Globalization;
using Xamarin.Forms;

namespace AquaMaster.App.Converters
{
    /// <summary>
    /// One-way: a device id longer than the header has room for keeps its last characters, which
    /// tell devices apart, behind an ellipsis.
    /// </summary>
    public class DeviceIdToShorterStringConverter : IValueConverter
    {
        private const int MaxLength = 12;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var id = value as string;
            if (id == null || id.Length <= MaxLength)
            {
                return id;
            }

            return "..." + id.Substring(id.Length - MaxLength);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
