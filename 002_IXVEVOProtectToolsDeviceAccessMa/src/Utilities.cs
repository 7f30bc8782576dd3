namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using System;
    using System.Globalization;
    using IXVEVO.ProtectTools.DeviceAccessManager.Properties;

    /// <summary>
    /// Diagnostic helpers shared by the plug-in, the data model and the usage report program.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Writes a diagnostic message through System.Diagnostics.Trace, prefixed with the event
        /// log source name as Log.Trace does; a message that cannot be formatted is traced as such
        /// and never throws.
        /// </summary>
        /// <param name="format">The message format.</param>
        /// <param name="args">The format arguments.</param>
        public static void Trace(string format, params object[] args)
        {
            try
            {
                string message = string.Format(CultureInfo.CurrentCulture, "[{0}] {1}", Resources.EventLogSourceName, format);
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, message, args));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Unable to trace message '{0}': {1}", format, ex.Message));
            }
        }
    }
}
