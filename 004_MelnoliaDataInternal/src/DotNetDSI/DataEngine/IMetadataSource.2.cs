using System;
using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// A fetched result's metadata source interface.
    /// For example, the "metadataTable" field of a <code>ResultSetImpl</code> object.
    /// </summary>
    [ComVisible(false)]
    public interface IMetadataSource : IDisposable
    {
        /// <summary>
        /// Frees the cursor of a metadata result that has not been fully read.
        /// </summary>
        void CloseCursor();
        /// <summary>
        /// Returns false when the value has been read to its end; offset and maxSize let long
        /// values be read in chunks.
        /// </summary>
        bool GetMetadata(MetadataSourceColumnTag columnTag, Int64 offset, Int64 maxSize, out Object out_data);
        /// <summary>
        /// Returns false when there are no rows left; call it before the first GetMetadata.
        /// </summary>
        bool MoveToNextRow();
    }
}
