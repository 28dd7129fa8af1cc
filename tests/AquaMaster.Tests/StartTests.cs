/*
 * Checks what the host program prints at start and on the About page, and where shared files end
 * up. The files are an NFC dump and a stored logger CSV, looked for under the fake Android storage
 * in the data folder. The terms and About texts are compared with the resources embedded in the
 * app assembly, so the check follows any change to those texts.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace AquaMaster.Tests
{
    /// <summary>Terms on first start, the main shell, a restart, About, the NFC dump and the stored logger CSVs.</summary>
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsTermsAndARestartGoesStraightToTheShell()
        {
            using (var host = new Host())
            {
                var first = host.Run("AgreedCommand");
                // Output printed before the first heading is skipped, and the first screen must be
                // the terms page.
                Assert.StartsWith("=== TermsAndConditionsPage", first.Substring(first.IndexOf("===")));
                Assert.Contains("I agree", first);
                Assert.Contains(Embedded("TaC_Android.txt"), first);
                Assert.StartsWith("=== ShellPage", Host.LastScreen(first));

                // A second run on the same data folder must not show the terms again.
                var second = host.Run();
                Assert.DoesNotContain("TermsAndConditionsPage", second);
                Assert.StartsWith("=== ShellPage", Host.LastScreen(second));
            }
        }

        [Fact]
        public void AboutShowsVersionAndTextAndTheNfcDumpOfAReadIsMailedOrSaved()
        {
            using (var host = new Host())
            {
                // The NFC dump of the read is produced twice: once sent by e-mail and once saved
                // on the device. Then About is opened.
                var output = host.Run("AgreedCommand", "tap", "Gpvm.ActionCommand DEVICELIST",
                    "DumpFramesCommand", "Send via email", "DumpFramesCommand", "Save on device", "GoToAboutCommand");
                var about = Host.LastScreen(output);
                Assert.Contains("label: 1.5.13", about);
                Assert.Contains(Embedded("AboutText.txt"), about);

                // The mailed dump is written to the external cache folder, and the mail intent
                // must attach that exact file.
                var mailed = Path.Combine(host.DataDir, "android", "external", "cache", "nfc_readout.txt");
                Assert.Contains("extra.STREAM=[file://" + mailed + "]", output);
                // The saved dump lies somewhere under the external files folder, and the toast
                // names its path. Single requires that exactly one dump was saved.
                var saved = Directory.GetFiles(Path.Combine(host.DataDir, "android", "external", "files"), "NfcDump_*.txt", SearchOption.AllDirectories);
                Assert.Contains("[Toast] Nfc dump : " + saved.Single(), output);
                foreach (var text in new[] { File.ReadAllText(mailed), File.ReadAllText(saved.Single()) })
                {
                    // Both copies must hold the first and the last block lines of the read.
                    Assert.Contains("[D] block 0/4 device 40012345", text);
                    Assert.Contains("[D] block 4/4 device 40012345", text);
                }
            }
        }

        [Fact]
        public void AStoredLoggerCsvIsMailedAndRemoved()
        {
            using (var host = new Host())
            {
                // A logger range is read and shared, which stores a CSV. From the device list that
                // CSV is then chosen, mailed and removed.
                var output = host.Run("AgreedCommand", "tap", "Logger", "RetriveData", "tap", "Hpvm.ShareCommand", "back",
                    "Gpvm.ActionCommand DEVICELIST", "CsvFileChoiceCommand", "#0", "SendMailCommand", "RemoveCsvFileCommand 0");
                // Takes the last chooser line, which is the one for the stored-CSV mail and not
                // the earlier share.
                var mail = output.Split('\n').Last(l => l.Contains("[Android] chooser"));
                Assert.Contains("SUBJECT=AquaMaster4 - Logger Data android", mail);
                Assert.EndsWith(".csv]}", mail);
                var csv = Directory.GetFiles(Path.Combine(host.DataDir, "android", "external", "cache"), "*.csv").Single();
                var lines = File.ReadAllLines(csv);
                Assert.Equal("Time;Flow rate;m³/h;Temperature;°C", lines[0]);
                Assert.True(lines.Length > 2);
                // After the removal the last screen no longer lists a CSV file.
                Assert.Contains("No configuration templates have been saved yet.", Host.LastScreen(output));
                Assert.DoesNotContain(".csv", Host.LastScreen(output));
            }
        }

        private static string Embedded(string name)
        {
            // The text is trimmed so it can be found inside the printed output whatever whitespace
            // the resource file ends with.
            using (var stream = typeof(AquaMaster.App.AquaMasterApp).Assembly.GetManifestResourceStream("AquaMaster.App.Resources." + name))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd().Trim();
        }
    }
}
