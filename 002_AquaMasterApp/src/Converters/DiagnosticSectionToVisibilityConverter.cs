using System;
using System.Globalization;
using System.Linq;
using AquaMaster.App.UI;
using Xamarin.Forms;

namespace AquaMaster.App.Converters
{
    /// <summary>
    /// One-way: a diagnostic section (Category) shows only when one of its items is available and
    /// has a value, the same rule DiagViewModel.HasAnyDiagnosticInfo applies to the whole page.
    /// </summary>
    public class DiagnosticSectionToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var category = value as Category;
            return category?.Items != null && category.Items.Any(i => i.IsAvailableAndWithValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
