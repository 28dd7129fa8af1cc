// Stands in for Mono.Android's Android.Views (View, ViewGroup): native views that hold their state; nothing is drawn.
using System;
using System.Collections.Generic;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Android.Content.Context context)
        {
            Context = context;
        }

        protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Android.Content.Context Context { get; }

        /// <summary>The text accessibility services (and UI tests) read for the view.</summary>
        public string ContentDescription { get; set; }

        public event EventHandler Click;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public virtual void Invalidate()
        {
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Android.Content.Context context) : base(context)
        {
        }

        protected ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public void AddView(View child)
        {
            // No parent check is made, so one view can be added twice here. Android throws
            // IllegalStateException when the child already has a parent.
            _children.Add(child);
        }

        public void RemoveView(View child)
        {
            _children.Remove(child);
        }

        public View GetChildAt(int index)
        {
            return index >= 0 && index < _children.Count ? _children[index] : null;
        }
    }
}
