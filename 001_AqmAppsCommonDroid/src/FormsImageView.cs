/*
 * An ImageView that can skip exactly one Invalidate call. SkipInvalidate sets a flag, and the next
 * Invalidate clears it and returns without redrawing, so later calls redraw as usual.
 */
using System;
using Android.Content;
using Android.Widget;

namespace AqmAppsCommon.Droid
{
    public class FormsImageView : ImageView
    {
        private bool _skipInvalidate;

        public FormsImageView(Context context) : base(context)
        {
        }

        public override void Invalidate()
        {
            if (_skipInvalidate)
            {
                _skipInvalidate = false;
                return;
            }

            base.Invalidate();
        }

        public void SkipInvalidate()
        {
            _skipInvalidate = true;
        }

        /// <summary>
        /// This handle constructor lets the Android runtime build the managed wrapper around an
        /// existing Java object.
        /// </summary>
        protected FormsImageView(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) {}
    }
}
