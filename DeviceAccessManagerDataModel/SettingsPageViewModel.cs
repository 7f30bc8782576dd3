namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using System;
    using System.Globalization;
    using IXVEVO.ProtectTools.DeviceAccessManager.Properties;

    /// <summary>
    /// Class that represents the PTDM settings page in a view independent manner
    /// </summary>
    public class SettingsPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Initializes a new instance of the SettingsPageViewModel class.
        /// </summary>
        /// <param name="factoryToUse">The factory to use to construct other classes derived from BaseViewModel</param>
        public SettingsPageViewModel(IFactory factoryToUse)
            : base(factoryToUse)
        {
        }

        /// <summary>
        /// Changes the status of the drive
        /// </summary>
        /// <param name="drive">The driver to change</param>
        /// <param name="isManaged">Indicates whether or not the drive should be Managed or unmanaged</param>
        public void ChangeDriveStatus(Drive drive, bool? isManaged)
        {
            // Acts only when the requested state differs from the current one: passthrough means
            // unmanaged, so an equal IsPassthrough and isManaged indicates a change.
            if (drive != null && isManaged.HasValue && drive.IsPassthrough == isManaged.Value)
            {
                // The audit text is built before the flag flips, choosing the message by the
                // requested state: a managed drive is removed from the pass-through drives.
                string auditText = string.Format(
                    CultureInfo.CurrentCulture, 
                    isManaged.Value ? Resources.AuditPassThruDriveRemoved : Resources.AuditPassThruDriveAdded, 
                    drive.DisplayName);
                drive.IsPassthrough = !isManaged.Value;
                this.Save();

                // The audit runs after Save, so a failing save throws before anything is audited.
                Audit.AuditPolicyChange(auditText);
            }
        }

        /// <summary>
        /// After the load has completed do post processing to account for new drives that Windows may have loaded since 
        /// the machine policy was written.
        /// </summary>
        /// <param name="machinePolicy">The machine policy that contains available drive</param>
        protected override void PostLoad(MachineConfiguration machinePolicy)
        {
            if (machinePolicy == null)
            {
                throw new ArgumentNullException("machinePolicy");
            }

            // Need to check for new drive letters
            foreach (Drive drive in machinePolicy.Drives)
            {
                // Matching is by drive letter; drives newly present on the machine are added with
                // their machine settings.
                Drive spd = SystemPolicy.Drives.Find(delegate(Drive d) { return d.DriveLetter == drive.DriveLetter; });
                if (spd == null)
                {
                    SystemPolicy.Drives.Add(drive);
                }
                else
                {
                    spd.IsEditable = drive.IsEditable;
                }
            }

            SystemPolicy.Drives.ForEach(delegate(Drive spd)
            {
                // Stored drives not present on the machine are made editable so the user can still
                // remove them.
                if (!machinePolicy.Drives.Exists(delegate(Drive mpd) { return mpd.DriveLetter == spd.DriveLetter; }))
                {
                    // The drive does not currently exist and would be removed on a save so we mark it editable explicitly
                    spd.IsEditable = true;
                }
            });

            // The list is sorted by display name so stored and newly found drives appear in one
            // ordered list.
            SystemPolicy.Drives.Sort(delegate(Drive d1, Drive d2)
            {
                return string.Compare(d1.DisplayName, d2.DisplayName, StringComparison.CurrentCulture);
            });

            Usage.SettingsPageShown = true;
        }
    }
}
