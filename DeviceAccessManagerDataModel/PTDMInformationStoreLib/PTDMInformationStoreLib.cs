/*
 * Embedded COM interop declarations for a device-control engine and its device information store.
 * DAMEngine reports the start-up and running state of two components, reads and writes a combined
 * current and on-reboot switch, and passes drive lists and device IDs as BSTR strings. With
 * ComImport and TypeIdentifier, each type is matched by GUID or by scope and name, so no separate
 * interop assembly is loaded at run time. The DispIds must equal the COM type's own.
 */
using System;
using System.Runtime.InteropServices;

namespace PTDMInformationStoreLib
{
    /// <summary>
    /// Every property is a read-only getter that returns a BSTR string, a flag or an enDEVICETYPE;
    /// UniqueDeviceID uses DispId 10, not 8.
    /// </summary>
    [Guid("925A7F55-DF9C-4F05-B409-5FFCDD19857F")]
    [ComImport]
    [TypeIdentifier()]
    public interface ISystemDeviceInfo
    {
        string Name
        {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        string ClassGuid
        {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Node kind: root, class, group of devices or single device.
        /// </summary>
        enDEVICETYPE Type
        {
            [DispId(3)]
            get;
        }

        string DisplayName
        {
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        bool DriveLetterDevice
        {
            [DispId(5)]
            get;
        }

        string DisplayGuid
        {
            [DispId(6)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        bool IsNormallyUnsupportedDevice
        {
            [DispId(7)]
            get;
        }

        string UniqueDeviceID
        {
            [DispId(10)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }

    /// <summary>
    /// Embedded COM interop type for the device-control engine (created by CLSID
    /// 1F6AAE68-2DE5-4C9C-84F7-BAA7DEBD927E); only the members this product calls are declared.
    /// </summary>
    [Guid("5C7B2A1E-8F0D-4E3A-9B6C-2D4F6A8E0B13")]
    [ComImport]
    [TypeIdentifier()]
    public interface DAMEngine
    {
        /// <summary>
        /// Both driver and service must start automatically for the engine to count as enabled.
        /// </summary>
        bool AutoStartDAMDrv
        {
            [DispId(1)]
            get;
        }

        bool AutoStartFlcdlock
        {
            [DispId(2)]
            get;
        }

        /// <summary>
        /// Holds the current state and the on-reboot state together, each on, off or indeterminate,
        /// which gives the nine enONOFFSWITCH values.
        /// </summary>
        enONOFFSWITCH OnOffSwitch
        {
            [DispId(3)]
            get;
            // The setter shares DispId 3 with the getter, since a dispatch property's get and put
            // use one ID.
            [DispId(3)]
            set;
        }

        /// <summary>
        /// Reports which of the two components run: none, only Flcdlock, only DAMDrv, or all.
        /// </summary>
        [DispId(4)]
        void GetStatus(out enENGINESTATUS engineStatus);

        /// <summary>
        /// Each list is a bare string of drive letters.
        /// </summary>
        [DispId(5)]
        void GetPassthruInformation([MarshalAs(UnmanagedType.BStr)] out string mandatoryAllowList, [MarshalAs(UnmanagedType.BStr)] out string mandatoryDenyList, [MarshalAs(UnmanagedType.BStr)] out string userAllowList);

        /// <summary>
        /// Writes a single list, while GetPassthruInformation returns three.
        /// </summary>
        [DispId(6)]
        void SetPassthruList([MarshalAs(UnmanagedType.BStr)] string passthruList);

        /// <summary>
        /// Get and set the enDEVIDTYPE stored for the last save; GetDevIdTypeToUseForSave
        /// separately gives the kind to use for the next save.
        /// </summary>
        [DispId(7)]
        void GetDevIdTypeUsedForLastSave(out enDEVIDTYPE deviceIdType);

        [DispId(8)]
        void SetDevIdTypeUsedForLastSave(enDEVIDTYPE deviceIdType);

        [DispId(9)]
        void GetDevIdTypeToUseForSave(out enDEVIDTYPE deviceIdType);

        [DispId(10)]
        void GetDeviceNameFromDeviceInstanceId([MarshalAs(UnmanagedType.BStr)] string deviceInstanceId, [MarshalAs(UnmanagedType.BStr)] out string deviceName);

        [DispId(11)]
        void GetDeviceInstanceIdFromDeviceName([MarshalAs(UnmanagedType.BStr)] string deviceName, [MarshalAs(UnmanagedType.BStr)] out string deviceInstanceId);
    }

    /// <summary>
    /// Embedded COM interop type for the engine's device enumerator (created by CLSID
    /// E4295BD3-04D1-4278-9100-3CDA43EFC0E3); the enumeration yields ISystemDeviceInfo items.
    /// </summary>
    [Guid("8E1D3F5A-6B2C-4A7E-9D0F-1C3E5A7B9D24")]
    [ComImport]
    [TypeIdentifier()]
    public interface SystemDeviceEnum
    {
        /// <summary>
        /// The custom marshaler wraps the returned COM enumerator as a .NET IEnumerator; the three
        /// flags choose whether classes, devices and hidden entries are included.
        /// </summary>
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        System.Collections.IEnumerator GetEnumerator(bool includeClasses, bool includeDevices, bool includeHidden);
    }

    /// <summary>
    /// The scope GUID and type name let this enum unify with the same enum embedded in other
    /// assemblies.
    /// </summary>
    [TypeIdentifier("9b37effb-43e0-4311-bd0d-7afcf625ae80", "PTDMInformationStoreLib.enDEVICETYPE")]
    public enum enDEVICETYPE
    {
        /// <summary>
        /// Values follow declaration order, 0 to 3, and must match the COM enum; reordering or
        /// inserting members would change the numbers passed across interop.
        /// </summary>
        eROOT,
        eCLASS,
        eDEVICESGROUP,
        eDEVICE
    }

    [TypeIdentifier("9b37effb-43e0-4311-bd0d-7afcf625ae80", "PTDMInformationStoreLib.enDEVIDTYPE")]
    public enum enDEVIDTYPE
    {
        enDEVIDTYPE_DEVICENAME,
        enDEVIDTYPE_DEVICEINSTANCEID
    }

    [TypeIdentifier("9b37effb-43e0-4311-bd0d-7afcf625ae80", "PTDMInformationStoreLib.enENGINESTATUS")]
    public enum enENGINESTATUS
    {
        eENGINESTATUS_NONE_RUNNING,
        eENGINESTATUS_FLCDLOCK_ONLY_RUNNING,
        eENGINESTATUS_DAMDRV_ONLY_RUNNING,
        eENGINESTATUS_ALL_RUNNING
    }

    [TypeIdentifier("9b37effb-43e0-4311-bd0d-7afcf625ae80", "PTDMInformationStoreLib.enONOFFSWITCH")]
    public enum enONOFFSWITCH
    {
        /// <summary>
        /// Values run 0 to 8 with the current state changing slowest, so
        /// eONOFFSWITCH_CURRENT_OFF_ONREBOOT_ON is 3 and
        /// eONOFFSWITCH_CURRENT_INDETERMINATE_ONREBOOT_OFF is 7.
        /// </summary>
        eONOFFSWITCH_CURRENT_ON_ONREBOOT_ON,
        eONOFFSWITCH_CURRENT_ON_ONREBOOT_OFF,
        eONOFFSWITCH_CURRENT_ON_ONREBOOT_INDETERMINATE,
        eONOFFSWITCH_CURRENT_OFF_ONREBOOT_ON,
        eONOFFSWITCH_CURRENT_OFF_ONREBOOT_OFF,
        eONOFFSWITCH_CURRENT_OFF_ONREBOOT_INDETERMINATE,
        eONOFFSWITCH_CURRENT_INDETERMINATE_ONREBOOT_ON,
        eONOFFSWITCH_CURRENT_INDETERMINATE_ONREBOOT_OFF,
        eONOFFSWITCH_CURRENT_INDETERMINATE_ONREBOOT_INDETERMINATE
    }
}
