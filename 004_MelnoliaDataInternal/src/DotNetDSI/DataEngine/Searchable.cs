using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// Specifies the searchability of a column of a result set, i.e., how the column is accessible in a SQL WHERE clause.
    /// </summary>
    [ComVisible(false)]
    public enum Searchable : short
    {
        /// <summary>
        /// Searching by a LIKE predicate is allowed with this column in the WHERE clause.
        /// </summary>
        PredicateChar   = 1,
        /// <summary>
        /// This column is not accessible in the WHERE clause.
        /// </summary>
        PredicateNone   = 0,
        /// <summary>
        /// Searching with all predicates except LIKE is allowed with this column in the WHERE clause.
        /// </summary>
        PredicateBasic  = 2,
        /// <summary>
        /// All forms of searching on this column are allowed in the WHERE clause.
        /// </summary>
        Searchable      = 3,
    }
}
