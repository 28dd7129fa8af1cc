using System;
using System.Globalization;
using System.Linq;
using AquaMaster.Core.AmDevice.Definition;
using AquaMaster.Core.AmDevice.Definition.AquaMaster;
using AquaMaster.Core.Communication.DOAP;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Services.CurrentDevice;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Logic
{
    /// <summary>
    /// "Simulate readout": a readout of the current device as if it had been held to the phone
    /// again. Its stored values come back, each floating-point process value moved by a random
    /// step of up to a twentieth of its range (kept inside the range), and go the way of a real
    /// read (DeviceArrivedEvent). Without a current device there is nothing to read.
    /// </summary>
    public static class AquamasterReadoutSimulator
    {
        private static readonly Random Random = new Random();

        public static void ReadData()
        {
            var currentDevice = Mvx.Resolve<ICurrentDevice>();
            var device = currentDevice.AmDevice;
            if (device == null)
            {
                return;
            }

            var processValues = currentDevice.PVPage?.PageItemsGroups
                .SelectMany(g => g.GroupItems)
                .Select(i => i.DataObjectHolder?.Value)
                .Where(o => o != null)
                .ToList();

            var frames = device.CurrentValues.Select(v =>
            {
                var dataObject = processValues?.FirstOrDefault(o => o.SubsysIndex == v.SubSysIndex && o.DataObjectIndex == v.DataObjectIndex);
                return new DoapFrame(0, v.SubSysIndex, v.DataObjectIndex, dataObject == null ? v.Value : Simulate(dataObject, v.Value));
            }).ToList();

            Mvx.Resolve<IMvxMessenger>().Publish(new DeviceArrivedEvent(currentDevice,
                device.CurrentDeviceInfo.DeviceId, device.CurrentDeviceInfo.DeviceType, frames));
        }

        private static byte[] Simulate(DataObject dataObject, byte[] value)
        {
            if (value == null || value.Length != 4
                || ValueDataTypeMap.ToAmDataType(dataObject.DataType) != valueDataType.AmDataTypeFloat.ToString())
            {
                return value;
            }

            var current = (double)BitConverter.ToSingle(value, 0);
            var minimum = Parse(dataObject.Minimum, current - 10);
            var maximum = Parse(dataObject.Maximum, current + 10);
            var next = current + (Random.NextDouble() - 0.5) * (maximum - minimum) / 10;
            return BitConverter.GetBytes((float)Math.Max(minimum, Math.Min(maximum, next)));
        }

        private static double Parse(string text, double otherwise)
        {
            double result;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : otherwise;
        }
    }
}
