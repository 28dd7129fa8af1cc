/*
 * Drives the app through scripted steps: in a fresh Host to edit, clear and send configuration
 * values and share them as a CSV, and in the shared in-process phone to read a device that has
 * exactly one block. Each Host run returns the printed output, and Host.LastScreen picks out the
 * final screen from it.
 */
using System.IO;
using System.Linq;
using AquaMaster.Core.AmDevice.Definition.AquaMaster;
using AquaMaster.Core.Services.CurrentDevice;
using AquaMaster.Core.Services.DDFDevicesService;
using AquaMasterDevice;
using Autofac;
using Xunit;

namespace AquaMaster.Tests
{
    /// <summary>Editing the configuration and sending it on the next touch.</summary>
    public class ConfigTests
    {
        [Fact]
        public void EditsAreSentOnTheNextTapAndReadBackWithTheRangeErrorAndAClearedEditIsNotSent()
        {
            using (var host = new Host())
            {
                // Flow group: 1 Flow unit (picker), 2 Flow range maximum, 3 Damping (0..60), 4 Low flow cut-off.
                var output = host.Run("AgreedCommand", "tap", "NavigateCommand 1", "Flow",
                    "ic_edit 2", "set entry 45", "ic_save", "ic_edit 3", "set entry 99", "ic_save",
                    "ic_edit 4", "set entry 1", "ic_save", "ic_delete 3", "NavigateCommand 0", "icon_menu_scan", "NavigateCommand 1",
                    "icon_menu_scan");
                // The scan control shows on the configuration tab only.
                Assert.Contains("no command or button icon_menu_scan on this page", output);
                var edited = Host.LastScreen(output);
                // After the edits, each changed item shows a third label with its pending value:
                // 45 after the range maximum 30.00, and 99 after damping 2.0. The cut-off has no
                // third label because its edit was cleared.
                Assert.Contains("label: Flow range maximum\n  label: 30.00\n  label: 45\n  label: Damping [s]\n  label: 2.0\n  label: 99\n"
                    + "  label: Low flow cut-off\n  label: 0.50\n  label: Totalizer", edited);
                Assert.Contains("[dialog] : You have unsent changes", edited);

                // In the next run the accepted 45 is read back as 45.00. The rejected 99 leaves
                // damping at 2.0, and the cleared cut-off edit leaves 0.50.
                var sent = host.Run("NavigateCommand 1", "tap", "OK", "Flow", "Gpvm.ActionCommand SHARE_DATA");
                Assert.Contains("Some settings were not accepted by the device: Damping [s] - value out of range", sent);
                Assert.Contains("label: Flow range maximum\n  label: 45.00\n  label: Damping [s]\n  label: 2.0\n"
                    + "  label: Low flow cut-off\n  label: 0.50\n", Host.LastScreen(sent));
                // Single throws unless exactly one Configuration*.csv lies in the cache folder, so
                // the share step must have written exactly one file.
                var csv = File.ReadAllText(Directory.GetFiles(Path.Combine(host.DataDir, "android", "external", "cache"), "Configuration*.csv").Single());
                Assert.StartsWith("Variable;Value\r\nTag;FT-101\r\nSerial number;40012345\r\n", csv);
                Assert.Contains("\r\nFlow range maximum;45.00\r\nFlowUnit = m³/h\r\nDamping [s];2.0\r\n", csv);
            }
        }

        /// <summary>
        /// The class joins the xUnit collection "InProcess", so its tests run one at a time with
        /// the other members of that collection and receive the PhoneFixture through the
        /// constructor.
        /// </summary>
        [Collection("InProcess")]
        public class InProcess
        {
            private readonly PhoneFixture _phone;

            public InProcess(PhoneFixture phone)
            {
                _phone = phone;
            }

            [Fact]
            public void ADeviceThatReportsOneBlockIsReadWhole()
            {
                var ddf = DeviceDefinition.Parse(DdfDevicesService.ReadDefaultDdf("AquaMaster4"));
                // Keeping only FramesPerBlock data objects makes the device report a single block,
                // which the next assertion checks. The final count then shows that every frame of
                // that block became a current value.
                ddf.DataObjects = ddf.DataObjects.Take(AquaMaster4Device.FramesPerBlock).ToList();
                var device = new AquaMaster4Device(definition: ddf);
                Assert.Equal(1, device.NumBlocksAvailable);

                _phone.Tap(device);

                Assert.Equal(AquaMaster4Device.FramesPerBlock, _phone.Container.Resolve<ICurrentDevice>().AmDevice.CurrentValues.Count);
            }
        }
    }
}
