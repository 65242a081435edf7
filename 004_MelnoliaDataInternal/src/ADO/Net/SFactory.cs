using System.Data.Common;

namespace Melnolia.Data.Internal.ADO.Net
{
    /// <summary>
    /// Base of the driver's <see cref="DbProviderFactory"/>: a provider names the concrete
    /// command, builder, connection, connection string builder, adapter and parameter classes.
    /// </summary>
    public abstract class SFactory : DbProviderFactory
    {
        /// <inheritdoc />
        public abstract override DbCommand CreateCommand();

        /// <inheritdoc />
        public abstract override DbCommandBuilder CreateCommandBuilder();

        /// <inheritdoc />
        public abstract override DbConnection CreateConnection();

        /// <inheritdoc />
        public abstract override DbConnectionStringBuilder CreateConnectionStringBuilder();

        /// <inheritdoc />
        public abstract override DbDataAdapter CreateDataAdapter();

        /// <inheritdoc />
        public abstract override DbParameter CreateParameter();
    }
}
