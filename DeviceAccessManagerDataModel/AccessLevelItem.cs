using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using IXVEVO.ProtectTools.DeviceAccessManager.Properties;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    /// <summary>
    /// Represents an end user device access level such as 'Allow' or 'Deny'.
    /// </summary>
    public class AccessLevelItem
    {
        /// <summary>
        /// Shared singletons: each access level has exactly one item, so code can compare items by
        /// reference.
        /// </summary>
        private static AccessLevelItem allowFull = new AccessLevelItem() { AccessLevel = DeviceAccessLevel.AllowFull, DisplayName = Resources.AllowFullAccess };
        private static AccessLevelItem allowReadOnly = new AccessLevelItem() { AccessLevel = DeviceAccessLevel.AllowReadOnly, DisplayName = Resources.AllowReadOnly };
        private static AccessLevelItem allowJita = new AccessLevelItem() { AccessLevel = DeviceAccessLevel.AllowJita, DisplayName = Resources.AllowJITARequired };
        private static AccessLevelItem allow = new AccessLevelItem() { AccessLevel = DeviceAccessLevel.Allow, DisplayName = Resources.Allow };
        private static AccessLevelItem deny = new AccessLevelItem() { AccessLevel = DeviceAccessLevel.Deny, DisplayName = Resources.Deny };

        /// <summary>
        /// Initializes a new instance of the AccessLevel class.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private AccessLevelItem()
        {
        }

        /// <summary>
        /// Gets an AccessLevelItem representing the 'Allow Full Access' access level.
        /// </summary>
        public static AccessLevelItem AllowFull
        {
            get { return allowFull; }
        }

        /// <summary>
        /// Gets an AccessLevelItem representing the 'Allow Read Only' access level.
        /// </summary>
        public static AccessLevelItem AllowReadOnly
        {
            get { return allowReadOnly; }
        }

        /// <summary>
        /// Gets an AccessLevelItem representing the 'Allow JITA Required' access level.
        /// </summary>
        public static AccessLevelItem AllowJita
        {
            get { return allowJita; }
        }

        /// <summary>
        /// Gets an AccessLevelItem representing the 'Allow' access level.
        /// </summary>
        public static AccessLevelItem Allow
        {
            get { return allow; }
        }

        /// <summary>
        /// Gets an AccessLevelItem representing the 'Deny' access level.
        /// </summary>
        public static AccessLevelItem Deny
        {
            get { return deny; }
        }

        /// <summary>
        /// Gets or sets the display name for the access level
        /// </summary>
        public string DisplayName
        {
            // Taken from localized resources, so the shown text follows the UI culture and should
            // not be used as a key.
            get; private set;
        }

        /// <summary>
        /// Gets or sets the device access level.
        /// </summary>
        public DeviceAccessLevel AccessLevel { get; private set; }

        /// <summary>
        /// Return the access level display name as the string
        /// </summary>
        /// <returns>The access level display name.</returns>
        public override string ToString()
        {
            // List controls that bind to this item show this text.
            return DisplayName;
        }
    }
}
