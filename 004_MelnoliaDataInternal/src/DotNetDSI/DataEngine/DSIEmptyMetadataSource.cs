using System;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// This class models an empty metadata source, which never has any rows in it.
    /// </summary>
    [ComVisible(false)]
    public class DSIEmptyMetadataSource : IMetadataSource, IDisposable
    {
        /////////////////////////////
        // Constructors
        /////////////////////////////
        #region Constructors

        public DSIEmptyMetadataSource()
        {
        }

        #endregion

        /////////////////////////////
        // Method
        /////////////////////////////
        #region Methods

        /// <summary>
        /// Releases all resources (including unmanaged resources) used by the cursor.
        /// </summary>
        public void CloseCursor()
        {
        }

        /// <summary>
        /// Releases all resources (including unmanaged resources) used by the metadata source.
        /// </summary>
        public virtual void Dispose()
        {
            // Dispose does nothing more than CloseCursor, which holds no resources here.
            CloseCursor();
        }

        /// <summary>
        /// There is never a current row, so no column value is ever produced; out_data is null and
        /// the result is false.
        /// </summary>
        public bool GetMetadata(MetadataSourceColumnTag columnTag, long offset, long maxSize, out object out_data)
        {
            out_data = null;
            return false;
        }

        /// <summary>
        /// Moves the cursor to the next row. This will always return false.
        /// </summary>
        /// <returns>
        /// Returns false.
        /// </returns>
        public bool MoveToNextRow()
        {
            return false;
        }

        #endregion
    }
}
