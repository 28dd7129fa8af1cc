using System;
using System.Globalization;
using Xamarin.Forms;
using ValueDataType = AquaMaster.Core.AmDevice.Definition.AquaMaster.valueDataType;
using ValueDataTypeMap = AquaMaster.Core.AmDevice.Definition.AquaMaster.ValueDataTypeMap;

namespace AquaMaster.App.Converters
{
    /// <summary>
    /// One-way: the data type name of a value gives the keyboard for editing it, numeric for the
    /// number types and the text keyboard for the rest.
    /// </summary>
    public class DataTypeToKeyboardConverter : IValueConverter
    {
        private static readonly string[] NumericTypes =
        {
            ValueDataType.AmDataTypeByte.ToString(), ValueDataType.AmDataTypeInt16.ToString(),
            ValueDataType.AmDataTypeInt32.ToString(), ValueDataType.AmDataTypeSbyte.ToString(),
            ValueDataType.AmDataTypeSInt16.ToString(), ValueDataType.AmDataTypeSInt32.ToString(),
            ValueDataType.AmDataTypeFloat.ToString(), ValueDataType.AmDataTypeDouble.ToString()
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dataType = value as string;
            return dataType != null && Array.IndexOf(NumericTypes, ValueDataTypeMap.ToAmDataType(dataType)) >= 0
                ? Keyboard.Numeric
                : Keyboard.Text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
