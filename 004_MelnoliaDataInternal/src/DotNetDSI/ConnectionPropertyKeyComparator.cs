namespace Melnolia.Data.Internal.DotNetDSI
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    /// <summary>Provides support for equality comparison of ConnectionPropertyKey values.</summary>
    [ComVisible(false)]
    public class ConnectionPropertyKeyComparator : IEqualityComparer<ConnectionPropertyKey>
    {
        /// <summary>
        /// Provides a default comparer based upon values of ConnectionPropertyKey.
        /// </summary>
        private static readonly ConnectionPropertyKeyComparator s_DefaultInstance =
            new ConnectionPropertyKeyComparator();

        /// <summary>
        /// Gets the default property key comparator.
        /// </summary>
        public static ConnectionPropertyKeyComparator Default
        {
            // The comparer holds no state, so one shared instance serves every caller.
            get { return s_DefaultInstance; }
        }

        /// <summary>Determines if the given constraints are equal.</summary>
        /// <param name="x">The first constraint to compare.</param>
        /// <param name="y">The second constraint to compare.</param>
        /// <returns>True if the values are equivalent; otherwise false.</returns>
        public bool Equals(ConnectionPropertyKey x, ConnectionPropertyKey y)
        {
            // This relies on the == operator defined for ConnectionPropertyKey.
            return x == y;
        }

        /// <summary>Returns the hash code for the constraint.</summary>
        /// <param name="obj">The _connection constraint for which hash value is needed.</param>
        /// <returns>Hash value of the constraint.</returns>
        public int GetHashCode(ConnectionPropertyKey obj)
        {
            // A null key passed here throws NullReferenceException.
            return obj.GetHashCode();
        }
    }
}
