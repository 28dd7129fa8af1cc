// Stands in for Mono.Android's Android.Nfc (NfcAdapter, Tag, TagLostException) and Android.Nfc.Tech (IsoDep).
// A Tag carries an ITagTransceiver (the device held to the phone, e.g. the simulated device of stubs/AquaMasterDevice);
// IsoDep hands it the bytes. The host delivers a tag with NfcAdapter.DispatchTag, as the phone's NFC service would.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Nfc
{
    /// <summary>Stand-in only: the device behind a tag, answering each ISO-DEP command with a response.</summary>
    public interface ITagTransceiver
    {
        byte[] Transceive(byte[] command);
    }

    /// <summary>The tag left the field while it was used.</summary>
    public class TagLostException : Java.IO.IOException
    {
        public TagLostException() : base("Tag was lost.")
        {
        }
    }

    /// <summary>A tag in the field: its id, its technologies and (stand-in) the device answering through it.</summary>
    public sealed class Tag : Java.Lang.Object, IParcelable
    {
        private readonly byte[] _id;

        public Tag(byte[] id, ITagTransceiver device)
        {
            _id = id ?? new byte[0];
            Device = device;
        }

        internal ITagTransceiver Device { get; }

        /// <summary>False once the tag has been taken away (Remove).</summary>
        public bool IsPresent { get; private set; } = true;

        public byte[] GetId()
        {
            return (byte[])_id.Clone();
        }

        public string[] GetTechList()
        {
            return new[] { Java.Lang.Class.FromType(typeof(Tech.IsoDep)).Name };
        }

        /// <summary>Stand-in only: the tag leaves the field; further exchanges throw TagLostException.</summary>
        public void Remove()
        {
            IsPresent = false;
        }

        public override string ToString()
        {
            return "TAG: Tech [" + string.Join(", ", GetTechList()) + "] id " + BitConverter.ToString(_id);
        }
    }

    /// <summary>The phone's NFC controller.</summary>
    public sealed class NfcAdapter : Java.Lang.Object
    {
        public const string ActionTechDiscovered = "android.nfc.action.TECH_DISCOVERED";
        public const string ActionTagDiscovered = "android.nfc.action.TAG_DISCOVERED";
        public const string ExtraTag = "android.nfc.extra.TAG";
        public const string ExtraId = "android.nfc.extra.ID";

        private static readonly NfcAdapter Adapter = new NfcAdapter();
        private Activity _dispatchActivity;
        private IntentFilter[] _filters;
        private string[][] _techLists;

        private NfcAdapter()
        {
        }

        /// <summary>Stand-in only: false makes the phone one without NFC (GetDefaultAdapter returns null).</summary>
        public static bool Present { get; set; } = true;

        public bool IsEnabled => true;

        public static NfcAdapter GetDefaultAdapter(Context context)
        {
            return Present ? Adapter : null;
        }

        /// <summary>While the activity is in front, tags matching the filters (all, when none are given) go to it.</summary>
        public void EnableForegroundDispatch(Activity activity, PendingIntent intent, IntentFilter[] filters, string[][] techLists)
        {
            lock (this)
            {
                _dispatchActivity = activity;
                _filters = filters;
                _techLists = techLists;
            }
        }

        public void DisableForegroundDispatch(Activity activity)
        {
            lock (this)
            {
                if (_dispatchActivity == activity)
                    _dispatchActivity = null;
            }
        }

        /// <summary>
        /// Stand-in only (host): the tag is held to the phone. The activity with foreground dispatch gets an intent
        /// through OnNewIntent on the main thread; false (printed) when no activity takes it.
        /// </summary>
        public bool DispatchTag(Tag tag)
        {
            Activity activity;
            string action;
            lock (this)
            {
                activity = _dispatchActivity;
                action = ActionFor(tag);
            }
            if (activity == null || action == null)
            {
                Console.WriteLine("[NFC] tag not taken: no activity listens");
                return false;
            }
            var intent = new Intent(action);
            intent.PutExtra(ExtraTag, tag);
            intent.PutExtra(ExtraId, tag.GetId());
            MainThread.Post(() => activity.PerformNewIntent(intent));
            return true;
        }

        private string ActionFor(Tag tag)
        {
            if (_filters == null || _filters.Length == 0)
                return ActionTagDiscovered;
            var techMatch = _techLists == null || _techLists.Any(list => list.All(tag.GetTechList().Contains));
            if (techMatch && _filters.Any(f => f.HasAction(ActionTechDiscovered)))
                return ActionTechDiscovered;
            return _filters.Any(f => f.HasAction(ActionTagDiscovered)) ? ActionTagDiscovered : null;
        }
    }
}

namespace Android.Nfc.Tech
{
    /// <summary>ISO 14443-4 access to a tag: commands go to the device behind it, its answers come back.</summary>
    public sealed class IsoDep : Java.Lang.Object
    {
        private readonly Tag _tag;
        private bool _connected;

        private IsoDep(Tag tag)
        {
            _tag = tag;
        }

        public bool IsConnected => _connected && _tag.IsPresent;

        /// <summary>Milliseconds a Transceive may take.</summary>
        public int Timeout { get; set; } = 618;

        public static IsoDep Get(Tag tag)
        {
            return tag == null ? null : new IsoDep(tag);
        }

        public void Connect()
        {
            if (!_tag.IsPresent)
                throw new TagLostException();
            _connected = true;
        }

        public void SetTimeout(int timeout)
        {
            Timeout = timeout;
        }

        public byte[] Transceive(byte[] data)
        {
            if (!_connected)
                throw new Java.Lang.IllegalStateException("Call connect() first!");
            if (!_tag.IsPresent)
                throw new TagLostException();
            // The simulated device answers at once, so Timeout is only kept; a device that cannot answer throws.
            lock (_tag)
            {
                try
                {
                    return _tag.Device.Transceive(data);
                }
                catch (Java.IO.IOException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new Java.IO.IOException("Transceive failed", e);
                }
            }
        }

        public void Close()
        {
            _connected = false;
        }

        protected override void Dispose(bool disposing)
        {
            Close();
        }
    }
}
