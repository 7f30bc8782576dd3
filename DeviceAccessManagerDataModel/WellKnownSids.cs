/*
 * Windows security identifiers for the built-in Administrators and Users groups and for Everyone.
 */
namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    public static class WellKnownSids
    {
        public const string Administrators = "S-1-5-32-544";
        public const string Users = "S-1-5-32-545";
        public const string Everyone = "S-1-1-0";
    }
}
