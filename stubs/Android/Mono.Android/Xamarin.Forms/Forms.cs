// Stands in for Xamarin.Forms.Platform.Android's Forms class (Forms.Init, Forms.Context, ViewInitialized) and the
// platform services it installs: Device.PlatformServices on the stand-in main thread (Android.OS.MainThread), timers,
// the animation ticker, the screen, the system styles, and the pop-ups of Page.DisplayAlert/DisplayActionSheet shown
// as Android.App.AlertDialog.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using MainThread = global::Android.OS.MainThread;

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static readonly object PopupSubscriber = new object();

        /// <summary>The activity given to Init.</summary>
        public static global::Android.Content.Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        /// <summary>Raised when a native view is made for a Forms view; nothing is rendered here, so it is never raised.</summary>
        public static event EventHandler<ViewInitializedEventArgs> ViewInitialized;

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            if (IsInitialized)
                return;

            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            // Always Phone here, whereas Xamarin.Forms on Android picks Tablet when the screen's
            // smallest width is at least 600 dp.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });

            global::Android.App.Activity.OrientationChanged += orientation => Device.Info.CurrentOrientation =
                orientation == global::Android.Content.Res.Orientation.Landscape ? DeviceOrientation.Landscape : DeviceOrientation.Portrait;
            MessagingCenter.Subscribe<Page, AlertArguments>(PopupSubscriber, Page.AlertSignalName, (page, args) => ShowAlert(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(PopupSubscriber, Page.ActionSheetSignalName, (page, args) => ShowActionSheet(args));
            IsInitialized = true;
        }

        private static void ShowAlert(AlertArguments args)
        {
            var builder = new global::Android.App.AlertDialog.Builder(Context)
                .SetTitle(args.Title)
                .SetMessage(args.Message);
            if (args.Accept != null)
                builder.SetPositiveButton(args.Accept, (s, e) => args.SetResult(true));
            builder.SetNegativeButton(args.Cancel, (s, e) => args.SetResult(false));
            var dialog = builder.Create();
            dialog.CancelEvent += (s, e) => args.SetResult(false);
            dialog.Show();
        }

        private static void ShowActionSheet(ActionSheetArguments args)
        {
            var items = args.Buttons.ToArray();
            var builder = new global::Android.App.AlertDialog.Builder(Context)
                .SetTitle(args.Title)
                .SetItems(items, (s, e) => args.SetResult(items[e.Which]));
            if (args.Destruction != null)
                builder.SetPositiveButton(args.Destruction, (s, e) => args.SetResult(args.Destruction));
            if (args.Cancel != null)
                builder.SetNegativeButton(args.Cancel, (s, e) => args.SetResult(args.Cancel));
            var dialog = builder.Create();
            dialog.CancelEvent += (s, e) => args.SetResult(null);
            dialog.Show();
        }
    }

    /// <summary>Names the renderer of a Forms view type.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public class ViewInitializedEventArgs : EventArgs
    {
        public VisualElement View { get; internal set; }

        public global::Android.Views.View NativeView { get; internal set; }
    }

    /// <summary>Device.PlatformServices of the stand-in phone: work for the UI runs on Android.OS.MainThread.</summary>
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();

        public bool IsInvokeRequired => !MainThread.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light here, whereas Xamarin.Forms on Android follows the night mode of the
        /// system's configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            MainThread.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new AndroidTicker();
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        /// <summary>Sizes in dp of Android's text appearances.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Header:
                    return 96;
                default:
                    return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            // Every name gives Color.Default here, whereas Xamarin.Forms on Android looks the name
            // up among Android's system colors.
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new AndroidIsolatedStorage(Path.Combine(global::Android.Content.Context.StorageRoot, "data", "files"));
        }

        public void OpenUriAction(Uri uri)
        {
            // Only printed here, whereas Xamarin.Forms on Android starts an activity with a view
            // intent for the URI.
            Console.WriteLine("[Android] open " + uri);
        }

        /// <summary>The callback runs on the main thread every interval for as long as it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => MainThread.Post(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication()
        {
            global::Android.App.Activity.Current?.Finish();
        }

        /// <summary>Nothing is drawn, so native views take no room.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(Size.Zero);
        }
    }

    /// <summary>The animation clock: a signal about every 16 ms on the main thread while animations run.</summary>
    internal sealed class AndroidTicker : Ticker
    {
        private Timer _timer;
        private int _signalQueued;

        protected override void EnableTimer()
        {
            _timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref _signalQueued, 1) == 0)
                    MainThread.Post(() =>
                    {
                        _signalQueued = 0;
                        SendSignals(-1);
                    });
            }, null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>A phone screen of 1080 x 1920 pixels at 420 dpi.</summary>
    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        public AndroidDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        /// <summary>
        /// The screen is fixed here, whereas Xamarin.Forms on Android reads the display's metrics.
        /// The factor 2.625 is 420 dpi over Android's 160 dpi baseline, so the scaled size is about
        /// 411.4 x 731.4.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 1920 / ScalingFactor);

        public override double ScalingFactor => 2.625;
    }

    /// <summary>The Device.Styles a page can name with DynamicResource.</summary>
    internal sealed class AndroidSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = LabelStyle(NamedSize.Large);
            resources[Device.Styles.SubtitleStyleKey] = LabelStyle(NamedSize.Medium);
            resources[Device.Styles.BodyStyleKey] = LabelStyle(NamedSize.Default);
            resources[Device.Styles.CaptionStyleKey] = LabelStyle(NamedSize.Small);
            resources[Device.Styles.ListItemTextStyleKey] = LabelStyle(NamedSize.Default);
            resources[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(NamedSize.Small);
            return resources;
        }

        private static Style LabelStyle(NamedSize size)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
            return style;
        }
    }

    /// <summary>The app's private storage folder (Forms keeps e.g. its image cache there).</summary>
    internal sealed class AndroidIsolatedStorage : IIsolatedStorageFile
    {
        private readonly string _root;

        public AndroidIsolatedStorage(string root)
        {
            _root = root;
            Directory.CreateDirectory(root);
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.FromResult(true);
        }

        public Task<bool> GetDirectoryExistsAsync(string path)
        {
            return Task.FromResult(Directory.Exists(Full(path)));
        }

        public Task<bool> GetFileExistsAsync(string path)
        {
            return Task.FromResult(File.Exists(Full(path)));
        }

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
        {
            return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        private string Full(string path)
        {
            return Path.Combine(_root, path);
        }
    }
}
