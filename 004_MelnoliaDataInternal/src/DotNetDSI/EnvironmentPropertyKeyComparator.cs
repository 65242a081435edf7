using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI
{
    // <summary>
    // A means to compare two enumerators of type <see cref="EnvironmentPropertyKey"/>.
    // </summary>
    [ComVisible(false)]
    public class EnvironmentPropertyKeyComparator : IEqualityComparer<EnvironmentPropertyKey>
    {
        // Gets the single instance of
        // <see cref="EnvironmentPropertyKeyComparator"/>.
        public static EnvironmentPropertyKeyComparator Default
        {
            // One shared instance is enough because the comparer holds no state.
            get
            {
                return s_DefaultInstance;
            }
        }

        #region IEqualityComparer<T> Members
        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>
        /// true if the specified objects are equal; otherwise, false.
        /// </returns>
        public bool Equals(EnvironmentPropertyKey x, EnvironmentPropertyKey y)
        {
            // Uses the key type's == operator, so equality and GetHashCode below must agree for
            // dictionary lookups to work.
            return x == y;
        }

        /// <summary>
        /// Returns a hash code for the specified object.
        /// </summary>
        /// <param name="obj">The Object for which a hash code is to be returned.</param>
        /// <returns>A hash code for the specified object.</returns>
        public int GetHashCode(EnvironmentPropertyKey obj)
        {
            // Calling this with a null key, if the key type allows one, throws here.
            return obj.GetHashCode();
        }
        #endregion

        #region Construction
        // The single instance of this class.
        private static readonly EnvironmentPropertyKeyComparator s_DefaultInstance = new EnvironmentPropertyKeyComparator();
        #endregion
    }
}
