/*
 * One flag for the help file and one for each AvailablePage value except None;
 * GenerateStatisticsReport takes the runtime and returns a bool.
 */
namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    public interface IUsageStatistics
    {
        bool HelpFileViewed { get; set; }
        bool UserPageSimpleViewShown { get; set; }
        bool UserPageAdvancedViewShown { get; set; }
        bool SystemPageSimpleViewShown { get; set; }
        bool SystemPageAdvancedViewShown { get; set; }
        bool SettingsPageShown { get; set; }

        bool GenerateStatisticsReport(IRuntime runtime);
    }
}
