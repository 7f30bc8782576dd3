using System;
using System.Runtime.Serialization;
using System.Security.AccessControl;
using System.Security.Principal;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    /// <summary>
    /// Specifies an IXVEVO ProtectTools Security Manager user or group.
    /// </summary>
    [DataContract]
    [KnownType(typeof(User))]
    [KnownType(typeof(Group))]
    public class AccessEntity : BindableBase
    {
        /// <summary>
        /// Initializes a new instance of the AccessEntity class.
        /// </summary>
        public AccessEntity()
        {
            // Entities start visible, so a deserialized user or group shows in lists until
            // something hides it.
            IsVisible = true;
        }

        /// <summary>
        /// Gets or sets the user's or group's Security ID (SID).
        /// </summary>
        [DataMember]
        public string Sid { get; set; }

        /// <summary>
        /// Gets or sets the user's or group's display name.
        /// </summary>
        [IgnoreDataMember]
        public string DisplayName { get; set; }

        private bool isSelected;
        /// <summary>
        /// Gets or sets a value indicating whether the item is selected in the list.
        /// This property is used when the control acts as flyout menu instead of the list view.
        /// </summary>
        [IgnoreDataMember]
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                SetProperty<bool>(ref isSelected, value, "IsSelected");
            }
        }

        /// <summary>
        /// Gets the filename of the default icon representing a user.
        /// </summary>
        [IgnoreDataMember]
        public string Icon { get; protected set; }

        /// <summary>
        /// Gets the user account or group name associated with the SID.
        /// </summary>
        public void ResolveAccountSid()
        {
            try
            {
                SecurityIdentifier sid = new SecurityIdentifier(Sid);
                IdentityReference account = sid.Translate(typeof(NTAccount));
                DisplayName = account.Value;

                // Keeps only the part after the backslash, so "DOMAIN\name" is shown as "name".
                DisplayName = DisplayName.After(@"\");
            }
            catch (Exception e)
            {
                Utilities.Trace("Error resolving SID {0}: {1}", Sid, e.ToString());
                // A SID that cannot be parsed or translated is shown as the raw SID string, so
                // DisplayName is never left null here.
                DisplayName = Sid;
            }
        }
    }
}
