/*
 * Subscribes to Forms view creation so that each native view gets its StyleId as its content
 * description. It also makes every AbsListView-based list draw its selector over its items rather
 * than beneath them.
 */
namespace AqmAppsCommon.Droid
{
    using Android.Widget;
    using Xamarin.Forms;


    public static class DroidListviewHackAspect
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

                var list = e.NativeView as AbsListView;

                if (list != null)
                {
                    try
                    {
                        // Any exception is swallowed so that a list type that fails here does not
                        // break view initialization.
                        list.SetDrawSelectorOnTop(true);
                    }
                    catch
                    {
                    } // mono cannot deal with properties that exist only in particular subclasses
                }
            }
        }

}
