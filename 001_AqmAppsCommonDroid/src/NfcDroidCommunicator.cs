/*
 * Runs the phone side of an NFC exchange with a tag over IsoDep. InitCommunication connects a new
 * tag, clears the queues and state, then on a background task sends a zero-block request and
 * starts a loop that sends queued frames one at a time. Each reply is decoded with the key of the
 * matching stored device or the master password. It is then logged and either dispatched, or, on a
 * CRC mismatch, reported as a wrong password or queued for Read. IsoDep and Tag are static, so
 * every instance shares the one connected tag.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Nfc;
using Android.Nfc.Tech;
using AquaMaster.Core.Communication.DOAP;
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.Encryption;
using AquaMaster.Core.EventLogger;
using AquaMaster.Core.EventLogger.Messages;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Events.NFC;
using AquaMaster.Core.Services;
using AquaMaster.Core.Services.DevicesRepository;
using MvvmCross.Plugins.Messenger;

namespace AqmAppsCommon.Droid
{
    /// <summary>
    /// Queues outgoing frames for the connected NFC tag, exchanges them over IsoDep, and decodes
    /// and logs each reply; good replies and faults go to the dispatcher as NfcData.
    /// </summary>
    public class NfcDroidCommunicator : INfcCommunicator
    {
        private readonly IDeviceRepository _deviceRepository;
        private readonly IEventLogger _eventLogger;
        private readonly IMvxMessenger _messenger;
        private readonly INfcDataDispatcher _dispatcher;
        private NfcAdapter _adapter;
        private NfcMessage _lastMessage;

        public NfcDroidCommunicator(IDeviceRepository deviceRepository, IEventLogger eventLogger, IMvxMessenger messenger, INfcDataDispatcher dispatcher)
        {
            _deviceRepository = deviceRepository;
            _eventLogger = eventLogger;
            _messenger = messenger;
            _dispatcher = dispatcher;
            _toSend = new ConcurrentQueue<NfcMessage>();
            _recieved = new ConcurrentQueue<NfcMessage>();
        }

        /// <summary>
        /// Static and replaced by each InitCommunication call; Feed compares its own copy against
        /// this to notice that another tag took over.
        /// </summary>
        private static IsoDep IsoDep { get; set; }

        private static Tag Tag { get; set; }

        public static bool IsConnected => IsoDep?.IsConnected ?? false;

        public bool IsAvailable => _adapter != null;

        public void Initialize()
        {
            _adapter = NfcAdapter.GetDefaultAdapter(Application.Context);
        }

        public void InitCommunication(Tag tag)
        {
            Tag = tag;
            IsoDep = IsoDep.Get(tag);
            IsoDep.Connect();
            // Clearing here keeps frames and replies meant for the previous tag from reaching the
            // new one.
            _toSend.Clear();
            _recieved.Clear();
            _lastMessage = null;
            // Stays false until Init's first exchange succeeds; Feed's loop needs it true to keep
            // running.
            InitializedSuccessfuly = false;
            _messenger.Publish(new NfcConnectionStateEvent(this, true));
            // Init has no await, so it runs to completion inside Task.Run before the continuation
            // starts Feed; a failed Init leaves the flag false and Feed ends at once.
            Task.Run(() => Init()).ContinueWith(e => Feed()).ConfigureAwait(false);
        }

        public bool InitializedSuccessfuly { get; set; }

        /// <summary>
        /// The first exchange asks for the zero block, which names the device that every later
        /// request is addressed to.
        /// </summary>
        private async void Init()
        {
            byte[] zeroBlock;
            try
            {
                IsoDep.SetTimeout(NfcSettings.Timeout);
                // Nothing is known of the device yet: block 0 without frames, blank id and key.
                var header = new Record1(Record1.ORIGINATOR_PHONE, 0, 0, new byte[16]);
                var request = new NfcContents(header, new Record2(header, 0, 0), new byte[DoapEncryptor.KeyLength]);
                zeroBlock = IsoDep.Transceive(request.ToRawBytes());
            }
            catch (Exception e)
            {
                Fault(e);
                return;
            }

            // Set only after Transceive returned, so a connection that never answered the
            // zero-block request is not served by Feed.
            InitializedSuccessfuly = true;
            _messenger.Publish(new InitialDataReceivedEvent(this));
            ParseValue(zeroBlock);
        }

        private async void Feed()
        {
            // The loop serves the tag connected when it started: it ends once that tag disconnects,
            // another tag replaces it or InitializedSuccessfuly is cleared. Its IsoDep is then disposed.
            var isoDep = IsoDep;
            while (IsConnected && InitializedSuccessfuly && isoDep == IsoDep)
            {
                // Polling and dequeuing one message per pass keeps exactly one Transceive in
                // flight on the tag at a time.
                if (_toSend.Any())
                {
                    NfcMessage nfcMessage;
                    if (_toSend.TryDequeue(out nfcMessage))
                    {
                        byte[] recievedData;
                        try
                        {
                            // Each message carries its own timeout, so a slow command can wait
                            // longer than the default without changing later ones.
                            IsoDep.SetTimeout(nfcMessage.Timeout);
                            recievedData = IsoDep.Transceive(nfcMessage.NfcContents.ToRawBytes());
                        }
                        catch (Exception e)
                        {
                            Fault(e);
                            // The failed message is not re-queued; the loop goes on to its next
                            // condition check.
                            continue;
                        }

                        ParseValue(recievedData);
                    }
                }
                else
                {
                    await Task.Delay(50);
                }
            }

            try
            {
                isoDep.Dispose();
            }
            catch (Exception)
            {
            }

            // A tag that replaced this one is still connected.
            if (isoDep == IsoDep)
                _messenger.Publish(new NfcConnectionStateEvent(this, false));
        }

        /// <summary>
        /// A lost tag or a reply that did not come in time reaches the current state as a fault.
        /// </summary>
        private void Fault(Exception e)
        {
            _eventLogger.Log(new StringMessage("!!! " + e.Message + " !!!"));
            _dispatcher.Dispatch(new NfcData
            {
                FaultType = e is TagLostException ? NfcFaultType.TagLost
                    : e is Java.IO.IOException ? NfcFaultType.Timeout
                    : NfcFaultType.TransceiveFailed
            });
        }

        public bool Initializing { get; set; }

        private bool ParseValue(byte[] data)
        {
            if (data != null && data.Any())
            {
                // This first decode uses no device key and serves only to read DeviceId, which
                // picks the real key below.
                var deviceId = new NfcContents(data, new byte[DoapEncryptor.KeyLength]).DeviceId.ToString();
                // SingleOrDefault throws if the repository holds two devices with the same id.
                var device = _deviceRepository.GetAll().SingleOrDefault(e => e.DeviceId == deviceId);
                var password = device != null ? device.Password : Settings.MasterPassword;
                // The stored device password is used only for devices whose PasswordType is not
                // Normal; unknown and Normal devices use the master password.
                if (device != null)
                    if (device.PasswordType == AquaMaster.Core.Helpers.PasswordType.Normal)
                        password = Settings.MasterPassword;
                // A password of any length other than KeyLength is replaced by a blank key rather
                // than rejected.
                var contents =
                    new NfcContents(data, password.Length == DoapEncryptor.KeyLength ? password : new byte[DoapEncryptor.KeyLength]);
                // Replies whose Originator is not 'D' are dropped without logging or dispatch.
                if (contents.Originator != 'D') return true;

                _eventLogger.Log(new NfcContentsMessage(contents));
                if (contents.CrcMismatch)
                {
                    // A device that answers but is not in the repository is announced so it can be
                    // added.
                    if (device == null)
                        _messenger.Publish(new DeviceArrivedEvent(this, deviceId, "AquaMaster4", null));
                    if (Settings.UseFactoryResetOperations)
                    {
                        // In factory-reset mode the undecodable reply goes to Read's queue instead
                        // of raising the wrong-password event.
                        _recieved.Enqueue(new NfcMessage {NfcContents = contents});
                        return false;
                    }

                    _eventLogger.Log(new StringMessage("!!! Incorrect Password !!!"));
                    _messenger.Publish(new WrongPasswordEvent(this));
                }
                else
                {
                    _dispatcher.Dispatch(new NfcData { Contents = contents });
                }
            }

            return false;
        }

        public void SetTimeout(int mills)
        {
            // Throws NullReferenceException if no tag has been connected yet, since IsoDep is
            // still null.
            IsoDep.SetTimeout(mills);
        }

        public async Task<NfcContents> Read()
        {
            NfcMessage m;
            while (!_recieved.TryDequeue(out m)) await Task.Delay(10);
            return m.NfcContents;
        }

        /// <summary>
        /// Holds the message until RequestDispatch sends it; it stays held, so a retry resends it.
        /// </summary>
        public void Write(NfcContents contents)
        {
            _lastMessage = new NfcMessage {NfcContents = contents, Timeout = NfcSettings.Timeout};
        }

        /// <summary>
        /// Unlike the one-argument overload, this queues the message for Feed at once and keeps no
        /// copy for RequestDispatch.
        /// </summary>
        public void Write(NfcContents contents, int responseTimeout = NfcSettings.DefaultTimeout)
        {
            _toSend.Enqueue(new NfcMessage {NfcContents = contents, Timeout = responseTimeout});
        }

        public void RequestDispatch()
        {
            // Read once into a local so a concurrent Write cannot swap it between the null check
            // and the enqueue; it is null before any held Write and after InitCommunication.
            var message = _lastMessage;
            if (message != null)
            {
                _toSend.Enqueue(message);
            }
        }

        private class NfcMessage
        {
            public NfcContents NfcContents { get; set; }
            /// <summary>
            /// Milliseconds, passed to IsoDep.SetTimeout just before this message is sent.
            /// </summary>
            public int Timeout { get; set; }
        }

        private readonly ConcurrentQueue<NfcMessage> _recieved;

        private readonly ConcurrentQueue<NfcMessage> _toSend;
    }
}
