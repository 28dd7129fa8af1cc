using System.Collections.Generic;
using System.Linq;
using AquaMaster.Core.AmDevice;

namespace AquaMaster.Core.Communication.DOAP
{
    /// <summary>
    /// Turns the frames a device sent into the device's values.
    /// </summary>
    public static class DoapFramesExtractor
    {
        public static List<DeviceValue> ExtractValues(IEnumerable<DoapFrame> frames)
        {
            return frames.Select(f => new DeviceValue
            {
                SubSysIndex = f.SubsysIndex,
                DataObjectIndex = f.DataObjIndex,
                Value = f.Data
            }).ToList();
        }
    }
}
