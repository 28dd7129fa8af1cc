using System;
using System.Globalization;
using AquaMaster.Core.Helpers;
using Xamarin.Forms;

namespace AquaMaster.App.Converters
{
    /// <summary>
    /// One-way: true for a password type that needs the user's own password, that is neither the
    /// live master password (Normal) nor its stored copy (MasterPassword).
    /// </summary>
    public class PasswordTypeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is PasswordType && (PasswordType)value != PasswordType.Normal
                   && (PasswordType)value != PasswordType.MasterPassword;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
