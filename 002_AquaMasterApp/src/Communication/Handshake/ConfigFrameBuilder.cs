/*
 * Turns the edited device values into one NFC message. Each value becomes a frame with command
 * 0x40, its own subsystem and data-object index, and its value bytes, in list order. All frames go
 * into one record 2 addressed to the zero block's device type and ID, with the given IV and
 * password. An empty list yields a record with no frames, which is the same shape
 * HandshakeFrameBuilder uses to request the next block.
 */
using AquaMaster.Core.AmDevice;
using AquaMaster.Core.Communication.DOAP;
using System.Collections.Generic;
using System.Linq;

namespace AquaMaster.App.Communication.Handshake
{
    internal static class ConfigFrameBuilder
    {
        public static NfcContents CreateConfigUploadContents(List<DeviceValue> editedConfigValues, NfcContents zeroBlock, byte[] iv, byte[] password)
        {
            DoapFrame[] doapFrames = CreateDoapFrames(editedConfigValues);
            Record1 rec = new Record1(Record1.ORIGINATOR_PHONE, zeroBlock.DeviceType, zeroBlock.DeviceId, iv);
            Record2 curRecord = new Record2(rec, 0, 0);
            curRecord.Add(doapFrames);

            return new NfcContents(rec, curRecord, password);
        }

        private static DoapFrame[] CreateDoapFrames(List<DeviceValue> configValues)
        {
            List<DoapFrame> frames = new List<DoapFrame>();
            foreach (DeviceValue dv in configValues)
            {
                frames.Add(new DoapFrame(0x40, dv.SubSysIndex, dv.DataObjectIndex, dv.Value));
            }

            return frames.ToArray();
        }
    }
}
