using System.Collections;
using AquaMaster.Core.AmDevice;

namespace AquaMaster.Core.Helpers
{
    public static class SecurityHelper
    {
        /// <summary>
        /// True when the bit is set in the device's security value (bit 0 is the lowest bit of the
        /// first byte). A missing security value, or a bit beyond it, is locked.
        /// </summary>
        public static bool IsUnlocked(this DeviceValue security, byte bit)
        {
            if (security?.Value == null || bit >= security.Value.Length * 8)
                return false;

            return new BitArray(security.Value)[bit];
        }
    }
}
