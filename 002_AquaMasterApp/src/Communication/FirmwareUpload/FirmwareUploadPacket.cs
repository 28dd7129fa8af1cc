/*
 * Serializes one firmware chunk as its packet number in 2 little-endian bytes, followed by the
 * chunk data.
 */
using AquaMaster.Core.Communication.DOAP;
using System.Collections.Generic;
using System.Linq;

namespace AquaMaster.App.Communication.FirmwareUpload
{
    public class FirmwareUploadPacket
    {
        private readonly ushort _packetNumber;
        private readonly byte[] _data;

        public FirmwareUploadPacket(ushort packetNumber, byte[] data)
        {
            _packetNumber = packetNumber;
            _data = data;
        }

        public byte[] ToBytes()
        {
            List<byte> output = new List<byte>();
            output.AddRange(LittleEndian.IntToBytes(_packetNumber, 2));
            output.AddRange(_data);

            return output.ToArray();
        }

        /// <summary>
        /// Rebuilds the byte array on each call, so the result is always the data length plus 2. A
        /// 240-byte chunk gives 242.
        /// </summary>
        public int Size()
        {
            return ToBytes().Count();
        }
    }
}
