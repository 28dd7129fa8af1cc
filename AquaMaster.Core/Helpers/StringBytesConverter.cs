using System.Text;

namespace AquaMaster.Core.Helpers
{
    /// <summary>
    /// Text values of the device: ASCII bytes without terminator; trailing NULs are padding.
    /// </summary>
    public static class StringBytesConverter
    {
        public static string GetString(byte[] bytes)
        {
            if (bytes == null)
                return string.Empty;

            return Encoding.ASCII.GetString(bytes).TrimEnd('\0');
        }
    }
}
