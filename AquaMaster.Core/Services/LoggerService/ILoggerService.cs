using AquaMaster.Core.Logger;

namespace AquaMaster.Core.Services.LoggerService
{
    public interface ILoggerService
    {
        /// <summary>
        /// The data of the last read-out, null when there is none or it was cleared.
        /// </summary>
        LoggerData LatestLoggerData { get; }

        void ClearLoggerData();

        /// <summary>
        /// Prepares the next touch of the device to read the logger.
        /// </summary>
        void RequestLoggerReadOut();

        /// <summary>
        /// Returns the next touch of the device to a plain read.
        /// </summary>
        void ResetLogger();
    }
}
