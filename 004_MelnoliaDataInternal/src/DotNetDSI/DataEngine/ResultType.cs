using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// Indicates the type of a <code>IResult</code>.
    /// </summary>
    [ComVisible(false)]
    public enum ResultType
    {
        /// <summary>
        /// The result is produced from a row count producing query.
        /// </summary>
        RowCount    = 0,
        /// <summary>
        /// The result is produced from, for example, a 'SELECT' query.
        /// </summary>
        ResultSet   = 1,
    }
}
