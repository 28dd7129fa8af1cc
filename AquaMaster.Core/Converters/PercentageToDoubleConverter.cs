using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace AquaMaster.Core.Converters
{
    /// <summary>
    /// One-way: a percentage text such as "42.5" or "42,5 %" gives the progress 0.425, held
    /// between 0 and 1; a text without a number gives 0.
    /// </summary>
    public class PercentageToDoubleConverter : IValueConverter
    {
        private static readonly Regex NumberPattern = new Regex(@"-?\d+([.,]\d+)?");

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var match = NumberPattern.Match(value as string ?? string.Empty);
            if (!match.Success)
                return 0d;

            var percent = double.Parse(match.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
            return Math.Max(0d, Math.Min(1d, percent / 100d));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
