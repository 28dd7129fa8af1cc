/*
 * Vibrates the device for the requested number of milliseconds through Android's vibrator system
 * service.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AquaMaster.Core.Services;

namespace AquaMaster.App.Droid
{
    /// <summary>
    /// The phone's vibrator.
    /// </summary>
    public class DroidVibrator : IVibrator
    {
        public void Vibrate(int milliseconds)
        {
            var vibrator = (Vibrator)Application.Context.GetSystemService(Context.VibratorService);
            // When the service lookup gives null, the call does nothing.
            vibrator?.Vibrate(milliseconds);
        }
    }
}
