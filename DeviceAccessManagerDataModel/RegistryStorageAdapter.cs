/*
 * Converts a DeviceAccessPolicy to and from registry values under the flcdlock Devices key, with
 * some data passing through a COM engine. Load reads the Revision value, then walks the values in
 * the Cache subkey. It splits each value name into a device class GUID and an optional device id,
 * and parses each value as an SDDL-style DACL string; classes in the JITA class list also read a
 * matching value from the JITA subkey. Save clears both subkeys, keeping the special names, and
 * writes the same name format back, then restores required defaults. Both methods ask the engine
 * which device id form to use, and both exchange the pass-through drive list with it.
 */
namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Text;
    using Microsoft.Win32;
    using PTDMInformationStoreLib;

    /// <summary>
    /// This class encapsulates the reading and writing of the device class guids that are to be managed by PTDM  
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class RegistryStorageAdapter : IStorageAdapter
    {
        // The location of the PTDM settings in the registry
        private const string Location = @"SYSTEM\CurrentControlSet\Services\flcdlock\Devices\";

        /// <summary>
        /// Gets the policy revision number stored in the registry
        /// </summary>
        public int StoredPolicyRevision
        { 
            get 
            {
                // -1 stands for "no stored revision", both when the Devices key is missing and
                // when it has no Revision value.
                int policyRevision = -1;
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Location))
                {
                    if (key != null)
                    {
                        // The cast assumes Revision is stored as a DWORD, which is how Save writes
                        // it.
                        policyRevision = (int)key.GetValue("Revision", -1);
                    }
                }

                return policyRevision;
            }
        }

        /// <summary>
        /// Loads the policy that is stored in the registry
        /// </summary>
        /// <returns>The policy that is stored in the registry</returns>
        public DeviceAccessPolicy Load()
        {
            // A fresh policy is filled in below; anything not found in the registry keeps the
            // policy's own defaults, and Revision falls back to 0 here rather than the -1 used by
            // StoredPolicyRevision.
            DeviceAccessPolicy policy = new DeviceAccessPolicy();

            // The engine is created as a COM object from its class id; it supplies the device id
            // form, name and instance id conversion, and the pass-through list.
            DAMEngine engine = (DAMEngine)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("1F6AAE68-2DE5-4C9C-84F7-BAA7DEBD927E")));
            enDEVIDTYPE deviceIdType;
            // The id form recorded by the last Save decides whether device ids read from Cache
            // value names must be turned back into display names.
            engine.GetDevIdTypeUsedForLastSave(out deviceIdType);

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Location))
            using (RegistryKey jitaKey = Registry.LocalMachine.OpenSubKey(Location + @"JITA"))
            using (RegistryKey cacheKey = Registry.LocalMachine.OpenSubKey(Location + @"Cache"))
            {
                if (key != null)
                {
                    policy.Revision = (int)key.GetValue("Revision", 0);
                }

                // Class and device entries are read only when both the Cache and JITA subkeys
                // exist; otherwise the policy has no device classes and only pass-through drives.
                if (cacheKey != null && jitaKey != null)
                {
                    // Each value name is a device specifier: a braced class GUID, optionally
                    // followed by a device id, as written by Save.
                    string[] valueNames = cacheKey.GetValueNames();

                    foreach (string deviceSpecifier in valueNames)
                    {
                        // Special values such as Enabled and Version share the Cache key; they are
                        // skipped by comparing the upper-cased name against the upper-cased
                        // IgnoreOnLoad list.
                        if (!SpecialRegValueNames.IgnoreOnLoad.Contains(deviceSpecifier.ToUpper(CultureInfo.InvariantCulture)))
                        {
                            string acl = cacheKey.GetValue(deviceSpecifier) as string;
                            // The ACL is parsed here only to test whether it is empty; entries
                            // whose value gives no access entries are dropped entirely.
                            List<AccessEntry> deviceClassAcl = AccessControlListFromString(acl);
                                if (deviceClassAcl.Count > 0)
                                {
                                        // Names that do not begin with a parseable braced GUID
                                        // give Guid.Empty and are skipped by the check below.
                                        Guid uniqueId = DeviceClassGuidFromDeviceSpecifier(deviceSpecifier);
                                        // An empty device id marks a class-level entry, and a
                                        // non-empty one marks a device-level entry.
                                        string deviceId = DeviceNameFromDeviceSpecifier(deviceSpecifier);

                                        // Verify that we have a guid.
                                        if (uniqueId != Guid.Empty)
                                        {
                                            // It is a device class guid - Check to see if it is a JITA device class
                                            bool isJitaDevice = DeviceClassGuids.JitaDeviceClassGuids.Contains(uniqueId);

                                            // Variable to hold the jita or non-jita device class
                                            JitaDeviceClass jitaDC = new JitaDeviceClass();
                                            DeviceClass dc = new DeviceClass();

                                            // Get to or create the class level device class
                                            if (isJitaDevice)
                                            {
                                                // Several Cache values can share one class GUID (the
                                                // class entry and each device entry), so the class
                                                // object is looked up first and only created once.
                                                jitaDC = policy.JitaDeviceClasses.Find(delegate(JitaDeviceClass jdc) { return jdc.UniqueId == uniqueId; } );
                                                if (jitaDC == null)
                                                {
                                                    jitaDC = new JitaDeviceClass { UniqueId = uniqueId };
                                                    policy.JitaDeviceClasses.Add(jitaDC);
                                                }
                                            }
                                            else
                                            {
                                                dc = policy.NonJitaDeviceClasses.Find(delegate(DeviceClass devClass) { return devClass.UniqueId == uniqueId; });
                                                if (dc == null)
                                                {
                                                    dc = new DeviceClass { UniqueId = uniqueId };
                                                    policy.NonJitaDeviceClasses.Add(dc);
                                                }
                                            }

                                            // If there is no device id, the ACL is for the Dev Class level 
                                            if (string.IsNullOrEmpty(deviceId))
                                            {
                                                // The order of Cache values is not fixed, so a
                                                // device entry may create its class before the
                                                // class-level entry sets that class's ACL.
                                                if (isJitaDevice)
                                                {
                                                    // A JITA class ACL merges the Cache DACL with the
                                                    // JITA value stored under the same name.
                                                    jitaDC.AccessControlList = JitaAccessControlListFromString(acl, jitaKey.GetValue(deviceSpecifier) as string);
                                                }
                                                else
                                                {
                                                    dc.AccessControlList = AccessControlListFromString(acl);
                                                }
                                            }
                                            else if (!isJitaDevice)
                                            {
                                                // It is a device ACL; for Jita devices we do not retain an ACL at the device level
                                                if (deviceIdType == enDEVIDTYPE.enDEVIDTYPE_DEVICEINSTANCEID)
                                                {
                                                    // When the last save wrote device instance ids, the
                                                    // engine converts the id back to a display name, and
                                                    // the result overwrites deviceId.
                                                    engine.GetDeviceNameFromDeviceInstanceId(deviceId, out deviceId);
                                                }
                                                
                                                // Devices are matched by display name, so if two
                                                // entries map to the same name only the first is
                                                // kept.
                                                if (!dc.Devices.Exists(delegate(Device de) { return de.DisplayName == deviceId; }))
                                                {
                                                    Device device = new Device { DisplayName = deviceId, Parent = dc };
                                                    device.AccessControlList = AccessControlListFromString(acl);
                                                    dc.Devices.Add(device);
                                                }
                                            }
                                        }
                                }
                        }
                    }
                }
            }

            // doing the Passthru
            {
                string mandatoryAllowList;
                string mandatoryDenyList;
                string sPassthruList;
                // The pass-through list is a string of drive letters, one character per drive.
                engine.GetPassthruInformation(out mandatoryAllowList, out mandatoryDenyList, out sPassthruList);

                Utilities.Trace("DRIVE: Passthru drive list is {0}", sPassthruList);
                // For example a list "EF" adds two drives, "E:\" and "F:\", both marked
                // pass-through and not editable.
                foreach (char drive in sPassthruList.ToCharArray())
                {
                    Drive passthroughDrive = new Drive();
                    passthroughDrive.IsPassthrough = true;
                    passthroughDrive.IsEditable = false;
                    passthroughDrive.DriveLetter = drive + @":\";
                    passthroughDrive.DisplayName = passthroughDrive.DriveLetter;
                    policy.Drives.Add(passthroughDrive);
                    Utilities.Trace("DRIVE: Adding passthrough drive to policy for drive letter {0}", passthroughDrive.DriveLetter);
                }

                return policy;
            }
        }

        /// <summary>
        /// Saves the specified policy to the registry
        /// </summary>
        /// <param name="policy">The policy to save in the registry</param>
        public void Save(DeviceAccessPolicy policy)
        {
            // The same COM engine class as in Load handles id conversion and the pass-through
            // list.
            DAMEngine engine = (DAMEngine)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("1F6AAE68-2DE5-4C9C-84F7-BAA7DEBD927E")));
            if (policy == null)
            {
                throw new ArgumentNullException("policy");
            }

            enDEVIDTYPE deviceIdType;
            // The id form is chosen before writing, used for every device value name, and recorded
            // at the end so the next Load converts names back correctly.
            engine.GetDevIdTypeToUseForSave(out deviceIdType);

            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Location))
            {
                // Revision is written as a DWORD so that the int casts in StoredPolicyRevision and
                // Load succeed.
                key.SetValue("Revision", policy.Revision, RegistryValueKind.DWord);

                using (RegistryKey jitaKey = Registry.LocalMachine.CreateSubKey(Location + @"JITA"))
                {
                    // Clear out any old values
                    foreach (string oldValueName in jitaKey.GetValueNames())
                    {
                        // Every JITA value is removed, so JITA entries that are no longer in the
                        // policy do not survive the save.
                        jitaKey.DeleteValue(oldValueName);
                    }

                    using (RegistryKey cacheKey = Registry.LocalMachine.CreateSubKey(Location + @"Cache"))
                    {
                        // Clear out any old values
                        foreach (string oldValueName in cacheKey.GetValueNames())
                        {
                           // Names are upper-cased before the lookup because RetainOnSave holds
                           // upper-case names; retained values keep their current contents.
                           if (!SpecialRegValueNames.RetainOnSave.Contains(oldValueName.ToUpper(CultureInfo.InvariantCulture)))
                           {
                               cacheKey.DeleteValue(oldValueName);
                           }
                        }

                        if (cacheKey != null && jitaKey != null)
                        {
                            // A JITA class writes two values under the same braced, upper-case
                            // GUID name: a DACL in Cache and the per-user JITA settings in JITA;
                            // Load needs both to rebuild the class.
                            foreach (JitaDeviceClass jitaDevClass in policy.JitaDeviceClasses)
                            {
                                if (jitaDevClass.AccessControlList.Count > 0)
                                {
                                    // GUIDs are written in the braced "B" form because Load finds
                                    // the GUID by reading up to the first "}".
                                    cacheKey.SetValue(jitaDevClass.UniqueId.ToString("B", CultureInfo.InvariantCulture).ToUpper(CultureInfo.InvariantCulture), AccessControlListToString(jitaDevClass.AccessControlList));
                                }

                                if (jitaDevClass.AccessControlList.Count > 0)
                                {
                                    jitaKey.SetValue(jitaDevClass.UniqueId.ToString("B", CultureInfo.InvariantCulture).ToUpper(CultureInfo.InvariantCulture), JitaAccessControlListToString(jitaDevClass.AccessControlList));
                                }
                            }

                            foreach (DeviceClass devClass in policy.NonJitaDeviceClasses)
                            {
                                if (devClass.AccessControlList.Count > 0)
                                {
                                    // Classes with an empty ACL write no class-level value, and
                                    // Load then creates the class only from its device entries.
                                    cacheKey.SetValue(devClass.UniqueId.ToString("B", CultureInfo.InvariantCulture).ToUpper(CultureInfo.InvariantCulture), AccessControlListToString(devClass.AccessControlList));
                                }

                                foreach (Device device in devClass.Devices)
                                {
                                    if (device.AccessControlList.Count > 0)
                                    {
                                        string deviceId = device.DisplayName;
                                        // With the instance id form, the device's display name is
                                        // swapped for the engine's instance id before it is used
                                        // in the value name.
                                        if (deviceIdType == enDEVIDTYPE.enDEVIDTYPE_DEVICEINSTANCEID)
                                        {
                                            engine.GetDeviceInstanceIdFromDeviceName(deviceId, out deviceId);
                                        }

                                        // A device value name is the class name followed directly
                                        // by the device id, e.g. "{GUID}" plus "DEV1" gives
                                        // "{GUID}DEV1", which Load splits at "}".
                                        cacheKey.SetValue(
                                            devClass.UniqueId.ToString("B", CultureInfo.InvariantCulture).ToUpper(CultureInfo.InvariantCulture) + deviceId,
                                            AccessControlListToString(device.AccessControlList));
                                    }
                                }
                            }

                            // Required values are added only when missing, so a retained Enabled,
                            // Version or root value keeps whatever it already held.
                            foreach (RegValInfo info in SpecialRegValueNames.MustExistAfterSave)
                            {
                                if (cacheKey.GetValue(info.ValueName) == null)
                                {
                                    cacheKey.SetValue(info.ValueName, info.DefaultValue, info.ValueKind);
                                }
                            }
                        }
                    }
                }
            }
            
            {
                // The list is rebuilt from the policy, so drives no longer marked pass-through
                // disappear from the engine's list.
                string sPassthruList = string.Empty;
                foreach (Drive drive in policy.Drives)
                {
                    if (drive.IsPassthrough)
                    {
                        // Only the first character of DriveLetter is kept, so "E:\" adds 'E',
                        // matching how Load turns each character back into "E:\".
                        sPassthruList += drive.DriveLetter[0];
                    }
                }

                // The pass-through list is sent to the engine after all registry writes have
                // finished.
                engine.SetPassthruList(sPassthruList);

                engine.SetDevIdTypeUsedForLastSave(deviceIdType);
            }
        }

        /// <summary>
        /// Given an access control list, returns its dacl string
        /// </summary>
        /// <param name="acl">the access control list</param>
        /// <returns>the dacl string</returns>
        private static string AccessControlListToString(List<AccessEntry> acl)
        {
            StringBuilder dacl = new StringBuilder();
            // An empty list gives an empty string without the "D:" prefix.
            if (acl.Count > 0)
            {
                dacl.Append("D:");
                // Entries are appended in list order; for one Allow entry with SID S the result is
                // "D:(A;;0x001f01ff;;;S)".
                acl.ForEach(delegate(AccessEntry ace) { dacl.Append(AceToString(ace)); });
            }

            return dacl.ToString();
        }

        private static string JitaAccessControlListToString(List<AccessEntry> acl)
        {
            StringBuilder dacl = new StringBuilder();
            // The JITA form has no "D:" prefix; it is just the entries joined, e.g.
            // "(S,E=t,D=30,X=f)".
            acl.ForEach(delegate(AccessEntry ace) { dacl.Append(JitaAceToString(ace as JitaAccessEntry)); });

            return dacl.ToString();
        }

        /// <summary>
        /// Given a dacl string, returns an <see cref="AccessControlList"/>
        /// </summary>
        /// <param name="aclSddl">the dacl string</param>
        /// <returns>an <see cref="AccessControlList"/></returns>
        private static List<AccessEntry> AccessControlListFromString(string aclSddl)
        {
            List<AccessEntry> aceList = new List<AccessEntry>();
            if (!string.IsNullOrEmpty(aclSddl))
            {
                // Splitting "D:(A;;m;;;S1)(D;;m;;;S2)" on ')' gives "D:(A;;m;;;S1", "(D;;m;;;S2"
                // and a trailing empty string, which is skipped.
                string[] daclTokens = aclSddl.Split(new char[] { ')' });

                foreach (string daclToken in daclTokens)
                {
                    if (!string.IsNullOrEmpty(daclToken))
                    {
                        // Text before '(' is dropped, which also removes the "D:" prefix on the
                        // first token; tokens with no '(' are ignored.
                        int parenAt = daclToken.IndexOf('(');
                        if (parenAt >= 0)
                        {
                            aceList.Add(AceFromString(daclToken.Substring(parenAt + 1)));
                        }
                    }
                }
            }

            return aceList;
        }

        /// <summary>
        /// Given a device specifier string, returns the device class guid portion of the specifier  
        /// </summary>
        /// <param name="deviceSpecifier">A device specifier string</param>
        /// <returns>the device class guid</returns>
        private static Guid DeviceClassGuidFromDeviceSpecifier(string deviceSpecifier)
        {
            Guid guidDevClass = Guid.Empty;
            try
            {
                // Given "{G}DEV", Before("}") yields "{G", the brace is added back, and Guid.Parse
                // reads it; an unparseable prefix throws and leaves Guid.Empty.
                guidDevClass = Guid.Parse(deviceSpecifier.Before("}") + '}');
            }
            catch (Exception)
            {
                // A specifier that does not start with a braced GUID gives Guid.Empty.
            }

            return guidDevClass;
        }

        /// <summary>
        /// Given a device specifier string, returns the device instance id portion of the specifier  
        /// </summary>
        /// <param name="deviceSpecifier">A device specifier string</param>
        /// <returns>the device instance id</returns>
        private static string DeviceNameFromDeviceSpecifier(string deviceSpecifier)
        {
            string deviceName;
            try
            {
                deviceName = deviceSpecifier.After("}");
                // When After("}") returns the specifier unchanged, the name is treated as
                // class-level with no device part.
                if (deviceName == deviceSpecifier)
                {
                    deviceName = string.Empty;
                }
            }
            catch (Exception)
            {
                deviceName = string.Empty;
            }

            return deviceName;
        }

        private static List<AccessEntry> JitaAccessControlListFromString(string aclSddl, string jita)
        {
            List<JitaAccessEntry> jitaAceList = new List<JitaAccessEntry>();

            // The JITA value is parsed first into per-SID entries so that each DACL entry below
            // can look up its SID's JITA settings.
            if (!string.IsNullOrEmpty(jita))
            {
                string[] daclTokens = jita.Split(new char[] { ')' });

                foreach (string daclToken in daclTokens)
                {
                    if (!string.IsNullOrEmpty(daclToken))
                    {
                        int parenAt = daclToken.IndexOf('(');
                        if (parenAt >= 0)
                        {
                            // Each JITA token such as "S,E=t,D=30,X=f" becomes one
                            // JitaAccessEntry.
                            jitaAceList.Add(JitaAceFromString(daclToken.Substring(parenAt + 1)));
                        }
                    }
                }
            }

            List<AccessEntry> aceList = new List<AccessEntry>();
            if (!string.IsNullOrEmpty(aclSddl))
            {
                string[] daclTokens = aclSddl.Split(new char[] { ')' });

                foreach (string daclToken in daclTokens)
                {
                    if (!string.IsNullOrEmpty(daclToken))
                    {
                        int parenAt = daclToken.IndexOf('(');
                        if (parenAt >= 0)
                        {
                            // Parsing in JITA mode makes an allow entry AllowFull rather than
                            // Allow.
                            AccessEntry ace = AceFromString(daclToken.Substring(parenAt + 1), true);
                            JitaAccessEntry jitaAce = jitaAceList.Find(delegate(JitaAccessEntry ja) { return ja.Entity.Sid == ace.Entity.Sid; });

                            // A JITA entry is kept only when it grants AllowJita; otherwise a new
                            // entry copies the level and entity from the DACL entry.
                            if (jitaAce == null || jitaAce.AccessLevel != DeviceAccessLevel.AllowJita)
                            {
                                jitaAce = new JitaAccessEntry { AccessLevel = ace.AccessLevel, Entity = ace.Entity };
                            }

                            AccessEntry existingAce = aceList.Find(delegate(AccessEntry entry) { return entry.Entity.Sid == jitaAce.Entity.Sid; } );
                            
                            // A second DACL entry for the same SID marks read-only, undoing
                            // AceToString's pair: "(A;;0x001200a9;;;S)(D;;0x000d0156;;;S)" first
                            // adds S as AllowFull, then the deny finds S and sets AllowReadOnly,
                            // giving one entry.
                            if (existingAce != null)
                            {
                                existingAce.AccessLevel = DeviceAccessLevel.AllowReadOnly;
                            }
                            else
                            {
                                aceList.Add(jitaAce);
                            }
                        }
                    }
                }
            }

            return aceList;
        }

        /// <summary>
        /// Given an Ace object returns the string that represents the dacl form
        /// </summary>
        /// <param name="ace">an ace object</param>
        /// <returns>the string dacl representation of an ace object</returns>
        private static string AceToString(AccessEntry ace)
        {
            string aceString = string.Empty;
            // Read-only is written as an allow entry and a deny entry for the same SID, each with
            // its own mask.
            if (ace.AccessLevel == DeviceAccessLevel.AllowReadOnly)
            {
                aceString = string.Format(
                CultureInfo.InvariantCulture,
                "(A;;0x001200a9;;;{0})(D;;0x000d0156;;;{0})",
                ace.Entity.Sid);
            }
            else
            {
                // AllowJita is stored as a deny in the DACL, so access is granted only through the
                // JITA value; every other level that is not Deny becomes "A".
                aceString = string.Format(
                CultureInfo.InvariantCulture,
                "({0};;0x001f01ff;;;{1})",
                (ace.AccessLevel == DeviceAccessLevel.Deny || ace.AccessLevel == DeviceAccessLevel.AllowJita) ? "D" : "A",
                ace.Entity.Sid);
            }
            
            return aceString;
        }

        private static string JitaAceToString(JitaAccessEntry ace)
        {
            // When the level is not AllowJita, E is "f" and D is 0, so any stored duration is not
            // written.
            return string.Format(
                    CultureInfo.InvariantCulture,
                    "({0},E={1},D={2},X=f)",
                    ace.Entity.Sid,
                    ace.AccessLevel == DeviceAccessLevel.AllowJita ? "t" : "f",
                    ace.AccessLevel == DeviceAccessLevel.AllowJita ? ace.JitaDuration : 0);
        }


        /// <summary>
        /// Given a dacl string returns the holding Ace object
        /// </summary>
        /// <param name="aceSddl">a string that represents an ace in dacl form</param>
        /// <returns>an Ace object</returns>
        private static AccessEntry AceFromString(string aceSddl, bool isJitaAce = false)
        {
            AccessEntry ace = new AccessEntry();
            if (!string.IsNullOrEmpty(aceSddl))
            {
                // An entry such as "A;;0x001f01ff;;;S" splits into six fields: type first, mask
                // third, SID sixth.
                string[] aceTokens = aceSddl.Split(';');
                
                // With fewer than six fields the entry is returned with its level unset and no
                // Entity.
                if (aceTokens.Length >= 6)
                {
                    if (isJitaAce)
                    {
                        // In JITA mode an allow entry whose mask token equals "0x000d0156" is read
                        // as AllowReadOnly, and any other allow is AllowFull.
                        ace.AccessLevel = (aceTokens[0] == "A") ? DeviceAccessLevel.AllowFull : DeviceAccessLevel.Deny;
                        if (ace.AccessLevel == DeviceAccessLevel.AllowFull
                            && aceTokens[2] == "0x000d0156")
                        {
                            ace.AccessLevel = DeviceAccessLevel.AllowReadOnly;
                        }
                    }
                    else
                    {
                        // Outside JITA mode any type other than "A" is read as Deny.
                        ace.AccessLevel = (aceTokens[0] == "A") ? DeviceAccessLevel.Allow : DeviceAccessLevel.Deny;
                    }

                    // The Administrators and Users SIDs become Group entities, and every other SID
                    // becomes a User.
                    string sid = aceTokens[5];
                    if (sid == WellKnownSids.Administrators || sid == WellKnownSids.Users)
                    {
                        ace.Entity = new Group { Sid = sid };
                    }
                    else
                    {
                        ace.Entity = new User { Sid = sid };
                    }
                }
            }

            return ace;
        }

        /// <summary>
        /// Given a dacl string returns the holding Ace object
        /// </summary>
        /// <param name="aceSddl">a string that represents an ace in dacl form</param>
        /// <returns>an Ace object</returns>
        private static JitaAccessEntry JitaAceFromString(string aceSddl)
        {
            JitaAccessEntry ace = new JitaAccessEntry();
            if (!string.IsNullOrEmpty(aceSddl))
            {
                // The text passed in has no parentheses, for example "S,E=t,D=30,X=f".
                string[] aceTokens = aceSddl.Split(',');
                
                // At least four comma fields are needed; otherwise the entry is returned with its
                // defaults and no Entity.
                if (aceTokens.Length > 3)
                {
                    // Only the exact field "E=t" means AllowJita; anything else is Deny.
                    ace.AccessLevel = (aceTokens[1] == "E=t") ? DeviceAccessLevel.AllowJita : DeviceAccessLevel.Deny;

                    string sid = aceTokens[0];
                    if (sid == WellKnownSids.Administrators || sid == WellKnownSids.Users)
                    {
                        ace.Entity = new Group { Sid = sid };
                    }
                    else
                    {
                        ace.Entity = new User { Sid = sid };
                    }

                    // The "D=" prefix is cut off, so "D=30" gives 30; a non-numeric value makes
                    // int.Parse throw a FormatException, which is not caught here.
                    ace.JitaDuration = int.Parse(aceTokens[2].Substring(2), CultureInfo.InvariantCulture);
                }
            }

            return ace;
        }
    }
}
