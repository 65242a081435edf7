using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// Optimized comparator to hold all the equals(o) methods of 
    /// potential MetadataSourceColumnTag types
    /// </summary>
    [ComVisible(false)]
    public class MetadataSourceColumnTagComparator : IEqualityComparer<MetadataSourceColumnTag>
    {
        /// <summary>
        /// Created once when the type is first used; the comparator holds no state, so one instance
        /// can be shared.
        /// </summary>
        private static readonly MetadataSourceColumnTagComparator s_DefaultInstance = new MetadataSourceColumnTagComparator();

        /// <summary>
        /// Singleton getter of MetadataSourceColumnTagComparator.
        /// </summary>
        public static MetadataSourceColumnTagComparator Default
        {
            get
            {
                return s_DefaultInstance;
            }
        }

        /// <summary>
        /// Compares two MetadataSourceColumnTags
        /// </summary>
        /// <param name="x">first column to compare</param>
        /// <param name="y">second column to compare</param>
        /// <returns>true if columns are equal, false otherwise</returns>
        public bool Equals(MetadataSourceColumnTag x, MetadataSourceColumnTag y)
        {
            // Equality is plain enum value equality, which avoids the boxing done by the generic
            // default comparer.
            return x == y;
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <param name="obj">object to be compared</param>
        /// <returns>the hash code of the obj</returns>
        public int GetHashCode(MetadataSourceColumnTag obj)
        {
            // Consistent with Equals, because equal enum values have equal hash codes.
            return obj.GetHashCode();
        }
    }
}
