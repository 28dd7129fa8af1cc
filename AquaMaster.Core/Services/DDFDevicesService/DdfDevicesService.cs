/*
 * Supplies device definitions parsed from DDF text. Built-in ones come from embedded resources;
 * the others come from the persistent store, under the names listed in Settings.SupportedDevices.
 * GetAllDevices first copies any missing built-in file into the store, so the defaults are read
 * from there like the user's files. It then parses each listed file. AddDdf parses before writing,
 * so text that does not parse is neither stored nor listed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AquaMaster.Core.AmDevice.Definition.AquaMaster;

namespace AquaMaster.Core.Services.DDFDevicesService
{
    public class DdfDevicesService : IDDFDevicesService
    {
        /// <summary>
        /// Device type names of the built-in definitions; each is the embedded resource
        /// "AquaMaster.Core.Resources.&lt;name&gt;.xml".
        /// </summary>
        private static readonly string[] DefaultDevices = { "AquaMaster4" };

        private readonly IPersistentStore _persistentStore;

        public DdfDevicesService(IPersistentStore persistentStore)
        {
            _persistentStore = persistentStore;
        }

        public IEnumerable<DeviceDefinition> GetAllDevices()
        {
            CopyDDFIfNotExists();

            // Definitions that parse to null are left out. ToList parses once here, not again on
            // each enumeration.
            return Settings.SupportedDevices
                .Select(name => DeviceDefinition.Parse(_persistentStore.ReadDdfFromFile(name)))
                .Where(definition => definition != null)
                .ToList();
        }

        public DeviceDefinition GetDefault(string deviceTypeName)
        {
            // Only names in DefaultDevices are looked up, so other types never reach the resource
            // lookup.
            return DefaultDevices.Contains(deviceTypeName)
                ? DeviceDefinition.Parse(ReadDefaultDdf(deviceTypeName))
                : null;
        }

        public void CopyDDFIfNotExists()
        {
            foreach (var name in DefaultDevices)
            {
                if (!_persistentStore.CheckDDFExists(name))
                    _persistentStore.WriteDdfToFile(name, ReadDefaultDdf(name));
                // The name is listed even when its file already existed; this runs for each
                // default on every call.
                Settings.AddSupportedDevice(name);
            }
        }

        public bool AddDdf(string ddf)
        {
            var definition = DeviceDefinition.Parse(ddf);
            if (definition == null)
                return false;

            // The file is named after the parsed type name, so a later file of the same type
            // overwrites the earlier one.
            _persistentStore.WriteDdfToFile(definition.DeviceTypeName, ddf);
            Settings.AddSupportedDevice(definition.DeviceTypeName);
            return true;
        }

        /// <summary>
        /// The text of the built-in definition of the device type.
        /// </summary>
        public static string ReadDefaultDdf(string deviceTypeName)
        {
            var assembly = typeof(DdfDevicesService).GetTypeInfo().Assembly;
            // A name without such a resource gives a null stream, and StreamReader throws on it.
            using (var stream = assembly.GetManifestResourceStream($"AquaMaster.Core.Resources.{deviceTypeName}.xml"))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
