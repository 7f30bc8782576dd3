/*
 * Serializable enum naming the UI pages a usage report can record, plus None; EnumMember makes
 * each value serialize by name.
 */
using System.Runtime.Serialization;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    [DataContract]
    public enum AvailablePage
    {
        [EnumMember]
        SettingsPage,
        [EnumMember]
        SystemPageAdvancedView,
        [EnumMember]
        SystemPageSimpleView,
        [EnumMember]
        UserPageAdvancedView,
        [EnumMember]
        UserPageSimpleView,
        [EnumMember]
        None
    }
}
