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

        /// <inheritdoc cref="System.Data.Common.RowUpdatingEventArgs.Command" />
        public new SCommand Command
        {
            get
            {
                // Null when the underlying command is not an SCommand, as in RowUpdatedEventArgs.
                return base.Command as SCommand;
            }
            set
            {
                base.Command = value;
            }
        }
    }
}
