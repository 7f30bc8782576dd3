namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Windows.Input;

    /// <summary>
    /// Represents a particular device class or sub-class of devices.
    /// </summary>
    [DataContract]
    public class DeviceClass : AccessResource
    {
        /// <summary>
        /// Indicates whether the device class node is currently expanded or collapsed.
        /// </summary>
        private bool isExpanded;

        /// <summary>
        /// Indicates whether to simple access control policy is in effect for this device class.
        /// </summary>
        private bool isSimple;

        /// <summary>
        /// Initializes a new instance of the DeviceClass class.
        /// </summary>
        public DeviceClass()
        {
            // Runs after the base constructor, so a subclass constructor that changes base state
            // still sees these defaults.
            this.isExpanded = false;
            this.isSimple = true;
            this.IsVisible = true;
            this.IsDeviceListVisible = true;
            this.ResetToSimplePolicy = new DeviceAccessManagerCommand(
                new ExecuteCommand(this.ExecuteResetToSimplePolicy),
                new CanExecuteCommand(this.CanExecuteResetToSimplePolicy));

            // Fix for DCO 66048 - keep policy object initialization in constructor instead
            // of property getter so that serializer doesn't get confused
            this.Devices = new List<Device>();
        }

        /// <summary>
        /// Initializes a new instance of the DeviceClass class using the specified data as the initial values for the new instance.
        /// </summary>
        /// <param name="deviceClassToCopy">An existing instance containing the data to use to initialize the new instance.</param>
        /// <param name="entity">An access entity (user/group) to use when creating empty AccessEntry instances.</param>
        /// <param name="isManagedCentrally">Indicates whether the policy for this device class was provisioned centrally.</param>
        public DeviceClass(DeviceClass deviceClassToCopy, AccessEntity entity, bool isManagedCentrally)
        {
            if (deviceClassToCopy == null)
            {
                throw new ArgumentNullException("deviceClassToCopy");
            }

            this.isExpanded = false;
            this.isSimple = true;
            this.IsVisible = true;
            this.IsDeviceListVisible = true;
            this.ResetToSimplePolicy = new DeviceAccessManagerCommand(
                new ExecuteCommand(this.ExecuteResetToSimplePolicy),
                new CanExecuteCommand(this.CanExecuteResetToSimplePolicy));

            // Fix for DCO 66048 - keep policy object initialization in constructor instead
            // of property getter so that serializer doesn't get confused
            this.Devices = new List<Device>();

            this.UniqueId = deviceClassToCopy.UniqueId;
            this.IsManagedCentrally = isManagedCentrally;
            this.DisplayName = deviceClassToCopy.DisplayName;
            // A null or empty source name falls back to a localized placeholder so the node always
            // has text.
            if (string.IsNullOrEmpty(this.DisplayName))
            {
                this.DisplayName = Properties.Resources.UnknownDeviceClass;
            }

            // SetIcon runs after DisplayName is set because it may overwrite the name with a
            // localized description for known class GUIDs.
            this.SetIcon();

            // Holds exactly one class-level entry for the given entity; MergeAccess and
            // ExecuteResetToSimplePolicy read index 0 and assume it exists.
            this.AccessControlList.Add(deviceClassToCopy.GetAccessForEntity(entity));

            // Cannot assign a 'read-only' collection (i.e. a linq expression) to a list-type property.
            foreach (Device d in deviceClassToCopy.Devices)
            {
                // Devices are rebuilt rather than shared, so edits to the copy never reach the
                // source class; they take this class's icon and point back to it as parent.
                Device device = new Device()
                {
                    UniqueId = d.UniqueId,
                    DisplayName = d.DisplayName,
                    Icon = this.Icon,
                    Parent = this
                };

                // Each copied device likewise holds exactly one entry for the entity, so its ACL
                // is a single-entry list at index 0.
                device.AccessControlList.Add(d.GetAccessForEntity(entity));
                this.Devices.Add(device);
            }
        }

        /// <summary>
        /// Gets or sets the device class unique identifier, i.e. Class GUID value.
        /// </summary>
        [DataMember]
        public Guid UniqueId { get; set; }

        /// <summary>
        /// Gets or sets an end-user friendly name for the device class.
        /// </summary>
        [DataMember]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets a list of devices.
        /// </summary>
        [DataMember]
        public List<Device> Devices { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this device class is managed in a device provisioning policy.
        /// </summary>
        /// <remarks>
        /// This property should really be defined in a sub-class of this type, i.e. a property that only applies
        /// to devices classes that are provisioned as part of group/user policies.  However, doing this would
        /// make data serialization/deserialization impossibly complex (because the root class does not derive from
        /// this new sub-class), so we define it here to simplify usage as well.
        /// </remarks>
        [DataMember]
        public bool IsManagedCentrally { get; set; }

        /// <summary>
        /// Gets the relative path to the device class icon.
        /// </summary>
        [IgnoreDataMember]
        public string Icon { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this device class is a member of the class of devices managed by the JITA feature.
        /// </summary>
        [IgnoreDataMember]
        public virtual bool IsJitaDeviceClass
        {
            get { return false; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the device class node is currently expanded or collapsed.
        /// </summary>
        [IgnoreDataMember]
        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }

            set
            {
                this.SetProperty(ref this.isExpanded, value, "IsExpanded");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to simple access control policy is in effect for this device class.
        /// </summary>
        /// <remarks>
        /// The simple policy models a single-entry access control list for a targeted device.  When the simple policy is in effect,
        /// an AccessEntry instance is added to both the DeviceClass and Device AccessControlList collections.  The DeviceClasss instance
        /// is always marked clean, as this instance will not be written to the ACL (write handled by its children), while the Device
        /// instance will be marked dirty only if there is a difference between the expected values (when in simple mode, the class value
        /// and the device value are always identical).  Thus, on save the policy is stored as per normal ACL operations where only dirty
        /// (and non-inherited, of course) entries are written to the targeted object's ACL; only the device is likely to be written,
        /// and the ACL will be a single-entry array/list.
        /// 
        /// When not in simple mode, the device class AccessEntry will no longer be marked clean, so refer to the enclosed logic for
        /// policy description details.
        /// </remarks>
        [IgnoreDataMember]
        public bool IsSimplePolicy
        {
            get
            {
                return this.isSimple;
            }

            set
            {
                this.SetProperty(ref this.isSimple, value, "IsSimplePolicy");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this device class can have devices.
        /// </summary>
        [IgnoreDataMember]
        public bool HasDevices
        {
            // False when the list is hidden even if devices exist, so the UI treats hidden-device
            // classes as leaves.
            get { return this.IsDeviceListVisible && (this.Devices.Count > 0); }
        }

        /// <summary>
        /// Gets the reset device class simple access control policy command.
        /// </summary>
        [IgnoreDataMember]
        public ICommand ResetToSimplePolicy { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the device list should be visible for this device class.
        /// </summary>
        /// <remarks>
        /// For JITA-capable device classes, we provision policy at the device class level only (not for
        /// individual devices.  In-memory, we will keep the structure the same, i.e. device classes will
        /// have children devices, but the UI choses whether to display or hide the devices based on the
        /// provisioning provider used and the IsManagedCentrally policy.
        /// </remarks>
        [IgnoreDataMember]
        public bool IsDeviceListVisible { get; set; }

        /// <summary>
        /// Gets the device class access entry for the specified entity.
        /// </summary>
        /// <param name="entity">The entity (user or group) to retrieve the access entry for.</param>
        /// <returns>An access entry containing either an existing configuration entry, or an empty, non-inherited entry
        /// starting from the root access level of the resource.</returns>
        public virtual AccessEntry GetAccessForEntity(AccessEntity entity)
        {
            // Default when the entity has no entry: a clean, non-inherited Allow entry, so callers
            // always get a non-null result.
            AccessEntry destinationEntry = new AccessEntry
            {
                Entity = entity,
                AccessLevel = DeviceAccessLevel.Allow
            };

            AccessEntry sourceEntry = this.GetAccess(entity);
            if (sourceEntry != null)
            {
                destinationEntry.AccessLevel = sourceEntry.AccessLevel;
                destinationEntry.IsInherited = sourceEntry.IsInherited;
            }

            // Set last because setting AccessLevel may mark the entry dirty; a freshly fetched
            // entry must start clean so only later edits count as changes.
            destinationEntry.IsDirty = false;

            return destinationEntry;
        }

        /// <summary>
        /// Merges the specified device class instance's access configuration into the current instance.
        /// </summary>
        /// <param name="classToMerge">The device class to merge into this one.</param>
        public void MergeAccess(DeviceClass classToMerge)
        {
            if (classToMerge == null)
            {
                throw new ArgumentNullException("classToMerge");
            }

            // Merge class-level access control list entries.
            this.MergeAccessEntry(this.AccessControlList, classToMerge.AccessControlList[0]);

            // Merge device-level access control list entries.
            foreach (Device deviceToMerge in classToMerge.Devices)
            {
                // Devices are matched by UniqueId; incoming devices with no match here are skipped
                // rather than added.
                Device device = this.Devices.Find(d => d.UniqueId == deviceToMerge.UniqueId);
                if (device != null)
                {
                    // Each matched incoming device must hold at least one entry, and only its
                    // first is merged.
                    this.MergeAccessEntry(device.AccessControlList, deviceToMerge.AccessControlList[0]);
                }
            }
        }

        /// <summary>
        /// Sets DisplayName only for some known classes; the rest keep their current name and just
        /// get an icon.
        /// </summary>
        public void SetIcon()
        {
            if (this.UniqueId == DeviceClassGuids.CdDvd)
            {
                this.DisplayName = Properties.Resources.CdDvdDeviceClassDescription;
                this.Icon = "pack://application:,,,/DeviceAccessManagerDataModel;component/Resources/cd.png";
            }
            else if (this.UniqueId == DeviceClassGuids.RemovableMedia)
            {
                this.DisplayName = Properties.Resources.RemovableMediaDeviceClassDescription;
                this.Icon = "pack://application:,,,/DeviceAccessManagerDataModel;component/Resources/removable.png";
            }
            else if (this.UniqueId == DeviceClassGuids.Audio)
            {
                this.Icon = "pack://application:,,,/DeviceAccessManagerDataModel;component/Resources/audio.png";
            }
            else if (this.UniqueId == DeviceClassGuids.Bluetooth)
            {
                this.DisplayName = Properties.Resources.BluetoothDeviceClassDescription;
                this.Icon = "pack://application:,,,/DeviceAccessManagerDataModel;component/Resources/bluetooth.png";
            }
            else if (this.UniqueId == DeviceClassGuids.Firewire)
            {
                this.DisplayName = Properties.Resources.FirewireDeviceClassDescription;
                this.Icon = "pack://application:,,,/DeviceAccessManagerDataModel;component/Resources/firewire.png";
            }
            else if (this.UniqueId == DeviceClassGuids.Modems)
            {
                this.Icon = "pack://application:,,,/DeviceAccessManagerDataModel;component/Resources/modem.png";
            }
            else if (this.UniqueId == DeviceClassGuids.NetworkAdapters)
            {
                this.Icon = "pack://application:,,,/DeviceAccessManagerDataModel;component/Resources/network.png";
            }
            else if (this.UniqueId == DeviceClassGuids.Ports)
            {
                this.DisplayName = Properties.Resources.PortsDeviceClassDescription;
                this.Icon = "pack://application:,,,/DeviceAccessManagerDataModel;component/Resources/ports.png";
            }
            else if (this.UniqueId == DeviceClassGuids.PrintQueues)
            {
                this.Icon = "pack://application:,,,/DeviceAccessManagerDataModel;component/Resources/printer.png";
            }
            else if (this.UniqueId == DeviceClassGuids.Usb)
            {
                this.Icon = "pack://application:,,,/DeviceAccessManagerDataModel;component/Resources/usb.png";
            }
            else
            {
                // Unknown class GUIDs are traced and given the generic device icon.
                Utilities.Trace(
                    "Using default icon for device class {0} with GUID {1}",
                    this.DisplayName,
                    this.UniqueId);

                // For device classes with no associated icon.
                this.Icon = "pack://application:,,,/DeviceAccessManagerDataModel;component/Resources/device.png";
            }
        }

        /// <summary>
        /// Marks admins on the class entries first, then on every device's entries.
        /// </summary>
        public override void MarkAdminUsers(List<User> userList)
        {
            if (userList == null)
            {
                throw new ArgumentNullException("userList");
            }

            base.MarkAdminUsers(userList);

            this.Devices.ForEach(d => d.MarkAdminUsers(userList));
        }

        /// <summary>
        /// Changes the specified existing access entry properties using the properties contained in the new entry.
        /// </summary>
        /// <param name="currentEntry">The AccessEntry instance to modify.</param>
        /// <param name="newEntry">An AccessEntry containing the updated policy value(s) to use when changing currentEntry.</param>
        protected virtual void ChangeExistingAccess(AccessEntry currentEntry, AccessEntry newEntry)
        {
            if (newEntry == null)
            {
                throw new ArgumentNullException("newEntry");
            }

            if (currentEntry == null)
            {
                throw new ArgumentNullException("currentEntry");
            }

            currentEntry.AccessLevel = newEntry.AccessLevel;
        }

        /// <summary>
        /// Adds an access entry (if a dirty), or merges an existing entry.
        /// </summary>
        /// <param name="accessControlList">An existing list of access entries to merge into.</param>
        /// <param name="entryToMerge">The entry to add or merge into the list.</param>
        private void MergeAccessEntry(List<AccessEntry> accessControlList, AccessEntry entryToMerge)
        {
            // Clean entries are ignored, so merging a snapshot that was never edited changes
            // nothing.
            if (entryToMerge.IsDirty)
            {
                // Entries are matched by SID; a duplicate SID updates the first match instead of
                // adding a second entry.
                AccessEntry existingEntry = accessControlList.Find(ae => (ae.Entity.Sid == entryToMerge.Entity.Sid));
                if (existingEntry == null)
                {
                    // Copies keep the runtime type so JITA duration survives; a new copy is stored
                    // so later edits to the source don't leak in.
                    if (entryToMerge is JitaAccessEntry)
                    {
                        accessControlList.Add(new JitaAccessEntry(entryToMerge as JitaAccessEntry));
                    }
                    else
                    {
                        accessControlList.Add(new AccessEntry(entryToMerge));
                    }

                    // Re-sorted after every add so the list order stays as AccessEntryComparer
                    // defines it.
                    accessControlList.Sort(new AccessEntryComparer());
                }
                else
                {
                    this.ChangeExistingAccess(existingEntry, entryToMerge);
                }
            }
        }

        /// <summary>
        /// Evaluates whether the parameterized command can execute against the given target.
        /// </summary>
        /// <param name="parameter">An instance containing the target object.</param>
        /// <returns>True if the command can be executed on the object, otherwise returns false.</returns>
        private bool CanExecuteResetToSimplePolicy(object parameter)
        {
            // Reset is offered only while the class is out of simple mode.
            return !this.IsSimplePolicy;
        }

        /// <summary>
        /// Performs the device class simple policy reset.
        /// </summary>
        private void ExecuteResetToSimplePolicy(object parameter)
        {
            // Copies the class-level level onto each device; a device entry stays dirty only if it
            // was already dirty or its level changed, so on save only changed devices are written.
            foreach (var d in this.Devices)
            {
                bool isDirty = d.AccessControlList[0].IsDirty || d.AccessControlList[0].AccessLevel != this.AccessControlList[0].AccessLevel;
                d.AccessControlList[0].AccessLevel = this.AccessControlList[0].AccessLevel;
                d.AccessControlList[0].IsDirty = isDirty;
            }

            this.IsSimplePolicy = true;
        }
    }
}
