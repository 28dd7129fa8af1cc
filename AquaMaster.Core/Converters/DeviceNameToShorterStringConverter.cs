/*
 * Shortens a bound text for display: strings up to 20 characters pass through unchanged, longer
 * ones become exactly 20 characters ending in the ellipsis; ConvertBack throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace AquaMaster.Core.Converters
{
    /// <summary>
    /// One-way: a text longer than MaxLength characters is cut to fit, ending in "...".
    /// </summary>
    public class DeviceNameToShorterStringConverter : IValueConverter
    {
        private const int MaxLength = 20;
        private const string Ellipsis = "...";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string gives null.
            var text = value as string;
            if (text == null || text.Length <= MaxLength)
                return text;

            // A 25-character name keeps its first 17 characters plus "...", 20 in all.
            return text.Substring(0, MaxLength - Ellipsis.Length) + Ellipsis;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
