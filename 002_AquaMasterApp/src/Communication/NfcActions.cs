/*
 * Both helpers resolve the dispatcher from the MvvmCross container on each call, and SendFirmware
 * also resolves a new firmware upload context each time.
 */
using AquaMaster.App.Communication.FirmwareUpload;
using AquaMaster.Core.Communication.Infrastructure;
using MvvmCross.Platform;

namespace AquaMaster.App.Communication
{
    /// <summary>
    /// Switches what the next tag contact does.
    /// </summary>
    public static class NfcActions
    {
        public static void SendFirmware()
        {
            Mvx.Resolve<INfcDataDispatcher>().SetContext(Mvx.Resolve<FirmwareUploadContext>());
        }

        /// <summary>
        /// With false the current context stays in place, and only the dispatcher's other reset
        /// step runs.
        /// </summary>
        public static void ResetContext(bool resetContext)
        {
            Mvx.Resolve<INfcDataDispatcher>().Reset(resetContext);
        }
    }
}
