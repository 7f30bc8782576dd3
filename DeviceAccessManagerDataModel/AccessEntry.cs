using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml.Serialization;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    /// <summary>
    /// An entry in an ACL.
    /// </summary>
    [DataContract]
    [KnownType(typeof(JitaAccessEntry))]
    public class AccessEntry : BindableBase, IComparable
    {
        #region Fields
        private DeviceAccessLevel accessLevel;
        private bool canBeEdited; 
        #endregion

        /// <summary>
        /// Constructs a new instance, initializing to default values.
        /// </summary>
        public AccessEntry()
        {
            this.IsDirty = false;
            this.IsInherited = false;
            this.CanBeEdited = true;
        }

        /// <summary>
        /// Constructs a new instance, initializing to defaults and an 
        /// existing entry.
        /// </summary>
        /// <param name="entryToCopy">The entry to copy from (optional).</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public AccessEntry(AccessEntry entryToCopy)
        {
            // This constructor does not chain to the parameterless one, so a null source leaves
            // CanBeEdited false rather than true.
            if (entryToCopy != null)
            {
                // For a JitaAccessEntry this assignment also resets the duration from the copied
                // level.
                this.AccessLevel = entryToCopy.AccessLevel;
                this.CanBeEdited = entryToCopy.CanBeEdited;
                this.Entity = entryToCopy.Entity;
                // Copied after AccessLevel, whose setter forces IsDirty to true, so the copy keeps
                // the source's dirty flag.
                this.IsDirty = entryToCopy.IsDirty;
                this.IsInherited = entryToCopy.IsInherited;
                this.IsVisible = entryToCopy.IsVisible;
                this.WarningMessage = entryToCopy.WarningMessage;
            }
        }

        #region Properties        

        /// <summary>
        /// An entity to which the entry applies.
        /// </summary>
        [DataMember]
        public AccessEntity Entity { get; set; }

        /// <summary>
        /// Dirty flag.
        /// </summary>
        [IgnoreDataMember]
        public bool IsDirty { get; set; }

        /// <summary>
        /// Flag indicating whether policy is inherited
        /// </summary>
        [IgnoreDataMember]
        public bool IsInherited { get; set; }
        
        /// <summary>
        /// Gets or sets a flag indicating whether the entry can be edited.
        /// </summary>
        [IgnoreDataMember]
        public bool CanBeEdited
        {
            get
            {
                return this.canBeEdited;
            }

            set
            {
                var jitaEntry = this as JitaAccessEntry;
                this.SetProperty(ref this.canBeEdited, value);
                // Clearing the flag also locks the duration of a JitaAccessEntry. Setting it back
                // to true leaves DurationCanBeEdited as it is.
                if (!value && jitaEntry != null)
                {
                    jitaEntry.DurationCanBeEdited = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the permission specified by this entry.
        /// </summary>
        [DataMember]
        public DeviceAccessLevel AccessLevel
        {
            get
            {
                return this.accessLevel;
            }
            set
            {
                // The entry is marked dirty on every assignment, even when the new level equals
                // the current one and no change event is raised.
                this.IsDirty = true;
                this.SetProperty(ref this.accessLevel, value);
                var jitaEntry = this as JitaAccessEntry;
                if (jitaEntry != null)
                {
                    // Every assignment to a JitaAccessEntry resets its duration: AllowJita gives
                    // 15 and any other level gives -1. Re-assigning AllowJita therefore discards a
                    // changed duration.
                    jitaEntry.JitaDuration = 
                        value == DeviceAccessLevel.AllowJita ? 15 : -1;
                }
            }
        }
        #endregion

        /// <summary>
        /// Checks if one value is greater than another.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns>True if x is greater than y</returns>
        public static bool operator > (AccessEntry x, AccessEntry y)
        {
            // x must not be null. A null y fails inside CompareTo with NullReferenceException.
            if (x == null)
            {
                throw new ArgumentNullException("x");
            }
            return x.CompareTo(y) > 0;
        }

        /// <summary>
        /// Checks if one value is less than another.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static bool operator < (AccessEntry x, AccessEntry y)
        {
            if (x == null)
            {
                throw new ArgumentNullException("x");
            }
            return x.CompareTo(y) < 0;
        }

        /// <summary>
        /// Checks equality of two values
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static bool operator == (AccessEntry x, AccessEntry y)
        {
            bool same = false;
            // ReferenceEquals avoids calling this operator recursively. Two nulls are equal, and a
            // null on one side only is unequal.
            if (Object.ReferenceEquals(null, x))
            {
                same = Object.ReferenceEquals(null, y);
            }
            else
            {
                same = x.Equals(y);
            }
            return same;
        }

        /// <summary>
        /// Checks inequality of two values
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static bool operator != (AccessEntry x, AccessEntry y)
        {
            return !(x == y);
        }

        #region IComparable implementation
        /// <summary>
        /// Compares this AccessEntry to another.
        /// </summary>
        /// <param name="obj">The object to compare to</param>
        /// <returns>-1 if this entry sorts before the other based on access level,
        ///    0 if this entry sorts equal to another based on access level, and 1 if 
        ///    this entry sorts after the other based on access level.</returns>
        public int CompareTo(object obj)
        {
            // Orders by the underlying value of DeviceAccessLevel only. A non-AccessEntry argument
            // throws InvalidCastException, and null throws NullReferenceException.
            return AccessLevel.CompareTo(((AccessEntry)obj).AccessLevel);
        }
        #endregion

        /// <summary>
        /// Checks to see if the passed-in object is equal to this one.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            var rhs = obj as AccessEntry;
            bool isEqual = false;
            if (!Object.ReferenceEquals(null, rhs))
            {
                // Equality looks only at AccessLevel, so entries for different entities with the
                // same level are equal. GetHashCode uses the same field to stay consistent with
                // this.
                isEqual = (this.AccessLevel == rhs.AccessLevel);
            }
            return isEqual;
        }

        /// <summary>
        /// Returns this object's hash code;
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return AccessLevel.GetHashCode();
        }
    }
}
