/*
 * Serializable enum of device access levels: four allow variants, Deny and None, each serialized
 * by name.
 */
using System.Runtime.Serialization;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    [DataContract]
    public enum DeviceAccessLevel
    {
        [EnumMember]
        Allow,
        [EnumMember]
        AllowFull,
        [EnumMember]
        AllowReadOnly,
        [EnumMember]
        AllowJita,
        [EnumMember]
        Deny,
        [EnumMember]
        None,
    }
}
