/*
 * Hooks the Forms ViewInitialized event so that each native view, once created, gets its StyleId
 * as its content description and a typeface from a set loaded lazily from app assets. Initialize
 * must run before views are created, or those views are not handled.
 */
namespace AqmAppsCommon.Droid
{
    using Android.Graphics;
    using Android.Widget;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android.AppCompat;

    public static class DroidDravevioFontAspect
    {
        private static bool _fontsLoaded;
        private static Typeface _fontLt;
        private static Typeface _fontmd;
        private static Typeface _fontbd;

        public static void Initialize()
        {
            Forms.ViewInitialized += FormsOnViewInitialized;
        }

        static void EnsureFontsLoaded()
        {
            // The flag makes the asset loading run only once, and every view then shares the same
            // typeface objects.
            if (_fontsLoaded)
                return;

            _fontLt = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, "HelveticaNeueETPro-45Lt.ttf");
            _fontmd = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, "HelveticaNeueETPro-65Md.ttf");
            _fontbd = Typeface.CreateFromAsset(Xamarin.Forms.Forms.Context.Assets, "HelveticaNeueETPro-75Bd.ttf");
            _fontsLoaded = true;
        }

        static void FormsOnViewInitialized(object sender, ViewInitializedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(e.View.StyleId))
            {
                e.NativeView.ContentDescription = e.View.StyleId;
            }

            DealFonts(e.NativeView);
        }

        static void DealFonts(global::Android.Views.View view)
        {
            EnsureFontsLoaded();

            // For a master-detail renderer, TopPadding on the first child is set to zero by
            // reflection on the child's runtime type.
            if (view is MasterDetailPageRenderer)
            {
                var firstChild = ((global::Android.Views.ViewGroup)view).GetChildAt(0);
                firstChild.GetType().GetProperty("TopPadding").SetValue(firstChild, 0);
            }

            // Buttons are checked before TextView because an Android Button is itself a TextView.
            // In the other order, buttons would get the light face instead of the medium one.
            var button = view as global::Android.Widget.Button;
            if (button != null)
            {
                button.Typeface = _fontmd;
                return;
            }

            var label = view as TextView;
            if (label != null)
            {
                label.Typeface = _fontLt;
                return;
            }
        }
    }
}
