/*
 * Static hooks that the firmware upload states call with the received NFC data and the current
 * block; both bodies are empty.
 */
using AquaMaster.Core.Communication.Infrastructure;

namespace AquaMaster.App.Communication.FirmwareUpload
{
    public static class DebugHelper
    {
        public static void FirmwareDownloadDebugInfo(NfcData data, int currentBlock)
        {
        }

        public static void FirmwareDownloadStarted(NfcData data)
        {
        }
    }
}
