using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    /// <summary>
    /// Design time data context.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class BaseDesignTimeDataContext
    {
        /// <summary>
        /// Initializes a new instance of the BaseDesignTimeDataContext class.
        /// </summary>
        public BaseDesignTimeDataContext()
        {
            CurrentPolicy = new DeviceAccessPolicy();
            Entities = new List<AccessEntity>();
            DeviceClasses = new List<DeviceClass>();
        }

        /// <summary>
        /// Gets the current policy.
        /// </summary>
        public DeviceAccessPolicy CurrentPolicy { get; private set; }

        /// <summary>
        /// Gets the entities list.
        /// </summary>
        public List<AccessEntity> Entities { get; private set; }

        /// <summary>
        /// Gets the device classes list.
        /// </summary>
        public List<DeviceClass> DeviceClasses { get; private set; }
    }

    /// <summary>
    /// Design time data context.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class AdvancedDesignTimeDataContext : BaseDesignTimeDataContext
    {
        /// <summary>
        /// Initializes a new instance of the AdvancedDesignTimeDataContext class.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public AdvancedDesignTimeDataContext()
        {
            this.Entities.Add(Group.AdminGroup);
            this.Entities.Add(Group.NonAdminGroup);
            // The SID is the well-known builtin Administrators group, used here only to give a
            // design-time user a plausible value.
            this.Entities.Add(new User() { Sid = WellKnownSids.Administrators, DisplayName = "Wibble" });

            this.CurrentPolicy.JitaDeviceClasses.Add(new JitaDeviceClass() { UniqueId = DeviceClassGuids.CdDvd });
            this.CurrentPolicy.JitaDeviceClasses.Add(new JitaDeviceClass() { UniqueId = DeviceClassGuids.RemovableMedia });
            this.CurrentPolicy.NonJitaDeviceClasses.Add(new DeviceClass() { UniqueId = DeviceClassGuids.Audio });
            this.CurrentPolicy.NonJitaDeviceClasses.Add(new DeviceClass() { UniqueId = DeviceClassGuids.Bluetooth });
            this.CurrentPolicy.NonJitaDeviceClasses.Add(new DeviceClass() { UniqueId = DeviceClassGuids.Firewire });
            this.CurrentPolicy.NonJitaDeviceClasses.Add(new DeviceClass() { UniqueId = DeviceClassGuids.NetworkAdapters });
            this.CurrentPolicy.NonJitaDeviceClasses.Add(new DeviceClass() { UniqueId = DeviceClassGuids.Ports });
            this.CurrentPolicy.NonJitaDeviceClasses.Add(new DeviceClass() { UniqueId = DeviceClassGuids.PrintQueues });

            // Add default ACEs
            this.CurrentPolicy.JitaDeviceClasses.ForEach(dc =>
                {
                    // Each removable class gets one entry granting temporary access with a
                    // duration of 5, so the designer shows a timed grant.
                    dc.AccessControlList.Add(new JitaAccessEntry() { AccessLevel = DeviceAccessLevel.AllowJita, JitaDuration = 5 });
                    // Called after the entry is added, since the icon depends on that state.
                    dc.SetIcon();
                });
            this.CurrentPolicy.NonJitaDeviceClasses.ForEach(dc =>
                {
                    // Every other class is denied by default so the designer shows the deny state
                    // next to the timed grants.
                    dc.AccessControlList.Add(new AccessEntry() { AccessLevel = DeviceAccessLevel.Deny });
                    dc.SetIcon();
                });

            // Add some devices for the device class grid.
            this.CurrentPolicy.NonJitaDeviceClasses[0].Devices.Add(new Device() { DisplayName = "Microphone", Icon = CurrentPolicy.NonJitaDeviceClasses[0].Icon });
            // Both devices share the first class's icon, which SetIcon has already set above;
            // running this earlier would copy an unset icon.
            this.CurrentPolicy.NonJitaDeviceClasses[0].Devices.Add(new Device() { DisplayName = "Speakers", Icon = CurrentPolicy.NonJitaDeviceClasses[0].Icon });

            // Add device overrides for the devices
            this.CurrentPolicy.NonJitaDeviceClasses[0].Devices.ForEach(d =>
                {
                    // Each device gets an admin-group deny override so the grid shows per-device
                    // exceptions to the class entry.
                    d.AccessControlList.Add(new AccessEntry() { Entity = Group.AdminGroup, AccessLevel = DeviceAccessLevel.Deny });
                });

            // Default the first device class to expanded state.
            this.CurrentPolicy.NonJitaDeviceClasses[0].IsExpanded = true;
        }

        /// <summary>
        /// Gets the user group header.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public string UserGroupHeader
        {
            get
            {
                return "Users and groups on this PC";
            }
        }

        /// <summary>
        /// Gets a value indicating whether DAM is on.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public bool IsDamOn
        {
            get
            {
                return true;
            }
        }
    }
}
