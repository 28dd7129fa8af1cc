/*
 * Holds the device the screens show and the three pages of its definition, and tells subscribers
 * through the messenger whenever the current device is set or cleared. AssignCurrentDevice finds
 * the definition by the device's type among the stored definitions, falls back to the built-in
 * one, links it to the device and then publishes. CleanCurrentDevice sets everything to null. Both
 * record the device's repository id, or Guid.Empty, in Settings.LastDeviceId.
 */
using System;
using System.Linq;
using AquaMaster.Core.AmDevice.Definition;
using AquaMaster.Core.Events.Application;
using AquaMaster.Core.Services.DDFDevicesService;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Services.CurrentDevice
{
    using AquaMaster.Core.AmDevice;

    public class CurrentDeviceService : ICurrentDevice
    {
        private readonly IDDFDevicesService _ddfDevicesService;
        private readonly IMvxMessenger _messenger;

        public CurrentDeviceService(IDDFDevicesService ddfDevicesService, IMvxMessenger messenger)
        {
            _ddfDevicesService = ddfDevicesService;
            _messenger = messenger;
        }

        public AmDevice AmDevice { get; private set; }

        public PageDefinition PVPage { get; private set; }

        public PageDefinition ConfigPage { get; private set; }

        public PageDefinition DiagnosticPage { get; private set; }

        /// <summary>
        /// The definition is the stored one of the device's type, else the built-in default. It is
        /// read anew for every assignment, so the values the pages write into its data objects
        /// belong to this device only.
        /// </summary>
        public void AssignCurrentDevice(AmDevice device)
        {
            if (device == null)
                throw new ArgumentNullException(nameof(device));

            var deviceType = device.CurrentDeviceInfo.DeviceType;
            // GetAllDevices parses every stored definition on each call. A type with neither a
            // stored nor a built-in definition leaves DeviceDef null, and then all three pages are
            // null too.
            device.DeviceDef = _ddfDevicesService.GetAllDevices().FirstOrDefault(d => d.DeviceTypeName == deviceType)
                               ?? _ddfDevicesService.GetDefault(deviceType);

            // These are set before publishing, so event handlers read the new device and pages.
            AmDevice = device;
            PVPage = device.DeviceDef?.ProcessValuesPage;
            ConfigPage = device.DeviceDef?.ConfigurationPage;
            DiagnosticPage = device.DeviceDef?.DiagnosticPage;

            Settings.LastDeviceId = device.CurrentDeviceInfo.Id;
            _messenger.Publish(new CurrentDeviceChangedEvent(this));
        }

        public void CleanCurrentDevice()
        {
            PVPage = null;
            ConfigPage = null;
            DiagnosticPage = null;
            AmDevice = null;

            Settings.LastDeviceId = Guid.Empty;
            _messenger.Publish(new CurrentDeviceChangedEvent(this));
        }
    }
}
