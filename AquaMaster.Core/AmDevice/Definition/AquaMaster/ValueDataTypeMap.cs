using System.Collections.Generic;

namespace AquaMaster.Core.AmDevice.Definition.AquaMaster
{
    /// <summary>
    /// The one mapping between the data type names of the definition file and the names the value
    /// converter (AmDataType*) and the edit validator know.
    /// </summary>
    public static class ValueDataTypeMap
    {
        private static readonly Dictionary<string, valueDataType> ToConverter = new Dictionary<string, valueDataType>
        {
            { valueDataType.Bool.ToString(), valueDataType.AmDataTypeByte },
            { valueDataType.Byte.ToString(), valueDataType.AmDataTypeByte },
            { valueDataType.Int8.ToString(), valueDataType.AmDataTypeSbyte },
            { valueDataType.Int16.ToString(), valueDataType.AmDataTypeInt16 },
            { valueDataType.Word.ToString(), valueDataType.AmDataTypeSInt16 },
            { valueDataType.Int32.ToString(), valueDataType.AmDataTypeInt32 },
            { valueDataType.Dword.ToString(), valueDataType.AmDataTypeSInt32 },
            { valueDataType.Float.ToString(), valueDataType.AmDataTypeFloat },
            { valueDataType.Double.ToString(), valueDataType.AmDataTypeDouble },
            { valueDataType.BITS.ToString(), valueDataType.AmDataTypeBit },
            { valueDataType.DATE_TIME.ToString(), valueDataType.AmDataTypeAbsTimeInSeconds },
            { valueDataType.Date.ToString(), valueDataType.AmDataTypeAbsTimeInSeconds },
            { valueDataType.Time.ToString(), valueDataType.AmDataTypeAbsTimeInSeconds },
            { valueDataType.DateTimeExtended.ToString(), valueDataType.AmDataTypeAbsTimeInSeconds },
            { valueDataType.DateTimeReduced.ToString(), valueDataType.AmDataTypeAbsTimeInSeconds },
            { valueDataType.ASCII6.ToString(), valueDataType.AmDataTypeString },
            { valueDataType.QZ_ASCII6.ToString(), valueDataType.AmDataTypeString },
            { valueDataType.ASCII12.ToString(), valueDataType.AmDataTypeString },
            { valueDataType.Mac.ToString(), valueDataType.AmDataTypeByteArray }
        };

        private static readonly Dictionary<string, valueDataType> ToValidator = new Dictionary<string, valueDataType>
        {
            // Bool is the validator's pass-through: any text is accepted.
            { valueDataType.BITS.ToString(), valueDataType.Bool },
            { valueDataType.ASCII6.ToString(), valueDataType.Bool },
            { valueDataType.QZ_ASCII6.ToString(), valueDataType.Bool },
            { valueDataType.ASCII12.ToString(), valueDataType.Bool },
            { valueDataType.DATE_TIME.ToString(), valueDataType.DateTimeExtended }
        };

        /// <summary>
        /// The converter's name for a definition type name; an AmDataType* or unknown name is
        /// returned unchanged.
        /// </summary>
        public static string ToAmDataType(string dataType)
        {
            valueDataType mapped;
            return dataType != null && ToConverter.TryGetValue(dataType, out mapped) ? mapped.ToString() : dataType;
        }

        /// <summary>
        /// The validator's name for a definition type name; names the validator knows are returned
        /// unchanged.
        /// </summary>
        public static string ToValidatorType(string dataType)
        {
            valueDataType mapped;
            return dataType != null && ToValidator.TryGetValue(dataType, out mapped) ? mapped.ToString() : dataType;
        }
    }
}
