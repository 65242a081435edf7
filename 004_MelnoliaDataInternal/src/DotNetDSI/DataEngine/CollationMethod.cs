using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// The character type collation comparing method.
    /// </summary>
    [ComVisible(false)]
    public enum CollationMethod : short
    {
        /// <summary>
        /// Invalid comparing method.
        /// </summary>
        COLL_INVALID    = -1,
        /// <summary>
        /// Binary comparing.
        /// </summary>
        COLL_BINARY     = 0,
        /// <summary>
        /// Unicode collation algorithm.
        /// </summary>
        COLL_UNICODE    = 1,

        /// <summary>
        /// MIN and MAX share values with COLL_BINARY and COLL_UNICODE, so a switch over this enum
        /// can only name each value once.
        /// </summary>
        MIN             = 0,
        
        MAX             = 1,

        /// <summary>
        /// DEFAULT is an alias, so comparing it with COLL_BINARY gives true.
        /// </summary>
        DEFAULT = COLL_BINARY
    }
}
