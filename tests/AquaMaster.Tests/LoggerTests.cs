using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace AquaMaster.Tests
{
    /// <summary>Reading the device's logger for a range, appending the next range and sharing it as CSV.</summary>
    public class LoggerTests
    {
        [Fact]
        public void ARangeIsReadAppendedAfterAndSharedWithItsRecords()
        {
            var day = DateTime.Now.Date.AddDays(-1);
            var d = day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            using (var host = new Host())
            {
                var output = host.Run("AgreedCommand", "tap", "Logger 2", "back", "Logger",
                    "set FromDate " + d, "set FromTime 06:00", "set ToDate " + d, "set ToTime 07:00", "Read logger", "tap",
                    "MoreCommand", "Append later data", "OK", "set ToTime 08:00", "Read logger", "tap", "ShareCommand");

                // The totalizer logger (service 10) has no longest range; the flow logger has.
                var screens = output.Split("\n=== LoggerPage").Skip(1).ToList();
                Assert.DoesNotContain("Longest range", screens[0]);
                Assert.Contains("Longest range: 03.04:48", screens[1]);

                // 06:00 to 08:00 every 15 minutes: two reads joined into nine records.
                var csv = File.ReadAllLines(Directory.GetFiles(host.DataDir, "*.csv", SearchOption.AllDirectories).First());
                Assert.Equal("Time;Flow rate;m³/h;Temperature;°C", csv[0]);
                Assert.Equal(10, csv.Length);
                var first = day.AddHours(6).ToUniversalTime();
                Assert.Equal(Record(first), csv[1]);
                Assert.Equal(Record(first.AddHours(2)), csv[9]);
            }
        }

        /// <summary>The simulated device's record: flow rate 12.5 and temperature 21.4 on a daily wave (+-10 %).</summary>
        private static string Record(DateTime utc)
        {
            var hours = (utc - new DateTime(1970, 1, 1)).TotalHours;
            Func<double, int, string> wave = (value, index) =>
                ((float)Math.Round(value * (1 + 0.1 * Math.Sin(hours / 24 * 2 * Math.PI + index)), 3)).ToString(CultureInfo.InvariantCulture);
            return $"{utc:dd/MM/yyyy HH:mm:ss};{wave(12.5, 1)};m³/h;{wave(21.4, 1)};°C";
        }
    }
}
