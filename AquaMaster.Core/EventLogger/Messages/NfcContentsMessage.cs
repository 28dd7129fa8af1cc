using System;
using AquaMaster.Core.Communication.DOAP;

namespace AquaMaster.Core.EventLogger.Messages
{
    /// <summary>
    /// A decoded NFC block: who sent it, the block number, the device and its raw bytes.
    /// </summary>
    public class NfcContentsMessage : EventMessage
    {
        private readonly string _text;

        public NfcContentsMessage(NfcContents contents)
        {
            // The text is taken now, so later changes to the contents do not alter the log.
            _text = $"[{contents.Originator}] block {contents.BlockNumber}/{contents.NumBlocksAvailable} device {contents.DeviceId}"
                    + (contents.CrcMismatch ? " CRC mismatch" : string.Empty)
                    + Environment.NewLine + "  " + BitConverter.ToString(contents.ToRawBytes());
        }

        protected override string Text => _text;
    }
}
