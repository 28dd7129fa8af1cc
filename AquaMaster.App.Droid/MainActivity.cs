/*
 * Hosts the app on Android. OnCreate initializes Forms, the one-time aspects and Setup's container
 * before it loads the Forms application and starts the app logic. OnResume and OnPause bracket NFC
 * foreground dispatch, so IsoDep tags arrive in OnNewIntent and go to NfcDroidCommunicator. Files
 * returned by the picker are read through the content resolver, and the outcome is published on
 * the MvvmCross messenger. Screen rotations are published there as well.
 */
using System;
using System.IO;
using AqmAppsCommon.Droid;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Nfc;
using Android.Nfc.Tech;
using Android.OS;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Services.DDFDevicesService;
using AquaMaster.Core.Services.DevicesRepository;
using AquaMaster.Core.Services.OrientationService;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Xamarin.Forms.Platform.Android;

namespace AquaMaster.App.Droid
{
    /// <summary>
    /// The app's only activity: starts Forms and MvvmCross, receives NFC tags while in front, and
    /// takes the files DroidFilePicker asked for.
    /// </summary>
    [Activity(Label = "AquaMaster", MainLauncher = true, LaunchMode = LaunchMode.SingleTop,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Static, so it outlives activity recreation within the same process.
        /// </summary>
        private static bool _aspectsInitialized;
        /// <summary>
        /// Fetched again on each resume; null on devices without NFC.
        /// </summary>
        private NfcAdapter _nfcAdapter;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Must run before any Forms page or the Forms application object is created.
            global::Xamarin.Forms.Forms.Init(this, bundle);

            // Each Initialize adds a subscription, so they run once per process.
            if (!_aspectsInitialized)
            {
                DroidDravevioFontAspect.Initialize();
                DroidListviewHackAspect.Initialize();
                DroidTopPaddingHackAspect.Initialize();
                _aspectsInitialized = true;
            }

            // Returns at once once the container exists, so a recreated activity reuses the same
            // services.
            Setup.Initialize();
            LoadApplication(new AquaMasterApp());

            // Each OnCreate builds a new AquaMasterApplication, initializes it, then starts its
            // AppStart.
            var application = new AquaMasterApplication();
            application.Initialize();
            application.AppStart.Start();
        }

        protected override void OnResume()
        {
            base.OnResume();
            _nfcAdapter = NfcAdapter.GetDefaultAdapter(this);
            if (_nfcAdapter == null)
            {
                return;
            }

            // Tags found while the app is in front come to OnNewIntent of this same activity.
            var intent = new Intent(this, GetType()).AddFlags(ActivityFlags.SingleTop);
            // Mutable, because the system fills the tag extras into this intent when it delivers
            // it.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.Mutable);
            var filters = new[] { new IntentFilter(NfcAdapter.ActionTechDiscovered) };
            // Each inner array lists technologies a tag must all have, so only tags supporting
            // IsoDep are dispatched here.
            var techLists = new[] { new[] { Java.Lang.Class.FromType(typeof(IsoDep)).Name } };
            // Android allows foreground dispatch only while the activity is resumed, hence this
            // pairing with OnPause.
            _nfcAdapter.EnableForegroundDispatch(this, pendingIntent, filters, techLists);
        }

        protected override void OnPause()
        {
            // Runs before base.OnPause, as Android requires; the null check covers devices without
            // NFC.
            _nfcAdapter?.DisableForegroundDispatch(this);
            base.OnPause();
        }

        /// <summary>
        /// The screen turned: the view models that lay out by orientation are told.
        /// </summary>
        protected override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Any orientation other than landscape or portrait is published as Undefined.
            var orientation = newConfig.Orientation == Android.Content.Res.Orientation.Landscape ? Orientation.Landscape
                : newConfig.Orientation == Android.Content.Res.Orientation.Portrait ? Orientation.Portrait
                : Orientation.Undefined;
            Mvx.Resolve<IMvxMessenger>().Publish(new OrientationChangedEvent(this, orientation));
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // Accepts TAG_DISCOVERED as well as the filtered TECH_DISCOVERED; any other intent to
            // this single-top activity is ignored.
            if (intent.Action != NfcAdapter.ActionTechDiscovered && intent.Action != NfcAdapter.ActionTagDiscovered)
            {
                return;
            }

            var tag = (Tag)intent.GetParcelableExtra(NfcAdapter.ExtraTag);
            if (tag != null)
            {
                Mvx.Resolve<NfcDroidCommunicator>().InitCommunication(tag);
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // A cancelled pick or a result without a URI publishes no message.
            if (resultCode != Result.Ok || data?.Data == null)
            {
                return;
            }

            var messenger = Mvx.Resolve<IMvxMessenger>();
            if (requestCode == DroidFilePicker.DdfRequestCode)
            {
                // The definition is stored under its DeviceTypeName, by which it is deleted later.
                var xml = ReadPickedFile(data, stream => new StreamReader(stream).ReadToEnd());
                // An unreadable file and a definition that AddDdf rejects both publish
                // WrongFileSelectedEvent.
                if (xml != null && Mvx.Resolve<IDDFDevicesService>().AddDdf(xml))
                {
                    messenger.Publish(new DdfChangedEvent(this));
                }
                else
                {
                    messenger.Publish(new WrongFileSelectedEvent(this));
                }
            }
            else if (requestCode == DroidFilePicker.FirmwareRequestCode)
            {
                var firmware = ReadPickedFile(data, stream =>
                {
                    var memory = new MemoryStream();
                    stream.CopyTo(memory);
                    return memory.ToArray();
                });
                // An empty or unreadable file counts as failure and is not saved. The event is
                // published in both cases, carrying the success flag.
                var success = firmware != null && firmware.Length > 0;
                if (success)
                {
                    Mvx.Resolve<IDeviceRepository>().SaveFirmwareBytes(firmware);
                }

                messenger.Publish(new FirmwareFileSelectedEvent(this, success));
            }
        }

        /// <summary>
        /// Any exception while opening or reading, such as a URI that can no longer be opened,
        /// returns null, which callers treat as a failed pick. read must consume the stream before
        /// returning, because the stream is disposed afterwards.
        /// </summary>
        private T ReadPickedFile<T>(Intent data, Func<Stream, T> read) where T : class
        {
            try
            {
                using (var stream = ContentResolver.OpenInputStream(data.Data))
                {
                    return read(stream);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
