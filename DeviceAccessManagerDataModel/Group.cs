namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a group of users.
    /// </summary>
    [DataContract]
    public class Group : AccessEntity
    {
        /// <summary>
        /// Built-in administrator's group instance.
        /// </summary>
        private static Group adminGroup = CreateGroup(WellKnownSids.Administrators);

        /// <summary>
        /// Built-in users group instance.
        /// </summary>
        private static Group nonAdminGroup = CreateGroup(WellKnownSids.Users);

        /// <summary>
        /// Value indicating whether this group node is expanded or collapsed.
        /// </summary>
        private bool isExpanded;

        /// <summary>
        /// Initializes a new instance of the Group class.
        /// </summary>
        public Group()
        {
            // Members starts empty and is not serialized, so a deserialized group has to be filled
            // again.
            this.Icon = "pack://application:,,,/DeviceAccessManagerDataModel;component/Resources/group.png";
            this.Members = new List<User>();
        }

        /// <summary>
        /// Gets the local Administrators group instance.
        /// </summary>
        public static Group AdminGroup
        {
            get
            {
                return adminGroup;
            }
        }

        /// <summary>
        /// Gets the local Users group instance.
        /// </summary>
        public static Group NonAdminGroup
        {
            get
            {
                return nonAdminGroup;
            }
        }

        /// <summary>
        /// Gets or sets the group of users that are members.
        /// </summary>
        [IgnoreDataMember]
        public List<User> Members { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this group node is expanded or collapsed.
        /// </summary>
        [IgnoreDataMember]
        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }

            set
            {
                this.SetProperty(ref this.isExpanded, value, "IsExpanded");
            }
        }

        /// <summary>
        /// Creates a group instance that is initialized from the group data retrieved, after resolving sid.
        /// </summary>
        /// <param name="sidSddl">Well known group security identifier.</param>
        /// <returns>A new well known group instance.</returns>
        private static Group CreateGroup(string sidSddl)
        {
            // Resolves the SID in the static initializer, on first use of Group; a slow or failing
            // lookup surfaces there.
            Group group = new Group() { Sid = sidSddl };
            group.ResolveAccountSid();
            return group;
        }
    }
}
