using System.Collections.Generic;
using System.Linq;
using AquaMaster.Core.AmDevice.Definition.AquaMaster;
using AquaMaster.Core.Services.CurrentDevice;

namespace AquaMaster.Core.AmDevice
{
    /// <summary>
    /// One known device: its info, the values last read from it and the configuration edits not yet
    /// sent. DeviceDef is not stored; the current-device service links it when the device is assigned.
    /// </summary>
    public class AmDevice
    {
        public AmDeviceInfo CurrentDeviceInfo { get; set; } = new AmDeviceInfo();

        public List<DeviceValue> CurrentValues { get; set; } = new List<DeviceValue>();

        public IList<DeviceValue> EditedConfigValues { get; set; } = new List<DeviceValue>();

        public DeviceDefinition DeviceDef { get; set; }

        /// <summary>
        /// The value of the definition's security data object, or null when the device has none.
        /// </summary>
        public DeviceValue GetSecurityFeature()
        {
            var feature = DeviceDef?.SecurityFeature;
            if (feature == null || CurrentValues == null)
                return null;

            return CurrentValues.FirstOrDefault(v => v.SubSysIndex == feature.SubsysIndex
                                                     && v.DataObjectIndex == feature.DataObjectIndex);
        }
    }
}
