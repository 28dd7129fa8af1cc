/*
 * Builds the request for the context's current block as a record with no frames, addressed to the
 * zero block's device, using the context's IV and password.
 */
using AquaMaster.Core.Communication.DOAP;

namespace AquaMaster.App.Communication.Handshake
{
    internal static class HandshakeFrameBuilder
    {
        public static NfcContents CreateNextBlockRequest(HandshakeContext context)
        {
            NfcContents zb = context.ZeroBlock;

            Record1 rec = new Record1(Record1.ORIGINATOR_PHONE, zb.DeviceType, zb.DeviceId, context.IV);
            // The cast keeps only the low byte of the block number, so block 256 would be sent as
            // 0.
            Record2 curRecord = new Record2(rec, (byte)context.CurrentBlock, 0); //no frames = request next frame

            return new NfcContents(rec, curRecord, context.Password);
        }
    }
}
