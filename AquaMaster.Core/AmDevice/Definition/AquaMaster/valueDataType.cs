namespace AquaMaster.Core.AmDevice.Definition.AquaMaster
{
    /// <summary>
    /// Data type names. The definition file uses the definition vocabulary (Bool ... Mac, BITS,
    /// DATE_TIME, ASCII*); the AmDataType* names are the value converter's own, see ValueDataTypeMap.
    /// </summary>
    public enum valueDataType
    {
        AmDataTypeChar,
        AmDataTypeCharSign,
        AmDataTypeByte,
        AmDataTypeInt16,
        AmDataTypeInt32,
        AmDataTypeSbyte,
        AmDataTypeSInt16,
        AmDataTypeSInt32,
        AmDataTypeString,
        AmDataTypeBit,
        AmDataTypeByteArray,
        AmDataTypeFloat,
        AmDataTypeDouble,
        AmDataTypeAbsTimeInSeconds,
        Bool,
        Byte,
        Dword,
        Word,
        Double,
        Float,
        Int8,
        Int16,
        Int32,
        Mac,
        Date,
        DateTimeExtended,
        DateTimeReduced,
        Time,
        ASCII6,
        QZ_ASCII6,
        ASCII12,
        DATE_TIME,
        BITS
    }
}
