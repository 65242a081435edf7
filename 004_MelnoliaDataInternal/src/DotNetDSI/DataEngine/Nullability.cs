using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// Specifies the nullability of a column of a result set.
    /// </summary>
    [ComVisible(false)]
    public enum Nullability : short
    {
        /// <summary>
        /// The column doesn't allow null as its values.
        /// </summary>
        NoNulls,
        /// <summary>
        /// The column allows null as its values.
        /// </summary>
        Nullable,
        /// <summary>
        /// The driver can't figure out if null is allowed or disallowed as the column's values.
        /// </summary>
        Unknown
    };
}
