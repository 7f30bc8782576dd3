using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    /// <summary>
    /// Defines a base class for Protect Tools Security Manager resources 
    /// (for example, files, RSA keys, network connections).
    /// </summary>
    [DataContract]
    public class AccessResource : BindableBase
    {
        /// <summary>
        /// Gets or sets a list containing all entities with explicit access to 
        /// the resource, and their access levels.
        /// </summary>
        [DataMember]
        public List<AccessEntry> AccessControlList
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the access levels available for this resource.
        /// </summary>
        [IgnoreDataMember]
        public List<AccessLevelItem> AvailableAccessLevels
        {
            get;
            private set;
        }

        private bool canBeEdited;
        /// <summary>
        /// Gets or sets a value indicating whether this resource can be edited in the UI
        /// </summary>
        [IgnoreDataMember]
        public bool CanBeEdited 
        {
            get
            {
                return canBeEdited;
            }
            set
            {
                SetProperty<bool>(ref canBeEdited, value, "CanBeEdited");
            }
        }

        /// <summary>
        /// Initializes a new instance of the AccessResource class.
        /// </summary>
        public AccessResource()
        {
            // A plain resource only offers Allow and Deny; the other levels are added elsewhere.
            AvailableAccessLevels = new List<AccessLevelItem>();
            AvailableAccessLevels.Add(AccessLevelItem.Allow);
            AvailableAccessLevels.Add(AccessLevelItem.Deny);

            AccessControlList = new List<AccessEntry>();
            // Sets the field directly so that constructing the resource raises no change
            // notification.
            canBeEdited = true;
        }

        /// <summary>
        /// Restores the access levels and the edit flag that the constructor sets, since
        /// data-contract deserialization skips the constructor.
        /// </summary>
        /// <param name="context">The streaming context.</param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            AvailableAccessLevels = new List<AccessLevelItem>();
            AvailableAccessLevels.Add(AccessLevelItem.Allow);
            AvailableAccessLevels.Add(AccessLevelItem.Deny);
            canBeEdited = true;
        }

        /// <summary>
        /// Adds an explicit access entry for the specified group, or sets a new access level if an entry already exists for that group.
        /// </summary>
        /// <param name="group">The group to grant access to.</param>
        /// <param name="accessLevel">The access level for the group.</param>
        public void SetGroupAccess(Group group, DeviceAccessLevel accessLevel)
        {
            if(group == null)
            {
                throw new ArgumentNullException("group");
            }

            AccessEntry ace = AccessControlList.Find(delegate(AccessEntry entry)
            {
                return entry.Entity.Sid == group.Sid;
            });

            if(ace == null)
            {
                // add the Admin group as an Allow entry when the user is giving the all user group an explicit deny access level
                // the Admin group needs to be of similar level with the all users group because having the 'deny' access level 
                // with the all users group could lock out the administrator from accessing the dock or system.  
                if (group.Sid == WellKnownSids.Users && accessLevel == DeviceAccessLevel.Deny)
                {
                    AccessEntry adminEntry = AccessControlList.Find(delegate(AccessEntry entry)
                    {
                        return entry.Entity.Sid == WellKnownSids.Administrators;
                    });
                 
                    // An existing admin entry is left as it is, even a Deny.
                    if(adminEntry == null)
                    {
                        AccessControlList.Add(new AccessEntry() { AccessLevel = DeviceAccessLevel.Allow, Entity = Group.AdminGroup });
                    }
                }

                AccessControlList.Add(new AccessEntry() { AccessLevel = accessLevel, Entity = group });
                // Sorting after each add keeps users first and Administrators at the top of the
                // group entries.
                AccessControlList.Sort(new AccessEntryComparer());
            }
            else
            {
                // An existing entry only has its level changed; the admin entry is not added in
                // this case.
                ace.AccessLevel = accessLevel;
            }

            // remove admins from all users group and vice versa
            if (group.Sid == WellKnownSids.Administrators)
            {
                // Changing the Administrators group drops explicit entries for admin users, and
                // changing any other group drops them for standard users, so those users go back
                // to inheriting from their group. If IsAdmin has not been set from MarkAdminUsers,
                // users are sorted into the wrong side.
                AccessControlList.RemoveAll(delegate(AccessEntry entry)
                {
                    return (entry.Entity is User) && (entry.Entity as User).IsAdmin;
                });
            }
            else
            {
                AccessControlList.RemoveAll(delegate(AccessEntry entry)
                {
                    return (entry.Entity is User) && !(entry.Entity as User).IsAdmin;
                });
            }
        }

        /// <summary>
        /// Removes an explicit access entry for the specified group.
        /// </summary>
        /// <param name="group">The group whose access is being removed.</param>
        public void RemoveGroupAccess(Group group)
        {
            if(group == null)
            {
                throw new ArgumentNullException("group");
            }

            // Removes every entry with this SID; a group with no entry is not an error.
            AccessControlList.RemoveAll(delegate(AccessEntry entry)
            {
                return entry.Entity.Sid == group.Sid;
            });

            // remove admins from all users group and vice versa
            if (group.Sid == WellKnownSids.Administrators)
            {
                AccessControlList.RemoveAll(delegate(AccessEntry entry)
                {
                    return (entry.Entity is User) && (entry.Entity as User).IsAdmin;
                });
            }
            else
            {
                AccessControlList.RemoveAll(delegate(AccessEntry entry)
                {
                    return (entry.Entity is User) && !(entry.Entity as User).IsAdmin;
                });
            }
        }

        /// <summary>
        /// Match users in the ace list
        /// </summary>
        /// <param name="userList">All users</param>
        public virtual void MarkAdminUsers(List<User> userList)
        {
            if (userList == null)
            {
                throw new ArgumentNullException("userList");
            }

            // Copies IsAdmin from the full user list onto users in the policy; users not found
            // there keep their current flag.
            AccessControlList.ForEach(delegate(AccessEntry ace)
            {
                User userInPolicy = ace.Entity as User;
                if (userInPolicy != null)
                {
                    User userFromAllUsers = userList.Find(u => u.Sid == userInPolicy.Sid);
                    if (userFromAllUsers != null)
                    {
                        userInPolicy.IsAdmin = userFromAllUsers.IsAdmin;
                    }
                }
            });
        }

        /// <summary>
        /// Finds the access level for the specified user.
        /// </summary>
        /// <param name="entity">The user or group to look up.</param>
        /// <returns>The user's access level.</returns>
        protected AccessEntry GetAccess(AccessEntity entity)
        {
            if(entity == null)
            {
                throw new ArgumentNullException("entity");
            }
            
            // Stays null for a group with no entry, or for a user whose inherited group has no
            // entry.
            AccessEntry accessEntry = null;

            // find the entry for the user or group
            AccessEntry entry = AccessControlList.Find(delegate(AccessEntry ae)
            {
                return ae.Entity.Sid == entity.Sid;
            });

            // find the entry for the admin group
            AccessEntry adminEntry = AccessControlList.Find(delegate(AccessEntry ae)
            {
                return ae.Entity.Sid == WellKnownSids.Administrators;
            });

            // find the entry for the all user group
            AccessEntry userEntry = AccessControlList.Find(delegate(AccessEntry ae)
            {
                return ae.Entity.Sid == WellKnownSids.Users;
            });

            // the user was not found in the ACL
            if (entry == null)
            {
                // if the user was found, retrieve the user access from the admin or user group
                if (entity is User)
                {
                    // if the user is an administrator
                    if ((entity as User).IsAdmin)
                    {
                        // A user with no entry of their own inherits from Administrators or Users,
                        // marked IsInherited.
                        accessEntry = CopyAccess(adminEntry, true);
                    }
                    // else the user is a standard user
                    else
                    {
                        accessEntry = CopyAccess(userEntry, true);
                    } 
                }
            }             
            else
            {
                // return a copy of the entry
                accessEntry = CopyAccess(entry, false);
            }

            return accessEntry;
        }

        /// <summary>
        /// Copys an access entry to a new container.  This is required so that
        /// the user's access level can be based on the one specified in an
        /// administrator's or all users group.
        /// </summary>
        /// <param name="entryToCopy">an access entry to copy.</param>
        /// <param name="isInherited">A value to indicate if this is a user's inherited access level that is copied from a group.</param>
        /// <returns></returns>
        private static AccessEntry CopyAccess(AccessEntry entryToCopy, bool isInherited)
        {
            AccessEntry copiedEntry = null;

            // Returns null for a null entry.
            if (entryToCopy != null)
            {
                // check to see if this is the JITA access entry
                JitaAccessEntry jitaEntry = entryToCopy as JitaAccessEntry;
                if (jitaEntry != null)
                {
                    // The JITA type is checked first so the copy keeps its JITA data instead of
                    // being reduced to a plain entry.
                    copiedEntry = new JitaAccessEntry(jitaEntry);
                    copiedEntry.IsInherited = isInherited;
                }
                else
                {
                    copiedEntry = new AccessEntry(entryToCopy);
                    copiedEntry.IsInherited = isInherited;
                }
            }

            return copiedEntry;
        }
    }
}
