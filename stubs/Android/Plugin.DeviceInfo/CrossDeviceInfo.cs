// Stands in for Plugin.DeviceInfo (Xam.Plugin.DeviceInfo): the device facts the app reads, for the stand-in
// Android phone.
using System;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        private static readonly Lazy<IDeviceInfo> Implementation = new Lazy<IDeviceInfo>(() => new DeviceInfoImplementation());

        public static IDeviceInfo Current => Implementation.Value;
    }

    /// <summary>The stand-in phone: Android, of the version the start sets in AndroidVersion (8.1 unless set).</summary>
    public class DeviceInfoImplementation : IDeviceInfo
    {
        public static Version AndroidVersion { get; set; } = new Version(8, 1);

        public Platform Platform => Platform.Android;

        public Version VersionNumber => AndroidVersion;
    }
}

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform
    {
        Unknown,
        Android,
        iOS,
    }

    public interface IDeviceInfo
    {
        Platform Platform { get; }

        Version VersionNumber { get; }
    }
}
