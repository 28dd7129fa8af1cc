// Stands in for the Android system and the phone's screen and touch: starts MainActivity as the launcher does
// (create, start, resume), pumps the main thread, prints the page in front after every input line and turns
// the lines into touches (commands, entries, back), NFC taps of the simulated device and file picker answers.
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Nfc;
using Android.OS;
using AquaMaster.App.Droid;
using AquaMasterDevice;

namespace AndroidHost
{
    internal static class Program
    {
        // Longer than the 300 ms the terms and About pages wait before they load their text.
        private static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(600);
        // A view model waiting for a device's pages polls every 100 ms and never lets the main thread go quiet.
        private static readonly TimeSpan Limit = TimeSpan.FromSeconds(5);
        private static MainActivity _activity;
        private static int? _pendingPick;
        private static AquaMaster4Device _second;

        private static int Main(string[] args)
        {
            // The phone's storage: everything the app keeps goes below one folder, so a restart keeps it.
            var dataDir = Path.GetFullPath(Environment.GetEnvironmentVariable("AQM_DATA") ?? ".aqmdata");
            Directory.CreateDirectory(dataDir);
            // The app's files go to the user's application data and documents folders (DroidPersistentStore);
            // .NET gives those only when they exist.
            Directory.CreateDirectory(Path.Combine(dataDir, ".config"));
            Directory.CreateDirectory(Path.Combine(dataDir, "Documents"));
            Environment.SetEnvironmentVariable("HOME", dataDir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dataDir, ".config"));
            Context.StorageRoot = Path.Combine(dataDir, "android");
            Console.WriteLine($"[host] app data in {dataDir}");

            MainThread.Attach();
            Activity.ActivityStarted += (from, intent, requestCode) =>
            {
                if (requestCode >= 0)
                    _pendingPick = requestCode;
            };

            // The simulated AquaMaster4 (stubs/AquaMasterDevice), held to the phone by `tap`.
            var device = new AquaMaster4Device();
            _activity = new MainActivity();
            _activity.Launch();
            Pump();
            Screen.Print(_activity, _pendingPick);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "quit")
                    break;
                try
                {
                    Handle(line, device);
                }
                catch (Exception e)
                {
                    Console.WriteLine("[host] " + (e.InnerException ?? e).GetType().Name + ": " + (e.InnerException ?? e).Message);
                }

                Pump();
                if (_activity.IsFinishing)
                    break;
                Screen.Print(_activity, _pendingPick);
            }

            return 0;
        }

        private static void Handle(string line, AquaMaster4Device device)
        {
            // An open alert or action sheet takes the next line as its answer.
            var dialog = AlertDialog.Showing.FirstOrDefault();
            if (dialog != null)
            {
                if (!dialog.Choose(line))
                {
                    if (string.Equals(line, "cancel", StringComparison.OrdinalIgnoreCase))
                        dialog.Cancel();
                    else
                        Console.WriteLine("[host] no such button: " + line);
                }
                return;
            }

            // A file pick waits for a path.
            if (_pendingPick.HasValue)
            {
                var requestCode = _pendingPick.Value;
                _pendingPick = null;
                if (line.Length == 0 || line == "cancel")
                    _activity.PerformActivityResult(requestCode, Result.Canceled, null);
                else
                    _activity.PerformActivityResult(requestCode, Result.Ok,
                        new Intent().SetData(Android.Net.Uri.FromFile(new Java.IO.File(Path.GetFullPath(line)))));
                return;
            }

            if (line.Length == 0)
                return;
            if (line == "back")
            {
                _activity.PerformBackPressed();
                return;
            }
            if (line == "tap" || line == "tap 2")
            {
                // `tap 2` holds a second simulated device (the next device id) to the phone.
                Tap(line == "tap" ? device : _second ?? (_second = new AquaMaster4Device(deviceId: device.DeviceId + 1)));
                return;
            }

            var parts = line.Split(new[] { ' ' }, 2);
            if (parts[0] == "key")
            {
                // `key password`: the simulated device takes another password than the phone's master password.
                device.Key = AquaMaster.Core.Encryption.DoapEncryptor.GetHashFromUserInputPassword(parts.Length > 1 ? parts[1] : string.Empty);
                return;
            }
            if (parts[0] == "set")
            {
                var nameValue = parts.Length > 1 ? parts[1].Split(new[] { ' ' }, 2) : new string[0];
                if (nameValue.Length == 0)
                {
                    Console.WriteLine("[host] set Name value");
                    return;
                }
                Screen.SetProperty(_activity, nameValue[0], nameValue.Length > 1 ? nameValue[1] : string.Empty);
                return;
            }

            Screen.RunCommand(_activity, parts[0], parts.Length > 1 ? parts[1] : null);
        }

        /// <summary>
        /// The device is held to the phone until its exchanges have stopped, then taken away.
        /// </summary>
        private static void Tap(AquaMaster4Device device)
        {
            var tag = device.CreateTag();
            var exchangesBefore = device.Exchanges;
            if (!NfcAdapter.GetDefaultAdapter(_activity).DispatchTag(tag))
                return;

            var start = DateTime.UtcNow;
            while (true)
            {
                MainThread.RunUntilIdle(TimeSpan.FromMilliseconds(100), Limit);
                var now = DateTime.UtcNow;
                var exchanged = device.Exchanges > exchangesBefore;
                if (exchanged && now - device.LastExchange > TimeSpan.FromSeconds(1))
                    break;
                if (!exchanged && now - start > TimeSpan.FromSeconds(5))
                    break;
            }

            tag.Remove();
            Console.WriteLine($"[host] device taken away after {device.Exchanges - exchangesBefore} exchanges");
            MainThread.RunUntilIdle(TimeSpan.FromMilliseconds(300), Limit);
        }

        private static void Pump()
        {
            try
            {
                MainThread.RunUntilIdle(Quiet, Limit);
            }
            catch (Exception e)
            {
                // On a phone the app would stop here; the host shows the fault and goes on.
                Console.WriteLine("[host] the app threw on the main thread: " + e);
            }
        }
    }
}
