namespace Melnolia.Data.Internal.DotNetDSI
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    /// <summary>Provides support for equality comparison of StatementPropertyKey values.</summary>
    [ComVisible(false)]
    public class StatementPropertyKeyComparator : IEqualityComparer<StatementPropertyKey>
    {
        /// <summary>
        /// Provides a default comparer based upon values of StatementPropertyKey.
        /// </summary>
        private static readonly StatementPropertyKeyComparator s_DefaultInstance =
            new StatementPropertyKeyComparator();

        /// <summary>
        /// Gets the default property key comparator.
        /// </summary>
        public static StatementPropertyKeyComparator Default
        {
            // The comparer holds no state, so one shared instance serves every caller.
            get { return s_DefaultInstance; }
        }

        /// <summary>Determines if the given constraints are equal.</summary>
        /// <param name="x">The first constraint to compare.</param>
        /// <param name="y">The second constraint to compare.</param>
        /// <returns>True if the values are equivalent; otherwise false.</returns>
        public bool Equals(StatementPropertyKey x, StatementPropertyKey y)
        {
            // This relies on the == operator defined for StatementPropertyKey.
            return x == y;
        }

        /// <summary>Returns the hash code for the constraint.</summary>
        /// <param name="obj">The _connection constraint for which hash value is needed.</param>
        /// <returns>Hash value of the constraint.</returns>
        public int GetHashCode(StatementPropertyKey obj)
        {
            // A null key passed here throws NullReferenceException.
            return obj.GetHashCode();
        }
    }
}
