using System.Runtime.Serialization;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    /// <summary>
    /// A device represents a device Windows has detected on the system.  This can be PCI devices, USB devices, 
    /// Network adapters, media devices, etc.
    /// </summary>
    [DataContract]
    public class Device : AccessResource
    {
        /// <summary>
        /// Gets or sets a value representing the display name that will be displayed in 
        /// the UI
        /// </summary>
        [DataMember]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets a unique device within the system
        /// </summary>
        [DataMember]
        public string UniqueId { get; set; }

        /// <summary>
        /// Gets a value representing the icon resource for the device
        /// </summary>
        [IgnoreDataMember]
        public string Icon { get; set; }

        /// <summary>
        /// Gets or sets the device class this device belongs to
        /// </summary>
        [IgnoreDataMember]
        public DeviceClass Parent { get; set; }

        /// <summary>
        /// Gets the access entry for a specific entity.  This will search for the specific entity in
        /// all security descriptors and find its effective level
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public AccessEntry GetAccessForEntity(AccessEntity entity)
        {
            //  Build the default access first
            AccessEntry defaultAccess = new AccessEntry()
            {
                Entity = entity,
                AccessLevel = DeviceAccessLevel.Allow
            };

            //  Check to see if we have a direct entity first.
            AccessEntry access = base.GetAccess(entity);
            // A null result means this device has no entry of its own for the entity. In that case
            // Parent must be set and must return a non-null entry, or the lookup throws. The entry
            // taken from the class is flagged as inherited so the result shows where the level
            // came from.
            if(access == null)
            {
                //  If we don't have a direct entity, check the parent and see if it can
                //  get the access
                access = this.Parent.GetAccessForEntity(entity);

                //  The access entry we found for the parent has to be an inherited entry
                access.IsInherited = true;
            }

            //  Take the access level with the inherited flag
            defaultAccess.IsInherited = access.IsInherited;
            // The level and inherited flag are copied onto a new entry for the requested entity,
            // so the Allow default set above is always replaced by the found level.
            defaultAccess.AccessLevel = access.AccessLevel;
            // The result mirrors stored access, not a pending edit, so it starts out not dirty.
            defaultAccess.IsDirty = false;

            //  Now return the access entry
            return defaultAccess;
        }
    }
}
