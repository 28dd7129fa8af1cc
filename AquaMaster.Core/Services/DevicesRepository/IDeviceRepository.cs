using System;
using System.Collections.Generic;
using AquaMaster.Core.Services.CurrentDevice;

namespace AquaMaster.Core.Services.DevicesRepository
{
    using AquaMaster.Core.AmDevice;

    /// <summary>
    /// The known devices, keyed by AmDeviceInfo.Id, and the firmware file picked for upload. Read
    /// hands out copies: a change is kept only through Upsert.
    /// </summary>
    public interface IDeviceRepository
    {
        IEnumerable<AmDeviceInfo> GetAll();

        /// <summary>
        /// A copy of the stored device without its definition; null when the id is unknown.
        /// </summary>
        AmDevice Read(Guid id);

        void Upsert(Guid id, AmDevice device);

        void Delete(Guid id);

        /// <summary>
        /// The firmware picked last; null when none was picked.
        /// </summary>
        byte[] GetFirmwareBytes();

        void SaveFirmwareBytes(byte[] firmware);
    }
}
