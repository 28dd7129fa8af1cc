// Stands in for Mono.Android's Android.Widget (TextView, Button, EditText, ImageView, AbsListView, TimePicker, Toast):
// views that hold their state; a toast is printed to the console.
using System;

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Android.Content.Context context) : base(context)
        {
        }

        public string Text { get; set; }

        public Android.Graphics.Typeface Typeface { get; set; }

        public Android.Text.Method.IKeyListener KeyListener { get; set; }

        public Android.Graphics.Color TextColor { get; private set; }

        public void SetTextColor(Android.Graphics.Color color)
        {
            TextColor = color;
        }
    }

    public class Button : TextView
    {
        public Button(Android.Content.Context context) : base(context)
        {
        }
    }

    public class EditText : TextView
    {
        public EditText(Android.Content.Context context) : base(context)
        {
        }
    }

    public class ImageView : Android.Views.View
    {
        public ImageView(Android.Content.Context context) : base(context)
        {
        }

        protected ImageView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class AbsListView : Android.Views.ViewGroup
    {
        public AbsListView(Android.Content.Context context) : base(context)
        {
        }

        public bool DrawSelectorOnTop { get; private set; }

        public void SetDrawSelectorOnTop(bool onTop)
        {
            DrawSelectorOnTop = onTop;
        }
    }

    public class TimePicker : Android.Views.ViewGroup
    {
        public TimePicker(Android.Content.Context context) : base(context)
        {
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    /// <summary>A short message over the screen; Show prints it as "[Toast] text".</summary>
    public class Toast : Java.Lang.Object
    {
        private readonly string _text;

        private Toast(string text)
        {
            _text = text;
        }

        /// <summary>
        /// The context and duration are ignored here, unlike Android, where the toast is shown on
        /// screen and the duration sets how long it stays there.
        /// </summary>
        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            Console.WriteLine("[Toast] " + _text);
        }
    }
}
