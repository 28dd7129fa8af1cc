/*
 * Checks the list of supported device definitions, starting from the built-in AquaMaster4
 * definition. It adds one definition file that is valid and one that is not, then restarts the
 * host to remove the added one. The valid file is a copy of the built-in definition with a new
 * name and type code.
 */
using System.IO;
using AquaMaster.Core.Services.DDFDevicesService;
using Xunit;

namespace AquaMaster.Tests
{
    /// <summary>Supported devices: the default definition, adding a definition file, removing one.</summary>
    public class SupportedDevicesTests
    {
        [Fact]
        public void AValidFileIsListedAnInvalidOneIsRefusedAndARemovedOneIsGone()
        {
            using (var host = new Host())
            {
                // The definition files are written into the data folder before the app's first
                // run, so the folder has to exist already.
                Directory.CreateDirectory(host.DataDir);
                var valid = Path.Combine(host.DataDir, "am5.xml");
                var invalid = Path.Combine(host.DataDir, "notes.xml");
                // The copy keeps everything else of the built-in definition and only becomes
                // AquaMaster5 with type code 5.
                File.WriteAllText(valid, DdfDevicesService.ReadDefaultDdf("AquaMaster4")
                    .Replace("<DeviceTypeName>AquaMaster4<", "<DeviceTypeName>AquaMaster5<")
                    .Replace("<DeviceTypeCode>4<", "<DeviceTypeCode>5<"));
                File.WriteAllText(invalid, "<DeviceDefinition><DeviceTypeName>X</DeviceTypeName></DeviceDefinition>");

                // Each file path is typed as the answer to the file picker that "Add device"
                // opens.
                var output = host.Run("AgreedCommand", "Gpvm.ActionCommand DEVICELIST", "Settings", "Supported devices",
                    "Add device", valid, "Add device", invalid);
                var screen = Host.LastScreen(output);
                Assert.Contains("label: AquaMaster4\n    label: Type code\n    label: 4", screen);
                // The added definition must show its version and a Remove button, and the built-in
                // one has none.
                Assert.Contains("label: AquaMaster5\n    label: Type code\n    label: 5\n    label: Definition version\n    label: 1.0\n    button: Remove", screen);
                Assert.Contains("[dialog] Wrong file: The selected file cannot be used.", screen);

                // After a restart: removing asks first, Cancel keeps the definition, OK removes it, the default stays.
                var screens = host.Run("Gpvm.ActionCommand DEVICELIST", "Settings", "Supported devices",
                    "Remove", "Cancel", "Remove", "OK").Split("\n=== ");
                // Counting back from the end, this is the screen after Cancel, and AquaMaster5
                // must still be listed there.
                Assert.Contains("label: AquaMaster5", screens[screens.Length - 3]);
                screen = screens[screens.Length - 1];
                Assert.DoesNotContain("AquaMaster5", screen);
                Assert.Contains("label: AquaMaster4", screen);
                Assert.DoesNotContain("button: Remove", screen);
            }
        }
    }
}
