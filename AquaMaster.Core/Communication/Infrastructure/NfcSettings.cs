namespace AquaMaster.Core.Communication.Infrastructure
{
    /// <summary>
    /// The response timeout of the exchanges: short for a read, long for firmware and logger work.
    /// Each new communication context starts short.
    /// </summary>
    public static class NfcSettings
    {
        public const int DefaultTimeout = 500;
        public const int LongRunningTimeout = 3000;

        /// <summary>
        /// Milliseconds the communicator waits for a reply.
        /// </summary>
        public static int Timeout { get; private set; } = DefaultTimeout;

        public static void _makeLongRunning()
        {
            Timeout = LongRunningTimeout;
        }

        internal static void _makeShortRunning()
        {
            Timeout = DefaultTimeout;
        }
    }
}
