using System;
using AquaMaster.Core.Helpers;

namespace AquaMaster.Core.Services.CurrentDevice
{
    /// <summary>
    /// What the app keeps about a device besides its values. Id is the key of the device
    /// repository; DeviceId is the id the device reports over NFC.
    /// </summary>
    public class AmDeviceInfo
    {
        public Guid Id { get; set; }

        public string DeviceName { get; set; } = string.Empty;

        public string DeviceId { get; set; }

        public string DeviceType { get; set; }

        public string DeviceTag { get; set; }

        public DateTime? DateLastAccess { get; set; }

        public DateTime DateCreated { get; set; }

        public PasswordType PasswordType { get; set; }

        /// <summary>
        /// The 16-byte key the device's frames are decoded with.
        /// </summary>
        public byte[] Password { get; set; }

        public byte[] UserPassword { get; set; }
    }
}
