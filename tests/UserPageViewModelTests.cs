/*
 * Checks how UserPageViewModel loads the stored policy through FakeFactory and shows the signed-in
 * user's effective access. SignedInUserPageViewModel fixes the user's SID.
 * StoredBluetoothDeniedToBothGroups seeds the storage with a default policy whose Bluetooth
 * entries are all Deny. LoadedBluetoothEntry calls Load and reads the user's Bluetooth entry from
 * CurrentPolicy. The tests cover inheritance, editing rights, which view the usage flags record,
 * and when CheckForPolicyChange reloads.
 */
namespace Security.Tests
{
    using IXVEVO.ProtectTools.DeviceAccessManager;
    using Xunit;

    public class UserPageViewModelTests
    {
        private const string SignedInSid = "S-1-5-21-7-7-7-2001";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own storage, usage
        /// flags and load counter.
        /// </summary>
        private readonly FakeFactory factory = new FakeFactory();

        /// <summary>
        /// Mono cannot tell the signed-in account's SID, so the tests name it.
        /// </summary>
        private class SignedInUserPageViewModel : UserPageViewModel
        {
            public SignedInUserPageViewModel(IFactory factory)
                : base(factory)
            {
            }

            /// <summary>
            /// This SID is what entries are matched against when Load builds the user's view.
            /// </summary>
            protected override string SignedInUserSid
            {
                get { return SignedInSid; }
            }
        }

        private DeviceClass StoredBluetoothDeniedToBothGroups()
        {
            DeviceAccessPolicy stored = DeviceAccessPolicy.SystemDefaultPolicy;
            DeviceClass bluetooth = stored.NonJitaDeviceClasses.Find(dc => dc.UniqueId == DeviceClassGuids.Bluetooth);
            // Every entry on the class, both groups included, is set to Deny. Any Allow seen later
            // must therefore come from a user entry or from a newly stored policy.
            bluetooth.AccessControlList.ForEach(ace => ace.AccessLevel = DeviceAccessLevel.Deny);
            this.factory.FakeStorage.Policy = stored;
            return bluetooth;
        }

        private AccessEntry LoadedBluetoothEntry(UserPageViewModel viewModel)
        {
            viewModel.Load();
            // Entry 0 of a class in CurrentPolicy is the signed-in user's effective entry.
            return viewModel.CurrentPolicy.NonJitaDeviceClasses.Find(dc => dc.UniqueId == DeviceClassGuids.Bluetooth).AccessControlList[0];
        }

        [Fact]
        public void UserWithoutOwnEntrySeesTheGroupsAccessReadOnly()
        {
            this.StoredBluetoothDeniedToBothGroups();
            var viewModel = new SignedInUserPageViewModel(this.factory);

            AccessEntry entry = this.LoadedBluetoothEntry(viewModel);

            Assert.Equal(DeviceAccessLevel.Deny, entry.AccessLevel);
            Assert.True(entry.IsInherited);
            // The inherited entry cannot be edited, and the page and all its classes are read-only
            // as well; the simple view is recorded as shown.
            Assert.False(entry.CanBeEdited);
            Assert.False(viewModel.IsEditable);
            Assert.All(viewModel.DeviceClasses, dc => Assert.False(dc.CanBeEdited));
            Assert.True(this.factory.RecordingUsage.UserPageSimpleViewShown);
            Assert.False(this.factory.RecordingUsage.UserPageAdvancedViewShown);
        }

        [Fact]
        public void UsersOwnEntryWinsOverTheGroups()
        {
            // The user's own Allow is added to the stored class before anything is loaded.
            this.StoredBluetoothDeniedToBothGroups().AccessControlList.Add(new AccessEntry { Entity = new User { Sid = SignedInSid }, AccessLevel = DeviceAccessLevel.Allow });

            AccessEntry entry = this.LoadedBluetoothEntry(new SignedInUserPageViewModel(this.factory));

            Assert.Equal(DeviceAccessLevel.Allow, entry.AccessLevel);
            Assert.False(entry.IsInherited);
        }

        [Fact]
        public void UsersEntryOnAClassOutsideTheSimpleViewOpensTheAdvancedView()
        {
            this.StoredBluetoothDeniedToBothGroups();
            var usb = new DeviceClass { UniqueId = DeviceClassGuids.Usb };
            // A user entry on USB, a class outside the simple view, makes Load record the advanced
            // view and list USB.
            usb.AccessControlList.Add(new AccessEntry { Entity = new User { Sid = SignedInSid }, AccessLevel = DeviceAccessLevel.Deny });
            this.factory.FakeStorage.Policy.NonJitaDeviceClasses.Add(usb);
            var viewModel = new SignedInUserPageViewModel(this.factory);

            viewModel.Load();

            Assert.True(this.factory.RecordingUsage.UserPageAdvancedViewShown);
            Assert.False(this.factory.RecordingUsage.UserPageSimpleViewShown);
            Assert.Contains(viewModel.DeviceClasses, dc => dc.UniqueId == DeviceClassGuids.Usb);
        }

        [Fact]
        public void CheckForPolicyChangeReloadsOnlyAfterTheStoredRevisionChanges()
        {
            this.StoredBluetoothDeniedToBothGroups();
            var viewModel = new SignedInUserPageViewModel(this.factory);

            // Without a prior Load, the check does not load anything.
            viewModel.CheckForPolicyChange();
            Assert.Equal(0, this.factory.FakeStorage.Loads);

            viewModel.Load();
            // The stored revision is the same as at Load, so the check does not reload.
            viewModel.CheckForPolicyChange();
            Assert.Equal(1, this.factory.FakeStorage.Loads);

            DeviceAccessPolicy changed = DeviceAccessPolicy.SystemDefaultPolicy;
            // A new default policy with another revision makes the next check reload and take that
            // object as SystemPolicy. Its Bluetooth entry is back to the default Allow.
            changed.Revision = 4;
            this.factory.FakeStorage.Policy = changed;
            viewModel.CheckForPolicyChange();

            Assert.Equal(2, this.factory.FakeStorage.Loads);
            Assert.Same(changed, viewModel.SystemPolicy);
            Assert.Equal(DeviceAccessLevel.Allow, this.LoadedBluetoothEntry(viewModel).AccessLevel);
        }
    }
}
