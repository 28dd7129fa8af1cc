namespace AquaMaster.Core.Communication.DOAP
{
    /// <summary>
    /// Byte order of the device's numbers: least significant byte first.
    /// </summary>
    public static class LittleEndian
    {
        public static byte[] IntToBytes(long value, int byteCount)
        {
            var bytes = new byte[byteCount];
            for (int i = 0; i < byteCount; i++)
            {
                // Bytes beyond byteCount are dropped: 0x1234 with a count of 1 gives {0x34}.
                // Negative values give two's complement bytes.
                bytes[i] = (byte)(value >> (8 * i));
            }

            return bytes;
        }

        public static long BytesToInt(byte[] data, int offset, int byteCount)
        {
            long value = 0;
            // No sign extension: {0xFF, 0xFF} reads as 65535, not -1. A byteCount above 8 pushes
            // out the high bytes.
            for (int i = byteCount - 1; i >= 0; i--)
            {
                value = (value << 8) | data[offset + i];
            }

            return value;
        }
    }
}
