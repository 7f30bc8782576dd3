using System;
using System.Diagnostics;

namespace IXVEVO.SecureProducts.Interfaces
{
    /// <summary>
    /// Provides messaging services for diagnostic, warning, and error messages
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// Name under which messages are written, matching the EventLogEntryType levels used by
        /// ReportMessage.
        /// </summary>
        string SourceName { get; set; }
        /// <summary>
        /// When false, Trace calls may be dropped while errors, warnings and info are still
        /// reported.
        /// </summary>
        bool TraceEnabled { get; set; }

        /// <summary>
        /// Format and log a trace message as Information
        /// </summary>
        /// <param name="traceMessage">Format string</param>
        /// <param name="traceArgs">Optional format parameters</param>
        void Trace(string traceMessage, params object[] traceArgs);

        /// <summary>
        /// Format and log an error message
        /// </summary>
        /// <param name="errorMessage">Format string</param>
        /// <param name="errorArgs">Optional format parameters</param>
        /// <returns>formatted message for echoing to a user</returns>
        string ReportError(string errorMessage, params object[] errorArgs);

        /// <summary>
        /// Format and log a warning message
        /// </summary>
        /// <param name="warningMessage">Format string</param>
        /// <param name="warningArgs">Optional format parameters</param>
        /// <returns>formatted message for echoing to a user</returns>
        string ReportWarning(string warningMessage, params object[] warningArgs);

        /// <summary>
        /// Format and log an informational message visible to operators
        /// </summary>
        /// <param name="infoMessage">format string for message</param>
        /// <param name="infoArgs">optional format parameters</param>
        /// <returns>formatted message for echoing to a user</returns>
        string ReportInfo(string infoMessage, params object[] infoArgs);

        /// <summary>
        /// Format and log a message using the specified message level
        /// </summary>
        /// <param name="messageToReport">format string for message</param>
        /// <param name="messageType">logging level for message</param>
        /// <param name="messageArgs">optional format parameters</param>
        /// <returns>formatted message for echoing to a user</returns>
        string ReportMessage(string messageToReport, EventLogEntryType messageType, params object[] messageArgs);

        /// <summary>
        /// Format and log an error message, and then throw an InvalidOperationException
        /// with the error message
        /// </summary>
        /// <param name="errorMessage">Format string</param>
        /// <param name="innerException">exception to log and to wrap</param>
        /// <param name="errorArgs">Optional format parameters</param>
        void ReportErrorThrow(string errorMessage, Exception innerException, params object[] errorArgs);

        /// <summary>
        /// Logs the message together with exceptionToLog; throwException chooses whether the call
        /// also throws, so callers must not assume control returns.
        /// </summary>
        void ReportErrorWithException(string errorMessage, Exception exceptionToLog, bool throwException, params object[] errorArgs);
    }
}
