using AquaMaster.Core.AmDevice.Definition;

namespace AquaMaster.Core.Services.CurrentDevice
{
    using AquaMaster.Core.AmDevice;

    /// <summary>
    /// The device the screens show, with the pages of its definition.
    /// </summary>
    public interface ICurrentDevice
    {
        /// <summary>
        /// Null when no device is current.
        /// </summary>
        AmDevice AmDevice { get; }

        PageDefinition PVPage { get; }

        PageDefinition ConfigPage { get; }

        PageDefinition DiagnosticPage { get; }

        /// <summary>
        /// Makes the device current: links its definition and pages, remembers it as the last
        /// device and publishes CurrentDeviceChangedEvent.
        /// </summary>
        void AssignCurrentDevice(AmDevice device);

        void CleanCurrentDevice();
    }
}
