// Stands in for Mono.Android's Android.App (Application, Activity and its lifecycle, AlertDialog, TimePickerDialog,
// PendingIntent, the Activity/IntentFilter attributes). The host program plays the system: it calls the public
// Perform* methods, which run the protected On* callbacks; what a person would see is printed to the console.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    /// <summary>The running app; Application.Context is its context.</summary>
    public class Application : Context
    {
        private static Context _context;

        public static Context Context => _context ?? (_context = new Application());
    }

    public class Activity : Context
    {
        private static readonly List<Activity> Running = new List<Activity>();
        private Android.Content.PM.ScreenOrientation _requestedOrientation = Android.Content.PM.ScreenOrientation.Unspecified;
        private static Android.Content.Res.Orientation _orientation = Android.Content.Res.Orientation.Portrait;

        /// <summary>Raised by StartActivity (request code -1) and StartActivityForResult, after the request is printed.</summary>
        public static event Action<Activity, Intent, int> ActivityStarted;

        /// <summary>The top activity: the last one created or resumed that has not finished.</summary>
        public static Activity Current
        {
            get
            {
                lock (Running)
                    return Running.LastOrDefault();
            }
        }

        /// <summary>The intent that started this activity.</summary>
        public Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        /// <summary>Runs when the configuration changes, e.g. the screen turns.</summary>
        protected virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
        }

        /// <summary>The orientation the activity asks for; a fixed one turns the screen to it, as a phone does.</summary>
        public Android.Content.PM.ScreenOrientation RequestedOrientation
        {
            get => _requestedOrientation;
            set
            {
                _requestedOrientation = value;
                var orientation = value == Android.Content.PM.ScreenOrientation.Landscape ? Android.Content.Res.Orientation.Landscape
                    : value == Android.Content.PM.ScreenOrientation.Portrait ? Android.Content.Res.Orientation.Portrait
                    : _orientation;
                if (orientation == _orientation)
                    return;
                _orientation = orientation;
                OrientationChanged?.Invoke(orientation);
                OnConfigurationChanged(new Android.Content.Res.Configuration { Orientation = orientation });
            }
        }

        /// <summary>Stand-in only: the screen turned (the platform follows it with Device.Info).</summary>
        internal static event Action<Android.Content.Res.Orientation> OrientationChanged;

        /// <summary>The back key: by default the activity finishes.</summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void StartActivity(Intent intent)
        {
            Start(intent, -1);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Start(intent, requestCode);
        }

        public void RunOnUiThread(Action action)
        {
            if (MainThread.IsMainThread)
                action();
            else
                MainThread.Post(action);
        }

        public void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            lock (Running)
                Running.Remove(this);
            Console.WriteLine($"[Android] {GetType().Name} finished");
        }

        /// <summary>Host: starts the activity as the launcher does (create, start, resume).</summary>
        public void Launch(Intent intent = null)
        {
            Intent = intent ?? new Intent(Intent.ActionMain);
            PerformCreate(null);
            PerformStart();
            PerformResume();
        }

        public void PerformCreate(Bundle savedInstanceState)
        {
            BringToTop();
            OnCreate(savedInstanceState);
        }

        public void PerformStart()
        {
            OnStart();
        }

        public void PerformResume()
        {
            BringToTop();
            OnResume();
        }

        public void PerformNewIntent(Intent intent)
        {
            OnNewIntent(intent);
        }

        /// <summary>Host: the activity started for a result has finished; data is null when canceled.</summary>
        public void PerformActivityResult(int requestCode, Result resultCode, Intent data)
        {
            OnActivityResult(requestCode, resultCode, data);
        }

        public void PerformBackPressed()
        {
            OnBackPressed();
        }

        private void BringToTop()
        {
            lock (Running)
            {
                Running.Remove(this);
                if (!IsFinishing)
                    Running.Add(this);
            }
        }

        private void Start(Intent intent, int requestCode)
        {
            var target = intent.Action == Intent.ActionChooser ? intent.GetParcelableExtra(Intent.ExtraIntent) as Intent : null;
            if (target != null)
                Console.WriteLine($"[Android] chooser \"{intent.GetStringExtra(Intent.ExtraTitle)}\" for {target}");
            else
                Console.WriteLine(requestCode < 0
                    ? $"[Android] start activity {intent}"
                    : $"[Android] start activity for result {requestCode}: {intent}");
            ActivityStarted?.Invoke(this, intent, requestCode);
        }
    }

    public enum PendingIntentFlags
    {
        Mutable = 0x2000000,
        Immutable = 0x4000000,
        UpdateCurrent = 0x8000000,
    }

    /// <summary>An intent that the system sends later on the app's behalf (e.g. NFC foreground dispatch).</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(Context context, Intent intent)
        {
            Context = context;
            Intent = intent;
        }

        internal Context Context { get; }

        internal Intent Intent { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(context, intent);
        }
    }

    /// <summary>
    /// A pop-up with a title, a message and buttons or a list of items. Show prints it; the host sees the dialogs
    /// still open in Showing and answers one with Choose(text) or Cancel().
    /// </summary>
    public class AlertDialog : Java.Lang.Object
    {
        internal const int ButtonPositive = -1;
        internal const int ButtonNegative = -2;

        private static readonly List<AlertDialog> Shown = new List<AlertDialog>();
        private readonly List<KeyValuePair<string, int>> _choices = new List<KeyValuePair<string, int>>();
        private EventHandler<DialogClickEventArgs> _itemsHandler;
        private readonly Dictionary<int, EventHandler<DialogClickEventArgs>> _buttonHandlers = new Dictionary<int, EventHandler<DialogClickEventArgs>>();

        protected AlertDialog(Context context)
        {
        }

        /// <summary>Dialogs shown and not yet dismissed, oldest first.</summary>
        public static IReadOnlyList<AlertDialog> Showing
        {
            get
            {
                lock (Shown)
                    return Shown.ToList();
            }
        }

        public event EventHandler CancelEvent;

        public event EventHandler DismissEvent;

        public string Title { get; protected set; }

        public string Message { get; protected set; }

        /// <summary>The texts of the items and buttons a person can tap.</summary>
        public IReadOnlyList<string> Choices => _choices.Select(c => c.Key).ToList();

        public bool IsShowing
        {
            get
            {
                lock (Shown)
                    return Shown.Contains(this);
            }
        }

        public bool Cancelable { get; private set; } = true;

        public bool CanceledOnTouchOutside { get; private set; } = true;

        public void SetCanceledOnTouchOutside(bool cancel)
        {
            CanceledOnTouchOutside = cancel;
        }

        public void SetCancelable(bool flag)
        {
            Cancelable = flag;
        }

        public void Show()
        {
            lock (Shown)
            {
                if (Shown.Contains(this))
                    return;
                Shown.Add(this);
            }
            Console.WriteLine("[Dialog] " + Title);
            if (!string.IsNullOrEmpty(Message))
                Console.WriteLine("         " + Message.Replace("\n", "\n         "));
            if (_choices.Count > 0)
                Console.WriteLine("         " + string.Join(" ", Choices.Select(c => "(" + c + ")")));
        }

        /// <summary>Taps the button or item with that text (case-insensitive); false if the dialog has none.</summary>
        public virtual bool Choose(string text)
        {
            var choice = _choices.FirstOrDefault(c => string.Equals(c.Key, text?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (choice.Key == null || !IsShowing)
                return false;
            Dismiss();
            if (choice.Value >= 0)
                _itemsHandler?.Invoke(this, new DialogClickEventArgs(choice.Value));
            else if (_buttonHandlers.TryGetValue(choice.Value, out var handler))
                handler?.Invoke(this, new DialogClickEventArgs(choice.Value));
            return true;
        }

        /// <summary>Back key or a touch outside: the dialog goes away without a choice.</summary>
        public void Cancel()
        {
            if (!IsShowing)
                return;
            Dismiss();
            CancelEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Dismiss()
        {
            lock (Shown)
            {
                if (!Shown.Remove(this))
                    return;
            }
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public class Builder
        {
            private readonly AlertDialog _dialog;

            public Builder(Context context)
            {
                _dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                _dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                _dialog.Message = message;
                return this;
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                for (var i = 0; i < items.Length; i++)
                    _dialog._choices.Insert(i, new KeyValuePair<string, int>(items[i], i));
                _dialog._itemsHandler = handler;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return Button(text, ButtonPositive, handler);
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return Button(text, ButtonNegative, handler);
            }

            public Builder SetCancelable(bool cancelable)
            {
                _dialog.Cancelable = cancelable;
                return this;
            }

            public AlertDialog Create()
            {
                return _dialog;
            }

            public AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }

            private Builder Button(string text, int which, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog._choices.Add(new KeyValuePair<string, int>(text, which));
                _dialog._buttonHandlers[which] = handler;
                return this;
            }
        }
    }

    /// <summary>Picks a time of day; the host answers with "HH:mm" (or OK for the time shown, or Cancel).</summary>
    public class TimePickerDialog : AlertDialog
    {
        private readonly IOnTimeSetListener _listener;
        private TimeSpan _time;

        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView)
            : base(context)
        {
            _listener = listener;
            _time = new TimeSpan(hourOfDay, minute, 0);
            Title = "Set time (HH:mm)";
            Message = _time.ToString(@"hh\:mm");
        }

        public void UpdateTime(int hourOfDay, int minuteOfHour)
        {
            _time = new TimeSpan(hourOfDay, minuteOfHour, 0);
            Message = _time.ToString(@"hh\:mm");
        }

        public override bool Choose(string text)
        {
            var time = _time;
            var ok = string.Equals(text?.Trim(), "OK", StringComparison.OrdinalIgnoreCase);
            if (!IsShowing || !(ok || TimeSpan.TryParse(text, out time)))
                return false;
            _time = time;
            Dismiss();
            _listener?.OnTimeSet(null, _time.Hours, _time.Minutes);
            return true;
        }

        public interface IOnTimeSetListener
        {
            void OnTimeSet(Android.Widget.TimePicker view, int hourOfDay, int minute);
        }
    }

    /// <summary>Declares an activity for the manifest.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public bool MainLauncher { get; set; }

        public Android.Content.PM.LaunchMode LaunchMode { get; set; }

        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    /// <summary>Declares which intents an activity receives, for the manifest.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public string[] Categories { get; set; }
    }
}
