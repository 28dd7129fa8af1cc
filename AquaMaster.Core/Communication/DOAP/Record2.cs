using System.Collections.Generic;

namespace AquaMaster.Core.Communication.DOAP
{
    /// <summary>
    /// The payload of an NFC message: its block number, the number of data blocks the device holds
    /// (0 in the phone's requests) and the frames. A record without frames asks for its block.
    /// </summary>
    public class Record2
    {
        private readonly List<DoapFrame> _frames = new List<DoapFrame>();

        public Record2(Record1 header, byte blockNumber, byte numBlocksAvailable)
        {
            Header = header;
            BlockNumber = blockNumber;
            NumBlocksAvailable = numBlocksAvailable;
        }

        public Record1 Header { get; }

        public byte BlockNumber { get; }

        public byte NumBlocksAvailable { get; }

        public DoapFrame[] Frames => _frames.ToArray();

        public void Add(DoapFrame[] frames)
        {
            if (frames != null)
            {
                _frames.AddRange(frames);
            }
        }
    }
}
