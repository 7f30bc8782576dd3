/*
 * Exercises the device access policy model directly. A system-wide DeviceAccessPolicy holds JITA
 * and non-JITA device classes; each class has an access control list of group and user entries and
 * may hold devices with lists of their own. FixUp fills in default classes and group entries,
 * GetPolicy projects the system policy onto one user or group, and MergePolicy or MergeAccess
 * writes an edited projection back. In a projection, the first entry of each class is the entity's
 * effective one, marked inherited when it comes from a group. Most tests start from FixedUpPolicy,
 * edit entries found by class GUID and SID, project, and compare levels.
 */
namespace Security.Tests
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using IXVEVO.ProtectTools.DeviceAccessManager;
    using IXVEVO.SecureProducts.Common;
    using Xunit;

    public class PolicyTests
    {
        /// <summary>
        /// Alice is a plain user and Bob is an administrator, so their projections inherit from the
        /// users group and the administrators group respectively.
        /// </summary>
        private static readonly User Alice = new User { Sid = "S-1-5-21-7-7-7-1001", DisplayName = "alice" };

        private static readonly User Bob = new User { Sid = "S-1-5-21-7-7-7-1002", DisplayName = "bob", IsAdmin = true };

        /// <summary>
        /// FixUp supplies the default classes and their administrators and users entries, which the
        /// lookups in the tests rely on.
        /// </summary>
        private static DeviceAccessPolicy FixedUpPolicy()
        {
            var policy = new DeviceAccessPolicy();
            policy.FixUp();
            return policy;
        }

        /// <summary>
        /// List.Find returns null when no class has the GUID; the asserts use this to prove that a
        /// class was removed.
        /// </summary>
        private static T ClassOf<T>(System.Collections.Generic.List<T> classes, Guid id) where T : DeviceClass
        {
            return classes.Find(dc => dc.UniqueId == id);
        }

        /// <summary>
        /// Matches on the entity's SID only and returns the first such entry, or null if there is
        /// none.
        /// </summary>
        private static AccessEntry EntryOf(AccessResource resource, string sid)
        {
            return resource.AccessControlList.Find(ace => ace.Entity.Sid == sid);
        }

        [Fact]
        public void GetPolicyInheritsFromTheUsersGroupUnlessTheUserHasAnEntry()
        {
            DeviceAccessPolicy policy = FixedUpPolicy();
            // Here only the users group changes, to Deny on removable media and on Bluetooth,
            // while Carol alone gets her own Allow on Bluetooth. This lets the asserts tell group
            // inheritance from a user's own entry.
            EntryOf(ClassOf(policy.JitaDeviceClasses, DeviceClassGuids.RemovableMedia), WellKnownSids.Users).AccessLevel = DeviceAccessLevel.Deny;
            DeviceClass bluetooth = ClassOf(policy.NonJitaDeviceClasses, DeviceClassGuids.Bluetooth);
            EntryOf(bluetooth, WellKnownSids.Users).AccessLevel = DeviceAccessLevel.Deny;
            var carol = new User { Sid = "S-1-5-21-7-7-7-1003" };
            bluetooth.AccessControlList.Add(new AccessEntry { Entity = carol, AccessLevel = DeviceAccessLevel.Allow });

            // Alice takes the users group's Deny and Bob takes the administrators group's
            // AllowFull; both entries are marked inherited.
            AccessEntry aliceRemovable = ClassOf(policy.GetPolicy(Alice).JitaDeviceClasses, DeviceClassGuids.RemovableMedia).AccessControlList[0];
            AccessEntry bobRemovable = ClassOf(policy.GetPolicy(Bob).JitaDeviceClasses, DeviceClassGuids.RemovableMedia).AccessControlList[0];
            DeviceAccessPolicy carolPolicy = policy.GetPolicy(carol);

            Assert.Equal(DeviceAccessLevel.Deny, aliceRemovable.AccessLevel);
            Assert.True(aliceRemovable.IsInherited);
            Assert.Equal(DeviceAccessLevel.AllowFull, bobRemovable.AccessLevel);
            Assert.True(bobRemovable.IsInherited);
            // Carol's own entry beats the users group's Deny and is not inherited, while Ports,
            // where she has no entry, still inherits.
            Assert.Equal(DeviceAccessLevel.Allow, ClassOf(carolPolicy.NonJitaDeviceClasses, DeviceClassGuids.Bluetooth).AccessControlList[0].AccessLevel);
            Assert.False(ClassOf(carolPolicy.NonJitaDeviceClasses, DeviceClassGuids.Bluetooth).AccessControlList[0].IsInherited);
            Assert.True(ClassOf(carolPolicy.NonJitaDeviceClasses, DeviceClassGuids.Ports).AccessControlList[0].IsInherited);
        }

        [Fact]
        public void MergePolicyTakesOnlyChangedEntries()
        {
            DeviceAccessPolicy policy = FixedUpPolicy();
            DeviceAccessPolicy alicePolicy = policy.GetPolicy(Alice);
            // Only Ports is changed in Alice's projection; Bluetooth and CD/DVD stay as inherited
            // copies.
            ClassOf(alicePolicy.NonJitaDeviceClasses, DeviceClassGuids.Ports).AccessControlList[0].AccessLevel = DeviceAccessLevel.Deny;

            // As the asserts show, MergePolicy adds a user entry to the system policy only for the
            // changed class and adds none for the untouched inherited ones.
            policy.MergePolicy(alicePolicy);

            Assert.Equal(DeviceAccessLevel.Deny, EntryOf(ClassOf(policy.NonJitaDeviceClasses, DeviceClassGuids.Ports), Alice.Sid).AccessLevel);
            Assert.Null(EntryOf(ClassOf(policy.NonJitaDeviceClasses, DeviceClassGuids.Bluetooth), Alice.Sid));
            Assert.Null(EntryOf(ClassOf(policy.JitaDeviceClasses, DeviceClassGuids.CdDvd), Alice.Sid));
        }

        [Fact]
        public void ResetToDefaultRestoresTheDefaultJitaPolicy()
        {
            // Each read of SystemDefaultPolicy yields a separate policy, so the edits below stay
            // within this test.
            DeviceAccessPolicy policy = DeviceAccessPolicy.SystemDefaultPolicy;
            Assert.True(policy.IsDefaultJitaPolicy);

            // Changing the users level on removable media is enough to clear IsDefaultJitaPolicy.
            // User entries are then added to one JITA class and one non-JITA class.
            EntryOf(ClassOf(policy.JitaDeviceClasses, DeviceClassGuids.RemovableMedia), WellKnownSids.Users).AccessLevel = DeviceAccessLevel.Deny;
            Assert.False(policy.IsDefaultJitaPolicy);
            ClassOf(policy.JitaDeviceClasses, DeviceClassGuids.CdDvd).AccessControlList.Add(new JitaAccessEntry { Entity = Alice, AccessLevel = DeviceAccessLevel.AllowFull });
            ClassOf(policy.NonJitaDeviceClasses, DeviceClassGuids.Ports).AccessControlList.Add(new AccessEntry { Entity = Alice, AccessLevel = DeviceAccessLevel.Deny });

            // Reset drops both added user entries and restores the users group's AllowJita on
            // removable media with a 15-minute duration.
            policy.ResetToDefault();

            Assert.True(policy.IsDefaultJitaPolicy);
            Assert.Null(EntryOf(ClassOf(policy.NonJitaDeviceClasses, DeviceClassGuids.Ports), Alice.Sid));
            var removable = (JitaAccessEntry)EntryOf(ClassOf(policy.JitaDeviceClasses, DeviceClassGuids.RemovableMedia), WellKnownSids.Users);
            Assert.Equal(DeviceAccessLevel.AllowJita, removable.AccessLevel);
            Assert.Equal(15, removable.JitaDuration);
        }

        [Fact]
        public void FixUpAddsMissingClassesAndGroupEntriesAndDecidesSimplicity()
        {
            var policy = new DeviceAccessPolicy();
            // USB starts with only a users-group Deny, so FixUp has to insert the administrators
            // entry and also add the default classes around it.
            var usb = new DeviceClass { UniqueId = DeviceClassGuids.Usb };
            usb.AccessControlList.Add(new AccessEntry { Entity = Group.NonAdminGroup, AccessLevel = DeviceAccessLevel.Deny });
            policy.NonJitaDeviceClasses.Add(usb);

            policy.FixUp();

            Assert.Equal(2, policy.JitaDeviceClasses.Count);
            Assert.Equal(4, policy.NonJitaDeviceClasses.Count);
            Assert.All(policy.JitaDeviceClasses, dc => Assert.Equal(2, dc.AccessControlList.Count));
            // The administrators entry goes in front with Allow, and the existing users Deny is
            // kept rather than reset.
            Assert.Equal(WellKnownSids.Administrators, usb.AccessControlList[0].Entity.Sid);
            Assert.Equal(DeviceAccessLevel.Allow, usb.AccessControlList[0].AccessLevel);
            Assert.Equal(DeviceAccessLevel.Deny, EntryOf(usb, WellKnownSids.Users).AccessLevel);
            // With users denied on USB the policy is not simple. After switching that entry to
            // Allow, a second FixUp makes it simple and does not add another administrators entry.
            Assert.False(policy.IsSimplePolicy);

            EntryOf(usb, WellKnownSids.Users).AccessLevel = DeviceAccessLevel.Allow;
            policy.FixUp();
            Assert.True(policy.IsSimplePolicy);
            Assert.Equal(2, usb.AccessControlList.Count);
        }

        [Fact]
        public void SimplePolicyWarningsNameEveryClassTheSimpleViewCannotShow()
        {
            DeviceAccessPolicy policy = FixedUpPolicy();
            // Three things the simple view does not show are set up: a USB class, a user entry on
            // Bluetooth, and a device with its own list under Ports.
            policy.NonJitaDeviceClasses.Add(new DeviceClass { UniqueId = DeviceClassGuids.Usb });
            ClassOf(policy.NonJitaDeviceClasses, DeviceClassGuids.Bluetooth).AccessControlList.Add(new AccessEntry { Entity = Alice, AccessLevel = DeviceAccessLevel.Deny });
            DeviceClass ports = ClassOf(policy.NonJitaDeviceClasses, DeviceClassGuids.Ports);
            var com1 = new Device { DisplayName = "COM1", Parent = ports };
            com1.AccessControlList.Add(new AccessEntry { Entity = Group.NonAdminGroup, AccessLevel = DeviceAccessLevel.Deny });
            ports.Devices.Add(com1);

            // The result lists class GUIDs: Bluetooth for its user entry and Ports for its device
            // list, but not the untouched Firewire.
            var warnings = policy.CheckForSimplePolicyWarnings();

            Assert.Contains(DeviceClassGuids.Bluetooth, warnings);
            Assert.Contains(DeviceClassGuids.Ports, warnings);
            Assert.DoesNotContain(DeviceClassGuids.Firewire, warnings);

            // MakeSimple on the administrators group's projection drops the USB class, empties the
            // Ports device list, and flags the warned classes while leaving Firewire unflagged.
            DeviceAccessPolicy simple = policy.GetPolicy(Group.AdminGroup);
            simple.MakeSimple(warnings);
            Assert.Null(ClassOf(simple.NonJitaDeviceClasses, DeviceClassGuids.Usb));
            Assert.Empty(ClassOf(simple.NonJitaDeviceClasses, DeviceClassGuids.Ports).Devices);
            Assert.True(ClassOf(simple.NonJitaDeviceClasses, DeviceClassGuids.Ports).IsWarningMessagePresent);
            Assert.False(ClassOf(simple.NonJitaDeviceClasses, DeviceClassGuids.Firewire).IsWarningMessagePresent);
        }

        [Fact]
        public void CheckForWarningsMarksAUsersOwnAndInheritedDeviceSettings()
        {
            DeviceAccessPolicy policy = FixedUpPolicy();
            var user = new User { Sid = "S-1-5-21-7-7-7-1004", DisplayName = "dave" };
            // Dave gets his own entry on Bluetooth, and COM1 under Ports gets a users-group entry
            // that he inherits.
            ClassOf(policy.NonJitaDeviceClasses, DeviceClassGuids.Bluetooth).AccessControlList.Add(new AccessEntry { Entity = user, AccessLevel = DeviceAccessLevel.Deny });
            DeviceClass ports = ClassOf(policy.NonJitaDeviceClasses, DeviceClassGuids.Ports);
            var com1 = new Device { DisplayName = "COM1", Parent = ports };
            com1.AccessControlList.Add(new AccessEntry { Entity = Group.NonAdminGroup, AccessLevel = DeviceAccessLevel.Deny });
            ports.Devices.Add(com1);
            DeviceAccessPolicy userPolicy = policy.GetPolicy(user);

            // The messages land on the user, on the class where he has his own entry, and on both
            // Ports and its device; Firewire gets none.
            userPolicy.CheckForWarnings(user);

            Assert.Equal("The user has their own policy.", user.WarningMessage);
            Assert.Equal("The user has their own policy for this class.", ClassOf(userPolicy.NonJitaDeviceClasses, DeviceClassGuids.Bluetooth).WarningMessage);
            DeviceClass userPorts = ClassOf(userPolicy.NonJitaDeviceClasses, DeviceClassGuids.Ports);
            Assert.True(userPorts.IsWarningMessagePresent);
            Assert.True(userPorts.Devices[0].IsWarningMessagePresent);
            Assert.False(ClassOf(userPolicy.NonJitaDeviceClasses, DeviceClassGuids.Firewire).IsWarningMessagePresent);
        }

        [Fact]
        public void SetGroupAccessAddsTheAdminEntryAndDropsTheGroupsUserEntries()
        {
            var ports = new DeviceClass { UniqueId = DeviceClassGuids.Ports };
            ports.AccessControlList.Add(new AccessEntry { Entity = Alice, AccessLevel = DeviceAccessLevel.Deny });
            ports.AccessControlList.Add(new AccessEntry { Entity = Bob, AccessLevel = DeviceAccessLevel.Deny });

            // Setting the non-admin group adds an administrators Allow and a users Deny, and
            // removes user entries of non-administrators, so Alice goes and Bob stays.
            ports.SetGroupAccess(Group.NonAdminGroup, DeviceAccessLevel.Deny);

            Assert.Equal(DeviceAccessLevel.Allow, EntryOf(ports, WellKnownSids.Administrators).AccessLevel);
            Assert.Equal(DeviceAccessLevel.Deny, EntryOf(ports, WellKnownSids.Users).AccessLevel);
            Assert.Null(EntryOf(ports, Alice.Sid));
            Assert.NotNull(EntryOf(ports, Bob.Sid));

            // Setting the administrators group updates its entry in place and removes the
            // administrator's user entry, which leaves only the two group entries.
            ports.SetGroupAccess(Group.AdminGroup, DeviceAccessLevel.Deny);

            Assert.Equal(DeviceAccessLevel.Deny, EntryOf(ports, WellKnownSids.Administrators).AccessLevel);
            Assert.Null(EntryOf(ports, Bob.Sid));
            Assert.Equal(2, ports.AccessControlList.Count);
        }

        [Fact]
        public void JitaDurationIsClampedAndDescribed()
        {
            // A new entry defaults to 15 minutes, and its text names the level together with the
            // duration.
            var entry = new JitaAccessEntry { AccessLevel = DeviceAccessLevel.AllowJita };
            Assert.Equal(15, entry.JitaDuration);
            Assert.Equal("Allow with JITA required for 15 minutes", entry.ToString());

            // Values above 600 are clamped to 600, and the duration stays editable.
            entry.JitaDuration = 1000;
            Assert.Equal(600, entry.JitaDuration);
            Assert.True(entry.DurationCanBeEdited);

            entry.JitaDuration = 1;
            Assert.Equal("Allow with JITA required for 1 minute", entry.ToString());
            // Zero reads as an unlimited time, and one uses the singular "minute".
            entry.JitaDuration = 0;
            Assert.Equal("Allow with JITA required for an unlimited time", entry.ToString());

            // A negative value such as -9 becomes -1, which also makes the duration not editable.
            entry.JitaDuration = -9;
            Assert.Equal(-1, entry.JitaDuration);
            Assert.False(entry.DurationCanBeEdited);

            // Deny is described by its name alone, and None gives an empty string.
            entry.AccessLevel = DeviceAccessLevel.Deny;
            Assert.Equal("Deny", entry.ToString());
            Assert.Equal(string.Empty, new JitaAccessEntry { AccessLevel = DeviceAccessLevel.None }.ToString());
        }

        [Fact]
        public void AccessEntryComparerPutsUsersFirstThenAdministrators()
        {
            var user = new AccessEntry { Entity = Alice };
            var admins = new AccessEntry { Entity = Group.AdminGroup };
            var users = new AccessEntry { Entity = Group.NonAdminGroup };
            AccessEntryComparer comparer = AccessEntryComparer.Default;

            // User entries rank first, then the administrators group, then other groups. Entries
            // of the same rank compare as 0, so two users tie and the users group ties with
            // another group SID; a null argument throws.
            Assert.Equal(-1, comparer.Compare(user, admins));
            Assert.Equal(1, comparer.Compare(users, user));
            Assert.Equal(0, comparer.Compare(user, new AccessEntry { Entity = Bob }));
            Assert.Equal(-1, comparer.Compare(admins, users));
            Assert.Equal(1, comparer.Compare(users, admins));
            Assert.Equal(0, comparer.Compare(admins, admins));
            Assert.Equal(0, comparer.Compare(users, new AccessEntry { Entity = new Group { Sid = "S-1-5-32-547" } }));
            Assert.Throws<ArgumentNullException>(() => comparer.Compare(null, user));
        }

        [Fact]
        public void DeserializedResourcesOfferTheirLevelsAndCanBeEdited()
        {
            // DataContractSerializer builds objects without running their constructors. The round
            // trip therefore checks that CanBeEdited and the offered access levels are set up
            // again on reading, matching a freshly constructed class.
            var serializer = new DataContractSerializer(typeof(JitaDeviceClass));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, new JitaDeviceClass { UniqueId = DeviceClassGuids.CdDvd });
            stream.Position = 0;

            var loaded = (JitaDeviceClass)serializer.ReadObject(stream);

            Assert.True(loaded.CanBeEdited);
            Assert.Equal(new JitaDeviceClass().AvailableAccessLevels, loaded.AvailableAccessLevels);
        }

        [Fact]
        public void ResetToSimplePolicyWritesTheClassLevelToChangedDevices()
        {
            DeviceAccessPolicy policy = FixedUpPolicy();
            DeviceClass ports = ClassOf(policy.NonJitaDeviceClasses, DeviceClassGuids.Ports);
            // COM1 carries Alice's own Deny, which differs from the class level she sees (Allow,
            // per the final assert).
            var com1 = new Device { UniqueId = "COM1", Parent = ports };
            com1.AccessControlList.Add(new AccessEntry { Entity = Alice, AccessLevel = DeviceAccessLevel.Deny });
            ports.Devices.Add(com1);
            DeviceClass alicePorts = ClassOf(policy.GetPolicy(Alice).NonJitaDeviceClasses, DeviceClassGuids.Ports);
            // Marking the projection non-simple enables the reset command; once it has run, the
            // command can no longer execute.
            alicePorts.IsSimplePolicy = false;

            alicePorts.ResetToSimplePolicy.Execute(null);
            // Merging the projection back carries the class level down to COM1, in place of
            // Alice's Deny.
            ports.MergeAccess(alicePorts);

            Assert.True(alicePorts.IsSimplePolicy);
            Assert.False(alicePorts.ResetToSimplePolicy.CanExecute(null));
            Assert.Equal(DeviceAccessLevel.Allow, EntryOf(com1, Alice.Sid).AccessLevel);
        }

        [Fact]
        public void EventLogAuditWritesWhoChangedWhatThroughTheLog()
        {
            var wrapper = new RecordingLoggerWrapper();
            // EventLogAudit builds each text around the process's domain and user name and writes
            // it through the given Log, so the recorder sees the finished messages.
            var audit = new EventLogAudit(new Log("Device Access Manager", wrapper));

            audit.AuditPolicyChange("drive E");
            audit.AuditSwitchOnOff(false);

            string who = Environment.UserDomainName + "\\" + Environment.UserName;
            Assert.Equal("User " + who + " changed the device access policy: drive E", wrapper.Entries[0].Item1);
            Assert.Equal(System.Diagnostics.EventLogEntryType.Information, wrapper.Entries[0].Item2);
            Assert.Equal("User " + who + " switched Device Access Manager off.", wrapper.Entries[1].Item1);
        }

        [Fact]
        public void MachineConfigurationMarksTheMandatoryPassThroughDrives()
        {
            // The first drive's letter is passed in lower case, so the check below also shows that
            // the mandatory list is matched ignoring case.
            string first = DriveInfo.GetDrives()[0].Name.Substring(0, 1);

            var listed = new MachineConfiguration(new object[0].GetEnumerator(), first.ToLowerInvariant());
            var unlisted = new MachineConfiguration(new object[0].GetEnumerator(), string.Empty);

            Assert.NotEmpty(listed.Drives);
            // Listed drives come out as pass-through and not editable, and every other drive as
            // editable and not pass-through; an empty device enumerator yields no non-JITA
            // classes.
            Assert.All(listed.Drives, d => Assert.Equal(d.DriveLetter.StartsWith(first, StringComparison.OrdinalIgnoreCase), d.IsPassthrough));
            Assert.All(listed.Drives, d => Assert.NotEqual(d.IsPassthrough, d.IsEditable));
            Assert.All(unlisted.Drives, d => Assert.True(d.IsEditable && !d.IsPassthrough));
            Assert.Empty(listed.NonJitaDeviceClasses);
        }
    }
}
