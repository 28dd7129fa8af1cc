using System;
using System.Collections.Generic;
using AquaMaster.Core.Communication.DOAP;
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.Logger;

namespace AquaMaster.App.Communication.Logger
{
    /// <summary>
    /// Builds the logger requests. A frame with command map 0x00 and no data reads a data object;
    /// 0x40 writes it. The logger's interval is subsystem 10, object 1 (minutes, Int16). Writing the
    /// request's retrieval object with the range (from, to: UInt32 seconds since 1970 UTC, little
    /// endian) selects the records; each read of that object then returns the next records: one
    /// frame per chunk, Data[0] the number of records in it followed by the records of BlockSize
    /// bytes; an empty reply ends the download.
    /// </summary>
    internal static class LoggerFrameBuilder
    {
        public const byte ReadCommand = 0x00;
        public const byte WriteCommand = 0x40;
        public const byte LoggerSubsystem = 10;
        public const byte IntervalDataObjectIndex = 1;

        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static NfcContents GetLoggerInterval(LoggerContext context)
        {
            return ContentsToSend(context, new DoapFrame(ReadCommand, LoggerSubsystem, IntervalDataObjectIndex));
        }

        public static NfcContents GetTimeRangeContents(LoggerContext context, LoggerRetrivalRequest request)
        {
            var data = new List<byte>();
            data.AddRange(LittleEndian.IntToBytes(ToSeconds(request.From), 4));
            data.AddRange(LittleEndian.IntToBytes(ToSeconds(request.To), 4));
            return ContentsToSend(context, new DoapFrame(WriteCommand, (byte)request.Request.ServiceId, (byte)request.Request.LoggerRequest, data.ToArray()));
        }

        public static NfcContents GetNextRecordContents(LoggerContext context, LoggerRetrivalRequest request)
        {
            return ContentsToSend(context, new DoapFrame(ReadCommand, (byte)request.Request.ServiceId, (byte)request.Request.LoggerRequest));
        }

        private static uint ToSeconds(DateTime time)
        {
            return (uint)Math.Max(0, (time.ToUniversalTime() - Epoch).TotalSeconds);
        }

        private static NfcContents ContentsToSend(CommunicationContextBase context, DoapFrame frame)
        {
            NfcContents zb = context.ZeroBlock;

            Record1 rec = new Record1(Record1.ORIGINATOR_PHONE, zb.DeviceType, zb.DeviceId, context.IV);
            Record2 curRecord = new Record2(rec, 0, 0);
            curRecord.Add(new[] { frame });

            return new NfcContents(rec, curRecord, context.Password);
        }
    }
}
