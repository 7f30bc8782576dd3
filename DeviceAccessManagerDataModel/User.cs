namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a local user account.
    /// </summary>
    [DataContract]
    public class User : AccessEntity
    {
        /// <summary>
        /// Initializes a new instance of the User class.
        /// </summary>
        public User()
        {
            this.Icon = "pack://application:,,,/DeviceAccessManagerDataModel;component/Resources/user.png";
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user is a member of the local Administrators group.
        /// </summary>
        [DataMember]
        public bool IsAdmin { get; set; }
    }
}
