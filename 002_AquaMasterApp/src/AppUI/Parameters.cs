/*
 * Holds three UI helpers: a parser that turns entered text into a value of a device data type, a
 * bindable base class for raising property changes, and a select-list item that shows translated
 * text. The parser works by comparing a normalized type name against the names of the value data
 * type enum. It then either parses the text or runs a format check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using AquaMaster.Core.AmDevice;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Interfaces;
using Xamarin.Forms;
using ValueDataType = AquaMaster.Core.AmDevice.Definition.AquaMaster.valueDataType;

namespace AquaMaster.App.AppUI
{
    public static class DataTypesValidator
    {
        /// <summary>
        /// Characters allowed in a MAC value: upper-case hex digits plus the dash, colon and space
        /// separators.
        /// </summary>
        private static char[] hexCharacters = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', '-', ':', ' ' };

        /// <summary>
        /// Returns an object of mixed meaning. Numeric types give the parsed number on success.
        /// Bool gives back the input string, while Mac and the date and time types give true or
        /// false. A failed parse or an unknown type gives false, so callers must check the returned
        /// type. For example, Byte with "300" gives false, and with "30" it gives the byte 30.
        /// </summary>
        public static object TryPrase(string destinationType, string value)
        {
            // The incoming type name is mapped to the validator's names first, so only mapped
            // names can match the enum names below.
            destinationType = global::AquaMaster.Core.AmDevice.Definition.AquaMaster.ValueDataTypeMap.ToValidatorType(destinationType);
            // Bool text is not parsed and is handed back unchanged.
            if (destinationType == ValueDataType.Bool.ToString())
                return value;
            if (destinationType == ValueDataType.Byte.ToString())
            {
                Byte tryParseByte;
                if (Byte.TryParse(value, out tryParseByte))
                    return tryParseByte;
            }
            else if (destinationType == ValueDataType.Dword.ToString())
            {
                UInt32 tryParseUint32;
                if (UInt32.TryParse(value, out tryParseUint32))
                    return tryParseUint32;
            }
            else if (destinationType == ValueDataType.Word.ToString())
            {
                UInt16 tryParseUint16;
                if (UInt16.TryParse(value, out tryParseUint16))
                    return tryParseUint16;
            }
            else if (destinationType == ValueDataType.Double.ToString())
            {
                // TryParse without a culture uses the current culture, so the decimal separator
                // follows the device locale.
                Double tryParseDouble;
                if (Double.TryParse(value, out tryParseDouble))
                    return tryParseDouble;
            }
            else if (destinationType == ValueDataType.Float.ToString())
            {
                float tryParseFloat;
                if (float.TryParse(value, out tryParseFloat))
                    return tryParseFloat;
            }
            else if (destinationType == ValueDataType.Int8.ToString())
            {
                SByte tryParseSByte;
                if (SByte.TryParse(value, out tryParseSByte))
                    return tryParseSByte;
            }
            else if (destinationType == ValueDataType.Int16.ToString())
            {
                Int16 tryParseInt16;
                if (Int16.TryParse(value, out tryParseInt16))
                    return tryParseInt16;
            }
            else if (destinationType == ValueDataType.Int32.ToString())
            {
                Int32 tryParseInt32;
                if (Int32.TryParse(value, out tryParseInt32))
                    return tryParseInt32;
            }
            else if (destinationType == ValueDataType.Mac.ToString())
            {
                // Upper-casing lets lower-case hex digits pass the check. A null value throws
                // here.
                var valueUpper = value.ToUpper();
                foreach (var ch in valueUpper)
                {
                    if (!hexCharacters.Contains(ch))
                        return false;
                }
                // After the separators are stripped, the digit count must be even. For example,
                // "AA:BB:C" becomes "AABBC", five digits, and gives false. The overall length is
                // not checked.
                if (value.Replace("-", "").Replace(":", "").Replace(" ", "").Length % 2 == 1)
                    return false;
                return true;
            }
            else if (destinationType == ValueDataType.Date.ToString()
                || destinationType == ValueDataType.DateTimeExtended.ToString()
                || destinationType == ValueDataType.DateTimeReduced.ToString()
                || destinationType == ValueDataType.Time.ToString())
            {
                // Date and time types are accepted without looking at the text.
                return true;
            }
            return false;
        }
    }

    public class ObservableObject : BindableObject
    {
        /// <summary>
        /// Always assigns and raises the change, with no equality check, and takes the property
        /// name from the lambda.
        /// </summary>
        public void SetProperty<T>(ref T field, Expression<Func<T>> property, T value)
        {
            field = value;
            OnPropertyChanged(property);
        }

        /// <summary>
        /// Skips both the assignment and the event when the value is equal, and returns false.
        /// CallerMemberName fills in the calling property's name.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            // The lambda body must be a plain member access such as () => Name, or the cast throws
            // InvalidCastException.
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }
    }

    public class SelectListItem
    {
        public string Value { get; set; }
        public string DisplayValue { get; set; }

        /// <summary>
        /// Pickers that show items through ToString display the translated text, while Value keeps
        /// the untranslated key.
        /// </summary>
        public override string ToString()
        {
            return DisplayValue.Translate();
        }
    }
}
