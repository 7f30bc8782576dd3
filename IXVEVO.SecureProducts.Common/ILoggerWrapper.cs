namespace IXVEVO.SecureProducts.Common
{
    using System.Diagnostics;

    /// <summary>
    /// The seam through which <see cref="Log"/> writes its entries, so the target can be replaced.
    /// </summary>
    public interface ILoggerWrapper
    {
        /// <summary>
        /// Writes one entry.
        /// </summary>
        /// <param name="messageToLog">The message to log.</param>
        /// <param name="messageType">type of the message.</param>
        /// <param name="sourceName">Name of the source.</param>
        /// <param name="eventId">The event id to use</param>
        void Write(string messageToLog, EventLogEntryType messageType, string sourceName, int eventId);
    }
}
