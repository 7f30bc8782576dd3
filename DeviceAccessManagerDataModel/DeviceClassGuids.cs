namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using System;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Provides a well-known set of device class GUIDs.
    /// </summary>
    public static class DeviceClassGuids
    {
        /// <summary>
        /// Root "Device Administration" class.
        /// </summary>
        public static readonly Guid Root = new Guid("{76E95F52-C003-423e-BD80-B6ABD77543D8}");

        /// <summary>
        /// CdDvd
        /// </summary>
        public static readonly Guid CdDvd = new Guid("{6BF87C6A-2B16-4D42-A1BB-2FEF8687E782}");

        /// <summary>
        /// RemovableMedia
        /// </summary>
        public static readonly Guid RemovableMedia = new Guid("{6BF87C6B-2B16-4D42-A1BB-2FEF8687E782}");

        /// <summary>
        /// Audio device class (i.e. internal microphone, headphone jack-based microphone and speakers).
        /// </summary>
        public static readonly Guid Audio = new Guid("{c166523c-fe0c-4a94-a586-f1a80cfbbf3e}");

        /// <summary>
        /// Bluetooth device class.
        /// </summary>
        public static readonly Guid Bluetooth = new Guid("{E0CBF06C-CD8B-4647-BB8A-263B43F0F974}");

        /// <summary>
        /// Firewire 1394(IEEE1394) device class.
        /// </summary>
        public static readonly Guid Firewire = new Guid("{6BDD1FC1-810F-11D0-BEC7-08002BE2092F}");

        /// <summary>
        /// Modems device class.
        /// </summary>
        public static readonly Guid Modems = new Guid("{4D36E96D-E325-11CE-BFC1-08002BE10318}");

        /// <summary>
        /// Network Adapters device class.
        /// </summary>
        public static readonly Guid NetworkAdapters = new Guid("{4D36E972-E325-11CE-BFC1-08002BE10318}");

        /// <summary>
        /// Ports device class.
        /// </summary>
        public static readonly Guid Ports = new Guid("{4D36E978-E325-11CE-BFC1-08002BE10318}");

        /// <summary>
        /// Print Queues device class.
        /// </summary>
        public static readonly Guid PrintQueues = new Guid("{1ed2bbf9-11f0-4084-b21f-ad83a8e6dcdc}");

        /// <summary>
        /// USB device class.
        /// </summary>
        public static readonly Guid Usb = new Guid("{36FC9E60-C465-11CF-8056-444553540000}");

        /// <summary>
        /// A read-only collection of device class GUIDs that are available for just-in-time (JITA) access management.
        /// </summary>
        public static readonly ReadOnlyCollection<Guid> JitaDeviceClassGuids = new ReadOnlyCollection<Guid>(
            new Guid[]
            {
                CdDvd,
                RemovableMedia
            });

        /// <summary>
        /// Classes outside the JITA set whose devices are not individually provisioned.
        /// </summary>
        public static readonly ReadOnlyCollection<Guid> NonJitaSimpleDeviceClassGuids = new ReadOnlyCollection<Guid>(
            new Guid[]
            {
                Bluetooth,
                Firewire,
                Ports
            });
    }
}
