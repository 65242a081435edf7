using System.Data;
using System.Data.Common;

namespace Melnolia.Data.Internal.ADO.Net
{
    /// <summary>
    /// Event arguments associated with <see cref="SDataAdapter.RowUpdating"/> event.
    /// </summary>
    public sealed class RowUpdatingEventArgs : System.Data.Common.RowUpdatingEventArgs
    {
        /// <summary>
        /// Constructs an instance of <see cref="RowUpdatingEventArgs"/>.
        /// </summary>
        /// <inheritdoc />
        public RowUpdatingEventArgs
        (
            DataRow dataRow,
            IDbCommand command,
            StatementType statementType,
            DataTableMapping tableMapping
        )
            : base(dataRow, command, statementType, tableMapping) { }
    }
}
