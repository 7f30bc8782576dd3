namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using IXVEVO.ProtectTools.DeviceAccessManager.Properties;
    using IXVEVO.SecureProducts.Common;

    /// <summary>
    /// Diagnostic helpers shared by the plug-in, the data model and the usage report program.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Traces under the event log source name; Log.Trace writes nothing to the event log.
        /// </summary>
        private static readonly Log TraceLog = new Log(Resources.EventLogSourceName);

        /// <summary>
        /// Writes a diagnostic message through System.Diagnostics.Trace, prefixed with the event
        /// log source name; a message that cannot be formatted is traced as such and never throws.
        /// </summary>
        /// <param name="format">The message format.</param>
        /// <param name="args">The format arguments.</param>
        public static void Trace(string format, params object[] args)
        {
            TraceLog.Trace(format, args);
        }
    }
}
