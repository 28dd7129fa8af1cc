/*
 * Checks the phone side of the device protocol against the simulated AquaMaster4 device, inside
 * the app the shared fixture started, with services resolved from the app's own container. The
 * first test builds handshake, config and firmware frames from a real zero block, turns each into
 * raw bytes and parses them back with the right key, a wrong key and a blank key. The second test
 * feeds device replies to the NFC dispatcher on the app's main thread. It then follows the state
 * changes through the progress and toast events the dispatcher publishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AquaMaster.App.Communication.FirmwareUpload;
using AquaMaster.App.Communication.Handshake;
using AquaMaster.Core.AmDevice;
using AquaMaster.Core.Communication.DOAP;
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.Encryption;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Events.NFC;
using AquaMaster.Core.Services.CurrentDevice;
using AquaMaster.Core.Services.DevicesRepository;
using AquaMasterDevice;
using Autofac;
using MvvmCross.Plugins.Messenger;
using Xunit;

namespace AquaMaster.Tests
{
    /// <summary>The device protocol and the NFC state machine, with the simulated device.</summary>
    [Collection("InProcess")]
    public class ProtocolTests
    {
        /// <summary>
        /// The one key for both sides: the simulated device is built with it, and every reply and
        /// round trip is encrypted and read with it. It is derived from the password "1234", so
        /// another password's hash makes a wrong key.
        /// </summary>
        private static readonly byte[] Key = DoapEncryptor.GetHashFromUserInputPassword("1234");
        private readonly IContainer _container;
        private readonly PhoneFixture _phone;

        public ProtocolTests(PhoneFixture phone)
        {
            // This is the running app's container, so these tests work on the same services the
            // app uses.
            _container = phone.Container;
            _phone = phone;
        }

        [Fact]
        public void BuiltFramesComeBackWithTheRightKeyOnlyAndTheIdWithABlankKey()
        {
            DoapFrame._checkCrc();
            var device = new AquaMaster4Device(Key);
            // The zero block is the device's answer to a request for block 0. Each context below
            // is initialized from it, so the frames built from them carry this device's type and
            // id.
            var zeroBlock = Reply(device, 0);
            var handshake = _container.Resolve<HandshakeContext>();
            handshake.InitializeContext(zeroBlock);
            // A 500-byte firmware image whose bytes run 0 to 255 and then wrap to 0 to 243. The
            // firmware context takes it from the repository.
            _container.Resolve<IDeviceRepository>().SaveFirmwareBytes(Enumerable.Range(0, 500).Select(i => (byte)i).ToArray());
            var firmware = _container.Resolve<FirmwareUploadContext>();
            firmware.InitializeContext(zeroBlock);
            var edits = new List<DeviceValue> { Value(1, 6, BitConverter.GetBytes(5f)), Value(0, 5, new byte[] { 65, 66 }) };

            var sent = new[]
            {
                HandshakeFrameBuilder.CreateNextBlockRequest(handshake),
                ConfigFrameBuilder.CreateConfigUploadContents(edits, zeroBlock, handshake.IV, handshake.Password),
                FirmwareUploadFrameBuilder.FirmwareUploadInitializeContents(firmware),
                FirmwareUploadFrameBuilder.FirmwareUploadPacketContents(firmware),
                FirmwareUploadFrameBuilder.FirmwareUploadEndValidationContents(firmware),
            };
            // The expected frame counts per request: the next-block request carries none, the two
            // edits give two config frames, and firmware initialize, the packet of the 500-byte
            // image and end validation give one, three and one.
            Assert.Equal(new[] { 0, 2, 1, 3, 1 }, sent.Select(s => s.DoapFrames.Length));
            foreach (var contents in sent)
            {
                var raw = contents.ToRawBytes();
                var back = new NfcContents(raw, Key);
                Assert.False(back.CrcMismatch);
                // The header must name the phone as originator and the device the zero block came
                // from, and keep the block number it was built with.
                Assert.Equal((Record1.ORIGINATOR_PHONE, device.DeviceType, device.DeviceId, contents.BlockNumber),
                    (back.Originator, back.DeviceType, back.DeviceId, back.BlockNumber));
                // Frames are compared through their text form, so command map, subsystem, object
                // index and data bytes must all survive encryption and parsing.
                Assert.Equal(Text(contents), Text(back));

                // Under the hash of another password the CRC check fails and the parser gives back
                // no frames at all.
                var wrong = new NfcContents(raw, DoapEncryptor.GetHashFromUserInputPassword("4321"));
                Assert.True(wrong.CrcMismatch);
                Assert.Empty(wrong.DoapFrames);
                // The device id is still read with a blank key, because the test expects the id to
                // come from the header whatever key is used.
                Assert.Equal(device.DeviceId, new NfcContents(raw, new byte[16]).DeviceId);
            }
            // After initializing from the zero block, the first next-block request asks for block
            // 1.
            Assert.Equal(1, sent[0].BlockNumber);
        }

        [Fact]
        public void DispatcherHandsRepliesToTheCurrentStateAndResetStartsAHandshake()
        {
            // The dispatcher is the app's shared instance and keeps its state between tests, which
            // is why the test resets it at the end.
            var dispatcher = _container.Resolve<INfcDataDispatcher>();
            var messenger = _container.Resolve<IMvxMessenger>();
            // A current device without pending edits: the zero block starts a read, not an upload.
            // App events are published on the app's threads, as the NFC thread and the screens do.
            _phone.Run(() => _container.Resolve<ICurrentDevice>().AssignCurrentDevice(new AmDevice { CurrentDeviceInfo = { DeviceType = "AquaMaster4" } }));
            var device = new AquaMaster4Device(Key);
            var progress = new List<ProgressBarForPacketsChangedEvent>();
            var toasts = new List<string>();
            // Both subscriptions end with their using blocks, so events from later tests are not
            // collected into these lists.
            using (messenger.Subscribe<ProgressBarForPacketsChangedEvent>(progress.Add))
            using (messenger.Subscribe<ToastMessageEvent>(e => toasts.Add(e.ToastText)))
            {
                // The dispatcher is put in a firmware upload state first. The test then expects
                // Reset(true) to drop that state and the zero block to start a handshake instead.
                dispatcher.SetContext(_container.Resolve<FirmwareUploadContext>());
                dispatcher.Reset(true);
                _phone.Run(() => dispatcher.Dispatch(new NfcData { Contents = Reply(device, 0) }));
                // Exactly one progress event follows the zero block, and its sender is the new
                // handshake. That sender is kept to compare the later events against.
                var handshake = Assert.IsType<HandshakeContext>(progress.Single().Sender);

                _phone.Run(() => dispatcher.Dispatch(new NfcData { Contents = Reply(device, 1) }));
                Assert.Same(handshake, progress.Last().Sender);
                // Block 1 is reported as packet 1 of the number of blocks the device says it
                // holds.
                Assert.Equal((1, device.NumBlocksAvailable), (progress.Last().CurrentPacket, progress.Last().TotalPackets));

                // Block 3 instead of 2: the collecting state fails the read and the next reply starts anew.
                _phone.Run(() => dispatcher.Dispatch(new NfcData { Contents = Reply(device, 3) }));
                // The skipped block shows exactly one toast.
                Assert.Single(toasts);
                _phone.Run(() => dispatcher.Dispatch(new NfcData { Contents = Reply(device, 0) }));
                // A fresh zero block after the failure starts a different HandshakeContext instead
                // of going on with the old one.
                Assert.NotSame(handshake, Assert.IsType<HandshakeContext>(progress.Last().Sender));
            }

            // Leaves the shared dispatcher in a fresh state for the other in-process tests.
            dispatcher.Reset(true);
        }

        /// <summary>The device's answer to a request for a block (0 = the zero block), read with the key.</summary>
        private static NfcContents Reply(AquaMaster4Device device, byte block)
        {
            // Each request gets a header from the phone with a new IV and names the simulated
            // device's type and id.
            var header = new Record1(Record1.ORIGINATOR_PHONE, device.DeviceType, device.DeviceId, DoapEncryptor.CreateIv());
            // The request is encrypted with the key to raw bytes, the device answers it, and the
            // answer is parsed with the same key.
            return new NfcContents(device.Transceive(new NfcContents(header, new Record2(header, block, 0), Key).ToRawBytes()), Key);
        }

        private static DeviceValue Value(byte subsys, byte index, byte[] value)
        {
            // ExpectResponse is set on each edit so the config builder handles it as a write that
            // waits for an answer.
            return new DeviceValue { SubSysIndex = subsys, DataObjectIndex = index, Value = value, ExpectResponse = true };
        }

        private static IEnumerable<string> Text(NfcContents contents)
        {
            // Turns each frame into one line: command map as two hex digits, subsystem/object
            // index, then the data bytes joined by hyphens. Two frame lists can then be compared
            // as sequences of strings.
            return contents.DoapFrames.Select(f => $"{f.CommandMap:x2} {f.SubsysIndex}/{f.DataObjIndex} {BitConverter.ToString(f.Data)}");
        }
    }
}
