namespace IXVEVO.SecureProducts.Common
{
    using System.Diagnostics;

    /// <summary>
    /// provides a simple wrapper around <see cref="EventLog"/> writing
    /// </summary>
    [DebuggerNonUserCode]
    public class EventLogLoggerWrapper : ILoggerWrapper
    {
        /// <summary>
        /// Writes to the event log.
        /// </summary>
        /// <param name="messageToLog">The message to log.</param>
        /// <param name="messageType">type of the message.</param>
        /// <param name="sourceName">Name of the source.</param>
        /// <param name="eventId">The event id to use</param>
        public virtual void Write(string messageToLog, EventLogEntryType messageType, string sourceName, int eventId)
        {
            // EventLog.WriteEntry registers sourceName if it is not already registered, which
            // needs administrative rights. An eventId outside 0 to 65535 makes the call throw.
            EventLog.WriteEntry(sourceName, messageToLog, messageType, eventId);
        }
    }
}
