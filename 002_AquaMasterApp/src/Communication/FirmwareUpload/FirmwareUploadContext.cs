/*
 * Holds the shared state of one firmware upload: the firmware bytes, the read position, the packet
 * and block counters, and the total packet count used for progress. The constructor puts the
 * context into FirmwareUploadInitialState. That state calls InitializeContext on first contact,
 * which resets the counters and loads the file from the device repository. After that, the frame
 * builder and the later states advance CurrentPosition, CurrentPacket and CurrentBlock as chunks
 * are sent.
 */
using AquaMaster.Core.Communication.DOAP;
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.Services.CurrentDevice;
using AquaMaster.Core.Services.DevicesRepository;
using MvvmCross.Plugins.Messenger;
using System;

namespace AquaMaster.App.Communication.FirmwareUpload
{
    public class FirmwareUploadContext : CommunicationContextBase
    {
        public FirmwareUploadContext(INfcDataDispatcher dispatcher, 
            INfcCommunicator communicator, 
            ICurrentDevice currentDevice, 
            IDeviceRepository deviceRepository,
            IMvxMessenger messenger) :
           base(dispatcher, communicator, currentDevice, deviceRepository, messenger)
        {
            GotoState(new FirmwareUploadInitialState(this, _messenger));
        }

        public int TotalPacketsCount { get; private set; }
        public byte[] FirmwareFile { get; private set; }
        public UInt16 CurrentPacket { get; set; }
        public UInt16 CurrentBlock { get; set; }
        public int CurrentPosition { get; set; }
        public bool UploadFinished { get; set; }

        public override void InitializeContext(NfcContents zeroBlock)
        {
            base.InitializeContext(zeroBlock);
            CurrentPacket = 0;
            CurrentPosition = 0;
            CurrentBlock = 0;
            FirmwareFile = base.DeviceRepository.GetFirmwareBytes();
            // This is one packet number per 240-byte chunk, rounded up. For example, a 1000-byte
            // file gives ceil(1000 / 240) = ceil(4.17) = 5.
            TotalPacketsCount = (int)Math.Ceiling((double)FirmwareFile.Length / FirmwareUploadFrameBuilder.MaxBytesInSingleDOAPFrame);
        }
    }
}
