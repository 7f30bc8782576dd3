using System;
using System.Runtime.InteropServices;

namespace PTDMInformationStoreLib
{
    /// <summary>
    /// Embedded COM interop type; the GUID and dispatch IDs must match the COM library exactly.
    /// </summary>
    [Guid("925A7F55-DF9C-4F05-B409-5FFCDD19857F")]
    [ComImport]
    [TypeIdentifier()]
    public interface ISystemDeviceInfo
    {
        /// <summary>
        /// BStr return values are marshalled into managed strings.
        /// </summary>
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
        /// Says which level of the device tree this entry represents.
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

        /// <summary>
        /// Dispatch ID 10 comes after 7; IDs are fixed by the COM type library, not by order here.
        /// </summary>
        string UniqueDeviceID
        {
            [DispId(10)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }

    /// <summary>
    /// TypeIdentifier ties this enum to the COM type library, so member order and values must stay
    /// unchanged.
    /// </summary>
    [TypeIdentifier("9b37effb-43e0-4311-bd0d-7afcf625ae80", "PTDMInformationStoreLib.enDEVICETYPE")]
    public enum enDEVICETYPE
    {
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

    /// <summary>
    /// Reports which of the two engine components are running.
    /// </summary>
    [TypeIdentifier("9b37effb-43e0-4311-bd0d-7afcf625ae80", "PTDMInformationStoreLib.enENGINESTATUS")]
    public enum enENGINESTATUS
    {
        eENGINESTATUS_NONE_RUNNING,
        eENGINESTATUS_FLCDLOCK_ONLY_RUNNING,
        eENGINESTATUS_DAMDRV_ONLY_RUNNING,
        eENGINESTATUS_ALL_RUNNING
    }

    /// <summary>
    /// Covers every combination of the current state and the on-reboot state, where each is on, off
    /// or indeterminate.
    /// </summary>
    [TypeIdentifier("9b37effb-43e0-4311-bd0d-7afcf625ae80", "PTDMInformationStoreLib.enONOFFSWITCH")]
    public enum enONOFFSWITCH
    {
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
