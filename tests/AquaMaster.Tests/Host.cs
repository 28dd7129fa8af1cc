using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace AquaMaster.Tests
{
    /// <summary>
    /// Runs the README's start program (stubs/AndroidHost) as its own process, as a person would: the app starts
    /// through MainActivity and Setup, each line is typed in, and the screens it printed are returned. A data folder
    /// kept between runs is a restart of the app.
    /// </summary>
    internal sealed class Host : IDisposable
    {
        public string DataDir { get; } = Path.Combine(Path.GetTempPath(), "aqm-test-" + Guid.NewGuid().ToString("N"));

        public string Run(params string[] lines)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.Environment["AQM_DATA"] = DataDir;
            using (var process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                foreach (var line in lines.Concat(new[] { "quit" }))
                    process.StandardInput.WriteLine(line);
                process.StandardInput.Close();
                var output = process.StandardOutput.ReadToEndAsync();
                if (!process.WaitForExit(180000))
                {
                    process.Kill(true);
                    throw new TimeoutException(output.Result);
                }
                return output.Result + error.Result;
            }
        }

        /// <summary>The screens printed after the last line, from its "=== Page" heading on.</summary>
        public static string LastScreen(string output)
        {
            return output.Substring(output.LastIndexOf("\n=== ", StringComparison.Ordinal) + 1);
        }

        public void Dispose()
        {
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
