using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// Represents a table-like result of a query execution, for example, from a SELECT query.
    /// </summary>
    [ComVisible(false)]
    public interface IResultSet : IResult, IDisposable
    {
        /// <summary>
        /// Represents the current result set's columns as ODBC-styled field values.
        /// </summary>
        IList<IColumn> SelectColumns { get; }

        /// <summary>
        /// Frees server resources before the rows have all been fetched.
        /// </summary>
        void CloseCursor();

        /// <summary>
        /// column is 0-based; returns false once the value has been read to its end, so long data
        /// can be read in chunks of length from offset.
        /// </summary>
        bool GetData(Int32 column, Int64 offset, Int64 length, out Object value);

        /// <summary>
        /// Returns false when the move passes the end of the rows.
        /// </summary>
        bool Move(MoveDirection direction, Int64 offset);

        void SetCursorType(CursorType cursorType);

        /// <summary>
        /// The number of rows to fetch per round trip.
        /// </summary>
        void SetFetchRowsetSize(UInt32 rowsetSize);
    }
}
