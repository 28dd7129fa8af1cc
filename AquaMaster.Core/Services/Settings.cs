/*
 * Keeps the app's settings as key and string pairs in one XML file of the persistent store,
 * loading the file once on first access and rewriting all of it on every change. Typed properties
 * turn each value to and from text and give a default when the key is missing or unreadable. All
 * reads and writes go through Get and Set under the single Sync lock, which also guards the lazily
 * resolved store and the cache, so Values is reached only while that lock is held.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using MvvmCross.Platform;

namespace AquaMaster.Core.Services
{
    /// <summary>
    /// The app's settings, kept across restarts in the data file "settings.xml" of the persistent
    /// store, the IPersistentStore registered in Mvx.
    /// </summary>
    public static class Settings
    {
        private const string SettingsFileId = "settings.xml";
        private const char ListSeparator = '|';

        /// <summary>
        /// Guards _store, _values and the file write; C# locks are reentrant, so AddSupportedDevice
        /// can hold it while calling Get and Set.
        /// </summary>
        private static readonly object Sync = new object();
        private static IPersistentStore _store;
        /// <summary>
        /// Cache of every key and value, filled from the file on first use; the file is not read
        /// again after that.
        /// </summary>
        private static Dictionary<string, string> _values;

        public static IPersistentStore Store
        {
            get
            {
                lock (Sync)
                {
                    return _store ?? (_store = Mvx.Resolve<IPersistentStore>());
                }
            }
        }

        public static bool ToCAgreed
        {
            // Stored as bool.ToString(), "True" or "False"; a missing or any other value reads as
            // false.
            get { return Get(nameof(ToCAgreed)) == bool.TrueString; }
            set { Set(nameof(ToCAgreed), value.ToString()); }
        }

        /// <summary>
        /// The 16-byte key used for devices without their own password; 16 zero bytes until the
        /// user sets one.
        /// </summary>
        public static byte[] MasterPassword
        {
            get
            {
                var text = Get(nameof(MasterPassword));
                // Each get decodes a new array, so changing the returned bytes does not change the
                // stored key; only the setter does.
                return string.IsNullOrEmpty(text) ? new byte[16] : Convert.FromBase64String(text);
            }
            set { Set(nameof(MasterPassword), value == null ? null : Convert.ToBase64String(value)); }
        }

        /// <summary>
        /// The hash of the PIN as dash-separated hex; empty when no PIN is set.
        /// </summary>
        public static string PinCode
        {
            get { return Get(nameof(PinCode)) ?? string.Empty; }
            set { Set(nameof(PinCode), value); }
        }

        public static bool PinRequired
        {
            get { return Get(nameof(PinRequired)) == bool.TrueString; }
            set { Set(nameof(PinRequired), value.ToString()); }
        }

        /// <summary>
        /// Id of the device made current last; Guid.Empty when there is none.
        /// </summary>
        public static Guid LastDeviceId
        {
            get
            {
                Guid id;
                // A missing or unparseable value also reads as Guid.Empty.
                return Guid.TryParse(Get(nameof(LastDeviceId)), out id) ? id : Guid.Empty;
            }
            set { Set(nameof(LastDeviceId), value.ToString()); }
        }

        public static bool UseFactoryResetOperations
        {
            get { return Get(nameof(UseFactoryResetOperations)) == bool.TrueString; }
            set { Set(nameof(UseFactoryResetOperations), value.ToString()); }
        }

        /// <summary>
        /// Code of the language the texts are shown in.
        /// </summary>
        public static string Language
        {
            get { return Get(nameof(Language)) ?? "en"; }
            set { Set(nameof(Language), value); }
        }

        /// <summary>
        /// File names of the device description files the app supports.
        /// </summary>
        public static IList<string> SupportedDevices
        {
            get
            {
                var text = Get(nameof(SupportedDevices));
                // Stored as one string joined with '|', so "a.ddf|b.ddf" reads as a two-item list.
                // An empty or missing value gives an empty list. Each get builds a new list, so
                // changes to it are not saved.
                return string.IsNullOrEmpty(text)
                    ? new List<string>()
                    : text.Split(ListSeparator).ToList();
            }
        }

        public static void AddSupportedDevice(string fileName)
        {
            lock (Sync)
            {
                var devices = SupportedDevices;
                // A name already present leaves both the list and the file untouched; otherwise
                // "a.ddf|b.ddf" plus "c.ddf" is saved as "a.ddf|b.ddf|c.ddf".
                if (devices.Contains(fileName))
                    return;
                devices.Add(fileName);
                Set(nameof(SupportedDevices), string.Join(ListSeparator.ToString(), devices));
            }
        }

        public static void DeleteSupportedDevice(string fileName)
        {
            lock (Sync)
            {
                var devices = SupportedDevices;
                // Only the first equal entry is removed; a name not in the list writes nothing.
                if (!devices.Remove(fileName))
                    return;
                Set(nameof(SupportedDevices), string.Join(ListSeparator.ToString(), devices));
            }
        }

        private static string Get(string key)
        {
            lock (Sync)
            {
                string value;
                return Values.TryGetValue(key, out value) ? value : null;
            }
        }

        private static void Set(string key, string value)
        {
            lock (Sync)
            {
                // A null value removes the key, so its property returns its default again.
                if (value == null)
                    Values.Remove(key);
                else
                    Values[key] = value;

                // The whole dictionary is written on each change, as Setting elements with Key and
                // Value attributes under one Settings root, the shape Values reads back.
                var document = new XElement("Settings",
                    Values.Select(v => new XElement("Setting", new XAttribute("Key", v.Key), new XAttribute("Value", v.Value))));
                Store.WriteToFile(SettingsFileId, Encoding.UTF8.GetBytes(document.ToString()));
            }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                // This getter takes no lock itself; its callers reach it from inside Sync, so the
                // load runs at most once.
                if (_values != null)
                    return _values;

                var values = new Dictionary<string, string>();
                var data = Store.ReadFromFile(SettingsFileId);
                // Null or empty data gives an empty dictionary, so every property reads its
                // default.
                if (data != null && data.Length > 0)
                {
                    try
                    {
                        using (var reader = new StreamReader(new MemoryStream(data), Encoding.UTF8))
                        {
                            foreach (var setting in XElement.Load(reader).Elements("Setting"))
                                values[(string)setting.Attribute("Key")] = (string)setting.Attribute("Value");
                        }
                    }
                    catch (System.Xml.XmlException)
                    {
                        // An unreadable file gives the defaults; the next change rewrites it.
                    }
                }

                return _values = values;
            }
        }
    }
}
