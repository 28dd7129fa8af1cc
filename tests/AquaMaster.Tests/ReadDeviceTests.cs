/*
 * Drives the host program through taps on the simulated device and checks the screens it prints.
 * One test reads the device twice and then restarts on the same data folder to check the stored
 * values. The other sets a wrong key and expects the password dialog and no values.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace AquaMaster.Tests
{
    /// <summary>Holding the phone to the simulated device and reading it.</summary>
    public class ReadDeviceTests
    {
        [Fact]
        public void TapShowsTheDeviceASecondTapUpdatesItAndARestartShowsItAgain()
        {
            using (var host = new Host())
            {
                // "AgreedCommand" accepts the terms so the shell is shown, then the device is
                // tapped twice.
                var output = host.Run("AgreedCommand", "tap", "tap");
                var second = Host.LastScreen(output);
                // The second screen begins right after a newline, so cutting off its length plus
                // one leaves the output up to the first tap's screen. The last screen of that is
                // the first read.
                var first = Host.LastScreen(output.Substring(0, output.Length - second.Length - 1));
                foreach (var screen in new[] { first, second })
                {
                    Assert.Contains("label: Aqm4_FT-101", screen);
                    Assert.Contains("label: 40012345", screen);
                    Assert.Matches(@"label: Flow rate\n  label: OK\n  label: \d+\.\d+\n  label: m³/h", screen);
                }
                Assert.Contains("[Vibrate", output);
                // The totalizer and the time of the last read must change between the taps, so the
                // second tap really read the device again.
                Assert.NotEqual(Value(first, "Totalizer"), Value(second, "Totalizer"));
                Assert.NotEqual(Value(first, "Last read"), Value(second, "Last read"));

                // No lines typed: the app only starts on the same data folder and must show the
                // second read's stored values.
                var restart = Host.LastScreen(host.Run());
                Assert.Contains("label: Aqm4_FT-101", restart);
                Assert.Equal(Value(second, "Totalizer"), Value(restart, "Totalizer"));
                Assert.Equal(Value(second, "Last read"), Value(restart, "Last read"));
            }
        }

        [Fact]
        public void AWrongKeyShowsTheWrongPasswordTextAndNoValues()
        {
            using (var host = new Host())
            {
                var screen = Host.LastScreen(host.Run("AgreedCommand", "key not-the-master-password", "tap"));
                Assert.Contains("[dialog] Info: The device did not accept the password.", screen);
                Assert.DoesNotContain("label: Flow rate", screen);
            }
        }

        /// <summary>The number or time in the label that follows a label of that title.</summary>
        private static string Value(string screen, string title)
        {
            // Takes the indented label after the titled one, but only when it starts with a digit.
            // The whole rest of that line is captured, so "Last read" returns its full time text.
            var match = Regex.Match(screen, "label: " + title + "\n  label: ([0-9][^\n]*)\n");
            Assert.True(match.Success, screen);
            return match.Groups[1].Value;
        }
    }
}
