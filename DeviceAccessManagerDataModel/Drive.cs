namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a physical media drive letter.
    /// </summary>
    [DataContract]
    public class Drive
    {
        /// <summary>
        /// Initializes a new instance of the Drive class.
        /// </summary>
        public Drive()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Drive class.
        /// </summary>
        /// <param name="drive">The physical drive to model from.</param>
        public Drive(DriveInfo drive)
        {
            if (drive == null)
            {
                throw new ArgumentNullException("drive");
            }

            // The volume label is read only when the drive is ready, since an unready drive has no
            // accessible label; e.g. "Data (F:\)" versus "F:\".
            if (drive.IsReady && !string.IsNullOrEmpty(drive.VolumeLabel))
            {
                this.DisplayName = string.Format(CultureInfo.CurrentCulture, "{0} ({1})", drive.VolumeLabel, drive.Name);
            }
            else
            {
                this.DisplayName = drive.Name;
            }

            // Always the root name such as "F:\", independent of the label.
            this.DriveLetter = drive.Name;
        }

        /// <summary>
        /// Gets or sets the drive letter portion (ie. "F:\") of the drive model.
        /// </summary>
        [DataMember]
        public string DriveLetter { get; set; }

        /// <summary>
        /// Gets or sets the display name for the drive. This name will be the drive name prepended by the volume
        /// label (if any, formatted as "<VolumeLabel> (<DriveName>)"), for example: New Volume (F:\)
        /// </summary>
        [DataMember]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this drive will be discluded from control by the settings.
        /// </summary>
        [DataMember]
        public bool IsPassthrough { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this drive can be edited.
        /// </summary>
        [DataMember]
        public bool IsEditable { get; set; }

        /// <summary>
        /// Gets the relative path to the device class icon.
        /// </summary>
        [IgnoreDataMember]
        public string Icon
        {
            get
            {
                return "pack://application:,,,/DeviceAccessManagerDataModel;component/Resources/device.png";
            }
        }

        /// <summary>
        /// Gets the message to display in the edit prompt.
        /// </summary>
        [IgnoreDataMember]
        public string EditPrompt
        {
            // Prompt text follows IsEditable; Icon is fixed and not serialized.
            get
            {
                if (this.IsEditable)
                {
                    return Properties.Resources.PromptControlDriveUsingDam;
                }
                else
                {
                    return Properties.Resources.PromptDriveCannotBeControlled;
                }
            }
        }
    }
}
