using System;

namespace AquaMaster.Core.Communication.DOAP
{
    /// <summary>
    /// One data object access: command map, subsystem, data object index and data. The phone reads
    /// with command map 0x00 and writes with 0x40; the device answers with the request's command map
    /// plus 0x80, and the low two bits give the error kind (1 range, 2 permission, 3 request).
    /// On the wire: command map, subsystem, data object index, data length (one byte), data.
    /// </summary>
    public class DoapFrame
    {
        public const byte ResponseFlag = 0x80;
        public const int MaxDataLength = 255;

        /// <summary>
        /// When set, NfcContents does not check the payload CRC of incoming messages.
        /// </summary>
        internal static bool CrcIgnored { get; private set; }

        public DoapFrame(byte commandMap, byte subsysIndex, byte dataObjIndex)
            : this(commandMap, subsysIndex, dataObjIndex, new byte[0])
        {
        }

        public DoapFrame(byte commandMap, byte subsysIndex, byte dataObjIndex, byte[] data)
        {
            data = data ?? new byte[0];
            if (data.Length > MaxDataLength)
            {
                throw new ArgumentException("A frame carries at most " + MaxDataLength + " data bytes.", nameof(data));
            }

            CommandMap = commandMap;
            SubsysIndex = subsysIndex;
            DataObjIndex = dataObjIndex;
            Data = data;
        }

        public byte CommandMap { get; }

        public byte SubsysIndex { get; }

        public byte DataObjIndex { get; }

        public byte[] Data { get; }

        /// <summary>
        /// 0 when the device accepted the access, else the error kind of the command map.
        /// </summary>
        public int GetErrorCode()
        {
            return CommandMap & 0x03;
        }

        public static void _ignoreCrc()
        {
            CrcIgnored = true;
        }

        public static void _checkCrc()
        {
            CrcIgnored = false;
        }
    }
}
