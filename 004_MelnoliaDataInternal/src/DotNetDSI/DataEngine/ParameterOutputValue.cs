using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// Any output placeholders required by a query.
    /// </summary>
    [ComVisible(false)]
    public class ParameterOutputValue
    {
        /// <summary>
        /// Creates ParameterOutputValue
        /// </summary>
        /// <param name="metadata">ParameterMetadata</param>
        internal ParameterOutputValue(ParameterMetadata metadata)
        {
            // The metadata is fixed for the object's lifetime, since the setter is private.
            Metadata = metadata;
        }

        /// <summary>
        /// Returns the metadata.
        /// </summary>
        public ParameterMetadata Metadata { get; private set; }

        /// <summary>
        /// Gets and sets the data in the place holder.
        /// </summary>
        [DefaultValue(null)]
        public object Data { get; set; }
    }
}
