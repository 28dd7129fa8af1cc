/*
 * Makes the device vibrate for the given number of milliseconds.
 */
namespace AquaMaster.Core.Services
{
    public interface IVibrator
    {
        void Vibrate(int milliseconds);
    }
}
