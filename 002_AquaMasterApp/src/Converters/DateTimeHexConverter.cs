using System;
using System.Globalization;
using Xamarin.Forms;

namespace AquaMaster.App.Converters
{
    /// <summary>
    /// Two-way between the hex text of a DateTime binary form (as AquaMasterByteArrayValueConverter
    /// writes a device date) and a DateTime? for the date-time editor.
    /// </summary>
    public class DateTimeHexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return FromHex(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime ? ((DateTime)value).ToUniversalTime().ToBinary().ToString("x") : string.Empty;
        }

        internal static DateTime? FromHex(string hex)
        {
            long binary;
            if (string.IsNullOrEmpty(hex) || !long.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out binary))
            {
                return null;
            }

            try
            {
                return DateTime.FromBinary(binary);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
