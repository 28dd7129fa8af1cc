using System.Collections.Generic;
using AquaMaster.Core.AmDevice.Definition.AquaMaster;

namespace AquaMaster.Core.Services.DDFDevicesService
{
    /// <summary>
    /// The device description files (DDF) the app supports: the built-in defaults and the files
    /// the user added, stored as "&lt;DeviceTypeName&gt;.xml" in the persistent store.
    /// </summary>
    public interface IDDFDevicesService
    {
        /// <summary>
        /// Every stored definition that can be read, the defaults included.
        /// </summary>
        IEnumerable<DeviceDefinition> GetAllDevices();

        /// <summary>
        /// The built-in definition of the device type, null when there is none.
        /// </summary>
        DeviceDefinition GetDefault(string deviceTypeName);

        /// <summary>
        /// Stores each built-in definition whose file is missing and lists it as supported.
        /// </summary>
        void CopyDDFIfNotExists();

        /// <summary>
        /// Stores a definition file the user picked under its device type name, replacing the
        /// stored one of that type; false when the text is not a definition.
        /// </summary>
        bool AddDdf(string ddf);
    }
}
