using System.Data.Common;
using System.Security.Permissions;
using Melnolia.Data.Internal.ADO.Net;

namespace Melnolia.Data.MelnoliaClient
{
    /// <summary>
    /// Class that simplifies access to type-specific object instances using type agnostic references
    /// </summary>
    public sealed class MelnoliaObjectFactory : SFactory
    {
        /// <summary>
        /// A single shared instance; the private constructor keeps callers from creating others.
        /// </summary>
        public static readonly MelnoliaObjectFactory Instance = new MelnoliaObjectFactory();

        private MelnoliaObjectFactory()
        {
        }

        /// <summary>
        /// Instantiates a <see cref="MelnoliaCommand"/> object.
        /// </summary>
        /// <returns>A new <see cref="MelnoliaCommand"/> instance.</returns>
        public override DbCommand CreateCommand()
        {
            // Each Create method returns a new driver-specific object behind the provider-agnostic
            // DbProviderFactory base type.
            return new MelnoliaCommand();
        }

        /// <summary>
        /// Instantiates a <see cref="MelnoliaCommandBuilder"/> object.
        /// </summary>
        /// <returns>A new <see cref="MelnoliaCommandBuilder"/> instance.</returns>
        public override DbCommandBuilder CreateCommandBuilder()
        {
            return new MelnoliaCommandBuilder();
        }

        /// <summary>
        /// Instantiates a <see cref="MelnoliaConnection"/> object.
        /// </summary>
        /// <returns>A new <see cref="MelnoliaConnection"/> instance.</returns>
        public override DbConnection CreateConnection()
        {
            return new MelnoliaConnection();
        }

        /// <summary>
        /// Instantiates a <see cref="MelnoliaConnectionStringBuilder"/> object.
        /// </summary>
        /// <returns>A new <see cref="MelnoliaConnectionStringBuilder"/> instance.</returns>
        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new MelnoliaConnectionStringBuilder();
        }

        /// <summary>
        /// Instantiates a <see cref="MelnoliaDataAdapter"/> object.
        /// </summary>
        /// <returns>A new <see cref="MelnoliaDataAdapter"/> instance.</returns>
        public override DbDataAdapter CreateDataAdapter()
        {
            return new MelnoliaDataAdapter();
        }

        /// <summary>
        /// Instantiates a <see cref="MelnoliaParameter"/> object.
        /// </summary>
        /// <returns>A new <see cref="MelnoliaParameter"/> instance.</returns>
        public override DbParameter CreateParameter()
        {
            return new MelnoliaParameter();
        }
    }
}
