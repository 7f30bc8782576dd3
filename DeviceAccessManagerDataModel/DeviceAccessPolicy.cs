namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// This class is a top-level object for storing the Device Access Policy. This class is NOT thread safe.
    /// </summary>
    [DataContract]
    public class DeviceAccessPolicy
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the DeviceAccessPolicy class.
        /// </summary>
        public DeviceAccessPolicy()
        {
            this.JitaDeviceClasses = new List<JitaDeviceClass>();
            this.NonJitaDeviceClasses = new List<DeviceClass>();
            this.Drives = new List<Drive>();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the system default policy. This is the policy shown at first
        /// logon, if there's no saved policy on the system, and so is the policy
        /// that non-admin and non-managed-user reverts to when logging on.
        /// </summary>
        [IgnoreDataMember]
        public static DeviceAccessPolicy SystemDefaultPolicy
        {
            get
            {
                var systemDefaultPolicy = new DeviceAccessPolicy();

                foreach (Guid guid in DeviceClassGuids.JitaDeviceClassGuids)
                {
                    systemDefaultPolicy.JitaDeviceClasses.Add(new JitaDeviceClass() { UniqueId = guid });
                }

                foreach (Guid guid in DeviceClassGuids.NonJitaSimpleDeviceClassGuids)
                {
                    systemDefaultPolicy.NonJitaDeviceClasses.Add(new DeviceClass() { UniqueId = guid });
                }

                // ResetToDefault runs only after the class lists are filled. Running it on an
                // empty policy would add no group ACEs and set nothing to JITA.
                systemDefaultPolicy.ResetToDefault();

                return systemDefaultPolicy;
            }
        }

        /// <summary>
        /// Gets or sets the policy revision, incremented every time
        /// a policy is saved
        /// </summary>
        [DataMember]
        public int Revision
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the JITA device class collection.
        /// </summary>
        [DataMember]
        public List<JitaDeviceClass> JitaDeviceClasses
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the non-JITA device class collection.
        /// </summary>
        [DataMember]
        public List<DeviceClass> NonJitaDeviceClasses
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets non-JITA drive collection.
        /// </summary>
        [DataMember]
        public List<Drive> Drives
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the following policy configuration is managed from a central location.
        /// </summary>
        [DataMember]
        public bool IsManagedCentrally
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating whether the the current policy is simple or advanced
        /// </summary>
        [IgnoreDataMember]
        public bool IsSimplePolicy
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether the current policy is the default
        /// JITA policy, ignoring the admin or non-admin group and any impacts
        /// of Deny ACEs in class or device.
        /// </summary>
        [IgnoreDataMember]
        public bool IsDefaultJitaPolicy
        {
            get
            {
                bool result = true;

                foreach (JitaDeviceClass deviceClass in this.JitaDeviceClasses)
                {
                    // A class with at most one ACE is never rejected for user entries here. Only
                    // when it holds more than one ACE are the entries scanned for an individual
                    // User.
                    if (deviceClass.AccessControlList.Count > 1)
                    {
                        // some Users can't be admins or non-admins so we need
                        // to check if any ACEs aren't for groups
                        bool userAceFound = deviceClass.AccessControlList.Exists(ace => ace.Entity is User);

                        if (userAceFound)
                        {
                            result = false;
                            break;
                        }
                    }

                    if (deviceClass.UniqueId == DeviceClassGuids.CdDvd)
                    {
                        // CD/DVD is the one JITA class whose default is full access for all ACEs
                        // rather than JITA.
                        if (!(deviceClass.AccessControlList.TrueForAll(ace => ace.AccessLevel == DeviceAccessLevel.AllowFull)))
                        {
                            result = false;
                            break;
                        }
                    }
                    else
                    {
                        // Every ACE on every other JITA class must be AllowJita with a duration of
                        // exactly 15 to count as default. This matches what ResetToDefault puts on
                        // the Removable Media class.
                        if (!(deviceClass.AccessControlList.TrueForAll(ace => (ace.AccessLevel == DeviceAccessLevel.AllowJita) && ((JitaAccessEntry)ace).JitaDuration == 15)))
                        {
                            result = false;
                            break;
                        }
                    }
                }

                return result;
            }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Creates a policy from data in persistent store.
        /// </summary>
        /// <param name="storageAdapter">Storage adapter.</param>
        /// <returns>Policy created from data in persistent store.</returns>
        public static DeviceAccessPolicy LoadPolicy(IStorageAdapter storageAdapter)
        {
            if (storageAdapter == null)
            {
                throw new ArgumentNullException("storageAdapter");
            }

            return storageAdapter.Load();
        }

        /// <summary>
        /// Sets access for Administrators and Users groups at class level.
        /// Used while resetting to default and checking that Administrators
        /// and Users has access at class level.
        /// </summary>
        public void SetAccessForGroups()
        {
            foreach (JitaDeviceClass jitaDeviceClass in this.JitaDeviceClasses)
            {
                // JITA classes need to have ACEs for admins and users group - we aren't modifying existing ACEs, just adding these so that the JITA policy UI will work
                if (!jitaDeviceClass.AccessControlList.Exists(ae => ae.Entity.Sid == WellKnownSids.Administrators))
                {
                    Utilities.Trace("Adding missing ACE for Administrators to JITA device class {0}", jitaDeviceClass.UniqueId);
                    // A duration of -1 goes with AllowFull here. The two groups are only added
                    // when absent, so existing group ACEs keep their level.
                    jitaDeviceClass.AccessControlList.Add(new JitaAccessEntry { Entity = Group.AdminGroup, AccessLevel = DeviceAccessLevel.AllowFull, JitaDuration = -1 });
                }

                if (!jitaDeviceClass.AccessControlList.Exists(ae => ae.Entity.Sid == WellKnownSids.Users))
                {
                    Utilities.Trace("Adding missing ACE for Users to JITA device class {0}", jitaDeviceClass.UniqueId);
                    jitaDeviceClass.AccessControlList.Add(new JitaAccessEntry { Entity = Group.NonAdminGroup, AccessLevel = DeviceAccessLevel.AllowFull, JitaDuration = -1 });
                }

                // The list is sorted after the missing entries are added. Code that reads
                // AccessControlList[0] relies on the order AccessEntryComparer gives.
                jitaDeviceClass.AccessControlList.Sort(AccessEntryComparer.Default);
            }

            foreach (DeviceClass deviceClass in this.NonJitaDeviceClasses)
            {
                // Non-JITA classes can have no ACEs but if they do they need to have a class level ACE for admins and users groups
                if (!deviceClass.AccessControlList.Exists(ae => ae.Entity.Sid == WellKnownSids.Administrators))
                {
                    Utilities.Trace("Adding missing ACE for Administrators to non-JITA device class {0}", deviceClass.UniqueId);
                    deviceClass.AccessControlList.Add(new AccessEntry { Entity = Group.AdminGroup, AccessLevel = DeviceAccessLevel.Allow });
                }

                if (!deviceClass.AccessControlList.Exists(ae => ae.Entity.Sid == WellKnownSids.Users))
                {
                    Utilities.Trace("Adding missing ACE for Users to non-JITA device class {0}", deviceClass.UniqueId);
                    deviceClass.AccessControlList.Add(new AccessEntry { Entity = Group.NonAdminGroup, AccessLevel = DeviceAccessLevel.Allow });
                }

                deviceClass.AccessControlList.Sort(AccessEntryComparer.Default);
            }
        }

        /// <summary>
        /// Saves the policy that colloquially created it.
        /// </summary>
        /// <param name="storageAdapter">Storage adapter to perform the policy persistence.</param>
        public void SavePolicy(IStorageAdapter storageAdapter)
        {
            if (storageAdapter == null)
            {
                throw new ArgumentNullException("storageAdapter");
            }

            // The revision is bumped before saving, so the saved copy carries the new number. If
            // Save throws, the in-memory revision stays incremented.
            this.Revision += 1;
            storageAdapter.Save(this);
        }

        /// <summary>
        /// Generates a policy for a given account. For each JITA device class and non-JITA device class
        /// create a version of the class and all of its devices showing the access from the perspective
        /// of the given user. 
        /// </summary>
        /// <param name="entity">User or group for which to calculate access</param>
        /// <returns>Policy for the given user or group</returns>
        public DeviceAccessPolicy GetPolicy(AccessEntity entity)
        {
            var policy = new DeviceAccessPolicy();

            var user = entity as User;

            // Add the device classes to the new policy
            foreach (var deviceClass in this.JitaDeviceClasses)
            {
                policy.JitaDeviceClasses.Add(new JitaDeviceClass(deviceClass, entity, this.IsManagedCentrally));
            }

            foreach (var deviceClass in this.NonJitaDeviceClasses)
            {
                policy.NonJitaDeviceClasses.Add(new DeviceClass(deviceClass, entity, this.IsManagedCentrally));
            }

            // Only the non-JITA list is re-sorted by display name, using the current culture, so
            // the order can differ between locales. JITA classes keep the source order.
            policy.NonJitaDeviceClasses.Sort((dc1, dc2) => string.Compare(dc1.DisplayName, dc2.DisplayName, StringComparison.CurrentCulture));

            if (user != null)
            {
                // IsSimplePolicy is only computed for a User. For a group it stays false, which is
                // the default for bool.
                policy.IsSimplePolicy = this.IsSimplePolicyForUser(user);
            }

            return policy;
        }

        /// <summary>
        /// Creates a policy with the access from the policy that created it overridden by the
        /// access from the given policy.
        /// IMPORTANT! Current policy is destructively modified: subsequent use of this policy may
        /// produce unexpected results.
        /// </summary>
        /// <param name="policyToMerge">Policy to take access values from.</param>
        public void MergePolicy(DeviceAccessPolicy policyToMerge)
        {
            if (policyToMerge == null)
            {
                throw new ArgumentNullException("policyToMerge");
            }

            foreach (JitaDeviceClass deviceClassToMerge in policyToMerge.JitaDeviceClasses)
            {
                // Classes are matched by UniqueId. A class present only in the merged policy is
                // ignored and never added to this one.
                var deviceClass = this.JitaDeviceClasses.Find(dc => dc.UniqueId == deviceClassToMerge.UniqueId);

                if (deviceClass != null)
                {
                    deviceClass.MergeAccess(deviceClassToMerge);
                }
            }

            foreach (DeviceClass deviceClassToMerge in policyToMerge.NonJitaDeviceClasses)
            {
                var deviceClass = this.NonJitaDeviceClasses.Find(dc => dc.UniqueId == deviceClassToMerge.UniqueId);

                if (deviceClass != null)
                {
                    deviceClass.MergeAccess(deviceClassToMerge);
                }
            }
        }

        /// <summary>
        /// Converts an advanced policy to a simple policy.
        /// </summary>
        /// <param name="warningClasses">A list of class Guids for classes that are advanced at class level and don't appear in the Simple policy UI</param>
        public void MakeSimple(IReadOnlyCollection<Guid> warningClasses)
        {
            // JITA classes always appear in the Simple UI, but we need to add
            // the warning messages for the classes that are Advanced.
            foreach (JitaDeviceClass jitaDeviceClass in this.JitaDeviceClasses)
            {
                if (warningClasses != null && warningClasses.Contains(jitaDeviceClass.UniqueId))
                {
                    jitaDeviceClass.WarningMessage = Properties.Resources.WarningPolicyCannotBeShownInSimpleView;
                }
                else
                {
                    jitaDeviceClass.WarningMessage = string.Empty;
                }
            }

            // Non-JITA classes in the Simple UI have to have all the classes that
            // aren't allowed (mass storage) removed.
            this.NonJitaDeviceClasses.RemoveAll(dc => !DeviceClassGuids.NonJitaSimpleDeviceClassGuids.Contains(dc.UniqueId));

            // Now remove all the devices from the allowed classes.
            foreach (DeviceClass nonJitaDeviceClass in this.NonJitaDeviceClasses)
            {
                // Devices are cleared even in kept classes, so any device-level access is lost
                // from this policy object.
                nonJitaDeviceClass.Devices.Clear();

                // Add the warning messages for the classes that are Advanced.
                if (warningClasses != null && warningClasses.Contains(nonJitaDeviceClass.UniqueId))
                {
                    nonJitaDeviceClass.WarningMessage = Properties.Resources.WarningPolicyCannotBeShownInSimpleView;
                }
                else
                {
                    nonJitaDeviceClass.WarningMessage = string.Empty;
                }
            }
        }

        /// <summary>
        /// Removes the access for the given user at all the levels in the policy.
        /// This is used when the admin/non admin group change is made.
        /// </summary>
        /// <param name="userToRemove">User whose access is to be removed</param>
        public void Reset(User userToRemove)
        {
            foreach (DeviceClass deviceClass in this.NonJitaDeviceClasses)
            {
                // Matching is by SID string, so a user's entries are removed wherever they appear.
                // Group entries are left alone. A null userToRemove throws NullReferenceException
                // on first use.
                deviceClass.AccessControlList.RemoveAll(ace => ace.Entity.Sid == userToRemove.Sid);

                foreach (Device device in deviceClass.Devices)
                {
                    device.AccessControlList.RemoveAll(ace => ace.Entity.Sid == userToRemove.Sid);
                }
            }

            // JITA classes are only cleaned at class level, since no devices are walked for them
            // here.
            foreach (JitaDeviceClass deviceClass in this.JitaDeviceClasses)
            {
                deviceClass.AccessControlList.RemoveAll(ace => ace.Entity.Sid == userToRemove.Sid);
            }
        }

        /// <summary>
        /// Resets the policy to OOB basic policy.
        /// </summary>
        public void ResetToDefault()
        {
            // Reset class/device-level ACEs
            this.JitaDeviceClasses.ForEach(dc =>
            {
                dc.AccessControlList.Clear();
            });

            this.NonJitaDeviceClasses.ForEach(dc =>
            {
                dc.AccessControlList.Clear();
                dc.Devices.ForEach(d => d.AccessControlList.Clear());
            });

            // Add group record for admin and non-admin
            this.SetAccessForGroups();

            // Set the Removable Media class to JITA 15 for all groups,
            // that we know exists since we just created it for each group
            JitaDeviceClass deviceClass = this.JitaDeviceClasses.Find(dc => dc.UniqueId == DeviceClassGuids.RemovableMedia);

            if (deviceClass != null)
            {
                deviceClass.AccessControlList.ForEach(ace => ace.AccessLevel = DeviceAccessLevel.AllowJita);
                // The cast assumes every ACE on a JITA class is a JitaAccessEntry.
                // SetAccessForGroups only adds that type, but a foreign AccessEntry in the list
                // would throw InvalidCastException.
                deviceClass.AccessControlList.ForEach(ace => ((JitaAccessEntry)ace).JitaDuration = 15);
            }
        }

        /// <summary>
        /// This method makes the current policy read only
        /// </summary>
        public void MakeReadOnly()
        {
            this.JitaDeviceClasses.ForEach(dc =>
            {
                dc.CanBeEdited = false;
                // Only the first ACE is locked. Every class and device must already have at least
                // one ACE, otherwise indexing throws.
                dc.AccessControlList[0].CanBeEdited = false;
            });

            this.NonJitaDeviceClasses.ForEach(dc =>
            { 
                dc.CanBeEdited = false;
                dc.AccessControlList[0].CanBeEdited = false;
                dc.Devices.ForEach(d =>
                {
                    d.CanBeEdited = false;
                    d.AccessControlList[0].CanBeEdited = false;
                });
            });
        }

        /// <summary>
        /// This method determines if the the policy is simple
        /// </summary>
        public void IsSimpleSystemPolicy()
        {
            bool simplePolicy = true;

            foreach (JitaDeviceClass jitaDeviceClass in this.JitaDeviceClasses)
            {
                // The loops go on after a failure, so every reason is traced, not just the first
                // one.
                if (jitaDeviceClass.AccessControlList.Exists(ae => ae.Entity is User))
                {
                    Utilities.Trace("Policy is not simple: JITA device class {0} has an ACE for an individual user", jitaDeviceClass.DisplayName);
                    simplePolicy = false;
                }
            }

            foreach (DeviceClass deviceClass in this.NonJitaDeviceClasses)
            {
                if (deviceClass.AccessControlList.Exists(ae => ae.Entity is User))
                {
                    Utilities.Trace("Policy is not simple: non-JITA device class {0} has an ACE for an individual user", deviceClass.DisplayName);
                    simplePolicy = false;
                }
                else
                {
                    // A Deny at class level only makes the policy advanced for classes outside the
                    // simple set. The continue skips the device scan for that class, because the
                    // result is already false.
                    if (!DeviceClassGuids.NonJitaSimpleDeviceClassGuids.Contains(deviceClass.UniqueId))
                    {
                        if (deviceClass.AccessControlList.Exists(ae => ae.AccessLevel == DeviceAccessLevel.Deny))
                        {
                            Utilities.Trace("Policy is not simple: non-JITA device class {0} has a Deny ACE at device class level, device class not part of Simple screen", deviceClass.DisplayName);
                            simplePolicy = false;
                            continue;
                        }
                    }

                    foreach (Device device in deviceClass.Devices)
                    {
                        // Any device ACE at all, whatever its entity or level, makes the policy
                        // advanced.
                        if (device.AccessControlList.Count > 0)
                        {
                            Utilities.Trace("Policy is not simple: device {0} in non-JITA device class {1} has one or more ACEs", device.DisplayName, deviceClass.DisplayName);
                            simplePolicy = false;
                        }
                    }
                }
            }

            this.IsSimplePolicy = simplePolicy;
        }

        /// <summary>
        /// Updates the current policy based on the configuration. Adds device classes
        /// and devices that are new in the configuration and refreshes display names.
        /// </summary>
        /// <param name="machineConfig">Machine configuration.</param>
        public void UpdateFromConfiguration(MachineConfiguration machineConfig)
        {
            if (machineConfig == null)
            {
                throw new ArgumentNullException("machineConfig");
            }

            foreach (DeviceClass deviceClass in machineConfig.NonJitaDeviceClasses)
            {
                DeviceClass existingDeviceClass = this.NonJitaDeviceClasses.Find(dc => dc.UniqueId == deviceClass.UniqueId);

                if (existingDeviceClass == null)
                {
                    // A class new to the policy is the configuration's own object, added as is,
                    // after its icon has been set.
                    deviceClass.SetIcon();
                    this.NonJitaDeviceClasses.Add(deviceClass);
                }
                else
                {
                    // IDs match so display names can be updated if any driver changes were made since
                    // last update.
                    existingDeviceClass.DisplayName = deviceClass.DisplayName;

                    // Add any new devices
                    foreach (Device device in deviceClass.Devices)
                    {
                        // Devices are matched by display name rather than UniqueId, so a renamed
                        // device is added again as a new entry. The new device is reparented, so
                        // its Parent points at the class held in this policy.
                        if (!existingDeviceClass.Devices.Exists(d => d.DisplayName == device.DisplayName))
                        {
                            device.Parent = existingDeviceClass;
                            existingDeviceClass.Devices.Add(device);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the access for a specific group for a given device
        /// </summary>
        /// <param name="device">Device</param>
        /// <param name="group">Group</param>
        /// <param name="deviceAccessLevel">Access level</param>
        public void SetDeviceAccessForGroup(Device device, Group group, DeviceAccessLevel deviceAccessLevel)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            if (group == null)
            {
                throw new ArgumentNullException("group");
            }

            Utilities.Trace("Setting access to device '{0}' for group '{1}' to '{2}'", device.DisplayName, group.DisplayName, deviceAccessLevel);
            Device existingDevice = this.FindDevice(device);

            if (existingDevice != null)
            {
                existingDevice.SetGroupAccess(group, deviceAccessLevel);
            }
        }

        /// <summary>
        /// Sets access for a given device class for a particular group
        /// </summary>
        /// <param name="deviceClass">Device class</param>
        /// <param name="group">Group</param>
        /// <param name="deviceAccessLevel">Access level</param>
        public void SetDeviceClassAccessForGroup(DeviceClass deviceClass, Group group, DeviceAccessLevel deviceAccessLevel)
        {
            if (deviceClass == null)
            {
                throw new ArgumentNullException("deviceClass");
            }

            if (group == null)
            {
                throw new ArgumentNullException("group");
            }

            DeviceClass existingDeviceClass = this.NonJitaDeviceClasses.Find(dc => dc.UniqueId == deviceClass.UniqueId);

            if (existingDeviceClass != null)
            {
                // This only acts on non-JITA classes. A class not in this policy is silently
                // ignored.
                existingDeviceClass.SetGroupAccess(group, deviceAccessLevel);

                // setting the group access at class level will overwrite any local setting
                foreach (Device device in existingDeviceClass.Devices)
                {
                    // Group entries on the devices are removed so that the class setting is the
                    // only one that applies to that group.
                    device.RemoveGroupAccess(group);
                }
            }
        }

        /// <summary>
        /// Sets access for a given device class for a particular group
        /// </summary>
        /// <param name="deviceClass">Device class</param>
        /// <param name="group">Group</param>
        /// <param name="accessEntry">Access level</param>
        public void SetJitaDeviceClassAccessForGroup(JitaDeviceClass deviceClass, Group group, JitaAccessEntry accessEntry)
        {
            if (deviceClass == null)
            {
                throw new ArgumentNullException("deviceClass");
            }

            if (group == null)
            {
                throw new ArgumentNullException("group");
            }

            JitaDeviceClass existingDeviceClass = this.JitaDeviceClasses.Find(dc => dc.UniqueId == deviceClass.UniqueId);

            if (existingDeviceClass != null)
            {
                // The JITA class is looked up by UniqueId. If it is not present, the call does
                // nothing.
                existingDeviceClass.SetJitaGroupAccess(group, accessEntry);
            }
        }

        /// <summary>
        /// Remove all device access entries on the device class found with the
        /// matching Sid in a given access entity
        /// </summary>
        /// <param name="deviceClass">The device class to look in</param>
        /// <param name="accessEntity">The specific access entity to search for</param>
        public void RemoveDeviceAccessEntries(DeviceClass deviceClass, AccessEntity accessEntity)
        {
            if (deviceClass == null)
            {
                throw new ArgumentNullException("deviceClass");
            }

            if (accessEntity == null)
            {
                throw new ArgumentNullException("accessEntity");
            }

            DeviceClass existingDeviceClass = NonJitaDeviceClasses.Find(dc => dc.UniqueId == deviceClass.UniqueId);

            if (existingDeviceClass != null)
            {
                existingDeviceClass.Devices.ForEach(device =>
                    {
                        // Only device-level entries are removed. Class-level entries for the
                        // entity stay.
                        device.AccessControlList.RemoveAll(ace => ace.Entity.Sid == accessEntity.Sid);
                    });
            }
        }

        /// <summary>
        /// Checks if there are any classes in this policy that would not be shown on the simple policy UI,
        /// i.e., non-JITA classes that only admins can disable
        /// </summary>
        /// <returns>List of classes with warnings</returns>
        public IReadOnlyCollection<Guid> CheckForSimplePolicyWarnings()
        {
            var warningClasses = new List<Guid>();

            foreach (JitaDeviceClass deviceClass in this.JitaDeviceClasses)
            {
                // A JITA class is flagged when it has any ACE for an individual user.
                if (deviceClass.AccessControlList.Exists(ace => ace.Entity is User))
                {
                    warningClasses.Add(deviceClass.UniqueId);
                }
            }

            foreach (DeviceClass deviceClass in this.NonJitaDeviceClasses)
            {
                // Only non-JITA classes in the simple set are checked, and only their
                // WarningMessage is cleared here. A class with a user entry is added once and
                // the loop goes on with the next class.
                if (DeviceClassGuids.NonJitaSimpleDeviceClassGuids.Contains(deviceClass.UniqueId))
                {
                    deviceClass.WarningMessage = string.Empty;

                    if (deviceClass.AccessControlList.Exists(ace => ace.Entity is User))
                    {
                        warningClasses.Add(deviceClass.UniqueId);
                        continue;
                    }

                    // The break inside the device loop keeps one GUID per class, even when several
                    // devices have ACEs.
                    foreach (Device device in deviceClass.Devices)
                    {
                        if (device.AccessControlList.Count > 0)
                        {
                            warningClasses.Add(deviceClass.UniqueId);
                            break;
                        }
                    }
                }
            }

           return warningClasses.AsReadOnly();
        }

        /// <summary>
        /// Checks for any warnings relating to users accessing devices and adds warning messages for any found
        /// </summary>
        public void CheckForWarnings()
        {
            // get a list of accessentities to process
            var accessEntities = new List<AccessEntity>() { Group.AdminGroup };

            accessEntities.AddRange(Group.AdminGroup.Members);
            accessEntities.Add(Group.NonAdminGroup);
            accessEntities.AddRange(Group.NonAdminGroup.Members);

            // for each user and group check for warnings
            foreach (var accessEntity in accessEntities)
            {
                // Each entity is checked against a policy built from its own perspective. The
                // warnings on classes and devices therefore land on that throwaway copy, while the
                // entity's own WarningMessage is set on the shared entity object.
                var policyForUser = this.GetPolicy(accessEntity);
                policyForUser.CheckForWarnings(accessEntity);
            }

            // The group warning is only appended when the group has no message of its own. This
            // happens after every member has been checked, because members' warnings are set in
            // the loop above. Example: if the Users group is clean but one member has a
            // class-level ACE, the group gets the "has users with own policy" text.
            if (!Group.AdminGroup.IsWarningMessagePresent)
            {
                if (Group.AdminGroup.Members.Exists(u => u.IsWarningMessagePresent))
                {
                    Group.AdminGroup.WarningMessage += string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.WarningGroupHasUsersWithOwnPolicy, Group.AdminGroup.DisplayName);
                }
            }

            if (!Group.NonAdminGroup.IsWarningMessagePresent)
            {
                if (Group.NonAdminGroup.Members.Exists(u => u.IsWarningMessagePresent))
                {
                    Group.NonAdminGroup.WarningMessage += string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.WarningGroupHasUsersWithOwnPolicy, Group.NonAdminGroup.DisplayName);
                }
            }
        }

        /// <summary>
        /// Checks for any warnings relating to users accessing devices and adds warning messages for any found
        /// </summary>
        /// <param name="userOrGroup">The user or group to check</param>
        public void CheckForWarnings(AccessEntity userOrGroup)
        {
            if (userOrGroup == null)
            {
                throw new ArgumentNullException("userOrGroup");
            }

            // The entity's warning is cleared before any check, so a message from an earlier run
            // never survives when nothing is found this time.
            userOrGroup.WarningMessage = string.Empty;
            var user = userOrGroup as User;
            var warningMessages = new List<string>();

            if (user != null)
            {
                // check JITA classes first
                foreach (JitaDeviceClass deviceClass in this.JitaDeviceClasses)
                {
                    // Index 0 is read as the user's own entry, so every JITA class here must have
                    // at least one ACE; the policy built by GetPolicy for this user is expected to
                    // supply it, and an empty list throws ArgumentOutOfRangeException.
                    if (deviceClass.AccessControlList[0].IsInherited)
                    {
                        deviceClass.WarningMessage = string.Empty;
                    }
                    else
                    {
                        deviceClass.WarningMessage = Properties.Resources.WarningUserHasOwnPolicyOnThisClass;
                        warningMessages.Add(Properties.Resources.WarningUserHasOwnPolicy);
                    }
                }
            }

            // non-JITA classes next
            foreach (DeviceClass deviceClass in this.NonJitaDeviceClasses)
            {
                string classMessage = string.Empty;

                // Only users get the "own policy" warning at class level. A group's class ACE is
                // its own setting by definition, so for a group this test is skipped.
                if ((user != null) && !deviceClass.AccessControlList[0].IsInherited)
                {
                    classMessage = Properties.Resources.WarningUserHasOwnPolicyOnThisClass;
                    warningMessages.Add(Properties.Resources.WarningUserHasOwnPolicy);
                }

                // Now devices
                foreach (Device device in deviceClass.Devices)
                {
                    // Get the access for the user at the device level
                    if (device.AccessControlList[0].IsInherited)
                    {
                        // Only the first ACE of the device and of its class are compared. A device
                        // that inherits a different level than the class shows means some group
                        // setting changes what this user actually gets on that device.
                        if (device.AccessControlList[0].AccessLevel == deviceClass.AccessControlList[0].AccessLevel)
                        {
                            device.WarningMessage = string.Empty;
                        }
                        else
                        {
                            device.WarningMessage = Properties.Resources.WarningUserAccessToDeviceInherited;
                            classMessage = Properties.Resources.WarningUserAccessToDeviceClassInherited;
                            warningMessages.Add(Properties.Resources.WarningUserAccessImpactedByGroupSettings);
                        }
                    }
                    else if (user == null)
                    {
                        // devices in a group have own override
                        if (device.AccessControlList[0].AccessLevel != deviceClass.AccessControlList[0].AccessLevel)
                        {
                            device.WarningMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.WarningGroupHasOwnPolicyOnDevice, userOrGroup.DisplayName);
                            classMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.WarningGroupHasOwnPolicyOnDevices, userOrGroup.DisplayName);
                            warningMessages.Add(Properties.Resources.WarningGroupHasIndividualDevicePolicy);
                        }
                    }
                    else
                    {
                        device.WarningMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.WarningUserHasOwnDevicePolicy, userOrGroup.DisplayName);
                        classMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.WarningUserHasOwnDevicePolicyDeviceClass, userOrGroup.DisplayName);
                        warningMessages.Add(Properties.Resources.WarningUserHasOwnPolicy);
                    }
                }

                deviceClass.WarningMessage = classMessage;
            }

            // Add the class and device level warnings to this user, but only once.
            var distinctWarningsMessages = warningMessages.Distinct();

            if (distinctWarningsMessages.Count() > 0)
            {
                // Only the first distinct message is kept, in the order it was first added. JITA
                // class messages therefore take precedence over non-JITA ones, and a class message
                // over a later device message.
                userOrGroup.WarningMessage = distinctWarningsMessages.First();
            }
            else
            {
                userOrGroup.WarningMessage = string.Empty;
            }
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Ensures that the policy has the complete set of JITA and non-JITA simple classes
        /// </summary>
        public void FixUp()
        {
            // Add in any missing ones, even for an old policy file
            foreach (Guid jitaGuid in DeviceClassGuids.JitaDeviceClassGuids)
            {
                if (!JitaDeviceClasses.Exists(dc => dc.UniqueId == jitaGuid))
                {
                    this.JitaDeviceClasses.Add(new JitaDeviceClass() { UniqueId = jitaGuid });
                }
            }

            foreach (Guid nonJitaGuid in DeviceClassGuids.NonJitaSimpleDeviceClassGuids)
            {
                if (!NonJitaDeviceClasses.Exists(dc => dc.UniqueId == nonJitaGuid))
                {
                    this.NonJitaDeviceClasses.Add(new DeviceClass() { UniqueId = nonJitaGuid });
                }
            }

            // Add in any missing ACEs for the admins and users groups
            // to any class - JITA or non-JITA - that's part of the simple policy UI,
            // to any that do exist.
            this.SetAccessForGroups();

            // do we need to treat this one as advanced?
            IsSimpleSystemPolicy();
        }

        /// <summary>
        /// Finds the given device in the matching non-JITA device class of this policy.
        /// </summary>
        /// <param name="deviceToFind">The device to find.</param>
        /// <returns>Matching device, or null.</returns>
        private Device FindDevice(Device deviceToFind)
        {
            Device existingDevice = null;

            // find the device class in this policy
            var deviceClass = this.NonJitaDeviceClasses.Find(dc => dc.UniqueId == deviceToFind.Parent.UniqueId);

            if (deviceClass != null)
            {
                existingDevice = deviceClass.Devices.Find(d => d.UniqueId == deviceToFind.UniqueId);
            }

            return existingDevice;
        }

        /// <summary>
        /// Determines if a policy can be shown in simple mode for a given user.
        /// </summary>
        /// <param name="user">User to check</param>
        /// <returns>True if the policy can be shown in simple mode, false if not</returns>
        private bool IsSimplePolicyForUser(User user)
        {
            // This assumes that the classes and devices for this policy have been resrticted to those being
            // shown in the simple mode screens - i.e., if its not simple then the classes and devices not shown on simple
            // policy page have already been removed.
            bool simple = true;
            // The relevant group is chosen from the user's IsAdmin flag. Only that group's SID and
            // the user's own SID are checked below.
            string groupSid = user.IsAdmin ? WellKnownSids.Administrators : WellKnownSids.Users;

            foreach (DeviceClass deviceClass in this.NonJitaDeviceClasses)
            {
                if (DeviceClassGuids.NonJitaSimpleDeviceClassGuids.Contains(deviceClass.UniqueId))
                {
                    // We don't care about the device classes that are not allowed.
                    // For mass storage, just check if the device have own policies

                    foreach (Device device in deviceClass.Devices)
                    {
                        // On simple-set classes, a device ACE for the user or their group makes
                        // the view advanced. Class-level ACEs here do not.
                        if (device.AccessControlList.Exists(ace => ace.Entity.Sid == user.Sid || ace.Entity.Sid == groupSid))
                        {
                            simple = false;
                        }
                    }
                }
                else
                {
                    // for an allowed non-JITA class must only have an ACE for the required group, so
                    // one with a user entity is not allowed, and its not allowed to have devices with
                    // ACEs
                    if (deviceClass.AccessControlList.Exists(ace => ace.Entity.Sid == user.Sid))
                    {
                        simple = false;
                    }
                    else
                    {
                        // Can't be Advanced class level policy (either because of own or group policy)
                        if (deviceClass.AccessControlList.Exists(ace => ace.Entity.Sid == groupSid && ace.AccessLevel == DeviceAccessLevel.Deny))
                        {
                            simple = false;
                        }
                        else
                        {
                            foreach (Device device in deviceClass.Devices)
                            {
                                // No early exit is taken, so every class and device is scanned
                                // even after simple becomes false.
                                if (device.AccessControlList.Exists(ace => ace.Entity.Sid == user.Sid || ace.Entity.Sid == groupSid))
                                {
                                    simple = false;
                                }
                            }
                        }
                    }
                }
            }
            
            return simple;
        }

        #endregion
    }
}
