/*
 * Uploads a firmware image through the out-of-process Host: the test builds an image, optionally
 * damages it, writes it to a temp file, types the menu path that picks and starts it, then checks
 * the final upload screen and the return to the device list.
 */
using System.IO;
using System.Linq;
using AquaMasterDevice;
using Xunit;

namespace AquaMaster.Tests
{
    /// <summary>Uploading a firmware file picked on the phone to the simulated device.</summary>
    public class FirmwareTests
    {
        [Theory]
        [InlineData(5000, false, "The firmware has been sent to the device.")]   // 21 chunks, three exchanges
        [InlineData(100, false, "The firmware has been sent to the device.")]    // one packet
        [InlineData(5000, true, "The device did not accept the firmware.")]      // CRC broken
        public void APickedFileIsUploadedAndEndsFinishedOrFailed(int size, bool corrupt, string message)
        {
            using (var host = new Host())
            {
                // The payload is deterministic: each byte is i*7 cut to a byte, so i=40 gives 280,
                // stored as 24.
                var image = AquaMaster4Device.BuildFirmwareImage(Enumerable.Range(0, size).Select(i => (byte)(i * 7)).ToArray());
                if (corrupt)
                    image[image.Length - 1] ^= 0xFF;
                // A fresh GUID name keeps parallel runs from sharing one file.
                var file = Path.Combine(Path.GetTempPath(), "aqm-fw-" + System.Guid.NewGuid().ToString("N") + ".bin");
                File.WriteAllBytes(file, image);
                try
                {
                    var output = host.Run("AgreedCommand", "tap", "Gpvm.ActionCommand DEVICELIST", "Firmware",
                        "Select firmware", file, "Start", "tap", "Close", "tap");
                    // Only the last FirmwareUploadPage screen, up to the next heading, is checked,
                    // so earlier progress screens cannot satisfy the asserts.
                    var finished = output.Split("\n=== FirmwareUploadPage").Last().Split("\n=== ")[0];
                    Assert.Contains("label: 100 %", finished);
                    Assert.Contains(message, finished);
                    Assert.Contains("button: Close", finished);

                    // Close returns to the menu, and the next tap is a plain read again (zero block and four blocks).
                    Assert.StartsWith("=== DevicesListPage", Host.LastScreen(output));
                    Assert.EndsWith("device taken away after 5 exchanges", output.Split('\n').Last(l => l.Contains("device taken away")));
                }
                finally
                {
                    // Deleting in finally removes the file even when an assertion fails.
                    File.Delete(file);
                }
            }
        }
    }
}
