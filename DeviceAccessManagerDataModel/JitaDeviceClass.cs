namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a device class that may be listed in the JITA group/user policies, which allow them to
    /// be provisioned at the device class level.
    /// </summary>
    [DataContract]
    public class JitaDeviceClass : DeviceClass
    {
        /// <summary>
        /// Initializes a new instance of the JitaDeviceClass class.
        /// </summary>
        public JitaDeviceClass()
            : base()
        {
            // Clear the Entry list initialized in the base class.
            this.AvailableAccessLevels.Clear();

            // Add default access entry levels back to the list.
            this.AvailableAccessLevels.Add(AccessLevelItem.AllowFull);
            this.AvailableAccessLevels.Add(AccessLevelItem.AllowReadOnly);
            this.AvailableAccessLevels.Add(AccessLevelItem.AllowJita);
            this.AvailableAccessLevels.Add(AccessLevelItem.Deny);
        }

        /// <summary>
        /// Initializes a new instance of the JitaDeviceClass class using the specified data.
        /// </summary>
        /// <param name="deviceClassToCopy">The device class instance to copy.</param>
        /// <param name="entity">The user/group entity to use when creating an access entry if none is specified.</param>
        /// <param name="isManagedCentrally">Indicates whether the policy for this device class was provisioned centrally.</param>
        public JitaDeviceClass(JitaDeviceClass deviceClassToCopy, AccessEntity entity, bool isManagedCentrally)
        {
            if (deviceClassToCopy == null)
            {
                throw new ArgumentNullException("deviceClassToCopy");
            }

            // Clear the Entry list initialized in the base class.
            this.AvailableAccessLevels.Clear();

            // Add default access entry levels back to the list.
            this.AvailableAccessLevels.Add(AccessLevelItem.AllowFull);
            this.AvailableAccessLevels.Add(AccessLevelItem.AllowReadOnly);
            this.AvailableAccessLevels.Add(AccessLevelItem.AllowJita);
            this.AvailableAccessLevels.Add(AccessLevelItem.Deny);

            // Unlike the base copy constructor, no devices are copied and DisplayName comes only
            // from SetIcon, so unknown GUIDs keep a null name.
            this.UniqueId = deviceClassToCopy.UniqueId;
            this.IsManagedCentrally = isManagedCentrally;

            this.AccessControlList.Add(deviceClassToCopy.GetAccessForEntity(entity));

            this.SetIcon();
        }

        /// <summary>
        /// Puts back the JITA access levels after the base class restored its own on
        /// data-contract deserialization, which skips the constructor.
        /// </summary>
        /// <param name="context">The streaming context.</param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this.AvailableAccessLevels.Clear();
            this.AvailableAccessLevels.Add(AccessLevelItem.AllowFull);
            this.AvailableAccessLevels.Add(AccessLevelItem.AllowReadOnly);
            this.AvailableAccessLevels.Add(AccessLevelItem.AllowJita);
            this.AvailableAccessLevels.Add(AccessLevelItem.Deny);
        }

        /// <summary>
        /// Gets a value indicating whether this device class is a member of the class of devices managed by the JITA feature.
        /// </summary>
        public override bool IsJitaDeviceClass
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the device class access entry for the specified entity.
        /// </summary>
        /// <param name="entity">The entity (user or group) to retrieve the access entry for.</param>
        /// <returns>An access entry containing either an existing configuration entry, or an empty, non-inherited entry
        /// starting from the root access level of the resource.</returns>
        public override AccessEntry GetAccessForEntity(AccessEntity entity)
        {
            // Default when no entry exists: clean AllowFull with a 15-minute duration.
            JitaAccessEntry destinationEntry = new JitaAccessEntry
            {
                Entity = entity,
                AccessLevel = DeviceAccessLevel.AllowFull,
                JitaDuration = 15
            };

            // The cast requires every stored entry here to be a JitaAccessEntry.
            JitaAccessEntry sourceEntry = (JitaAccessEntry)this.GetAccess(entity);
            if (sourceEntry != null)
            {
                destinationEntry.AccessLevel = sourceEntry.AccessLevel;
                destinationEntry.IsInherited = sourceEntry.IsInherited;

                // None is not offered in this class's level list, so it is lifted to AllowFull.
                if (destinationEntry.AccessLevel == DeviceAccessLevel.None)
                {
                    // Set greater than "None" (Root) policy to AllowFull.
                    destinationEntry.AccessLevel = DeviceAccessLevel.AllowFull;
                }

                // Assigned before IsDirty is cleared because the setter marks the entry dirty.
                destinationEntry.JitaDuration = sourceEntry.JitaDuration;
            }

            destinationEntry.IsDirty = false;

            return destinationEntry;
        }

        /// <summary>
        /// Sets the JITA access entry for the specified group.
        /// </summary>
        /// <param name="group">The group entity to modify the policy for.</param>
        /// <param name="accessEntry">The new access entry value(s).</param>
        public void SetJitaGroupAccess(Group group, JitaAccessEntry accessEntry)
        {
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }

            if (accessEntry == null)
            {
                throw new ArgumentNullException("accessEntry");
            }

            // Only an existing group entry is changed; with none, the call does nothing.
            JitaAccessEntry existingEntry = this.AccessControlList.Find(ace => ace.Entity.Sid == group.Sid) as JitaAccessEntry;

            if (existingEntry != null)
            {
                existingEntry.AccessLevel = accessEntry.AccessLevel;
                existingEntry.JitaDuration = accessEntry.JitaDuration;

                // The admin-group SID: its change drops admin user entries, any other group drops
                // non-admin user entries, so those users take the group policy.
                if (group.Sid == WellKnownSids.Administrators)
                {
                    this.AccessControlList.RemoveAll(ace => (ace.Entity is User) && ((User)ace.Entity).IsAdmin);
                }
                else
                {
                    this.AccessControlList.RemoveAll(ace => (ace.Entity is User) && !((User)ace.Entity).IsAdmin);
                }
            }
        }

        /// <summary>
        /// Changes the specified existing access entry properties using the properties contained in the new entry.
        /// </summary>
        /// <param name="currentEntry">The AccessEntry instance to modify.</param>
        /// <param name="newEntry">An AccessEntry containing the updated policy value(s) to use when changing currentEntry.</param>
        protected override void ChangeExistingAccess(AccessEntry currentEntry, AccessEntry newEntry)
        {
            if (currentEntry == null)
            {
                throw new ArgumentNullException("currentEntry");
            }

            if (newEntry == null)
            {
                throw new ArgumentNullException("newEntry");
            }

            currentEntry.AccessLevel = newEntry.AccessLevel;
            ((JitaAccessEntry)currentEntry).JitaDuration = ((JitaAccessEntry)newEntry).JitaDuration;
        }
    }
}
