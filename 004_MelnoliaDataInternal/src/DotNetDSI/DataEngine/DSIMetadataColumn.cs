using System;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// A result column tied to a metadata source column tag. IsNull starts as false.
    /// </summary>
    [ComVisible(false)]
    public class DSIMetadataColumn : DSIColumn
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="typeMetadata">type metadata of the column</param>
        /// <param name="columnTag">tag for the column</param>
        public DSIMetadataColumn(TypeMetadata typeMetadata, MetadataSourceColumnTag columnTag)
            : base(typeMetadata)
        {
            Tag = columnTag;
            IsNull = false;
        }

        /// <summary>
        /// The tag of the column.
        /// </summary>
        public MetadataSourceColumnTag Tag { get; private set; }

        /// <summary>
        /// Is this column null.
        /// </summary>
        public Boolean IsNull { get; set; }
    }
}
