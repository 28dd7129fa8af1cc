/*
 * Covers the PIN lock, the master password and the language setting through the host program. The
 * data folder is kept between runs so settings are checked after restarts. Screens are split out
 * by their "=== " headings and picked by the index of the typed line.
 */
using System;
using Xunit;

namespace AquaMaster.Tests
{
    /// <summary>Settings: the PIN lock and the master password.</summary>
    public class SettingsTests
    {
        [Fact]
        public void APinSetInSettingsIsAskedForAfterARestartAndUnlocksOnlyWithTheRightDigits()
        {
            using (var host = new Host())
            {
                var first = Screens(host.Run("AgreedCommand", "tap", "Gpvm.ActionCommand DEVICELIST", "Settings",
                    "set PinOn true", "set PinCode 1234", "SaveCommand"));
                // Index 5 is the screen after "set PinOn true", and it is the PIN edit page. Index
                // 7, after SaveCommand, shows the switch on.
                Assert.StartsWith("EditPinPage", first[5]);
                Assert.Contains("switch: on", first[7]);

                // A restart with the PIN set: [0] asks for the PIN and hides the device, [1]
                // follows the wrong digits, and [2] follows the right digits and shows the device.
                var s = Screens(host.Run("set Pvm.PinEntryOutput 4321", "set Pvm.PinEntryOutput 1234"));
                Assert.Contains("label: Enter your PIN", s[0]);
                Assert.DoesNotContain("label: Aqm4_FT-101", s[0]);
                Assert.Contains("label: Wrong PIN, please try again", s[1]);
                Assert.DoesNotContain("label: Aqm4_FT-101", s[1]);
                Assert.DoesNotContain("(PIN)", s[2]);
                Assert.Contains("label: Aqm4_FT-101", s[2]);
            }
        }

        [Fact]
        public void ANewMasterPasswordIsTheKeyOfTheNextRead()
        {
            using (var host = new Host())
            {
                // The host's key is "secret" while the master password is still unchanged, so the
                // first tap is refused. The master password is then set to "secret", the
                // instrument is edited and saved, and the device is tapped again.
                var s = Screens(host.Run("key secret", "AgreedCommand", "tap", "cancel", "Gpvm.ActionCommand DEVICELIST",
                    "Settings", "NavigateToEditMasterPasswordCommand", "set MasterPassword secret", "SaveCommand", "back",
                    "Gpvm.ActionCommand DEVICELIST", "Edit 1", "Save", "tap"));
                // [3] follows the first tap, [12] follows "Edit 1", and [14] follows the second
                // tap, which now reads values.
                Assert.Contains("The device did not accept the password.", s[3]);
                Assert.DoesNotContain("label: Flow rate", s[3]);
                Assert.StartsWith("AddEditInstrumentPage", s[12]);
                Assert.StartsWith("ShellPage", s[14]);
                Assert.Contains("label: Flow rate", s[14]);
                Assert.DoesNotContain("did not accept", s[14]);
            }
        }

        [Fact]
        public void TheLanguageSwitchTranslatesPagesOpenedAfterwardsAndTheDeviceTextsAndOutlastsARestart()
        {
            using (var host = new Host())
            {
                // [2] follows the first tap, still in English. [7] follows the tap after switching
                // to "de", and [9] is the settings page opened afterwards.
                var s = Screens(host.Run("AgreedCommand", "tap", "Gpvm.ActionCommand DEVICELIST", "Settings",
                    "set SelectedLanguage de", "back", "tap", "Gpvm.ActionCommand DEVICELIST", "GoToSettingsCommand"));
                Assert.Contains("label: Flow rate", s[2]);
                Assert.Contains("label: Durchflussrate", s[7]);
                Assert.DoesNotContain("label: Flow rate", s[7]);
                Assert.Contains("label: Sprache", s[9]);
                Assert.Contains("picker: de", s[9]);

                // A restart: [0] is the start screen and [1] follows the device list command, and
                // both stay in German.
                var r = Screens(host.Run("Gpvm.ActionCommand DEVICELIST"));
                Assert.Contains("label: Durchflussrate", r[0]);
                Assert.Contains("button: Einstellungen", r[1]);
            }
        }

        /// <summary>The screens printed: [0] after the start, [n] after the n-th line.</summary>
        private static string[] Screens(string output)
        {
            // The part before the first heading is dropped, so [0] is the first screen.
            return output.Split(new[] { "\n=== " }, StringSplitOptions.None)[1..];
        }
    }
}
