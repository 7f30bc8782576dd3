namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Runtime.Serialization;
    using PTDMInformationStoreLib;

    /// <summary>
    /// The machine's current state: its local users, its devices outside the JITA classes and its drives.
    /// </summary>
    [DataContract]
    public class MachineConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the MachineConfiguration class from the machine.
        /// </summary>
        /// <param name="deviceEnumerator">The engine's enumerator over the system's device classes and devices.</param>
        /// <param name="mandatoryPassThroughDriveList">The letters of the drives the administrator made pass-through.</param>
        public MachineConfiguration(IEnumerator deviceEnumerator, string mandatoryPassThroughDriveList)
        {
            this.Users = new List<User>();
            this.NonJitaDeviceClasses = new List<DeviceClass>();
            this.Drives = new List<Drive>();

            try
            {
                LocalAccountEnumerator accounts = new LocalAccountEnumerator();
                this.Users.AddRange(accounts.ListLocalAccounts());
                this.Users.ForEach(u => u.IsAdmin = accounts.AdminSids.Contains(u.Sid));
            }
            catch (Exception e)
            {
                Utilities.Trace("Error listing local accounts: {0}", e.ToString());
            }

            while (deviceEnumerator.MoveNext())
            {
                ISystemDeviceInfo info = (ISystemDeviceInfo)deviceEnumerator.Current;
                Guid classGuid = new Guid(info.ClassGuid);
                if ((info.Type != enDEVICETYPE.eCLASS && info.Type != enDEVICETYPE.eDEVICE) || DeviceClassGuids.JitaDeviceClassGuids.Contains(classGuid))
                {
                    continue;
                }

                DeviceClass deviceClass = this.NonJitaDeviceClasses.Find(dc => dc.UniqueId == classGuid);
                if (deviceClass == null)
                {
                    deviceClass = new DeviceClass { UniqueId = classGuid };
                    this.NonJitaDeviceClasses.Add(deviceClass);
                }

                if (info.Type == enDEVICETYPE.eCLASS)
                {
                    deviceClass.DisplayName = info.DisplayName;
                }
                else
                {
                    deviceClass.Devices.Add(new Device { DisplayName = info.DisplayName, UniqueId = info.UniqueDeviceID, Parent = deviceClass });
                }
            }

            string passThroughLetters = (mandatoryPassThroughDriveList ?? string.Empty).ToUpper(CultureInfo.InvariantCulture);
            foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
            {
                Drive drive = new Drive(driveInfo);
                drive.IsPassthrough = passThroughLetters.IndexOf(char.ToUpper(drive.DriveLetter[0], CultureInfo.InvariantCulture)) >= 0;
                drive.IsEditable = !drive.IsPassthrough;
                this.Drives.Add(drive);
            }
        }

        /// <summary>
        /// Gets or sets the enabled local user accounts, each marked when it is an administrator.
        /// </summary>
        [DataMember]
        public List<User> Users { get; set; }

        /// <summary>
        /// Gets or sets the device classes outside the JITA classes, with their devices.
        /// </summary>
        [DataMember]
        public List<DeviceClass> NonJitaDeviceClasses { get; set; }

        /// <summary>
        /// Gets or sets the machine's drives.
        /// </summary>
        [DataMember]
        public List<Drive> Drives { get; set; }
    }
}
