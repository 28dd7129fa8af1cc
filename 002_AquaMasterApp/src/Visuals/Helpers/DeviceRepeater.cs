/*
 * Repeats a templated view for each AmDeviceInfo item on a transparent background.
 */
using AquaMaster.Core.Services.CurrentDevice;
using AquaMasterCommon;
using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Helpers
{
    public class DeviceRepeater : RepeaterView<AmDeviceInfo>
    {
        public DeviceRepeater()
        {
            BackgroundColor = Color.Transparent;
        }
    }
}
