using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Internal.ADO.Net;
using Melnolia.Data.Internal.Core;

namespace Melnolia.Data.MelnoliaClient
{
    //
    /// <summary>
    /// This class represents a connection to a Melnolia database.  It implements the `IDbConnection` interface.
    /// </summary>
    /// <definition>
    /// public class MelnoliaConnection : SConnection
    /// </definition>
    /// <example>
    /// 
    /// A typical connection would involve creating a connection, opening it, and then later disposing of it.
    /// 
    /// <code><![CDATA[
    ///    public void someFunction()
    ///    {
    ///        // Create the MelnoliaConnection
    ///        MelnoliaConnection conn = new MelnoliaConnection(); // or maybe "new MelnoliaConnection("user id=boombo;host=127.0.0.1")"
    ///        // Make sure the connection string is set
    ///        conn.ConnectionString = "user id=boombo;host=127.0.0.1"
    ///        // Actually connect to the server and log in
    ///        conn.Open();
    ///        // ... use the connection, see MelnoliaCommand for an example ...
    ///        // Finished with the connection, close it
    ///        conn.Close();
    ///    }
    /// ]]></code>
    /// 
    /// Alternately, the `using` directive can help too (but remember that exceptions may force it to close earlier than planned).
    /// <code><![CDATA[
    ///    public void someFunction()
    ///    {
    ///        // Create the MelnoliaConnection
    ///        using (MelnoliaConnection conn = new MelnoliaConnection("user id=boombo;host=127.0.0.1"))
    ///        {
    ///            // Actually connect to the server and log in
    ///            conn.Open();
    ///            // ... use the connection, see MelnoliaCommand for an example ...
    ///        } // Brace reached, connection is closed and disposed of
    ///    }
    /// ]]></code>
    /// </example>
    /// <seealso cref="SConnection" />
    /// <seealso cref="MelnoliaCommand" />
    /// <seealso cref="MelnoliaDataReader" />
    //
    [ToolboxItem(false)]
    public sealed class MelnoliaConnection
        : SConnection
    {
        private MelnoliaConnectionStringBuilder ConnectionSettings;

        /// PK associated with connnection pool
        private string PoolKey = "";

        #region InfoMessage event
        //
        /// <summary>
        /// Warning to the application (message)
        /// </summary>
        //
        public event MelnoliaInfoMessageEventHandler InfoMessage;
        #endregion

        //
        /// <summary>
        /// Initializes a new MelnoliaConnection object and sets its 
        /// connection string to the specified value.
        /// </summary>
        /// <param name="connectionString">
        /// </param>
        //
        public MelnoliaConnection(string connectionString) : base(connectionString) {

            // Server warnings from the base connection are forwarded through this handler, so
            // subscribers of InfoMessage see them as Melnolia event arguments.
            base.InfoMessage += new WarningEventHandler(OnWarningPosted);

            // The pool key is computed here from the raw text, independently of the
            // ConnectionString setter. An empty string returns early. A null string would throw on
            // ToLower.
            ParseConnectionString(connectionString);

        }

        //
        /// <summary>
        /// Initializes a new <see cref="MelnoliaConnection"/>
        /// </summary>
        //
        public MelnoliaConnection() : this("")
        {
        }

        private void OnWarningPosted(object sender, WarningEventArgs args) {
            // Convert the event as necessary and raise the event up a level
            if (InfoMessage != null) {
                // Wrapping only happens when someone is subscribed. With no subscriber, warnings
                // are discarded.
                MelnoliaInfoMessageEventArgs _args = new MelnoliaInfoMessageEventArgs(args);
                InfoMessage(this, _args);
            }
        }

        //
        /// <summary>
        /// Creates a new <see cref="MelnoliaConnection" /> that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new connection
        /// </returns>
        //
        public override object Clone()
        {
            MelnoliaConnection newconn = new MelnoliaConnection(this.ConnectionString);
            // Only the connection string is passed to the new connection. CloneFrom copies the
            // rest of the state from this instance.
            newconn.CloneFrom(this);
            return newconn;
        }

        //
        /// <summary>
        /// Creates and returns a <see cref="MelnoliaCommand" /> object associated with the 
        /// <see cref="MelnoliaConnection" />.
        /// </summary>
        /// <returns>
        /// The created <see cref="MelnoliaCommand"/> instance associated with the connection.
        /// </returns>
        //
        protected override DbCommand CreateDbCommand()
        {
            return new MelnoliaCommand() { Connection = this };
        }

        protected override string GetConfigurationBranding()
        {
            return MelnoliaLogProperties.ConfigurationBranding;
        }

        /// <summary>
        /// Returns schema information for the data source of this System.Data.Common.DbConnection.
        /// </summary>
        /// <returns>A System.Data.DataTable that contains schema information.</returns>
        public override DataTable GetSchema()
        {
            // The three collections are removed from the base result, so callers never see them
            // listed as available.
            DataTable unsupportedData = base.GetSchema();
            //Remove unsupported collection types from GetSchema
            RemoveUnsupportedSchemaRows(unsupportedData, 0, "Statistics");
            RemoveUnsupportedSchemaRows(unsupportedData, 0, "Procedures");
            RemoveUnsupportedSchemaRows(unsupportedData, 0, "ProcedureColumns");

            return unsupportedData;
        }

        /// <summary>
        /// Returns schema information for the data source of this System.Data.Common.DbConnection using the specified string for the schema name.
        /// </summary>
        /// <param name="collectionName">Specifies the name of the schema to return.</param>
        /// <returns>A System.Data.DataTable that contains schema information.</returns>
        public override DataTable GetSchema(string collectionName)
        {
            // This removal only applies to the two catalogue collections. Other collection names
            // are returned unchanged.
            DataTable dt = base.GetSchema(collectionName);
            //Remove unsupported collection types from collectionName equal to Restrictions or MetaDataCollections
            if (collectionName.Equals(DbMetaDataCollectionNames.Restrictions, StringComparison.OrdinalIgnoreCase) ||
                collectionName.Equals(DbMetaDataCollectionNames.MetaDataCollections, StringComparison.OrdinalIgnoreCase))
            {
                RemoveUnsupportedSchemaRows(dt, 0, "Statistics");
                RemoveUnsupportedSchemaRows(dt, 0, "Procedures");
                RemoveUnsupportedSchemaRows(dt, 0, "ProcedureColumns");
            }
            return dt;
        }

        private void RemoveUnsupportedSchemaRows(DataTable dt, int column, string value) {
            // Matching rows are collected into an array before any removal. Removing rows while
            // enumerating the live table would break the enumeration. Column 0 holds the
            // collection name, and matching ignores case.
            foreach (var r in (from r in dt.AsEnumerable()
                               where value.Equals(r[column].ToString(), StringComparison.OrdinalIgnoreCase)
                               select r).ToArray()) {
                dt.Rows.Remove(r);
            }
        }

        //
        /// <summary>
        /// Strongly-typed version of <see cref="CreateDbCommand"/>
        /// </summary>
        /// <returns>A command bound to this connection</returns>
        //
        public MelnoliaCommand CreateCommand()
        {
            return (MelnoliaCommand)this.CreateDbCommand();
        }

        //
        /// <summary>
        /// Gets the DbProviderFactory
        /// </summary>
        //
        protected override DbProviderFactory DbProviderFactory
        {
            get
            {
                return MelnoliaObjectFactory.Instance;
            }
        }
        //
        /// <summary>
        /// Creates the DSI driver and connection
        /// </summary>
        //
        protected override IDriver CreateDSIDriverInstance(Dictionary<string, object> connectionSettings)
        {
            return VDriver.Instance;
        }

        /// <summary>
        /// Unimplemented.  Throws a NotSupportedException when used.
        /// </summary>
        /// <param name="databaseName">Not supported</param>
        /// <exception cref="NotSupportedException">unimplemented functionality</exception>
        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        //
        /// <summary>
        /// Strongly-typed version of <see cref="SConnection.BeginTransaction()"/>
        /// </summary>
        /// <returns>The transaction</returns>
        //
        public new MelnoliaTransaction BeginTransaction()
        {
            return base.BeginTransaction() as MelnoliaTransaction;
        }

        //
        /// <summary>
        /// Strongly-typed version of <see cref="SConnection.BeginTransaction(IsolationLevel)"/>
        /// </summary>
        /// <returns>The transaction</returns>
        //
        public new MelnoliaTransaction BeginTransaction(IsolationLevel level)
        {
            return base.BeginTransaction(level) as MelnoliaTransaction;
        }

        //
        /// <summary>
        /// Creates and returns a new instance of a Transaction suitable for this class
        /// </summary>
        /// <param name="level">Sets the isolation level of the new transaction</param>
        //
        protected override STransaction CreateTransaction(IsolationLevel level)
        {
            return new MelnoliaTransaction(this, level);
        }

        internal VConnection GetInternalConnection()
        {
            // This is null when no internal connection exists yet, such as before Open, or when
            // the internal connection is not a VConnection.
            return DSIConnection as VConnection;
        }

        //
        /// <summary>
        /// Close and clear the connections within a pool
        /// </summary>
        //
        public void ClearPool()
        {
            // ConnectionSettings is only assigned in the ConnectionString setter. ClearPool does
            // nothing unless pooling is enabled.
            if (!ConnectionSettings.Pooling)
                return;

            VConnection v_conn = GetInternalConnection();
            if (v_conn != null) {

                // An opened connection knows its own pool, so the pool key is only needed when no
                // internal connection exists.
                v_conn.ClearPool();

            } else if (PoolKey.Length > 0) {

                /* This path is an extremely corner case, black-belt only, because it requires:
                 *  - A pooled connection
                 *  - Manual call of ClearPool before opening any conn (as opposed to implicit call during dispose, etc.)
                 */

                VConnectionPool.ConnectionPoolMgr.ClearPool(PoolKey);

            }
        }

        //
        /// <summary>
        /// Close and clear all connection pools
        /// </summary>
        //
        public static void ClearAllPools()
        {
            VConnectionPool.ConnectionPoolMgr.ClearAllPools();
        }

        protected override void Dispose(bool disposing) {
            // Finalizing is set before base.Dispose, so the internal connection already knows
            // whether it is being closed by a finalizer while it tears down.
            VConnection v_conn = GetInternalConnection();
            if (v_conn != null) {
                // Note: can't check "disposing" flag because this is the public-facing
                // conn and that flag is always true when user calls conn.Close() (from conn
                // or from other object like TX).  Only destructor call should be considered
                // finalizing.
                v_conn.Finalizing = !disposing;
            }

            base.Dispose(disposing);
        }

        public override int ConnectionTimeout {
            get {
                // This falls back to the base value when the settings could not be built, for
                // example when the builder threw in the setter.
                return (ConnectionSettings != null) ?
                    ConnectionSettings.ConnectionTimeout :
                    base.ConnectionTimeout;
            }
        }

        public override string ConnectionString {
            get {
                return base.ConnectionString;
            }
            set {
                base.ConnectionString = value;
                try {
                    // If this throws, ConnectionSettings and PoolKey keep their previous values.
                    // The string itself is still stored, and it is validated again when it is
                    // used.
                    ConnectionSettings = new MelnoliaConnectionStringBuilder(base.ConnectionString);
                    // A pool key is only built when pooling is on and both host and user are
                    // non-empty.
                    if (ConnectionSettings.Pooling && ConnectionSettings.Host.Length > 0 && ConnectionSettings.User.Length > 0) {
                        // The key is host, port, user and SSL joined by a separator and lowercased,
                        // then the password as it is, as VConnectionPool.MakePoolKey builds it. Two
                        // strings differing only in the case of the first four map to the same pool.
                        PoolKey = ConnectionSettings.Host + "\0" + ConnectionSettings.Port + "\0" + ConnectionSettings.User + "\0" + ConnectionSettings.SSL;
                        PoolKey = PoolKey.ToLower() + "\0" + ConnectionSettings.Password;
                    }
                }
                catch (Exception)
                { /* swallow any errors, conn string was set so the subsequent call works as usual becasue it revalidates */ }
            }
        }

        private void ParseConnectionString(string connectionString) {
            // The whole string is lowercased first. The key is therefore case-insensitive and
            // matches the lowercased key from the setter.
            string conn = connectionString.ToLower();
            // This checks only that the word appears, not its value, so "pooling=false" still
            // reaches the key computation.
            if (!conn.Contains("pooling"))
                return;

            string[] tokens;
            string host = null;
            string port = MelnoliaConnectionStringBuilder.DefaultPort.ToString();
            string user = null;
            // The port and SSL defaults are lowercased text so they match values taken from the
            // lowercased string.
            string ssl = MelnoliaConnectionStringBuilder.DefaultSSL.ToString().ToLower();
            string password = "";

            char[] delimiters = new char[] { '=', ';' };
            // The split assumes strict key=value;key=value pairs. Example:
            // "host=h;user=u;pooling=true" gives host,h,user,u,pooling,true, and keys sit at even
            // indexes.
            tokens = conn.Split(delimiters);
            // The password keeps its case, so it is taken from the same split of the raw text.
            string[] values = connectionString.Split(delimiters);

            // Stepping by two and stopping at Length-1 guarantees that tokens[i+1] exists. A
            // trailing unpaired token is ignored.
            for (int i = 0; i < tokens.Length - 1; i += 2) {
                // Any key beginning with "server" or "user" is accepted, as well as the exact keys
                // host and uid.
                if (tokens[i].Equals("host") || tokens[i].StartsWith("server")) {
                    host = tokens[i + 1];
                }
                else if (tokens[i].Equals("port")) {
                    port = tokens[i + 1];
                }
                else if (tokens[i].Equals("uid") || tokens[i].StartsWith("user")) {
                    user = tokens[i + 1];
                }
                else if (tokens[i].Equals("ssl")) {
                    ssl = tokens[i + 1];
                }
                else if (tokens[i].Equals("password") || tokens[i].Equals("pwd")) {
                    password = values[i + 1];
                }
            }

            // Without both host and user, PoolKey keeps its previous value, which starts as empty.
            // ClearPool then skips the key-based clearing.
            if (host != null && user != null) {
                PoolKey = host + "\0" + port + "\0" + user + "\0" + ssl + "\0" + password;
            }
        }

    }
}
