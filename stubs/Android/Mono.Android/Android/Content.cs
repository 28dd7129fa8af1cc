// Stands in for Mono.Android's Android.Content (Context, Intent, IntentFilter, ContentResolver, DialogClickEventArgs),
// Android.Content.Res (AssetManager) and Android.Content.PM (LaunchMode, ConfigChanges). Files live under
// Context.StorageRoot on the local disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string VibratorService = "vibrator";

        private static string _storageRoot;
        private static readonly Vibrator Vibrator = new Vibrator();

        /// <summary>
        /// The phone's storage on this machine (settable by the host): env ANDROID_STORAGE, else &lt;temp&gt;/android-storage.
        /// </summary>
        public static string StorageRoot
        {
            get => _storageRoot ?? (_storageRoot = Environment.GetEnvironmentVariable("ANDROID_STORAGE")
                                                   ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "android-storage"));
            set => _storageRoot = value;
        }

        /// <summary>The app's assets folder (settable by the host): the "Assets" folder beside the program.</summary>
        public static string AssetsRoot { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets");

        public Res.AssetManager Assets { get; } = new Res.AssetManager();

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public Java.IO.File ExternalCacheDir => Dir("external/cache");

        /// <summary>The app's external files folder, or its sub-folder of that type; created if missing.</summary>
        public Java.IO.File GetExternalFilesDir(string type)
        {
            return Dir(string.IsNullOrEmpty(type) ? "external/files" : "external/files/" + type);
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            // Only the vibrator name gives a service. Every other name gives null in this stub,
            // unlike Android, which also serves window, location, connectivity and many more.
            return name == VibratorService ? Vibrator : null;
        }

        private static Java.IO.File Dir(string relative)
        {
            var dir = new Java.IO.File(new Java.IO.File(StorageRoot), relative);
            // The folder is always created and returned, so this stub never gives null. Android
            // returns null from these calls when external storage is not mounted.
            dir.Mkdirs();
            return dir;
        }
    }

    /// <summary>Opens the content behind a URI: here local files (file://, content:// with a file path, or a plain path).</summary>
    public class ContentResolver : Java.Lang.Object
    {
        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            var path = uri.Path;
            if (!File.Exists(path))
                throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            return File.OpenRead(path);
        }
    }

    /// <summary>A request to an activity: action, data, type, categories and extras.</summary>
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraCc = "android.intent.extra.CC";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        private readonly List<string> _categories = new List<string>();
        private Bundle _extras;

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        /// <summary>An intent for the activity class <paramref name="type"/> of this app.</summary>
        public Intent(Context packageContext, Type type)
        {
            // packageContext is ignored and only the activity type is kept, whereas Android builds
            // a component name from the context's package and the class.
            Component = type;
        }

        public Type Component { get; }

        public ActivityFlags Flags { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; private set; }

        public string Type { get; private set; }

        public ICollection<string> Categories => _categories;

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent AddCategory(string category)
        {
            if (!_categories.Contains(category))
                _categories.Add(category);
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, string[] value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, Java.Lang.ICharSequence value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            return Put(name, value);
        }

        public Intent PutExtra(string name, byte[] value)
        {
            return Put(name, value);
        }

        public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value)
        {
            return Put(name, value?.ToList());
        }

        public bool HasExtra(string name)
        {
            return _extras != null && _extras.ContainsKey(name);
        }

        public string GetStringExtra(string name)
        {
            return _extras?.Get(name) as string;
        }

        public IParcelable GetParcelableExtra(string name)
        {
            return _extras?.Get(name) as IParcelable;
        }

        /// <summary>The chooser the user picks an app from to handle <paramref name="target"/>.</summary>
        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        /// <summary>One line naming the action, type, data, categories and extras (for the console).</summary>
        public override string ToString()
        {
            // The text looks like {action=... key=value} and lists every extra with its value.
            // Android's Intent.toString prints "Intent { act=... }" and only notes that extras
            // exist.
            var parts = new List<string> { "action=" + Action };
            if (Component != null)
                parts.Add("component=" + Component.Name);
            if (Type != null)
                parts.Add("type=" + Type);
            if (Data != null)
                parts.Add("data=" + Data);
            if (_categories.Count > 0)
                parts.Add("categories=" + string.Join(",", _categories));
            if (_extras != null)
                foreach (var key in _extras.KeySet())
                    parts.Add(key + "=" + Describe(_extras.Get(key)));
            return "{" + string.Join(" ", parts) + "}";
        }

        private static string Describe(object value)
        {
            if (value is string[] strings)
                return "[" + string.Join(", ", strings) + "]";
            if (value is byte[] bytes)
                return BitConverter.ToString(bytes);
            if (value is System.Collections.IEnumerable list && !(value is string))
                return "[" + string.Join(", ", list.Cast<object>()) + "]";
            return value?.ToString() ?? "null";
        }

        private Intent Put(string name, object value)
        {
            (_extras ?? (_extras = new Bundle())).Put(name, value);
            return this;
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
    }

    /// <summary>What intents an activity wants: its actions.</summary>
    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> _actions = new List<string>();

        public IntentFilter(string action)
        {
            _actions.Add(action);
        }

        public bool HasAction(string action)
        {
            return _actions.Contains(action);
        }
    }

    /// <summary>Which button or list item of a dialog was clicked (IDialogInterface.Button* or the item index).</summary>
    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's packaged assets: files under Context.AssetsRoot.</summary>
    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName)
        {
            var path = System.IO.Path.Combine(Context.AssetsRoot, fileName);
            if (!File.Exists(path))
                throw new Java.IO.FileNotFoundException(fileName);
            return File.OpenRead(path);
        }

        internal bool Exists(string fileName)
        {
            return File.Exists(System.IO.Path.Combine(Context.AssetsRoot, fileName));
        }
    }
}

namespace Android.Content.Res
{
    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
    }

    /// <summary>The device configuration an activity is told about when it changes.</summary>
    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        KeyboardHidden = 0x20,
        ScreenSize = 0x400,
        UiMode = 0x200,
        SmallestScreenSize = 0x800,
    }
}
