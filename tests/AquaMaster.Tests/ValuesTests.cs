/*
 * Checks the process values and diagnostics tabs of a read, the "Simulate readout" menu entry and
 * the CSV mails. The screens are split on "=== " headings while keeping the text before the first
 * one, so index n is the screen after the (n-1)-th typed line. Values read from the screen are
 * compared with the CSVs written to the external cache.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace AquaMaster.Tests
{
    /// <summary>The process values and diagnostics tabs, their CSV e-mail and "Simulate readout".</summary>
    public class ValuesTests
    {
        [Fact]
        public void ReadDeviceShowsValuesAndNoticesAndSharesEachAsCsv()
        {
            using (var host = new Host())
            {
                // The lines are: accept the terms, tap, share the values, open the menu, simulate
                // a readout, open tab 2 (diagnostics), share again.
                var output = host.Run("AgreedCommand", "tap", "Gpvm.ActionCommand SHARE_DATA",
                    "Gpvm.ActionCommand SHOW_MENU", "Simulate readout", "NavigateCommand 2", "Gpvm.ActionCommand SHARE_DATA");
                // [3] follows the tap, [6] follows the simulated readout and [7] shows the
                // diagnostics tab.
                var screens = output.Split("\n=== ");
                var flow = Regex.Match(screens[3], "label: Flow rate\n  label: OK\n  label: ([0-9.]+)\n  label: m³/h\n");
                var temperature = Regex.Match(screens[3], "label: Temperature\n  label: ([0-9.]+)\n  label: °C\n");
                Assert.True(flow.Success && temperature.Success, screens[3]);
                // The simulated readout moves the float process values.
                Assert.Matches("label: Flow rate\n  label: OK\n  label: [0-9.]+\n", screens[6]);
                Assert.NotEqual(Values(screens[3]), Values(screens[6]));
                Assert.Contains("label: Empty pipe\n  label: Flow above range\n", screens[7]);
                Assert.Contains("label: Operating hours\n  label: 1234\n", screens[7]);

                // Each mail intent carries the CSV attachment the app wrote.
                Assert.Equal(3, output.Split("android.intent.extra.STREAM=[file://").Length);
                var files = Directory.GetFiles(Path.Combine(host.DataDir, "android", "external", "cache"), "*.csv");
                var pv = File.ReadAllText(files.Single(f => Path.GetFileName(f).StartsWith("Process Values")));
                // The CSV holds the same flow text as the screen, on lines ended by CRLF.
                Assert.Contains($"\r\n\r\nFlow_rate = {flow.Groups[1]}\r\nFlow Unit = m³/h\r\n", pv);
                Assert.EndsWith($"Temperature = {temperature.Groups[1]}\r\nTemperature Unit = °C\r\n", pv);
                var diag = File.ReadAllText(files.Single(f => Path.GetFileName(f).StartsWith("Diagnostic")));
                // Only the name before " = " is kept for each notice, while the operating hours
                // line is kept whole with its value.
                Assert.Equal(new[] { "Empty_pipe", "Flow_above_range", "Operating_hours = 1234" },
                    diag.Split("\r\n", StringSplitOptions.RemoveEmptyEntries).Select(l => l.StartsWith("Operating") ? l : l.Split(" = ")[0]));
            }
        }

        private static string Values(string screen)
        {
            // Joins every line that ends in a bare number, so any change in a shown number makes
            // the two screens differ.
            return string.Join("|", screen.Split('\n').Where(l => Regex.IsMatch(l, "label: [0-9,.]+$")));
        }
    }
}
