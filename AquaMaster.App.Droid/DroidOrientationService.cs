using Android.App;
using Android.Content.PM;
using AquaMaster.Core.Services.OrientationService;

namespace AquaMaster.App.Droid
{
    /// <summary>
    /// Locks the screen of the activity in front to the orientation the view model allows.
    /// </summary>
    public class DroidOrientationService : IOrientationService
    {
        public void SetPossibleOrientations(Orientation orientation)
        {
            var activity = Activity.Current;
            if (activity == null)
            {
                return;
            }

            activity.RequestedOrientation = orientation == Orientation.Portrait ? ScreenOrientation.Portrait
                : orientation == Orientation.Landscape ? ScreenOrientation.Landscape
                : ScreenOrientation.Unspecified;
        }
    }
}
