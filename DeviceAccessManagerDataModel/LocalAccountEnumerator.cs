/*
 * Lists the local machine's user accounts through the WinNT directory provider. In the same pass,
 * it collects the SIDs of users in the local Administrators group. ListLocalAccounts walks each
 * child of the computer entry, turns qualifying user entries into User objects, and expands the
 * members of the group whose SID matches the Administrators well-known SID. AdminSids is filled
 * only as a side effect of ListLocalAccounts, so read it after that call.
 */
namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.DirectoryServices;
    using System.Security.Principal;

    public class LocalAccountEnumerator
    {
        public LocalAccountEnumerator()
        {
            // The same list instance is cleared and refilled by each listing, so a caller holding
            // a reference to it sees the contents change.
            AdminSids = new List<string>();
        }

        public List<string> AdminSids { get; private set; }

        public List<User> ListLocalAccounts()
        {
            List<User> users = new List<User>();
            AdminSids.Clear();

            using (DirectoryEntry machineRoot = new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer"))
            {
                foreach (DirectoryEntry child in machineRoot.Children)
                {
                    // Only get users and groups
                    if (child.SchemaClassName == "User")
                    {
                        // Users with the 0x02 bit set in UserFlags are left out of the result; for
                        // example, flags 0x0203 has that bit set and is skipped, while 0x0201 does
                        // not and is listed.
                        int flags = (int)child.Properties["UserFlags"].Value;
                        if ((flags & 0x02) == 0x00)
                        {
                            users.Add(new User()
                            {
                                Sid = GetSidSddl(child),
                                DisplayName = GetName(child),
                            });
                        }
                    }
                    else if (child.SchemaClassName == "Group")
                    {
                        // Matching by the well-known SID finds the local Administrators group
                        // even when its name is localized.
                        if (GetSidSddl(child) == WellKnownSids.Administrators)
                        {
                            // get the members of the group
                            foreach (object member in (IEnumerable)child.Invoke("Members", new object[0]))
                            {
                                using (DirectoryEntry memberDe = new DirectoryEntry(member))
                                {
                                    if (memberDe.SchemaClassName == "User")
                                    {
                                        // AdminSids is cleared at the start of each call, so it
                                        // holds the administrators of the latest listing only.
                                        AdminSids.Add(GetSidSddl(memberDe));
                                    }
                                }
                            }

                        }
                    }

                    // Each child entry is disposed after inspection, while group member entries
                    // are disposed by their own using block.
                    child.Dispose();
                }
            }

            return users;
        }

        private static string GetSidSddl(DirectoryEntry entry)
        {
            // objectSid holds the binary SID, read from offset 0; ToString gives the S-1-… string
            // form that is compared with WellKnownSids.Administrators.
            SecurityIdentifier sid = new SecurityIdentifier((byte[])entry.Properties["objectSid"].Value, 0);
            return sid.ToString();
        }

        private static string GetName(DirectoryEntry entry)
        {
            // Falls back to the account's directory name when FullName is missing or empty.
            string name = entry.Properties["FullName"].Value as string;
            if (string.IsNullOrEmpty(name))
            {
                name = entry.Name;
            }

            return name;
        }
    }
}
