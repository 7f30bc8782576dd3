namespace IXVEVO.SecureProducts.Common
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Text;
    using IXVEVO.SecureProducts.Interfaces;
    using IXVEVO.SecureProducts.Common.Properties;

    /// <summary>
    /// Implementation of the logging interface
    /// </summary>
    public class Log : ILog
    {
        /// <summary>
        /// Wrapper for writing messages to the log
        /// </summary>
        private ILoggerWrapper logWrapper;

        /// <summary>
        /// Initializes a new instance of the <see cref="Log"/> class.
        /// </summary>
        /// <param name="logSourceToUse">The log source to use.</param>
        public Log(string logSourceToUse)
        {
            this.logWrapper = new EventLogLoggerWrapper();
            this.SourceName = logSourceToUse;
            this.TraceEnabled = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Log"/> class.
        /// </summary>
        /// <param name="logSourceToUse">The log source to use.</param>
        /// <param name="logWrapperToUse">The log wrapper to use.</param>
        public Log(string logSourceToUse, ILoggerWrapper logWrapperToUse)
        {
            this.logWrapper = logWrapperToUse;
            this.SourceName = logSourceToUse;
            this.TraceEnabled = true;
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="Log"/> class from being created.
        /// </summary>
        private Log()
        {
        }

        #region ILog Members

        /// <summary>
        /// Gets or sets the name of the source.
        /// </summary>
        /// <value>The name of the source.</value>
        public string SourceName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [trace enabled].
        /// </summary>
        /// <value><c>true</c> if [trace enabled]; otherwise, <c>false</c>.</value>
        public bool TraceEnabled { get; set; }

        /// <summary>
        /// outputs a trace message.
        /// </summary>
        /// <param name="traceMessage">The message format.</param>
        /// <param name="traceArgs">The err args.</param>
        public void Trace(string traceMessage, params object[] traceArgs)
        {
            string message = null;

            if (this.TraceEnabled)
            {
                try
                {
                    message = string.Format(CultureInfo.CurrentCulture, "[{0}] {1}", SourceName, traceMessage);
                    message = string.Format(CultureInfo.CurrentCulture, message, traceArgs);
                    System.Diagnostics.Trace.WriteLine(message);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.ErrorUnableToTraceMessage, traceMessage, ex.Message));
                }
            }
        }

        /// <summary>
        /// Reports an error message.
        /// </summary>
        /// <param name="errorMessage">The error message format.</param>
        /// <param name="errorArgs">The err args.</param>
        /// <returns>The full message reported</returns>
        public string ReportError(string errorMessage, params object[] errorArgs)
        {
            return this.ReportMessage(errorMessage, EventLogEntryType.Error, errorArgs);
        }

        /// <summary>
        /// Reports a warning message.
        /// </summary>
        /// <param name="warningMessage">The warning message.</param>
        /// <param name="warningArgs">The warning args.</param>
        /// <returns>The full message reported</returns>
        public string ReportWarning(string warningMessage, params object[] warningArgs)
        {
            return this.ReportMessage(warningMessage, EventLogEntryType.Warning, warningArgs);
        }

        /// <summary>
        /// Reports an information message.
        /// </summary>
        /// <param name="infoMessage">The information message.</param>
        /// <param name="infoArgs">The information args.</param>
        /// <returns>The full message reported</returns>
        public string ReportInfo(string infoMessage, params object[] infoArgs)
        {
            return this.ReportMessage(infoMessage, EventLogEntryType.Information, infoArgs);
        }

        /// <summary>
        /// Reports a message.
        /// </summary>
        /// <param name="messageToReport">The message to report.</param>
        /// <param name="messageType">Type of the message.</param>
        /// <param name="messageArgs">The message args.</param>
        /// <returns>The full message reported</returns>
        public string ReportMessage(string messageToReport, EventLogEntryType messageType, params object[] messageArgs)
        {
            string message = null;
            string logString = null;
            
            try
            {
                message = string.Format(CultureInfo.CurrentCulture, messageToReport, messageArgs);
                int eventId = 0;

                int separatorIndex = message.IndexOf("|", System.StringComparison.Ordinal);
                if (separatorIndex > 0)
                {
                    if (int.TryParse(message.Substring(0, separatorIndex), out eventId))
                    {
                        if (message.Length - 1 > separatorIndex)
                        {
                            logString = message.Substring(separatorIndex + 1);
                        }
                        else
                        {
                            throw new ArgumentException(Resources.ErrorMessageHasNoText);
                        }
                    }
                    else
                    {
                        // Unable to get an Event ID from the string:
                        // - Log event ID = 0;
                        // - Use full string
                        eventId = 0;
                        logString = message;
                    }
                }
                else
                {
                    // Unable to get an Event ID from the string:
                    // - Log event ID = 0;
                    // - Use full string
                    eventId = 0;
                    logString = message;
                }

                // The message is already formatted, so it is traced as an argument.
                this.Trace("{0}", logString);
                this.logWrapper.Write(logString, messageType, this.SourceName, eventId);
            }
            catch (Exception ex)
            {
                // no message formatting succeeded.
                try
                {
                    StringBuilder msgs = new StringBuilder();
                    if (messageArgs != null)
                    {
                        for (int n = 0; n < messageArgs.Length; n ++)
                        {
                            msgs.AppendFormat(Resources.ArgumentFormatString, n + 1, messageArgs[n].ToString());
                        }
                    }

                    logString = string.Format(CultureInfo.CurrentCulture, Resources.ErrorReportingError, ex.Message, messageToReport, (messageArgs == null) ? 0 : messageArgs.Length, msgs.ToString());
                    System.Diagnostics.Trace.WriteLine(logString);
                    this.logWrapper.Write(logString, EventLogEntryType.Error, this.SourceName, 0);
                }
                catch
                {
                    // fail silently
                }
            }

            return logString;
        }

        /// <summary>
        /// Reports an error, write message to the error log and an exception.
        /// </summary>
        /// <param name="errorMessage">The err message.</param>
        /// <param name="innerException">The inner exception.</param>
        /// <param name="errorArgs">The err args.</param>
        public void ReportErrorThrow(string errorMessage, Exception innerException, params object[] errorArgs)
        {
            throw new SecureProductException(this.ReportError(errorMessage, errorArgs), innerException);
        }

        /// <summary>
        /// Reports an error including exception log entry and a <see cref="SecureProductException"/>.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="exceptionToLog">The exception to log.</param>
        /// <param name="throwException">if set to <c>true</c> [throw exception].</param>
        /// <param name="errorArgs">The error args.</param>
        public void ReportErrorWithException(string errorMessage, Exception exceptionToLog, bool throwException, params object[] errorArgs)
        {
            StringBuilder messageBuilder = new StringBuilder(errorMessage);
            messageBuilder.AppendLine();
            messageBuilder.AppendLine();
            messageBuilder.AppendLine(Resources.ExceptionDetailMessage);

            Exception currentException = exceptionToLog;
            while (currentException != null)
            {
                messageBuilder.AppendLine();
                // Braces in the exception text are escaped, since the whole text is formatted
                // with errorArgs.
                messageBuilder.AppendLine(currentException.Message.Replace("{", "{{").Replace("}", "}}"));
                currentException = currentException.InnerException;
            }

            string message = this.ReportError(messageBuilder.ToString(), errorArgs);
            if (throwException)
            {
                throw new SecureProductException(message, exceptionToLog);
            }
        }
        #endregion
    }
}
