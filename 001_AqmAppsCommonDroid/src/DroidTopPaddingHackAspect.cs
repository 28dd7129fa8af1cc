/*
 * Subscribes to Forms view creation so that each view's StyleId becomes its content description.
 * For any master-detail page renderer, it also uses reflection to set a TopPadding property to
 * zero on the renderer's first child.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;

namespace AqmAppsCommon.Droid
{
    public static class DroidTopPaddingHackAspect
    {
        public static void Initialize()
        {
            Forms.ViewInitialized += FormsOnViewInitialized;
        }   

        private static void FormsOnViewInitialized(object sender, ViewInitializedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(e.View.StyleId))
            {
                e.NativeView.ContentDescription = e.View.StyleId;
            }

            var master = e.NativeView as MasterDetailPageRenderer;
            if (master != null)
            {
                var firstChild = master.GetChildAt(0);
                try
                {
                    // The property is looked up on the child's runtime type. When it is absent,
                    // GetProperty returns null and the call throws, which the empty catch absorbs.
                    firstChild.GetType().GetProperty("TopPadding").SetValue(firstChild, 0);
                }
                catch
                {
                }// mono cannot deal with properties that exist only in particular subclasses
            }
        }
    }
}
