/*
 * Converts raw device value bytes to display strings and back, keyed by a data type name from the
 * DDF, and decodes a data object into an enum label or notification image. DecodeDataObject chains
 * BytesToString, GetEnum and GetNotificationImage, and GetEnum reads enum tables from the current
 * device resolved through the MvvmCross container. ToHexString and FromHexToString back the
 * byte-array type. BytesToString, StringToBytes and BytearrayFromString report failure as a
 * message, an empty array or null, while FromHexToString and GetHexVal throw.
 */
using AquaMaster.Core.AmDevice.Definition;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Helpers;
using AquaMaster.Core.Services.CurrentDevice;
using MvvmCross.Platform;

namespace AquaMaster.App.Helpers
{
    using AquaMaster = AquaMaster.Core.AmDevice.Definition.AquaMaster;

    public static class AquaMasterByteArrayValueConverter
    {
        /// <summary>
        /// Multi-byte types are read from offset 0 in the machine's byte order, so trailing bytes
        /// are ignored. Too few bytes make BitConverter throw, which the catch turns into the error
        /// text; for example, two bytes read as Int32 give that message. precision sets the decimal
        /// places for Float and Double.
        /// </summary>
        public static string BytesToString(byte[] byteVal, string dataType, byte bitPosition = 100, byte precision = 2)
        {
            try
            {
                // The DDF's type names are compared in the converter's own vocabulary.
                dataType = AquaMaster.ValueDataTypeMap.ToAmDataType(dataType);
                // Null or empty input gives an empty string whatever the type.
                if (byteVal == null || byteVal.Length < 1)
                {
                    return string.Empty;
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeChar.ToString())
                {
                    return byteVal[0].ToString();
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeCharSign.ToString())
                {
                    return ((sbyte)byteVal[0]).ToString();
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeByte.ToString())
                {
                    return byteVal[0].ToString();
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeInt16.ToString())
                {
                    return BitConverter.ToInt16(byteVal, 0).ToString();
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeInt32.ToString())
                {
                    return BitConverter.ToInt32(byteVal, 0).ToString();
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeSbyte.ToString())
                {
                    return ((sbyte)byteVal[0]).ToString();
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeSInt16.ToString())
                {
                    return BitConverter.ToUInt16(byteVal, 0).ToString();
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeSInt32.ToString())
                {
                    return BitConverter.ToUInt32(byteVal, 0).ToString();
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeString.ToString())
                {
                    return StringBytesConverter.GetString(byteVal);
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeBit.ToString())
                {
                    // BitArray numbers bits upward from the least significant bit of byte 0, so
                    // bitPosition 9 reads bit 1 of byte 1, and a position past the end ends in the
                    // error text. The bool becomes "1" or "0", and the default position 100 always
                    // gives "0".
                    var b = new BitArray(byteVal);
                    return bitPosition != 100 ? Convert.ToInt16(b[bitPosition]).ToString() : "0";
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeByteArray.ToString())
                {
                    return ToHexString(byteVal);
                }
                // N with precision 2 gives two decimals plus group separators in the current
                // culture, e.g. 1234.5 becomes "1,234.50" under an English culture.
                var format = string.Format("N{0}", precision);
                if (dataType == AquaMaster.valueDataType.AmDataTypeFloat.ToString())
                {
                    return BitConverter.ToSingle(byteVal, 0).ToString(format);
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeDouble.ToString())
                {
                    return BitConverter.ToDouble(byteVal, 0).ToString(format);
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeAbsTimeInSeconds.ToString())
                {
                    // The bytes hold unsigned seconds since the Unix epoch in UTC, and the result
                    // is the DateTime's ToBinary form as lowercase hex, which StringToBytes parses
                    // back.
                    var seconds = BitConverter.ToUInt32(byteVal, 0);
                    var date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    date = date.AddSeconds(seconds);
                    return date.ToBinary().ToString("x");
                }
            }
            catch
            {
                // Any exception ends here, including a failed type mapping, a short array or a bad
                // bit position.
                return "Invalid device value type in DDF!";
            }
            // A type that matches no branch falls through to hyphenated hex, e.g. {0x0A, 0x1F}
            // gives "0A-1F".
            return BitConverter.ToString(byteVal);
        }

        /// <summary>
        /// Inverse of BytesToString for the same type names: numbers are parsed in the current
        /// culture and written in machine byte order, strings as UTF-8 and byte arrays from hex.
        /// Blank input, an unmatched type and any parse or range failure all return an empty array,
        /// so callers cannot tell them apart; for example, "300" as Byte overflows and returns
        /// empty.
        /// </summary>
        public static byte[] StringToBytes(string val, string dataType, int position = 0)
        {
            if (string.IsNullOrWhiteSpace(val))
            {
                return new byte[0];
            }

            try
            {
                dataType = AquaMaster.ValueDataTypeMap.ToAmDataType(dataType);
                if (dataType == AquaMaster.valueDataType.AmDataTypeFloat.ToString())
                {
                    return BitConverter.GetBytes(Convert.ToSingle(val));
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeDouble.ToString())
                {
                    return BitConverter.GetBytes(Convert.ToDouble(val));
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeChar.ToString())
                {
                    return new[] { byte.Parse(val) };
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeCharSign.ToString())
                {
                    // The signed value is stored as its two's-complement byte, so "-1" becomes
                    // 0xFF, which BytesToString reads back as -1 for CharSign.
                    return new[] { (byte)Convert.ToSByte(val) };
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeByte.ToString())
                {
                    return new[] { Convert.ToByte(val) };
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeInt16.ToString())
                {
                    return BitConverter.GetBytes(Convert.ToInt16(val));
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeInt32.ToString())
                {
                    return BitConverter.GetBytes(Convert.ToInt32(val));
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeSbyte.ToString())
                {
                    return new[] { (byte)Convert.ToSByte(val) };
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeSInt16.ToString())
                {
                    return BitConverter.GetBytes(Convert.ToUInt16(val));
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeSInt32.ToString())
                {
                    return BitConverter.GetBytes(Convert.ToUInt32(val));
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeString.ToString())
                {
                    return Encoding.UTF8.GetBytes(val);
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeByteArray.ToString())
                {
                    // The hyphenated form BytesToString produces is accepted because separators
                    // are stripped.
                    return val.FromHexToString();
                }
                if (dataType == AquaMaster.valueDataType.AmDataTypeAbsTimeInSeconds.ToString())
                {
                    // Hex is parsed to the ToBinary value and the epoch is subtracted.
                    // Convert.ToUInt32 then rounds the seconds, and a time before 1970 overflows
                    // into the empty-array result.
                    var date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    var seconds = (DateTime.FromBinary(Convert.ToInt64(val, 16)) - date).TotalSeconds;
                    return BitConverter.GetBytes(Convert.ToUInt32(seconds));
                }

            }
            catch (Exception)
            {
            }
            return new byte[0];
        }

        /// <summary>
        /// Raw bytes become text by the object's type and precision. That text then becomes an enum
        /// label if the object names an enum table, and then a notification image name if
        /// displayFormat asks for one.
        /// </summary>
        public static string DecodeDataObject(DataObject dataObject, byte bitPosition, string displayFormat)
        {
            if (dataObject == null)
            {
                return string.Empty;
            }

            return GetNotificationImage(GetEnum(BytesToString(dataObject.Value, dataObject.DataType, bitPosition,dataObject.Precision), dataObject.EnumTableName),
                displayFormat);
        }

        public static string GetEnum(string value, string enumTableName)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            if (string.IsNullOrEmpty(enumTableName))
            {
                return value;
            }
            Dictionary<string, string> enumTable;
            // An unknown table name returns the value unchanged, just as a missing name does.
            if (
                !Mvx.Resolve<ICurrentDevice>()
                    .AmDevice.DeviceDef.EnumDictionaries.TryGetValue(enumTableName, out enumTable))
            {
                return value;
            }
            // If the table lacks the value, TryGetValue sets value to null and null is returned;
            // otherwise the label goes through Translate.
            enumTable.TryGetValue(value, out value);
            if (value == null)
            {
                return null;
            }
            return value.Translate();
        }

        private static string GetNotificationImage(string value, string displayFormat)
        {
            // Only formats containing "_NOTIFICATION" are mapped; any other value passes through.
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(displayFormat) ||
                !displayFormat.Contains("_NOTIFICATION"))
            {
                return value;
            }

            if (value == "0")
            {
                return string.Empty;
            }
            // A non-zero value is replaced by the image keyed on displayFormat, not on the value,
            // so every non-zero value shows the same image. A format missing from the table gives
            // null.
            AquaMaster.DeviceDefinition.NamurImages.TryGetValue(displayFormat, out value);
            return value;
        }

        #region Converters

        /// <summary>
        /// Takes either a brace list of decimal bytes such as "{10, 31}" or an even-length hex
        /// string such as "0A1F", and both give {10, 31}. Convert.ToByte accepts the space
        /// BytearrayToString puts after each comma. Empty, null or odd-length input and any bad
        /// digit all return null.
        /// </summary>
        public static byte[] BytearrayFromString(this string byteArrayString)
        {
            byte[] result = null;
            try
            {
                if (byteArrayString != string.Empty)
                {
                    byteArrayString = byteArrayString.ToUpper();
                    if (byteArrayString[0] == '{' && byteArrayString[byteArrayString.Length - 1] == '}')
                    {
                        byteArrayString = byteArrayString.Substring(1, byteArrayString.Length - 2);
                        var stringArray = byteArrayString.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        result = new byte[stringArray.Count()];
                        var i = 0;
                        foreach (string s in stringArray)
                        {
                            result[i++] = Convert.ToByte(s);
                        }
                    }
                    else
                    {
                        var numberChars = byteArrayString.Length;
                        if (numberChars % 2 == 0)
                        {
                            var bytes = new byte[numberChars / 2];
                            for (var i = 0; i < numberChars; i += 2)
                                bytes[i / 2] = Convert.ToByte(byteArrayString.Substring(i, 2), 16);
                            result = bytes;
                        }
                        else
                        {
                            throw new FormatException("Hex string must have even number of hex digits.");
                        }
                    }
                }
            }
            catch
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// Writes the brace form BytearrayFromString reads, e.g. {1, 2} becomes "{1, 2}", and an
        /// empty array gives "{}".
        /// </summary>
        public static string BytearrayToString(this byte[] byteArray)
        {
            var output = new StringBuilder("{");
            var afterFirst = false;
            foreach (byte b in byteArray)
            {
                if (afterFirst)
                {
                    output.Append(", ");
                }
                else afterFirst = true;
                output.Append(b);
            }
            output.Append("}");

            return output.ToString();
        }

        public static string ToHexString(this byte[] byteArray)
        {
            return BitConverter.ToString(byteArray);
        }

        public static byte[] FromHexToString(this string hex)
        {
            // Because '-', ':' and space are stripped first, "0A-1F", "0A:1F" and "0A1F" all give
            // {10, 31}.
            hex = hex.Replace("-", "").Replace(":", "").Replace(" ", "");

            if ((hex.Length % 2) == 1)
                throw new Exception("The binary key cannot have an odd number of digits");

            var arr = new byte[hex.Length >> 1];

            for (var i = 0; i < (hex.Length >> 1); ++i)
            {
                // Byte i takes characters 2i and 2i+1 as high and low nibble; for "1F" that is (1
                // << 4) + 15 = 31.
                arr[i] = (byte)((GetHexVal(hex[i << 1]) << 4) + (GetHexVal(hex[(i << 1) + 1])));
            }

            return arr;
        }

        public static int GetHexVal(char hex)
        {
            if (!Uri.IsHexDigit(hex))
                throw new Exception("The binary key cannot have a character that is not a hex digit");

            var val = (int)hex;
            // Maps by character code: digits 48–57 subtract 48, 'A'–'F' (65–70) subtract 55 and
            // 'a'–'f' (97–102) subtract 87. For example, 'B' is 66 − 55 = 11 and 'b' is 98 − 87 =
            // 11.
            return val - (val < 58 ? 48 : (val < 97 ? 55 : 87));
        }

        #endregion
    }
}
