/*
 * Stores the known devices as one XML list. The list is encrypted and written whole, and each
 * change loads it, edits it and writes it back. Every read deserializes the file again, so callers
 * never share objects with the store or with each other, and the definition is not stored.
 * Firmware bytes go to their own file, unencrypted and outside the lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using AquaMaster.Core.Encryption;
using AquaMaster.Core.Services.CurrentDevice;

namespace AquaMaster.Core.Services.DevicesRepository
{
    using AquaMaster.Core.AmDevice;

    /// <summary>
    /// Keeps the devices in the data file "devices.dat", encrypted like the config templates, and
    /// the picked firmware in "firmware.bin".
    /// </summary>
    public class DeviceRepository : IDeviceRepository
    {
        private const string DevicesFileId = "devices.dat";
        private const string FirmwareFileId = "firmware.bin";

        /// <summary>
        /// Built once and shared by every instance.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(List<StoredDevice>));

        private readonly IPersistentStore _persistentStore;
        private readonly IFileContentEncryptor _fileEncryption;
        /// <summary>
        /// Held across load, edit and save in Upsert and Delete. Load takes it again, which works
        /// because Monitor locks are reentrant on the same thread.
        /// </summary>
        private readonly object _sync = new object();

        public DeviceRepository(IPersistentStore persistentStore, IFileContentEncryptor fileEncryption)
        {
            _persistentStore = persistentStore;
            _fileEncryption = fileEncryption;
        }

        public IEnumerable<AmDeviceInfo> GetAll()
        {
            // Only the infos are returned; the value lists are not.
            return Load().Select(d => d.Info).ToList();
        }

        public AmDevice Read(Guid id)
        {
            return Load().FirstOrDefault(d => d.Info.Id == id)?.ToDevice();
        }

        public void Upsert(Guid id, AmDevice device)
        {
            lock (_sync)
            {
                var devices = Load();
                // From copies the value lists but not the info, so setting Id here also sets it on
                // the caller's device info.
                var stored = StoredDevice.From(device);
                stored.Info.Id = id;

                // A known id replaces its entry whole; a new id is appended. For example, on a
                // list of 3, a new Guid gives 4 entries and a known one keeps 3.
                var index = devices.FindIndex(d => d.Info.Id == id);
                if (index < 0)
                    devices.Add(stored);
                else
                    devices[index] = stored;

                Save(devices);
            }
        }

        public void Delete(Guid id)
        {
            lock (_sync)
            {
                var devices = Load();
                // Saves only when something was removed, so an unknown id leaves the file
                // untouched.
                if (devices.RemoveAll(d => d.Info.Id == id) > 0)
                    Save(devices);
            }
        }

        public byte[] GetFirmwareBytes()
        {
            return _persistentStore.ReadFromFile(FirmwareFileId);
        }

        public void SaveFirmwareBytes(byte[] firmware)
        {
            _persistentStore.WriteToFile(FirmwareFileId, firmware);
        }

        /// <summary>
        /// A fresh copy of the stored list; an unreadable file gives an empty list.
        /// </summary>
        private List<StoredDevice> Load()
        {
            lock (_sync)
            {
                var data = _persistentStore.ReadFromFile(DevicesFileId);
                // A missing file or an empty one means there are no devices yet.
                if (data == null || data.Length == 0)
                    return new List<StoredDevice>();

                try
                {
                    using (var reader = new StringReader(_fileEncryption.Decrypt<string>(data)))
                    {
                        return (List<StoredDevice>)Serializer.Deserialize(reader);
                    }
                }
                catch (Exception)
                {
                    // Any failure to decrypt or deserialize gives an empty list. A following
                    // Upsert then writes that list, with its one device, over the file.
                    return new List<StoredDevice>();
                }
            }
        }

        private void Save(List<StoredDevice> devices)
        {
            using (var writer = new StringWriter())
            {
                // Serialized to text first, because the encryptor takes the text and returns the
                // bytes to write.
                Serializer.Serialize(writer, devices);
                _persistentStore.WriteToFile(DevicesFileId, _fileEncryption.Encrypt(writer.ToString()));
            }
        }

        /// <summary>
        /// The stored form of a device: everything but its definition.
        /// </summary>
        public class StoredDevice
        {
            public AmDeviceInfo Info { get; set; }

            public List<DeviceValue> CurrentValues { get; set; } = new List<DeviceValue>();

            public List<DeviceValue> EditedConfigValues { get; set; } = new List<DeviceValue>();

            internal static StoredDevice From(AmDevice device)
            {
                // A missing info or value list becomes a new empty one, so no stored entry has
                // null parts.
                return new StoredDevice
                {
                    Info = device.CurrentDeviceInfo ?? new AmDeviceInfo(),
                    CurrentValues = new List<DeviceValue>(device.CurrentValues ?? new List<DeviceValue>()),
                    EditedConfigValues = new List<DeviceValue>(device.EditedConfigValues ?? new List<DeviceValue>())
                };
            }

            internal AmDevice ToDevice()
            {
                // The lists are handed over, not copied; each Load builds fresh entries, so
                // nothing stays shared. DeviceDef is not set here.
                return new AmDevice
                {
                    CurrentDeviceInfo = Info,
                    CurrentValues = CurrentValues,
                    EditedConfigValues = EditedConfigValues
                };
            }
        }
    }
}
