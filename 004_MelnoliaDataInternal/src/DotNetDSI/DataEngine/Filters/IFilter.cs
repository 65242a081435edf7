using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine.Filters
{
    /// <summary>
    /// Implements a filter for a column value.
    /// <remarks>
    /// For example, it is used in the metadata query.
    /// </remarks>
    /// </summary>
    [ComVisible(false)]
    public interface IFilter
    {
        /// <summary>
        /// The target of the filter.
        /// </summary>
        MetadataSourceColumnTag Column { get; }

        /// <summary>
        /// Returns true when data passes the filter for the column named by Column.
        /// </summary>
        bool Filter(object data);
    }
}
