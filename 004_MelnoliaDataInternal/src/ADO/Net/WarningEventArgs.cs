using System;

namespace Melnolia.Data.Internal.ADO.Net
{
    /// <summary>
    /// Event arguments of <see cref="SConnection.InfoMessage"/>: one warning posted by the
    /// driver or the server.
    /// </summary>
    public class WarningEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs an instance of <see cref="WarningEventArgs"/>.
        /// </summary>
        /// <param name="message">The warning text, as "[SQLSTATE] [native code] text".</param>
        /// <param name="rowNumber">The row the warning is about, or -1 for none.</param>
        /// <param name="columnNumber">The column the warning is about, or -1 for none.</param>
        public WarningEventArgs(string message, long rowNumber, long columnNumber)
        {
            Message = message;
            RowNumber = rowNumber;
            ColumnNumber = columnNumber;
        }

        /// <summary>
        /// Gets the warning text, which starts with the bracketed SQLSTATE and native code.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Gets the row number of the warning, or -1 when it concerns no row.
        /// </summary>
        public long RowNumber { get; private set; }

        /// <summary>
        /// Gets the column number of the warning, or -1 when it concerns no column.
        /// </summary>
        public long ColumnNumber { get; private set; }
    }
}
