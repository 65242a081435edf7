using System.Data;
using System.Data.Common;

namespace Melnolia.Data.Internal.ADO.Net
{
    /// <summary>
    /// Event arguments associated with <see cref="SDataAdapter.RowUpdated"/> event.
    /// </summary>
    public sealed class RowUpdatedEventArgs : System.Data.Common.RowUpdatedEventArgs
    {
        /// <summary>
        /// Constructs an instance of <see cref="RowUpdatedEventArgs"/>.
        /// </summary>
        /// <inheritdoc />
        public RowUpdatedEventArgs
        (
            DataRow dataRow,
            IDbCommand command,
            StatementType statementType,
            DataTableMapping tableMapping
        )
            : base(dataRow, command, statementType, tableMapping) { }

        /// <inheritdoc cref="System.Data.Common.RowUpdatedEventArgs.Command" />
        public new SCommand Command
        {
            get
            {
                // The "as" cast yields null when the underlying command is not an SCommand, so
                // callers must be ready for a null Command even when the base property is set.
                return base.Command as SCommand;
            }
        }
    }
}
