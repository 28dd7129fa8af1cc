namespace AquaMaster.Core.Communication.Infrastructure
{
    /// <summary>
    /// Holds the current communication context and hands every reply to it.
    /// </summary>
    public interface INfcDataDispatcher
    {
        void Dispatch(NfcData data);

        /// <summary>
        /// The next replies go to that context.
        /// </summary>
        void SetContext(ICommunicationContext context);

        /// <summary>
        /// Ends an operation; with resetContext the next reply starts a fresh handshake.
        /// </summary>
        void Reset(bool resetContext);
    }
}
