/*
 * Tests two page view models against a FakeFactory whose fake storage, fake runtime and recording
 * usage and audit objects stand in for their collaborators. Every test builds a view model from
 * the factory, calls Load, then drives it and checks what the fakes recorded: saves, audit
 * entries, usage flags and the runtime switch.
 */
namespace Security.Tests
{
    using IXVEVO.ProtectTools.DeviceAccessManager;
    using Xunit;

    public class SettingsPageViewModelTests
    {
        [Fact]
        public void ChangeDriveStatusSwitchesPassThroughSavesAndAuditsOnce()
        {
            var factory = new FakeFactory();
            // The drive goes into the stored policy before the view model is built, so Load sees
            // it.
            factory.FakeStorage.Policy.Drives.Add(new Drive { DriveLetter = "Q:\\", DisplayName = "Q:\\" });
            var viewModel = new SettingsPageViewModel(factory);
            viewModel.Load();
            Drive drive = viewModel.SystemPolicy.Drives.Find(d => d.DriveLetter == "Q:\\");

            Assert.True(factory.RecordingUsage.SettingsPageShown);
            Assert.True(drive.IsEditable);

            // With true on a drive that is not pass-through, nothing is saved and nothing is
            // audited: Saves stays 0 and Changes stays empty.
            viewModel.ChangeDriveStatus(drive, true);
            Assert.Equal(0, factory.FakeStorage.Saves);
            Assert.Empty(factory.RecordingAudit.Changes);

            // False marks the stored drive as pass-through, saves once and writes one audit line
            // that names the drive letter.
            viewModel.ChangeDriveStatus(drive, false);
            Assert.True(factory.FakeStorage.Policy.Drives.Find(d => d.DriveLetter == "Q:\\").IsPassthrough);
            Assert.Equal(1, factory.FakeStorage.Saves);
            Assert.Equal("Drive Q:\\ was added to the pass-through drives; Device Access Manager no longer controls it.", Assert.Single(factory.RecordingAudit.Changes));

            // Repeating false adds no save, and only the switch back with true counts, so Saves
            // goes from 1 to 2 and Changes from 1 to 2 rather than 3.
            viewModel.ChangeDriveStatus(drive, false);
            viewModel.ChangeDriveStatus(drive, true);
            Assert.False(drive.IsPassthrough);
            Assert.Equal(2, factory.FakeStorage.Saves);
            Assert.Equal(2, factory.RecordingAudit.Changes.Count);
        }
    }

    public class SystemPageViewModelTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so every test starts with a
        /// fresh factory and empty recordings.
        /// </summary>
        private readonly FakeFactory factory = new FakeFactory();

        private SystemPageViewModel LoadedWithDefaultPolicy()
        {
            this.factory.FakeStorage.Policy = DeviceAccessPolicy.SystemDefaultPolicy;
            var viewModel = new SystemPageViewModel(this.factory);
            viewModel.Load();
            return viewModel;
        }

        [Fact]
        public void LoadOpensTheSimpleViewForASimplePolicy()
        {
            SystemPageViewModel viewModel = this.LoadedWithDefaultPolicy();

            Assert.True(viewModel.IsSimpleView);
            Assert.True(this.factory.RecordingUsage.SystemPageSimpleViewShown);
            Assert.False(this.factory.RecordingUsage.SystemPageAdvancedViewShown);
            Assert.Same(Group.AdminGroup, viewModel.CurrentEntity);
            // The default policy shows five device classes with the duration column, and the
            // runtime starts off, so the button offers to switch it on.
            Assert.Equal(5, viewModel.DeviceClasses.Count);
            Assert.True(viewModel.IsDurationColumnVisible);
            Assert.Equal("Switch Device Access Manager on", viewModel.SwitchOnOffText);
        }

        [Fact]
        public void LoadOpensTheAdvancedViewForAPolicyWithUserEntries()
        {
            DeviceAccessPolicy stored = DeviceAccessPolicy.SystemDefaultPolicy;
            // One user-specific Deny entry on the first device class is enough for Load to choose
            // the advanced view instead of the simple one.
            stored.JitaDeviceClasses[0].AccessControlList.Add(new JitaAccessEntry { Entity = new User { Sid = "S-1-5-21-7-7-7-1001" }, AccessLevel = DeviceAccessLevel.Deny });
            this.factory.FakeStorage.Policy = stored;
            var viewModel = new SystemPageViewModel(this.factory);

            viewModel.Load();

            Assert.False(viewModel.IsSimpleView);
            Assert.True(this.factory.RecordingUsage.SystemPageAdvancedViewShown);
            Assert.False(this.factory.RecordingUsage.SystemPageSimpleViewShown);
        }

        [Fact]
        public void CurrentEntityAndViewSwitchTheShownPolicy()
        {
            SystemPageViewModel viewModel = this.LoadedWithDefaultPolicy();

            // Setting CurrentEntity replaces CurrentPolicy, whose first entry then belongs to the
            // well-known Users SID.
            viewModel.CurrentEntity = Group.NonAdminGroup;
            Assert.Equal(WellKnownSids.Users, viewModel.CurrentPolicy.JitaDeviceClasses[0].AccessControlList[0].Entity.Sid);

            // Going to the advanced view resets CurrentEntity to the admin group and flips the
            // button text.
            viewModel.SwitchView.Execute(null);
            Assert.False(viewModel.IsSimpleView);
            Assert.True(this.factory.RecordingUsage.SystemPageAdvancedViewShown);
            Assert.Same(Group.AdminGroup, viewModel.CurrentEntity);
            Assert.Equal("Show simple view", viewModel.SwitchViewText);

            viewModel.SwitchView.Execute(null);
            Assert.True(viewModel.IsSimpleView);
        }

        [Fact]
        public void SwitchOnOffSwitchesTheRuntimeAndAudits()
        {
            SystemPageViewModel viewModel = this.LoadedWithDefaultPolicy();

            // Each Execute toggles the runtime and records one audit switch, so two calls give
            // true and then false.
            viewModel.SwitchOnOff.Execute(null);
            Assert.True(this.factory.FakeRuntime.IsEnabled);
            Assert.Equal("Switch Device Access Manager off", viewModel.SwitchOnOffText);

            viewModel.SwitchOnOff.Execute(null);
            Assert.False(this.factory.FakeRuntime.IsEnabled);
            Assert.Equal(new[] { true, false }, this.factory.RecordingAudit.Switches);
        }
    }
}
