namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using IXVEVO.ProtectTools.DeviceAccessManager.Properties;
    using IXVEVO.SecureProducts.Common;

    /// <summary>
    /// The usage flags of one session as the usage service writes them to a signed file, and the
    /// report made from them.
    /// </summary>
    public class UsageStatistics : IUsageStatistics
    {
        public bool HelpFileViewed { get; set; }

        public bool UserPageSimpleViewShown { get; set; }

        public bool UserPageAdvancedViewShown { get; set; }

        public bool SystemPageSimpleViewShown { get; set; }

        public bool SystemPageAdvancedViewShown { get; set; }

        public bool SettingsPageShown { get; set; }

        /// <summary>
        /// Writes one information entry to the event log naming every flag and whether the engine
        /// is enabled; with no flag set nothing is written.
        /// </summary>
        /// <param name="runtime">The engine runtime, asked whether it is enabled.</param>
        /// <returns>Whether the report was written.</returns>
        public bool GenerateStatisticsReport(IRuntime runtime)
        {
            bool anyShown = this.HelpFileViewed || this.UserPageSimpleViewShown || this.UserPageAdvancedViewShown
                || this.SystemPageSimpleViewShown || this.SystemPageAdvancedViewShown || this.SettingsPageShown;
            if (anyShown)
            {
                new Log(Resources.EventLogSourceName).ReportInfo(
                    "Usage statistics: HelpFileViewed={0}, UserPageSimpleViewShown={1}, UserPageAdvancedViewShown={2}, SystemPageSimpleViewShown={3}, SystemPageAdvancedViewShown={4}, SettingsPageShown={5}, DeviceAccessManagerEnabled={6}",
                    this.HelpFileViewed,
                    this.UserPageSimpleViewShown,
                    this.UserPageAdvancedViewShown,
                    this.SystemPageSimpleViewShown,
                    this.SystemPageAdvancedViewShown,
                    this.SettingsPageShown,
                    runtime.IsEnabled);
            }

            return anyShown;
        }
    }
}
