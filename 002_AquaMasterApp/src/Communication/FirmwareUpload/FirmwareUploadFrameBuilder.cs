/*
 * Builds the NFC contents for each step of a firmware upload: start, data packets, validate, and
 * apply-and-restart. Every message carries DoAP frames with command 0x40 on subsystem 0x0D. The
 * frames sit in a record addressed from the phone to the device type and ID of the context's zero
 * block, secured with the context's IV and password. Packet contents are read from the context's
 * current position and advance it. Each call therefore returns the next slice of the file, and
 * once the file is used up it returns no frames.
 */
using AquaMaster.Core.Communication.DOAP;
using AquaMaster.Core.Communication.Infrastructure;
using System;
using System.Collections.Generic;

namespace AquaMaster.App.Communication.FirmwareUpload
{
    internal static class FirmwareUploadFrameBuilder
    {
        public const int FirmwareDownloadSubSystem = 0x0D;
        public const int FirmwareDownloadStartDataObjectIndex = 0x01;
        public const int FirmwareDownloadPacketDataObjectIndex = 0x02;
        public const int FirmwareDownloadValidateDataObjectIndex = 0x05;
        public const int FirmwareDownloadUpdateAndRestartDataObjectIndex = 0x06;
        /// <summary>
        /// This is the most firmware bytes a single DoAP frame carries. The context also divides by
        /// it to get TotalPacketsCount.
        /// </summary>
        public const int MaxBytesInSingleDOAPFrame = 240;
        /// <summary>
        /// This is the byte budget for one NFC message. The packet loop stops adding frames once
        /// the running size reaches it.
        /// </summary>
        public const int FirmwareUploadPacketSize = 2000;



        public static NfcContents FirmwareUploadInitializeContents(FirmwareUploadContext context)
        {
            DoapFrame[] frames = 
                new DoapFrame[] { new DoapFrame(0x40, FirmwareDownloadSubSystem, FirmwareDownloadStartDataObjectIndex, new byte[0]) };

            return ContentsToSend(context, frames);
        }

        public static NfcContents FirmwareUploadPacketContents(FirmwareUploadContext context)
        {
            List<DoapFrame> list = PrepareNextDoapFramesPacket(context);
            return ContentsToSend(context, list.ToArray());
        }

        public static NfcContents FirmwareUploadEndValidationContents(FirmwareUploadContext context)
        {
            DoapFrame[] frames = 
                new DoapFrame[] { new DoapFrame(0x40, FirmwareDownloadSubSystem, FirmwareDownloadValidateDataObjectIndex) };

            return ContentsToSend(context, frames);
        }

        public static NfcContents FirmwareUploadApplyAndRestartContents(FirmwareUploadContext context)
        {
            DoapFrame[] frames = 
                new DoapFrame[] { new DoapFrame(0x40, FirmwareDownloadSubSystem, FirmwareDownloadUpdateAndRestartDataObjectIndex) };

            return ContentsToSend(context, frames);
        }

        /// <summary>
        /// Wraps the given frames in a record 2 with zero for both of its numeric arguments, using
        /// the zero block's device type and ID.
        /// </summary>
        private static NfcContents ContentsToSend(FirmwareUploadContext context, DoapFrame[] frames)
        {
            NfcContents zb = context.ZeroBlock;

            Record1 rec = new Record1(Record1.ORIGINATOR_PHONE, zb.DeviceType, zb.DeviceId, context.IV);
            Record2 curRecord = new Record2(rec, 0, 0);
            curRecord.Add(frames);

            return new NfcContents(rec, curRecord, context.Password);
        }

        /// <summary>
        /// Each frame adds 2 packet-number bytes plus up to 240 data bytes, that is 242. After 8
        /// frames the total is 1936, still below 2000, so a ninth is added. A full message
        /// therefore holds 9 frames (2178 bytes, 2160 of firmware). It returns an empty list when
        /// CurrentPosition is already at the end of the file.
        /// </summary>
        private static List<DoapFrame> PrepareNextDoapFramesPacket(FirmwareUploadContext context)
        {
            List<DoapFrame> retList = new List<DoapFrame>();
            var currentPacketSize = 0;
            while (currentPacketSize < FirmwareUploadPacketSize && context.CurrentPosition < context.FirmwareFile.Length)
            {
                // The last chunk takes only what remains. For a 1000-byte file the first four
                // chunks hold 960 bytes and the fifth holds 40.
                var bytesToUpload = Math.Min(MaxBytesInSingleDOAPFrame, context.FirmwareFile.Length -  context.CurrentPosition);

                var data = new byte[bytesToUpload];
                Array.Copy(context.FirmwareFile, context.CurrentPosition, data, 0, bytesToUpload);

                FirmwareUploadPacket packet = new FirmwareUploadPacket(context.CurrentPacket, data);

                DoapFrame df = new DoapFrame(0x40, FirmwareDownloadSubSystem, FirmwareDownloadPacketDataObjectIndex, packet.ToBytes());
                retList.Add(df);

                currentPacketSize += packet.Size();
                // These counters change on the shared context. Calling
                // FirmwareUploadPacketContents twice without sending the first result skips that
                // part of the file.
                context.CurrentPosition += bytesToUpload;
                context.CurrentPacket++;
            }
            return retList;
        }
    }
}
