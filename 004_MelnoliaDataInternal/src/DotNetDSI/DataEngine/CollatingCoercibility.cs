using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// Defines the collating sequence coercibility for a character type.
    /// </summary>
    [ComVisible(false)]
    public enum CollatingCoercibility : short
    {
        /// <summary>
        /// The character type is least desirable to combine with other types.
        /// </summary>
        COERCIBLE,
        /// <summary>
        /// The collating sequence was explicitly specified.
        /// </summary>
        EXPLICIT,
        /// <summary>
        /// The collating sequence was implicitly specified.
        /// </summary>
        IMPLICIT,
        /// <summary>
        /// The character type cannot combine with other types.
        /// </summary>
        NONE
    }
}
