using System;
using System.Collections.Generic;

namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    /// <summary>
    /// Comparer class to sort AccessEntry objects based on their type, and name
    /// </summary>
    public class AccessEntryComparer : IComparer<AccessEntry>
    {
        private static AccessEntryComparer defaultComparer = new AccessEntryComparer();
        /// <summary>
        /// Gets the default comparer instance.
        /// </summary>
        public static AccessEntryComparer Default
        {
            get { return defaultComparer; }
        }

        /// <summary>
        /// Sorts two AccessEntry objects.
        /// </summary>
        /// <param name="x">AccessEntry to compare to y.</param>
        /// <param name="y">AccessEntry to compare to x.</param>
        /// <returns>Less than zero if x is less than y, 0 if they are equal, and greater than zero if x is greater than y.</returns>
        public int Compare(AccessEntry x, AccessEntry y)
        {
            if(x == null)
            {
                throw new ArgumentNullException("x");
            }

            if(y == null)
            {
                throw new ArgumentNullException("y");
            }

            // Users come before groups and the administrators group before other groups; two users,
            // or two other groups, compare equal, so List.Sort keeps no set order among them.
            int result = 0;

            // if x is a user
            if(x.Entity is User)
            {
                // users sort before groups, two users are equal
                result = (y.Entity is Group) ? -1 : 0;
            }

            // if x is a group and y is a user
            else if(y.Entity is User)
            {
                result = 1;
            }

            // else if both are groups
            // always want to admin group at the top of the list   
            // if x is the admin group then sort first
            else if(x.Entity.Sid == WellKnownSids.Administrators)
            {
                // The Administrators group is kept at the top; it is equal to itself.
                result = (y.Entity.Sid == WellKnownSids.Administrators) ? 0 : -1;
            }

            // else if y is the admin group sort it first; two other groups are equal
            else
            {
                result = (y.Entity.Sid == WellKnownSids.Administrators) ? 1 : 0;
            }

            return result;       
        }
    }
}
