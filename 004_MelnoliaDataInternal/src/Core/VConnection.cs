/*
 * Implements a database connection for the driver's DSI layer. It reads connection-string
 * settings, opens a ProtocolStream to the server, registers a fixed set of SDK-side capability
 * properties, and then applies session settings that need a live session. Changes to autocommit,
 * isolation level and access mode are sent as SQL through one SimpleQueryExecutor before the
 * SDK-side value is stored, while SetPropertySDKOnly stores a value without sending anything. The
 * current result, the current copy executor, the LRS flag and the server transaction state are
 * shared state that HandleError reads and resets after it recovers from an error by checking the
 * socket or draining the stream to ReadyForQuery. Several methods are marked Synchronized and so
 * lock on the connection instance, which serializes transaction statements, disconnects, LRS
 * checks and error recovery.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Melnolia.Data.Internal.DataEngine;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.IO;
using Melnolia.Data.Internal.Util;
using Melnolia.Data.MelnoliaClient;
using Melnolia.Data.Properties;

namespace Melnolia.Data.Internal.Core
{
    /// <summary>
    /// Holds the per-connection settings parsed from the connection string as properties whose
    /// setters are private or internal, so code outside the assembly can read them but not change
    /// them.
    /// </summary>
    internal class VConnection : DSIConnection
    {
        // Logger
        private ILogger m_log; 

        // Current resultset for LRS purposes
        private VResultSet m_currentResult;

        // Simple query executioner (connection managed memory)
        private SimpleQueryExecutor m_simpleQueryExecutor;

        // User counter
        private int m_statementCounter;

        // backup in case load balancing is selected
        internal string[] BackupNodes;

        // back end connection
        private bool m_isConnected;

        // current copy executor
        private VQueryExecutor m_currentCopyExecutor;

        // List of open statements
        private List<WeakReference> m_statements = new List<WeakReference>();

        // Max length for the label
        static int MAX_LABEL_LENGTH = 255; 

        /// The logger
        public override ILogger Log
        {
            // Resolves the logger from the environment's driver on first read and caches it in
            // m_log for later reads.
            get { return m_log ?? (m_log = Environment.Driver.Log); }
        }

        /// The underlying byte stream
        public ProtocolStream ProtocolStream { get; private set; }

        /// Whether or not to connect with SSL enabled
        public bool UseSSL { get; private set; }

        /// Connection password
        /// 
        internal string Password { get; private set; }

        /// Kerberos service name
        /// 
        internal string KerberosServiceName { get; private set; }

        /// Kerberos host name
        /// 
        internal string KerberosHostName { get; private set; }

        /// Whether or not we are using integrated security for this session
        /// 
        internal bool IntegratedSecurity { get; private set; }

        /// Timeout value for the login phase
        public int LoginTimeout { get; private set; }

        /// The label for this session
        public string SessionLabel { get; internal set; }

        /// Whether or not to use direct batch insert
        public bool DirectBatchInsert { get; private set; }

        /// The size of our data buffer during transit operations
        public long ResultBufferSize { get; private set; }

        /// Whether or not to use 3-part naming for catalogs
        public bool UseThreePartNaming { get; private set; }

        /// The server we are connected to
        public string Server { get; internal set; }

        /// The port we are connected to
        public int Port { get; internal set; }

        /// The backup servers we will try to use
        /// 
        public string BackupServerNode { get; private set; }

        /// Whether or not to use connection load balancing
        public bool ConnectionLoadBalance { get; private set; }

        /// The version from the server
        public string ServerVersion { get; internal set; }

        /// Whether or not this connection is alive
        public bool IsAlive { get { return m_isConnected; } set { m_isConnected = value; } }

        /// The current resultset
        /// 
        public VResultSet CurrentResult { get { return m_currentResult; } set { m_currentResult = value; } }

        /// Current result command behavior
        /// 
        public CommandBehavior CurrentResultCommandBehavior { get; set; }
        
        /// The user
        /// 
        public string User { get; set; }

        // The database we are connected to
        /// 
        public string Database { get; set; }

        /// Whether or not to pool connections
        /// 
        public bool Pooling { get; set; }

        /// Load balance timeout for connection pooling
        /// 
        public int LoadBalanceTimeout { get; set; }

        /// Minimum number of connections in the connection pool
        /// 
        public int MinPoolSize { get; set; }

        /// Maximum number of connections in the connection pool
        /// 
        public int MaxPoolSize { get; set; }

        /// The preferred address family that should be used for resolving the server hostname (default is IPv4).
        /// 
        public AddressFamilyPreference PreferredAddressFamily { get; private set; }

        /// Whether or not long strings are enabled
        /// 
        public bool AreLongStringsEnabled { get; set; }

        /// Whether or not binary transfer is enabled
        /// 
        public bool IsBinaryTransfer { get; private set; }

         /// The pid of the hosting process according to .NET framework
        /// 
        internal int ProcessId { get { return Process.GetCurrentProcess().Id; } }

        // Whether or not to use strict escaping rules
        public bool UseStandardConformingStrings { get; internal set; }

        // User-defined fixed value for the protocol version
        public int FixedProtocolVersion { get; internal set; }

        // The actual protocol version
        public int EffectiveProtocolVersion { get; internal set; }

        // Timezone
        public string Timezone { get; internal set; }

        /// Ctor
        /// 
        internal VConnection(VEnvironment environment) : base(environment) 
        {
            LogUtilities.LogFunctionEntrance(m_log, "VConnection");

            // One SimpleQueryExecutor is created per connection and reused for commit, rollback,
            // autocommit, isolation, access mode, session reset and the user's connection-settings
            // statement.
            m_simpleQueryExecutor = new SimpleQueryExecutor(this);
            // The LRS work queue must exist before Connect runs, because Connect ends by draining
            // it through ExecuteLRSWorkQueue.
            LRSWorkQueue = new Queue<Action>();

            // Starts the server transaction state at 'I'; SetServerTxnState only acts when a
            // reported state differs from this one, and only notifies the SDK on a change to 'I'.
            ServerTxnState = 'I';
            // EffectiveProtocolVersion starts from the library's current protocol string as
            // converted by ProtocolUtils; FixedProtocolVersion is set separately in
            // LoadPreConnectSettings.
            EffectiveProtocolVersion = ProtocolUtils.protocolStrToInt(ProtocolUtils.CURRENT_PROTOCOL_VERSION);
        }

         /// Is autocommit enabled
        /// 
        public bool IsAutocommitEnabled
        {
            get
            {
                try
                {
                    // Reads the SDK-side autocommit property and treats the value 1 as enabled;
                    // the stored value must be a boxed uint, which is how LoadPostConnectSettings
                    // stores it from OnOffMode.
                    return (uint)GetProperty(ConnectionPropertyKey.DSI_CONN_AUTOCOMMIT) == 1;
                }
                catch (DSIException)
                {
                }

                // A DSIException from GetProperty is swallowed and reported as autocommit
                // disabled; other exception types, such as an InvalidCastException from unboxing a
                // value that is not a uint, pass to the caller.
                return false;
            }
        }

        /// Whether or not a transaction API call is in progress
        /// 
        public bool InTransactionAPICall { get; private set; }

        /// The server's transaction state
        public char ServerTxnState { get; private set; }



        /// <summary>
        /// While this is true, Disconnect returns at once without closing statements or touching
        /// the stream.
        /// </summary>
        internal bool Finalizing { get; set; }

        /// Begin transaction
        /// 
        public override void BeginTransaction()
        {
            // Only logs; no statement is sent to the server from this method.
            LogUtilities.LogFunctionEntrance(m_log);
        }

        /// Commit transaction
        /// 
        public override void Commit()
        {
            LogUtilities.LogFunctionEntrance(m_log);
            // Goes through ExecuteTransactionStatement so the connection lock is held and
            // InTransactionAPICall is true while the server handles the statement.
            ExecuteTransactionStatement("commit");
        }

        /// Rollback transaction
        /// 
        public override void Rollback()
        {
            LogUtilities.LogFunctionEntrance(m_log);
            // Same path as Commit, with the rollback statement.
            ExecuteTransactionStatement("rollback");
        }

        /// <summary>
        /// Synchronized locks on this connection instance, so a transaction statement cannot
        /// interleave with Disconnect, EnsureNotInLRS or HandleError on another thread; the lock is
        /// reentrant, which lets Disconnect call this method while it already holds it.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void ExecuteTransactionStatement(string stmt)
        {
            try
            {
                // The flag is public and stays true only for the duration of the Execute call
                // below.
                InTransactionAPICall = true;
                m_simpleQueryExecutor.Execute(stmt);
            }
            finally
            {
                // Reset in finally so an exception from Execute does not leave the flag set.
                InTransactionAPICall = false;
            }
        }

        /// <summary>
        /// Records a transaction state reported by a ReadyForQuery message and, on a change to 'I',
        /// may tell the SDK's transaction listener that a transaction ended. HandleError passes its
        /// ROLLBACK severity flag as notifySDK and false as isError.
        /// </summary>
        public void SetServerTxnState(char state, bool notifySDK, bool isError)
        {
            // A repeated report of the same state does nothing, so each change notifies the
            // listener at most once.
            if (ServerTxnState != state)
            {
                // The new state is stored before notifying, so it stays in place even when the
                // listener throws.
                ServerTxnState = state;
                try
                {
                    // A notification needs all three conditions: the caller asks for one,
                    // autocommit is off, and the new state is 'I'. Example: any other state
                    // changing to 'I' with notifySDK true, autocommit off and isError false calls
                    // NotifyCommit.
                    if (notifySDK && !IsAutocommitEnabled && state == 'I')
                    {
                        if (isError)
                            TransactionStateListener.NotifyRollback();
                        else
                            TransactionStateListener.NotifyCommit();
                    }
                }
                catch (DSIException ex)
                {
                    // Listener failures are rethrown as TransactionStateException, which
                    // HandleError catches and discards.
                    throw new TransactionStateException(ex);
                }
                catch (InvalidOperationException ex)
                {
                    throw new TransactionStateException(ex);
                }
            }
        }

        /// Set property
        /// 
        /// <param name="propKey">key</param>
        /// <param name="propValue">value</param>
        public override void SetProperty(ConnectionPropertyKey propKey, object propValue)
        {
            // Before Connect sets m_isConnected this returns at once, so neither the server nor
            // the SDK-side store sees the value; Connect sets the flag before
            // SetConnectionProperties for that reason.
            if (!m_isConnected) return;

            // For the three keys handled here, propValue must be a boxed uint, since unboxing any
            // other type throws InvalidCastException. A uint that matches none of the listed
            // values sends no statement but is still stored by base.SetProperty below.
            if (propKey == ConnectionPropertyKey.DSI_CONN_AUTOCOMMIT)
            {
                // Autocommit goes through ExecuteTransactionStatement, so the connection lock is
                // taken and InTransactionAPICall is set while it runs.
                if ((uint)propValue == (uint)OnOffMode.ON)
                    ExecuteTransactionStatement("set session autocommit to on");
                else if ((uint)propValue == (uint)OnOffMode.OFF)
                    ExecuteTransactionStatement("set session autocommit to off");
            }
            else if (propKey == ConnectionPropertyKey.DSI_CONN_TRANSACTION_ISOLATION)
            {
                // Isolation level and access mode are sent through the executor directly, without
                // the connection lock and without setting InTransactionAPICall.
                if ((uint)propValue == (uint)TransactionIsolationLevel.TXN_READ_UNCOMMITTED)
                    m_simpleQueryExecutor.Execute("set session characteristics as transaction isolation level read uncommitted");
                else if ((uint)propValue == (uint)TransactionIsolationLevel.TXN_READ_COMMITTED)
                    m_simpleQueryExecutor.Execute("set session characteristics as transaction isolation level read committed");
                else if ((uint)propValue == (uint)TransactionIsolationLevel.TXN_REPEATABLE_READ)
                    m_simpleQueryExecutor.Execute("set session characteristics as transaction isolation level repeatable read");
                else if ((uint)propValue == (uint)TransactionIsolationLevel.TXN_SERIALIZABLE)
                    m_simpleQueryExecutor.Execute("set session characteristics as transaction isolation level serializable");
            }
            else if (propKey == ConnectionPropertyKey.DSI_CONN_ACCESS_MODE)
            {
                if ((uint)propValue == (uint)ReadOnlyMode.ReadOnly)
                    m_simpleQueryExecutor.Execute("set session characteristics as transaction read only");
                else if ((uint)propValue == (uint)ReadOnlyMode.ReadWrite)
                    m_simpleQueryExecutor.Execute("set session characteristics as transaction read write");
            }

            // The SDK-side value is stored only after the server statement succeeded. A
            // DSIException from the server skips this line and is passed on to the caller, so
            // the old value stays.
            base.SetProperty(propKey, propValue);
        }

        /// Set the property value on the SDK side only
        /// 
        public void SetPropertySDKOnly(ConnectionPropertyKey property, object value)
        {
            // Stores the value without sending a statement and without the m_isConnected check in
            // SetProperty, so it works during connection setup; LoadPostConnectSettings uses it to
            // record the session defaults.
            try
            {
                // A DSIException from the base store is swallowed, so callers get no signal that
                // the value was rejected.
                base.SetProperty(property, value);
            }
            catch (DSIException)
            {
            }
        }

        /// Update connection attributes with new values
        /// 
        /// <param name="connectionSettings">dictionary with new (required, optional) connection attributes</param>
        public override Dictionary<string, ConnectionSetting> UpdateConnectionSettings(Dictionary<string, object> connectionSettings)
        {
            // Builds the dictionary returned to the caller; each Verify call receives the caller's
            // settings and this result dictionary, and whatever they add to it is returned.
            LogUtilities.LogFunctionEntrance(m_log, "updateConnectionSettings");

            Dictionary<string, ConnectionSetting> settings = new Dictionary<string, ConnectionSetting>();

            // Host and database are checked as required in every case.
            VerifyRequiredSetting(MelnoliaConnectionStringBuilder.KEY_HOST, connectionSettings, settings);
            VerifyRequiredSetting(MelnoliaConnectionStringBuilder.KEY_DATABASE, connectionSettings, settings);
            // When integrated security is given it is checked as required and the user name as
            // optional; otherwise the user name is required and integrated security optional.
            // Example: settings with host, database and integrated security but no user check the
            // user key as optional.
            if (connectionSettings.ContainsKey(MelnoliaConnectionStringBuilder.KEY_INTEGRATED_SECURITY))
            {
                VerifyRequiredSetting(MelnoliaConnectionStringBuilder.KEY_INTEGRATED_SECURITY, connectionSettings, settings);
                VerifyOptionalSetting(MelnoliaConnectionStringBuilder.KEY_USER, connectionSettings, settings);
            }
            else
            {
                VerifyRequiredSetting(MelnoliaConnectionStringBuilder.KEY_USER, connectionSettings, settings);
                VerifyOptionalSetting(MelnoliaConnectionStringBuilder.KEY_INTEGRATED_SECURITY, connectionSettings, settings);
            }
            // All remaining keys are checked as optional, one call per key, in the order listed.
            VerifyOptionalSetting(MelnoliaConnectionStringBuilder.KEY_PASSWORD, connectionSettings, settings);
            VerifyOptionalSetting(MelnoliaConnectionStringBuilder.KEY_PORT, connectionSettings, settings);
            VerifyOptionalSetting(MelnoliaConnectionStringBuilder.KEY_AUTOCOMMIT, connectionSettings, settings);
            VerifyOptionalSetting(MelnoliaConnectionStringBuilder.KEY_BATCH_INSERT_DIRECT, connectionSettings, settings);
            VerifyOptionalSetting(MelnoliaConnectionStringBuilder.KEY_LOCALE, connectionSettings, settings);
            VerifyOptionalSetting(MelnoliaConnectionStringBuilder.KEY_CONNECTION_TIMEOUT, connectionSettings, settings);
            VerifyOptionalSetting(MelnoliaConnectionStringBuilder.KEY_RESULT_BUFFER_SIZE, connectionSettings, settings);
            VerifyOptionalSetting(MelnoliaConnectionStringBuilder.KEY_SESSION_LABEL, connectionSettings, settings);
            VerifyOptionalSetting(MelnoliaConnectionStringBuilder.KEY_SSL, connectionSettings, settings);
            VerifyOptionalSetting(MelnoliaConnectionStringBuilder.KEY_THREE_PART_NAMING, connectionSettings, settings);
            VerifyOptionalSetting(MelnoliaConnectionStringBuilder.KEY_ISOLATION_LEVEL, connectionSettings, settings);
            VerifyOptionalSetting(MelnoliaConnectionStringBuilder.KEY_READONLY, connectionSettings, settings);
            VerifyOptionalSetting(MelnoliaConnectionStringBuilder.KEY_CONN_SETTINGS, connectionSettings, settings);
            VerifyOptionalSetting(MelnoliaConnectionStringBuilder.KEY_BACKUP_SERVER_NODE, connectionSettings, settings);
            VerifyOptionalSetting(MelnoliaConnectionStringBuilder.KEY_CONNECTION_LOAD_BALANCE, connectionSettings, settings);
            VerifyOptionalSetting(MelnoliaConnectionStringBuilder.KEY_KERBEROS_SERVICE_NAME, connectionSettings, settings);
            VerifyOptionalSetting(MelnoliaConnectionStringBuilder.KEY_KERBEROS_HOST_NAME, connectionSettings, settings);
            VerifyOptionalSetting(MelnoliaConnectionStringBuilder.KEY_PREFERRED_ADDRESS_FAMILY, connectionSettings, settings);
            return settings;
        }

        /// <summary>
        /// Opens the session in a fixed order: settings needed to reach the server, then the socket
        /// and session start, then SDK capability properties, then settings that need a live
        /// session, and last the queued LRS work.
        /// </summary>
        public override void Connect(Dictionary<string, object> connectionSettings)
        {
            LogUtilities.LogFunctionEntrance(m_log, "connect");
            // success decides in the finally block whether Disconnect tears down a partly built
            // connection.
            bool success = false;

            // ClientException errors, including the pool-limit errors from ValidatePoolLimits, are
            // rethrown unchanged; other DSIExceptions are wrapped below; exceptions of any other
            // type pass through unchanged, with Disconnect still run from the finally block.
            try
            {
                //load some settings that we need to actually connect
                LoadPreConnectSettings(connectionSettings);

                //spin up socket connection
                ProtocolStream = new ProtocolStream(this, true);

                //connect and initialize session w/ server
                ProtocolStream.InitSession(connectionSettings);
                m_isConnected = true; //leave this before the rest of post connect settings so that SetProperty can actually send stuff to the server

                // Registers the SDK-side capability properties; it reads Database, Server,
                // UseThreePartNaming and AreLongStringsEnabled, so it has to run after
                // LoadPreConnectSettings.
                SetConnectionProperties();

                //set post connect settings, for some operations SetProperty is needed so we cant set it with other connection settings
                LoadPostConnectSettings(connectionSettings);

                // success is set before open checking and the LRS queue, so a failure in either of
                // those two steps propagates without the finally block disconnecting.
                success = true;
                ProtocolStream.EnableOpenChecking();
                // Runs work queued before the connection was alive; ExecuteLRSWorkQueue does
                // nothing while IsAlive is false.
                ExecuteLRSWorkQueue();
            }
            catch (ClientException)
            {
                // simply re-throw client exceptions
                throw;
            }
            catch (DSIException ex)
            {
                // The message of the inner exception, when there is one, goes into the
                // can't-connect error together with database, server and port, while the native
                // error code of the outer exception is kept. Example: a negative load balance
                // timeout raises DSIException 100202 in LoadPreConnectSettings and reaches the
                // caller as this can't-connect error.
                Exception ex2 = ex.InnerException != null ? ex.InnerException : ex;
                throw new DSIException(ErrorCode.DIAG_CLIENT_CANT_CONNECT,
                    string.Format(Resources.ERROR_COULD_NOT_CONNECT, Database, Server, Port, ex2.Message), ex.NativeErrorCode);
            }
            finally
            {
                //did we connect fail to connect
                if (!success)
                {
                    // Runs for any failure before success is set: if m_isConnected was not yet
                    // set, Disconnect only cleans up the ProtocolStream, if one was created; after
                    // it was set, Disconnect takes its full path.
                    Disconnect();
                }
            }
        }

        /// <summary>
        /// Has the shape of the .NET local certificate selection callback. Example: with acceptable
        /// issuers {"CN=A"} and local certificates issued by CN=B and then CN=A, the second is
        /// returned; with no issuer list the first local certificate is returned; with no local
        /// certificates the result is null.
        /// </summary>
        internal X509Certificate SelectLocalCertificate(Object sender, string targetHost,
            X509CertificateCollection localCertificates,
            X509Certificate remoteCertificate,
            string[] acceptableIssuers)
        {
            if (acceptableIssuers != null &&
                acceptableIssuers.Length > 0 &&
                localCertificates != null &&
                localCertificates.Count > 0)
            {
                // Use the first certificate that is from an acceptable issuer.
                foreach (X509Certificate certificate in localCertificates)
                {
                    string issuer = certificate.Issuer;
                    // Issuer names are compared as whole strings through Array.IndexOf, so any
                    // difference in spelling or spacing counts as no match.
                    if (Array.IndexOf(acceptableIssuers, issuer) != -1)
                        return certificate;
                }
            }
            // When no certificate matches an acceptable issuer, or no issuers were given, the
            // first local certificate is offered anyway.
            if (localCertificates != null &&
                localCertificates.Count > 0)
                return localCertificates[0];

            return null;
        }

        /// <summary>
        /// Has the shape of the .NET remote certificate validation callback; the server certificate
        /// is accepted only when SslPolicyErrors reports no error at all.
        /// </summary>
        internal bool ValidateServerCertificate(object sender,
            X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }
            else
            {
                // Any policy error, such as a name mismatch or chain errors, is logged with its
                // flags and the handshake is rejected.
                LogUtilities.LogError(Log, "SSL certificate error: " + sslPolicyErrors);
                return false;
            }
        }

        /******
         * Internal methods
         *****/

        ///Load all connection settings that we need before we actually connect
        private void LoadPreConnectSettings(Dictionary<string, object> settings)
        {
            //these are required
            Server = (string)GetRequiredSetting(MelnoliaConnectionStringBuilder.KEY_HOST, settings);
            // Server and database are read as required and cast to string. Each optional setting
            // below falls back to a default when absent; in the blocks wrapped in try, a
            // DSIException also applies the default and posts a warning through WarnBadParameter,
            // while the settings after the timezone block have no handler and any exception from
            // them leaves the method and fails Connect.
            Database = (string)GetRequiredSetting(MelnoliaConnectionStringBuilder.KEY_DATABASE, settings);

            object val = null;
            bool valueExists;

            // user name
            try
            {
                valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_USER, settings, out val);
                // A missing user name becomes the empty string, which UpdateConnectionSettings
                // allows when integrated security is given.
                User = valueExists ? val.ToString() : "";
                SetProperty(ConnectionPropertyKey.DSI_CONN_USER_NAME, User);
            }
            catch (DSIException ex)
            {
                User = "";
                WarnBadParameter(MelnoliaConnectionStringBuilder.KEY_USER, val);
            }

            // integrated security
            try
            {
                valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_INTEGRATED_SECURITY, settings, out val);
                // Boolean.Parse accepts only "true" or "false" in any letter case, with
                // surrounding whitespace allowed; other text throws FormatException, which the
                // DSIException handler here does not catch.
                IntegratedSecurity = valueExists ? Boolean.Parse(val.ToString()) : false;
            }
            catch (DSIException ex)
            {
                IntegratedSecurity = false;
                WarnBadParameter(MelnoliaConnectionStringBuilder.KEY_INTEGRATED_SECURITY, val);
            }

            // service name
            try
            {
                valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_KERBEROS_SERVICE_NAME, settings, out val);
                // The Kerberos service name defaults to "melnolia" when none is given.
                KerberosServiceName = valueExists ? val.ToString() : "melnolia";
            }
            catch (DSIException ex)
            {
                KerberosServiceName = "melnolia";
                WarnBadParameter(MelnoliaConnectionStringBuilder.KEY_KERBEROS_SERVICE_NAME, val);
            }

            // hostname 
            try
            {
                valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_KERBEROS_HOST_NAME, settings, out val);
                // Without an explicit Kerberos host name the server name is used, so Server must
                // already be read at this point.
                KerberosHostName = valueExists ? val.ToString() : Server;
            }
            catch (DSIException ex)
            {
                KerberosServiceName = "";
                WarnBadParameter(MelnoliaConnectionStringBuilder.KEY_KERBEROS_HOST_NAME, val);
            }

            // backup server node
            try
            {
                valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_BACKUP_SERVER_NODE, settings, out val);
                // The backup list is split on commas with no trimming: "h1,h2" gives two entries
                // and "h1, h2" gives "h1" and " h2". When the key is absent, BackupNodes is an
                // empty array.
                BackupServerNode = valueExists ? val.ToString() : "";
                //Take this value and convert it into a backup list
                BackupNodes = valueExists ? BackupServerNode.Split(',') : new string[] { };
            }
            catch (DSIException ex)
            {
                BackupServerNode = "";
                WarnBadParameter(MelnoliaConnectionStringBuilder.KEY_BACKUP_SERVER_NODE, val);
            }

            // connection load balance
            try
            {
                valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_CONNECTION_LOAD_BALANCE, settings, out val);
                // Connection load balancing is off unless the setting turns it on.
                ConnectionLoadBalance = valueExists ? Boolean.Parse(val.ToString()) : false;
            }
            catch (DSIException ex)
            {
                ConnectionLoadBalance = false;
                WarnBadParameter(MelnoliaConnectionStringBuilder.KEY_CONNECTION_LOAD_BALANCE, val);
            }

            // binary transfer
            try
            {
                valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_BINARY_TRANSFER, settings, out val);
                // Binary transfer is on unless the setting turns it off.
                IsBinaryTransfer = valueExists ? Boolean.Parse(val.ToString()) : true;
            }
            catch (DSIException ex)
            {
                IsBinaryTransfer = true;
                WarnBadParameter(MelnoliaConnectionStringBuilder.KEY_BINARY_TRANSFER, val);
            }

            // port 
            try
            {
                valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_PORT, settings, out val);
                // Port defaults to 5433; Int32.Parse throws FormatException for text such as "abc"
                // and OverflowException for "99999999999", neither of which this handler catches.
                Port = valueExists ? Int32.Parse(val.ToString()) : 5433;
            }
            catch (DSIException ex)
            {
                Port = 5433;
                WarnBadParameter(MelnoliaConnectionStringBuilder.KEY_PORT, val);
            }

            // password
            try
            {
                valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_PASSWORD, settings, out val);
                Password = valueExists ? val.ToString() : "";
            }
            catch (DSIException ex)
            {
                Password = "";
                // The masked text is passed instead of val, so the password value does not appear
                // in the log line or the posted warning.
                WarnBadParameter(MelnoliaConnectionStringBuilder.KEY_PASSWORD, "****");
            }

            // result buffer size
            try
            {
                valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_RESULT_BUFFER_SIZE, settings, out val);
                // Default 8192; any value of zero or below becomes long.MaxValue, so "0" and "-1"
                // both mean no limit.
                ResultBufferSize = valueExists ? Int64.Parse(val.ToString()) : 8192L;
                // treat non-positive values as unlimited
                if (ResultBufferSize <= 0L)
                {
                    ResultBufferSize = long.MaxValue;
                }
            }
            catch (DSIException ex)
            {
                ResultBufferSize = 8192L;
                WarnBadParameter(MelnoliaConnectionStringBuilder.KEY_RESULT_BUFFER_SIZE, val);
            }

            // login timeout
            try
            {
                valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_CONNECTION_TIMEOUT, settings, out val);
                // The login timeout defaults to 0 when no setting is given.
                LoginTimeout = valueExists ? Int32.Parse(val.ToString()) : 0;
            }
            catch (DSIException ex)
            {
                LoginTimeout = 0;
                WarnBadParameter(MelnoliaConnectionStringBuilder.KEY_CONNECTION_TIMEOUT, val);
            }

            // timezone
            try
            {
                valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_TIMEZONE, settings, out val);
                // Without a setting, the timezone is the local zone's base UTC offset in TimeSpan
                // text form, such as "02:00:00" for UTC+2 or "-05:00:00" for UTC-5; BaseUtcOffset
                // does not include daylight saving time.
                Timezone = valueExists ? val.ToString() : TimeZoneInfo.Local.BaseUtcOffset.ToString();
            }
            catch (DSIException ex)
            {
                Timezone = TimeZoneInfo.Local.BaseUtcOffset.ToString();
                WarnBadParameter(MelnoliaConnectionStringBuilder.KEY_TIMEZONE, val);
            }

            // session label
            valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_SESSION_LABEL, settings, out val);
            // A generated label is "ADO.NET-" followed by a new GUID in its default 36-character
            // form, 44 characters in all, so it always fits the limit below.
            SessionLabel = valueExists ? val.ToString() : ("ADO.NET-" + Guid.NewGuid());

            // Truncate the session label to the maximum length
            if (SessionLabel.Length > MAX_LABEL_LENGTH)
            {
                // A 300-character label keeps its first 255 characters.
                SessionLabel = SessionLabel.Substring(0, MAX_LABEL_LENGTH);
            }

            // direct batch insert
            valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_BATCH_INSERT_DIRECT, settings, out val);
            DirectBatchInsert = valueExists ? Boolean.Parse(val.ToString()) : false;

            // ssl
            valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_SSL, settings, out val);
            // SSL is off unless the setting turns it on.
            UseSSL = valueExists ? Boolean.Parse(val.ToString()) : false;

            // three part naming
            valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_THREE_PART_NAMING, settings, out val);
            // Three-part naming defaults to on; CatalogName and the current-catalog property both
            // read it.
            UseThreePartNaming = valueExists ? Boolean.Parse(val.ToString()) : true;

            // pooling 
            valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_POOLING, settings, out val);
            // Pooling defaults to off; Disconnect reads it to decide whether to send the session
            // reset.
            Pooling = valueExists ? Boolean.Parse(val.ToString()) : false;

            // load balance timeout (for connection pooling)
            valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_LOAD_BALANCE_TIMEOUT, settings, out val);
            LoadBalanceTimeout = valueExists ? Int32.Parse(val.ToString()) : 0;
            // Only negative timeouts are rejected and 0 is allowed; Connect wraps this
            // DSIException into its can't-connect error.
            if (LoadBalanceTimeout < 0)
            {
                throw new DSIException(ErrorCode.DIAG_INVALID_ATTR_VAL, Resources.ERROR_CONNECTION_POOL_INVALID_TIMEOUT, 100202);
            }

            // min pool limit (for connection pooling)
            valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_MIN_POOL_SIZE, settings, out val);
            MinPoolSize = valueExists ? Int32.Parse(val.ToString()) : 1;

            // max pool limit (for connection pooling)
            valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_MAX_POOL_SIZE, settings, out val);
            // Defaults are 1 and 20; the pair is validated together right after both are read.
            MaxPoolSize = valueExists ? Int32.Parse(val.ToString()) : 20;

            //Validate min and max bounds are valid
            ValidatePoolLimits(MinPoolSize, MaxPoolSize);

            // protocol
            valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_PROTOCOL, settings, out val);
            // With no protocol setting, FixedProtocolVersion comes from the string "3.5" through
            // the same converter the constructor uses for EffectiveProtocolVersion.
            FixedProtocolVersion = valueExists ? ProtocolUtils.protocolStrToInt(val.ToString()) : ProtocolUtils.protocolStrToInt("3.5");

            // preferred address family
            valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_PREFERRED_ADDRESS_FAMILY, settings, out val);
            // val as string gives null when the setting is not a string, and that null is what the
            // converter receives; an absent setting uses IPv4.
            PreferredAddressFamily = valueExists ? MelnoliaConnectionStringBuilder.AddressFamilyPreferenceFromString(val as string) :
                                                    AddressFamilyPreference.Ipv4;
        }

        /// <summary>
        /// Checks min below 0, then max below 1, then min above max, throwing a ClientException
        /// with code 100201 for the first that fails. Example: min 5 and max 3 pass the first two
        /// checks and fail the third; min 0 and max 1 pass all three.
        /// </summary>
        private void ValidatePoolLimits(int minPoolSize, int maxPoolSize)
        {
            if (minPoolSize < 0)
            {
                throw new ClientException(ErrorCode.DIAG_INVALID_ATTR_VAL, String.Format(Resources.ERROR_CONNECTION_POOL_INVALID_MIN_SIZE, MinPoolSize), 100201);
            }
            if (maxPoolSize < 1)
            {
                throw new ClientException(ErrorCode.DIAG_INVALID_ATTR_VAL, String.Format(Resources.ERROR_CONNECTION_POOL_INVALID_MAX_SIZE, MaxPoolSize), 100201);
            }
            if (minPoolSize > maxPoolSize)
            {
                throw new ClientException(ErrorCode.DIAG_INVALID_ATTR_VAL, String.Format(Resources.ERROR_CONNECTION_POOL_INVALID_LIMITS, MinPoolSize, MaxPoolSize), 100201);
            }
        }

        ///Load all the connection settings that require a connection to be already established
        private void LoadPostConnectSettings(Dictionary<string, object> settings)
        {
            // Autocommit, read-only and isolation are recorded with SetPropertySDKOnly, so only
            // the SDK-side values change and no statement is sent for them; the one server
            // statement in this method is the user's connection-settings text at the end.
            object val = null;
            bool valueExists;

            //autocommit
            try
            {
                valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_AUTOCOMMIT, settings, out val);
                // Autocommit defaults to on and is stored as the uint of OnOffMode, the type that
                // IsAutocommitEnabled and SetProperty unbox.
                bool autocommit = valueExists ? Boolean.Parse(val.ToString()) : true;
                SetPropertySDKOnly(ConnectionPropertyKey.DSI_CONN_AUTOCOMMIT, (uint)(autocommit ? OnOffMode.ON : OnOffMode.OFF));
            }
            catch (DSIException ex)
            {
                WarnBadParameter(MelnoliaConnectionStringBuilder.KEY_AUTOCOMMIT, val);
            }

            //read only
            try
            {
                valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_READONLY, settings, out val);
                bool readonlyMode = valueExists ? Boolean.Parse(val.ToString()) : false;
                // Access mode defaults to read-write unless the setting turns read-only on.
                SetPropertySDKOnly(ConnectionPropertyKey.DSI_CONN_ACCESS_MODE, (uint)(readonlyMode ? ReadOnlyMode.ReadOnly : ReadOnlyMode.ReadWrite));
            }
            catch (DSIException ex)
            {
                WarnBadParameter(MelnoliaConnectionStringBuilder.KEY_READONLY, val);
            }

            //isolation level
            try
            {
                valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_ISOLATION_LEVEL, settings, out val);
                // Without a setting the level is ReadCommitted; a given value is first turned into
                // a System.Data IsolationLevel by TypeUtils.
                IsolationLevel isoLevel = valueExists ? TypeUtils.GetIsolationLevelFromString(val.ToString()) : IsolationLevel.ReadCommitted;
                uint isoNum = 0;
                // Maps the ADO.NET level to the SDK enum; Unspecified, Snapshot, Chaos and any
                // unlisted value all become read committed. Example: IsolationLevel.Snapshot
                // stores TXN_READ_COMMITTED, and IsolationLevel.RepeatableRead stores
                // TXN_REPEATABLE_READ.
                switch (isoLevel)
                {
                    case IsolationLevel.Unspecified:
                    case IsolationLevel.ReadCommitted:
                    case IsolationLevel.Snapshot:
                        isoNum = (uint)TransactionIsolationLevel.TXN_READ_COMMITTED;
                        break;
                    case IsolationLevel.Serializable:
                        isoNum = (uint)TransactionIsolationLevel.TXN_SERIALIZABLE;
                        break;
                    case IsolationLevel.RepeatableRead:
                        isoNum = (uint)TransactionIsolationLevel.TXN_REPEATABLE_READ;
                        break;
                    case IsolationLevel.ReadUncommitted:
                        isoNum = (uint)TransactionIsolationLevel.TXN_READ_UNCOMMITTED;
                        break;
                    case IsolationLevel.Chaos:
                    default:
                        isoNum = (uint)TransactionIsolationLevel.TXN_READ_COMMITTED;
                        break;
                }
                SetPropertySDKOnly(ConnectionPropertyKey.DSI_CONN_TRANSACTION_ISOLATION, isoNum);
            }
            catch (DSIException ex)
            {
                WarnBadParameter(MelnoliaConnectionStringBuilder.KEY_ISOLATION_LEVEL, val);
            }

            // connection settings statement
            valueExists = GetOptionalSetting(MelnoliaConnectionStringBuilder.KEY_CONN_SETTINGS, settings, out val);
            // A missing or null value becomes "" and is skipped; Convert.ToString lets a
            // non-string value be sent as its text.
            string settingStatement = val == null ? "" : System.Convert.ToString(val);
            if (!"".Equals(settingStatement))
            {
                // Sent as one SQL statement after the SDK values above are recorded; a failure
                // here has no local handler, so Connect reports it and disconnects.
                m_simpleQueryExecutor.Execute(settingStatement);
            }
        }

        private void WarnBadParameter(string param, object var)
        {
            // Builds "Invalid value for <key>: <value>", with "null" for a missing value, then
            // logs it as a warning and posts it to the SDK warning listener with
            // INVALID_CONN_STR_ATTR.
            string warning = "Invalid value for " + param + ": " + (var == null ? "null" : var.ToString());
            LogUtilities.LogWarning(m_log, warning);
            WarningListener.PostWarning(WarningCode.INVALID_CONN_STR_ATTR, 0, warning);
        }

        /// <summary>
        /// Disconnect runs first; base.Dispose runs in finally, so it still happens when Disconnect
        /// throws, and that exception then continues to the caller.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                Disconnect();
            }
            finally
            {
                base.Dispose();
            }
        }

        /// <summary>
        /// Locked on the connection instance like the other synchronized methods, so it cannot run
        /// while HandleError or a transaction statement holds the lock on another thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public override void Disconnect()
        {
            if (Finalizing)
                return;

            LogUtilities.LogFunctionEntrance(m_log, "disconnect");

            // When the session never came up, or HandleError cleared IsAlive after a fatal error,
            // only the stream's failed-connection cleanup runs; no statements are closed and no
            // reset is sent.
            if (!m_isConnected)
            {
                if (ProtocolStream != null)
                {
                    ProtocolStream.CleanUpFailedConnection();
                }
                return;
            }

            // Allow statement to close off those results
            foreach (WeakReference reference in m_statements)
            {
                try
                {
                    // Statements are held through weak references, so ones already collected have
                    // a null Target and are skipped; a DSIException while closing one is logged
                    // and the loop moves on to the next.
                    VStatement target = (VStatement)reference.Target;
                    if (target != null)
                        target.Close();
                }
                catch (DSIException ex)
                {
                    LogUtilities.LogError(m_log, ex);
                }
            }

            try
            {
                // A DSIException from stream cleanup is logged, and the finally block still runs
                // the reset and close.
                ProtocolStream.CleanUp();
            }
            catch (DSIException ex)
            {
                LogUtilities.LogError(m_log, ex);
            }
            finally
            {
                // The reset is sent only for pooled connections that are still alive with an open
                // socket; SocketIsOpen is asked to suppress exceptions, so a dead socket skips the
                // reset instead of throwing.
                if (Pooling && IsAlive && ProtocolStream.SocketIsOpen(ExceptionFlag.SuppressExceptions))
                {
                    // execute the reset call before clearing out the connection attributes & close the socket
                    try
                    {
                        // Sent through ExecuteTransactionStatement, so InTransactionAPICall is set
                        // while it runs; the lock already held by this method is reentered.
                        ExecuteTransactionStatement("select reset_session();");
                    }
                    catch (Exception e)
                    {
                        // A server without reset_session() fails with this message; that case only
                        // logs a warning and the stream is still closed below, while any other
                        // failure is rethrown.
                        if (e.Message.Contains("reset_session() does not exist"))
                        {
                            LogUtilities.LogWarning(m_log, "Please upgrade server to prevent leaking session information");
                        }
                        else
                        {
                            throw;
                        }
                    }
                }

                try
                {
                    // A DSIException from Close is logged and rethrown to the caller.
                    ProtocolStream.Close();
                }
                catch (DSIException ex)
                {
                    LogUtilities.LogError(m_log, ex);
                    throw;
                }
            }
        }

        /// Removes connection from connection pool
        /// 
        public void ClearPool()
        {
            // Hands this connection to the shared pool manager, which does the clearing.
            VConnectionPool.ConnectionPoolMgr.ClearPool(this);
        }

        /// Socket timeout
        internal int SocketTimeout { get; set; }

        /// Creates a statement
        /// 
        /// <summary>Creates an IStatement.</summary>
        ///
        /// <returns>An IStatement.</returns>
        public override IStatement CreateStatement()
        {
            LogUtilities.LogFunctionEntrance(m_log, "createStatement");
            VStatement statement = new VStatement(this);
            // Each new statement is recorded through a short weak reference, so the list does not
            // keep statements alive, yet Disconnect can still close those that are.
            m_statements.Add(new WeakReference(statement, false));
            return statement;
        }

        /// Whether or not the connection is in LRS
        public bool InLRS { get; internal set; }

        /// Work to be done once the connection is established
        internal Queue<Action> LRSWorkQueue { get; private set; }

        /// <summary>
        /// Runs the queued actions in the order they were added, then empties the queue; nothing
        /// runs while IsAlive is false, so work queued before connecting waits until Connect calls
        /// this. An action that throws stops the loop before Clear, so every action, run or not,
        /// stays queued. No action may add to LRSWorkQueue while this runs, because changing a
        /// Queue during foreach makes its enumerator throw InvalidOperationException.
        /// </summary>
        internal void ExecuteLRSWorkQueue()
        {
            if (!IsAlive)
                return;

            foreach (Action work in LRSWorkQueue)
            {
                work();
            }
            LRSWorkQueue.Clear();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void EnsureNotInLRS(string query)
        {
            // Before a new query, tries to finish reading the current result so the connection can
            // leave LRS; if InLRS is still true afterwards, the query is refused with
            // LRSException.
            if (CurrentResult != null)
                CurrentResult.TryFinishReadingResult();

            //make sure we arent in LRS
            if (InLRS)
                throw new LRSException();
        }

        /// <summary>
        /// Ends any copy in progress and always clears CurrentCopyExecutor, even when EndCopy
        /// throws, so HandleError and later calls see no copy.
        /// </summary>
        public void EndCurrentCopy()
        {
            try
            {
                if (CurrentCopyExecutor != null)
                {
                    CurrentCopyExecutor.EndCopy();
                }
            }
            finally
            {
                CurrentCopyExecutor = null;
            }
        }

        public VQueryExecutor CurrentCopyExecutor
        {
            get { return m_currentCopyExecutor; }
            set 
            {
                // Every assignment is logged through the function-entrance logger, including the
                // null assignments from EndCurrentCopy and HandleError.
                LogUtilities.LogFunctionEntrance(m_log, value);
                m_currentCopyExecutor = value; 
            }
        }

        /// <summary>
        /// Brings the connection back to a state where it can take the next request.
        /// ClientException errors return at once; otherwise the method either checks the socket
        /// (sync) or reads messages until ReadyForQuery, then clears LRS, copy and current-result
        /// state, and records the transaction state when a ReadyForQuery was read.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void HandleError(bool sync, DSIException ex)
        {
            LogUtilities.LogError(m_log, ex);

            if (ex is ClientException)
            {
                // Don't try to recover from client errors
                return;
            }

            try
            {
                bool rollbackAPI = false;
                // Server errors keep the caller's sync value unless their severity is FATAL;
                // severity is compared without regard to letter case.
                if (ex is ServerException)
                {
                    string severity = ((ServerException)ex).ErrorData.getSeverity();
                    if ("FATAL".Equals(severity, StringComparison.OrdinalIgnoreCase))
                    {
                        // IsAlive is cleared before Disconnect, so Disconnect takes its
                        // not-connected path and only runs the stream's failed-connection cleanup.
                        IsAlive = false;
                        Disconnect();
                        return; // don't try to recover after a fatal error
                    }

                    if ("ROLLBACK".Equals(severity, StringComparison.OrdinalIgnoreCase))
                    {
                        // ROLLBACK severity later lets SetServerTxnState notify the SDK when the
                        // drained state changes to 'I' and autocommit is off.
                        rollbackAPI = true;
                    }
                }
                else if (ex is Melnolia.Data.Internal.DotNetDSI.DataEngine.OperationCanceledException)
                {
                    // A cancelled operation is followed by draining, whatever sync the caller
                    // passed.
                    sync = false;
                }
                else if (CurrentCopyExecutor != null)
                {
                    // During a copy the server is told of the failure with a copy error message
                    // carrying the inner exception, or the exception itself, and the stream is
                    // then drained.
                    Exception e = ex.InnerException != null ? ex.InnerException : ex;
                    ProtocolStream.SendMessage(new CopyErrorRequestMessage(e));
                    sync = false;
                }
                else
                {
                    // Any other error only checks that the socket is still open.
                    sync = true;
                }

                ResponseMessage message = null;
                if (sync)
                {
                    // With ThrowExceptions a closed socket raises an exception; if it is a
                    // DSIException, the handler below disconnects and rethrows it.
                    ProtocolStream.SocketIsOpen(ExceptionFlag.ThrowExceptions);
                }
                else
                {
                    // draining comm channel (i.a. prepare for sync)
                    message = ProtocolStream.ReadMessage(); // we must check for readyForQuery..
                    // Messages are read and discarded until ReadyForQuery, and that message is
                    // kept for its transaction state.
                    while (message.Type != MessageType.ReadyForQuery)
                    {
                        message = ProtocolStream.ReadMessage();
                    }
                }

                // These fields are reset only after the socket check or the drain succeeded; if
                // either throws, they keep their values.
                InLRS = false;
                CurrentCopyExecutor = null;
                CurrentResult = null;

                // Only the drain path reads a message, so the sync path leaves ServerTxnState
                // unchanged.
                if (message != null)
                {
                    // get the txn status and check for rollback
                    SetServerTxnState(((ReadyForQueryResponseMessage)message).TxnState, rollbackAPI, false);
                }
            }
            catch (TransactionStateException)
            {
            }
            catch (DSIException ex2)
            {
                // Recovery itself failed: the error is logged, a live connection is disconnected,
                // and the recovery error, not the original one, is thrown; a
                // TransactionStateException from the listener is instead swallowed by the handler
                // above.
                LogUtilities.LogError(m_log, ex2);
                if (IsAlive)
                {
                    Disconnect();
                }
                throw ex2;
            }
        }

        /// Makes a statement name
        /// 
        /// <summary>Make statement name.</summary>
        ///
        /// <returns>A string.</returns>
        public string MakeStatementName()
        {
            // Increments the counter atomically and builds the name from it; the first call on a
            // connection gives "s1" and the next "s2".
            Interlocked.Increment(ref m_statementCounter);
            return "s" + m_statementCounter;
        }

        public string CatalogName
        {
            get
            {
                // Returns SQL text for the catalog: the bare word NULL when three-part naming is
                // off, otherwise the database name in single quotes, so database sales gives
                // 'sales'.
                if (!UseThreePartNaming) return "NULL";
                else return "'" + Database + "'";
            }
        }

        /// <summary>Sets the connection properties.</summary>
        private void SetConnectionProperties()
        {
            // Every call below goes to base.SetProperty with no server statement, since none of
            // these keys is autocommit, isolation or access mode, and each needs m_isConnected to
            // be true or SetProperty drops it. A DSIException from any call ends the sequence at
            // that point and is swallowed, so the later properties stay unset.
            try
            {
                //default values
                SetProperty(ConnectionPropertyKey.DSI_CONN_ACCESSIBLE_PROCEDURES, "N");
                SetProperty(ConnectionPropertyKey.DSI_CONN_ACCESSIBLE_TABLES, "N");
                // With three-part naming off the current catalog is stored as null.
                SetProperty(ConnectionPropertyKey.DSI_CONN_CURRENT_CATALOG, UseThreePartNaming ? Database : null);

                // Flags are combined in a ulong and cast to uint when stored; the same variable is
                // reused for each capability set below.
                ulong capabilities = (ulong)(AggregateFunctions.AF_ALL |
                    AggregateFunctions.AF_AVG |
                    AggregateFunctions.AF_COUNT |
                    AggregateFunctions.AF_DISTINCT |
                    AggregateFunctions.AF_MAX |
                    AggregateFunctions.AF_MIN |
                    AggregateFunctions.AF_SUM);
                SetProperty(ConnectionPropertyKey.DSI_CONN_AGGREGATE_FUNCTIONS,
                    (uint)capabilities);
                SetProperty(ConnectionPropertyKey.DSI_CONN_ALTER_DOMAIN, 0U);
                capabilities = (ulong)(AlterTable.AT_ADD_COLUMN_SINGLE |
                    AlterTable.AT_ADD_CONSTRAINT |
                    AlterTable.AT_CONSTRAINT_NAME_DEFINITION |
                    AlterTable.AT_ADD_COLUMN_DEFAULT |
                    AlterTable.AT_ADD_TABLE_CONSTRAINT |
                    AlterTable.AT_DROP_COLUMN_DEFAULT |
                    AlterTable.AT_DROP_TABLE_CONSTRAINT_CASCADE |
                    AlterTable.AT_DROP_TABLE_CONSTRAINT_RESTRICT |
                    AlterTable.AT_SET_COLUMN_DEFAULT);
                SetProperty(ConnectionPropertyKey.DSI_CONN_ALTER_TABLE,
                    (uint)capabilities);
                SetProperty(ConnectionPropertyKey.DSI_CONN_BATCH_ROW_COUNT,
                    (uint)BatchCountPermissions.BP_ROW_COUNT_EXPLICIT);
                capabilities = (ulong)(BatchSupportAttribute.BP_EXECUTE |
                    BatchSupportAttribute.BP_SELECTEXECUTE);
                SetProperty(ConnectionPropertyKey.DSI_CONN_BATCH_SUPPORT, (uint)capabilities);
                SetProperty(ConnectionPropertyKey.DSI_CONN_BOOKMARK_PERSISTENCE, 0U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_CATALOG_LOCATION, (ushort)CatalogLocation.CL_START);
                SetProperty(ConnectionPropertyKey.DSI_CONN_CATALOG_NAME, "Y");
                SetProperty(ConnectionPropertyKey.DSI_CONN_CATALOG_NAME_SEPARATOR, ".");
                SetProperty(ConnectionPropertyKey.DSI_CONN_CATALOG_TERM, "catalog");
                capabilities = (ulong)(UsagePermissions.U_DATA_MANIPULATION |
                    UsagePermissions.U_TABLE_DEF |
                    UsagePermissions.U_PRIVILEDGE_DEF);
                SetProperty(ConnectionPropertyKey.DSI_CONN_CATALOG_USAGE,
                    (uint)capabilities);
                SetProperty(ConnectionPropertyKey.DSI_CONN_COLLATION_SEQ, "");
                SetProperty(ConnectionPropertyKey.DSI_CONN_COLUMN_ALIAS, "Y");
                SetProperty(ConnectionPropertyKey.DSI_CONN_CONCAT_NULL_BEHAVIOR, (ushort)ConcatNullBehavior.CB_NULL);

                // The varchar and wide-varchar conversion masks gain the CVT_LONGVARCHAR bit only
                // when long strings are enabled.
                uint varcharConversions = 1831423U | (AreLongStringsEnabled ? (uint)ConvertFunction.CVT_LONGVARCHAR : 0U);

                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_BIGINT_CONVERSIONS, 1597951U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_BINARY_CONVERSIONS, 3072U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_BIT_CONVERSIONS, 4353U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_CHAR_CONVERSIONS, 1831423U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_DATE_CONVERSIONS, 164097U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_DECIMAL_CONVERSIONS, 25087U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_DOUBLE_CONVERSIONS, 25087U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_FLOAT_CONVERSIONS, 25087U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_INTEGER_CONVERSIONS, 1597951U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_INTERVAL_YEAR_MONTH_CONVERSIONS, 549145L);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_INTERVAL_DAY_TIME_CONVERSIONS, 1138969L);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_NUMERIC_CONVERSIONS, 25087U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_REAL_CONVERSIONS, 25087U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_SMALLINT_CONVERSIONS, 1597951U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_TIME_CONVERSIONS, 1114369U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_TIMESTAMP_CONVERSIONS, 229633U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_TINYINT_CONVERSIONS, 1597951U);
                // Varbinary conversions are 3072, or 3072 | 262144 = 265216 when long strings are
                // enabled.
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_VARBINARY_CONVERSIONS, (uint) (3072 | (AreLongStringsEnabled ? 262144 : 0)));
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_VARCHAR_CONVERSIONS, varcharConversions);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_WCHAR_CONVERSIONS, 1831423U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_WVARCHAR_CONVERSIONS, varcharConversions);
                // The long types report conversion bits only when long strings are enabled, and 0
                // otherwise.
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_LONGVARBINARY_CONVERSIONS, (uint)(AreLongStringsEnabled ? (uint)ConvertFunction.CVT_LONGVARBINARY : 0));
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_LONGVARCHAR_CONVERSIONS, (uint)(AreLongStringsEnabled ? (uint)ConvertFunction.CVT_LONGVARBINARY : 0));

                SetProperty(ConnectionPropertyKey.DSI_CONN_CORRELATION_NAME, (ushort)CorrelationName.CN_ANY);
                SetProperty(ConnectionPropertyKey.DSI_CONN_CREATE_ASSERTION, 0U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_CREATE_CHARACTER_SET, 0U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_CREATE_COLLATION, 0U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_CREATE_DOMAIN, 0U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_CONVERT_FUNCTIONS, (uint)ConvertFunction.FN_CVT_CAST);
                capabilities = (ulong)(CreateSchema.CS_CREATE_SCHEMA |
                    CreateSchema.CS_AUTHORIZATION);
                SetProperty(ConnectionPropertyKey.DSI_CONN_CREATE_SCHEMA,
                    (uint)(capabilities));
                capabilities = (ulong)(CreateTable.CT_LOCAL_TEMPORARY |
                    CreateTable.CT_COMMIT_DELETE |
                    CreateTable.CT_COLUMN_DEFAULT |
                    CreateTable.CT_CREATE_TABLE);
                SetProperty(ConnectionPropertyKey.DSI_CONN_CREATE_TABLE,
                    (uint)capabilities);
                SetProperty(ConnectionPropertyKey.DSI_CONN_CREATE_TRANSLATION, 0U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_CREATE_VIEW,
                    (uint)CreateView.CV_CREATE_VIEW);
                SetProperty(ConnectionPropertyKey.DSI_CONN_CURSOR_COMMIT_BEHAVIOR, (ushort)CursorCommitBehavior.CB_CLOSE);
                SetProperty(ConnectionPropertyKey.DSI_CONN_CURSOR_ROLLBACK_BEHAVIOR, (ushort)CursorRollbackBehavior.CRB_CLOSE);
                SetProperty(ConnectionPropertyKey.DSI_CONN_CURSOR_SENSITIVITY, 1UL);
                capabilities = (ulong)(DatetimeLiteralSupport.DL_SQL92_DATE |
                    DatetimeLiteralSupport.DL_SQL92_TIME |
                    DatetimeLiteralSupport.DL_SQL92_TIMESTAMP |
                    DatetimeLiteralSupport.DL_INTERVAL_YEAR |
                    DatetimeLiteralSupport.DL_INTERVAL_MONTH |
                    DatetimeLiteralSupport.DL_INTERVAL_DAY |
                    DatetimeLiteralSupport.DL_INTERVAL_HOUR |
                    DatetimeLiteralSupport.DL_INTERVAL_MINUTE |
                    DatetimeLiteralSupport.DL_INTERVAL_SECOND |
                    DatetimeLiteralSupport.DL_INTERVAL_DAY_TO_HOUR |
                    DatetimeLiteralSupport.DL_INTERVAL_DAY_TO_MINUTE |
                    DatetimeLiteralSupport.DL_INTERVAL_DAY_TO_SECOND |
                    DatetimeLiteralSupport.DL_INTERVAL_HOUR_TO_MINUTE |
                    DatetimeLiteralSupport.DL_INTERVAL_HOUR_TO_SECOND |
                    DatetimeLiteralSupport.DL_INTERVAL_MINUTE_TO_SECOND |
                    DatetimeLiteralSupport.DL_INTERVAL_YEAR_TO_MONTH);
                SetProperty(ConnectionPropertyKey.DSI_CONN_DATETIME_LITERALS,
                    (uint)capabilities);
                SetProperty(ConnectionPropertyKey.DSI_CONN_DBMS_NAME, Resources.SERVER_PRODUCT_NAME);
                // Stores whatever ServerVersion holds at this point in Connect.
                SetProperty(ConnectionPropertyKey.DSI_CONN_DBMS_VER, ServerVersion);

                SetProperty(ConnectionPropertyKey.DSI_CONN_DDL_INDEX, 0U);
                // The same two isolation levels are combined here for the default isolation
                // property and again near the end for the isolation options.
                capabilities = (ulong)(TransactionIsolationLevel.TXN_READ_COMMITTED |
                    TransactionIsolationLevel.TXN_SERIALIZABLE);
                SetProperty(ConnectionPropertyKey.DSI_CONN_DEFAULT_TXN_ISOLATION,
                    (uint)capabilities);
                SetProperty(ConnectionPropertyKey.DSI_CONN_DESCRIBE_PARAMETER, "N");
                SetProperty(ConnectionPropertyKey.DSI_CONN_DROP_ASSERTION, 0U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_DROP_CHARACTER_SET, 0U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_DROP_COLLATION, 0U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_DROP_DOMAIN, 0U);
                capabilities = (ulong)(DropSchema.DS_DROP_RESTRICT |
                    DropSchema.DS_DROP_CASCADE |
                    DropSchema.DS_DROP_SCHEMA);
                SetProperty(ConnectionPropertyKey.DSI_CONN_DROP_SCHEMA,
                    (uint)capabilities);
                capabilities = (ulong)(DropTable.DT_DROP_RESTRICT |
                    DropTable.DT_DROP_CASCADE |
                    DropTable.DT_DROP_TABLE);
                SetProperty(ConnectionPropertyKey.DSI_CONN_DROP_TABLE,
                    (uint)capabilities);
                SetProperty(ConnectionPropertyKey.DSI_CONN_DROP_TRANSLATION, 0U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_DROP_VIEW,
                    (uint)DropView.DV_DROP_VIEW);
                SetProperty(ConnectionPropertyKey.DSI_CONN_DYNAMIC_CURSOR_ATTRIBUTES1, 0U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_DYNAMIC_CURSOR_ATTRIBUTES2, 0U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_EXPRESSIONS_IN_ORDERBY, "Y");
                SetProperty(ConnectionPropertyKey.DSI_CONN_FORWARD_ONLY_CURSOR_ATTRIBUTES1, 0U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_FORWARD_ONLY_CURSOR_ATTRIBUTES2, 0U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_GROUP_BY, (ushort)GroupByName.GB_GROUP_BY_CONTAINS_SELECT);

                SetProperty(ConnectionPropertyKey.DSI_CONN_IDENTIFIER_CASE, (ushort)IdentifierCase.IC_MIXED);
                SetProperty(ConnectionPropertyKey.DSI_CONN_IDENTIFIER_QUOTE_CHAR, "\"");
                SetProperty(ConnectionPropertyKey.DSI_CONN_INDEX_KEYWORDS, 0U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_INFO_SCHEMA_VIEWS, 0U);
                capabilities = (ulong)(InsertStatement.IS_INSERT_VALUES |
                    InsertStatement.IS_INSERT_SELECT |
                    InsertStatement.IS_INSERT_SELECTREF);
                SetProperty(ConnectionPropertyKey.DSI_CONN_INSERT_STATEMENT,
                    (uint)capabilities);
                SetProperty(ConnectionPropertyKey.DSI_CONN_INTEGRITY, "N");
                SetProperty(ConnectionPropertyKey.DSI_CONN_KEYSET_CURSOR_ATTRIBUTES1, 0U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_KEYSET_CURSOR_ATTRIBUTES2, 0U);

                // AX_CHAR_LITERAL_LEN (0) is used for the catalog-name, column-count,
                // concurrent-activity, cursor-name and tables-in-select limits, and
                // AX_IDENTIFIER_LEN (128) for column, identifier, procedure, schema, table and
                // user name lengths.
                byte AX_CHAR_LITERAL_LEN = 0;
                byte AX_IDENTIFIER_LEN = 128;

                SetProperty(ConnectionPropertyKey.DSI_CONN_LIKE_ESCAPE_CLAUSE, "Y");
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_ASYNC_CONCURRENT_STATEMENTS, 0U);
                // Binary and character literal limits are 32000000 when long strings are enabled
                // and 0 otherwise.
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_BINARY_LITERAL_LEN, (uint)(AreLongStringsEnabled ? 32000000 : 0));
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_CATALOG_NAME_LEN, (ushort)AX_CHAR_LITERAL_LEN);
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_CHAR_LITERAL_LEN, (uint)(AreLongStringsEnabled ? 32000000 : 0));
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_COLUMN_NAME_LEN, (ushort)AX_IDENTIFIER_LEN);
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_COLUMNS_IN_GROUP_BY, (ushort)AX_CHAR_LITERAL_LEN);
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_COLUMNS_IN_INDEX, (ushort)AX_CHAR_LITERAL_LEN);
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_COLUMNS_IN_ORDER_BY, (ushort)AX_CHAR_LITERAL_LEN);
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_COLUMNS_IN_SELECT, (ushort)AX_CHAR_LITERAL_LEN);
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_COLUMNS_IN_TABLE, (char)1600);
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_CONCURRENT_ACTIVITIES, (ushort)AX_CHAR_LITERAL_LEN);
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_CURSOR_NAME_LEN, (ushort)AX_CHAR_LITERAL_LEN);
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_IDENTIFIER_LEN, (ushort)AX_IDENTIFIER_LEN);
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_INDEX_SIZE, 0U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_PROCEDURE_NAME_LEN, (ushort)AX_IDENTIFIER_LEN);
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_ROW_SIZE, 32000000U);
                // Reported as "Y" only when long strings are enabled.
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_ROW_SIZE_INCLUDES_LONG, AreLongStringsEnabled ? "Y" : "N");
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_SCHEMA_NAME_LEN, (ushort)AX_IDENTIFIER_LEN);
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_STATEMENT_LEN, 0U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_TABLE_NAME_LEN, (ushort)AX_IDENTIFIER_LEN);
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_TABLES_IN_SELECT, (ushort)AX_CHAR_LITERAL_LEN);
                SetProperty(ConnectionPropertyKey.DSI_CONN_MAX_USER_NAME_LEN, (ushort)AX_IDENTIFIER_LEN);
                SetProperty(ConnectionPropertyKey.DSI_CONN_MULT_RESULT_SETS, "Y");
                SetProperty(ConnectionPropertyKey.DSI_CONN_MULTIPLE_ACTIVE_TXN, "Y");
                SetProperty(ConnectionPropertyKey.DSI_CONN_NON_NULLABLE_COLUMNS, (ushort)NonNullableColumns.NNC_NON_NULL);
                SetProperty(ConnectionPropertyKey.DSI_CONN_NULL_COLLATION, (ushort)NullCollation.NC_LOW);
                capabilities = (ulong)(NumericFunctions.CO_NF_ABS |
                    NumericFunctions.CO_NF_ACOS |
                    NumericFunctions.CO_NF_ASIN |
                    NumericFunctions.CO_NF_ATAN |
                    NumericFunctions.CO_NF_ATAN2 |
                    NumericFunctions.CO_NF_CEILING |
                    NumericFunctions.CO_NF_COS |
                    NumericFunctions.CO_NF_COT |
                    NumericFunctions.CO_NF_DEGREES |
                    NumericFunctions.CO_NF_EXP |
                    NumericFunctions.CO_NF_FLOOR |
                    NumericFunctions.CO_NF_LOG |
                    NumericFunctions.CO_NF_MOD |
                    NumericFunctions.CO_NF_PI |
                    NumericFunctions.CO_NF_POWER |
                    NumericFunctions.CO_NF_RADIANS |
                    NumericFunctions.CO_NF_RAND |
                    NumericFunctions.CO_NF_ROUND |
                    NumericFunctions.CO_NF_SIGN |
                    NumericFunctions.CO_NF_SIN |
                    NumericFunctions.CO_NF_SQRT |
                    NumericFunctions.CO_NF_TAN |
                    NumericFunctions.CO_NF_TRUNCATE);
                SetProperty(ConnectionPropertyKey.DSI_CONN_NUMERIC_FUNCTIONS,
                    (uint)capabilities);
                SetProperty(ConnectionPropertyKey.DSI_CONN_ODBC_SQL_CONFORMANCE,
                    (short)ODBCConformance.OAC_LEVEL1);
                capabilities = (ulong)(OuterJoinSupport.OJ_ALL_COMPARISON_OPS |
                    OuterJoinSupport.OJ_FULL |
                    OuterJoinSupport.OJ_INNER |
                    OuterJoinSupport.OJ_LEFT |
                    OuterJoinSupport.OJ_NESTED |
                    OuterJoinSupport.OJ_NOT_ORDERED |
                    OuterJoinSupport.OJ_RIGHT);
                SetProperty(ConnectionPropertyKey.DSI_CONN_OJ_CAPABILITIES,
                    (uint)capabilities);
                SetProperty(ConnectionPropertyKey.DSI_CONN_ORDER_BY_COLUMNS_IN_SELECT, "N");
                SetProperty(ConnectionPropertyKey.DSI_CONN_PARAM_ARRAY_ROW_COUNTS, (uint)ParameterArrayRowCounts.PARC_BATCH);
                SetProperty(ConnectionPropertyKey.DSI_CONN_PARAM_ARRAY_SELECTS, (uint)ParameterArraySelects.PAS_BATCH);

                // Markers are built from this format, so string.Format("@{0}", "id") gives "@id";
                // the marker pattern matches names made of ASCII letters, digits, underscore, $
                // and #, while the name pattern allows Unicode letters, letter numbers and decimal
                // digits.
                SetProperty(ConnectionPropertyKey.DSI_CONN_PARAM_MARKER_FORMAT, "@{0}");
                SetProperty(ConnectionPropertyKey.DSI_CONN_PARAM_MARKER_PATTERN, "([A-Za-z0-9_$#]*)");
                SetProperty(ConnectionPropertyKey.DSI_CONN_PARAM_NAME_PATTERN, "[\\p{Lu}\\p{Ll}\\p{Lt}\\p{Lm}\\p{Lo}\\p{Nl}\\p{Nd}]*");
                // Parameter names are limited to 255 characters; this value is stored as a boxed
                // int.
                SetProperty(ConnectionPropertyKey.DSI_CONN_PARAM_NAME_MAX_LENGTH, 255);

                SetProperty(ConnectionPropertyKey.DSI_CONN_PROCEDURE_TERM, "function");
                SetProperty(ConnectionPropertyKey.DSI_CONN_PROCEDURES, "N");
                SetProperty(ConnectionPropertyKey.DSI_CONN_QUOTED_IDENTIFIER_CASE, (ushort)IdentifierCase.IC_MIXED);
                SetProperty(ConnectionPropertyKey.DSI_CONN_ROW_UPDATES, "N");
                SetProperty(ConnectionPropertyKey.DSI_CONN_SCHEMA_TERM, "schema");
                capabilities = (ulong)(UsagePermissions.U_DATA_MANIPULATION |
                    UsagePermissions.U_TABLE_DEF |
                    UsagePermissions.U_PRIVILEDGE_DEF);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SCHEMA_USAGE,
                    (uint)capabilities);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SEARCH_PATTERN_ESCAPE, "\\");
                // Server holds the host name read from the required host setting.
                SetProperty(ConnectionPropertyKey.DSI_CONN_SERVER_NAME, Server);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SPECIAL_CHARACTERS, "");
                SetProperty(ConnectionPropertyKey.DSI_CONN_SQL_CONFORMANCE, (uint)SQLConformance.SC_SQL92_ENTRY);
                capabilities = (ulong)(Sql92Datetime.SD_CURRENT_DATE |
                    Sql92Datetime.SD_CURRENT_TIME |
                    Sql92Datetime.SD_CURRENT_TIMESTAMP);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SQL92_DATETIME_FUNCTIONS,
                    (uint)capabilities);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SQL92_FOREIGN_KEY_DELETE_RULE, 0U);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SQL92_FOREIGN_KEY_UPDATE_RULE, 0U);
                capabilities = (ulong)(Sql92Grant.SG_SELECT_TABLE |
                    Sql92Grant.SG_INSERT_TABLE |
                    Sql92Grant.SG_UPDATE_TABLE |
                    Sql92Grant.SG_DELETE_TABLE |
                    Sql92Grant.SG_REFERENCES_TABLE |
                    Sql92Grant.SG_WITH_GRANT_OPTION);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SQL92_GRANT,
                    (uint)capabilities);
                capabilities = (ulong)(Sql92NumericValueFunctions.SV_BIT_LENGTH |
                    Sql92NumericValueFunctions.SV_OCTET_LENGTH |
                    Sql92NumericValueFunctions.SV_POSITION |
                    Sql92NumericValueFunctions.SV_CHARACTER_LENGTH);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SQL92_NUMERIC_VALUE_FUNCTIONS,
                    (uint)capabilities);
                capabilities = (ulong)(Sql92Predicates.SP_BETWEEN |
                    Sql92Predicates.SP_COMPARISON |
                    Sql92Predicates.SP_EXISTS |
                    Sql92Predicates.SP_IN |
                    Sql92Predicates.SP_ISNOTNULL |
                    Sql92Predicates.SP_ISNULL |
                    Sql92Predicates.SP_QUANTIFIED_COMPARISON |
                    Sql92Predicates.SP_OVERLAPS);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SQL92_PREDICATES,
                    (uint)capabilities);
                capabilities = (ulong)(Sql92RelationalJoinOperators.SQ_JOINOPER_CROSS |
                    Sql92RelationalJoinOperators.SQ_JOINOPER_FULLOUTER |
                    Sql92RelationalJoinOperators.SQ_JOINOPER_INNER |
                    Sql92RelationalJoinOperators.SQ_JOINOPER_NATURAL |
                    Sql92RelationalJoinOperators.SQ_JOINOPER_LEFTOUTER |
                    Sql92RelationalJoinOperators.SQ_JOINOPER_RIGHTOUTER);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SQL92_RELATIONAL_JOIN_OPERATORS,
                    (uint)capabilities);
                capabilities = (ulong)(Sql92Revoke.SR_DELETE_TABLE |
                    Sql92Revoke.SR_REVOKE_CASCADE |
                    Sql92Revoke.SR_REFERENCES_TABLE |
                    Sql92Revoke.SR_INSERT_TABLE |
                    Sql92Revoke.SR_UPDATE_TABLE |
                    Sql92Revoke.SR_SELECT_TABLE |
                    Sql92Revoke.SR_GRANT_OPTION);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SQL92_REVOKE,
                    (uint)capabilities);
                capabilities = (ulong)(Sql92RowValueConstructor.SRVC_DEFAULT |
                    Sql92RowValueConstructor.SRVC_NULL |
                    Sql92RowValueConstructor.SRVC_VALUE_EXPRESSION);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SQL92_ROW_VALUE_CONSTRUCTOR,
                    (uint)capabilities);
                capabilities = (ulong)(Sql92StringFunctions.SSF_CONVERT |
                    Sql92StringFunctions.SSF_LOWER |
                    Sql92StringFunctions.SSF_SUBSTRING |
                    Sql92StringFunctions.SSF_TRANSLATE |
                    Sql92StringFunctions.SSF_TRIM_BOTH |
                    Sql92StringFunctions.SSF_TRIM_LEADING |
                    Sql92StringFunctions.SSF_TRIM_TRAILING);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SQL92_STRING_FUNCTIONS,
                    (uint)capabilities);
                capabilities = (ulong)(Sql92VaueExpressions.SVE_CASE |
                    Sql92VaueExpressions.SVE_CAST |
                    Sql92VaueExpressions.SVE_NULLIF |
                    Sql92VaueExpressions.SVE_COALESCE);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SQL92_VALUE_EXPRESSIONS,
                    (uint)capabilities);
                SetProperty(ConnectionPropertyKey.DSI_CONN_STATIC_CURSOR_ATTRIBUTES1,
                    (uint)CursorAttributes.CA_NEXT);
                SetProperty(ConnectionPropertyKey.DSI_CONN_STATIC_CURSOR_ATTRIBUTES2, 0U);
                capabilities = (ulong)(StringFunctions.CO_SF_ASCII |
                    StringFunctions.CO_SF_BIT_LENGTH |
                    StringFunctions.CO_SF_CHAR |
                    StringFunctions.CO_SF_CHAR_LENGTH |
                    StringFunctions.CO_SF_CONCAT |
                    StringFunctions.CO_SF_INSERT |
                    StringFunctions.CO_SF_LCASE |
                    StringFunctions.CO_SF_LEFT |
                    StringFunctions.CO_SF_LOCATE |
                    StringFunctions.CO_SF_LENGTH |
                    StringFunctions.CO_SF_LTRIM |
                    StringFunctions.CO_SF_OCTET_LENGTH |
                    StringFunctions.CO_SF_POSITION |
                    StringFunctions.CO_SF_REPEAT |
                    StringFunctions.CO_SF_REPLACE |
                    StringFunctions.CO_SF_RIGHT |
                    StringFunctions.CO_SF_RTRIM |
                    StringFunctions.CO_SF_SPACE |
                    StringFunctions.CO_SF_SUBSTRING |
                    StringFunctions.CO_SF_UCASE);
                SetProperty(ConnectionPropertyKey.DSI_CONN_STRING_FUNCTIONS,
                    (uint)capabilities);
                capabilities = (ulong)(SupportedSubqueriesFlags.SQ_COMPARISON |
                    SupportedSubqueriesFlags.SQ_EXISTS |
                    SupportedSubqueriesFlags.SQ_IN |
                    SupportedSubqueriesFlags.SQ_QUANTIFIED |
                    SupportedSubqueriesFlags.SQ_CORRELATED_SUBQUERY);
                SetProperty(ConnectionPropertyKey.DSI_CONN_SUBQUERIES,
                    (uint)capabilities);
                // The flags are cast to uint one by one and combined directly, without the
                // capabilities variable.
                SetProperty(ConnectionPropertyKey.DSI_CONN_SYSTEM_FUNCTIONS,
                    (uint)SystemFunctions.SF_USERNAME |
                    (uint)SystemFunctions.SF_DATABASE |
                    (uint)SystemFunctions.SF_IFNULL);
                SetProperty(ConnectionPropertyKey.DSI_CONN_TABLE_TERM, "table");
                capabilities = (ulong)(TimeDateIntervals.TS_FRAC_SECOND |
                    TimeDateIntervals.TS_MINUTE |
                    TimeDateIntervals.TS_HOUR |
                    TimeDateIntervals.TS_DAY |
                    TimeDateIntervals.TS_WEEK |
                    TimeDateIntervals.TS_MONTH |
                    TimeDateIntervals.TS_QUARTER |
                    TimeDateIntervals.TS_YEAR);
                SetProperty(ConnectionPropertyKey.DSI_CONN_TIMEDATE_ADD_INTERVALS,
                    (uint)capabilities);
                // The same interval set built for the add intervals is stored for the diff
                // intervals.
                SetProperty(ConnectionPropertyKey.DSI_CONN_TIMEDATE_DIFF_INTERVALS,
                    (uint)capabilities);
                capabilities = (ulong)(TimeDateFunctions.CO_TD_CURRENT_DATE |
                    TimeDateFunctions.CO_TD_CURRENT_TIME |
                    TimeDateFunctions.CO_TD_CURRENT_TIMESTAMP |
                    TimeDateFunctions.CO_TD_DAYOFWEEK |
                    TimeDateFunctions.CO_TD_DAYOFMONTH |
                    TimeDateFunctions.CO_TD_DAYOFYEAR |
                    TimeDateFunctions.CO_TD_EXTRACT |
                    TimeDateFunctions.CO_TD_HOUR |
                    TimeDateFunctions.CO_TD_MINUTE |
                    TimeDateFunctions.CO_TD_MONTH |
                    TimeDateFunctions.CO_TD_NOW |
                    TimeDateFunctions.CO_TD_QUARTER |
                    TimeDateFunctions.CO_TD_SECOND |
                    TimeDateFunctions.CO_TD_TIMESTAMPADD |
                    TimeDateFunctions.CO_TD_TIMESTAMPDIFF |
                    TimeDateFunctions.CO_TD_WEEK |
                    TimeDateFunctions.CO_TD_YEAR);
                SetProperty(ConnectionPropertyKey.DSI_CONN_TIMEDATE_FUNCTIONS,
                    (uint)capabilities);
                SetProperty(ConnectionPropertyKey.DSI_CONN_TXN_CAPABLE,
                    (ushort)TransactionSupport.TC_ALL);
                capabilities = (ulong)(TransactionIsolationLevel.TXN_READ_COMMITTED |
                    TransactionIsolationLevel.TXN_SERIALIZABLE);
                SetProperty(ConnectionPropertyKey.DSI_CONN_TXN_ISOLATION_OPTION,
                    (uint)capabilities);
                SetProperty(ConnectionPropertyKey.DSI_CONN_UNION, (uint)SetQueryOperation.UN_UNION | (uint)SetQueryOperation.UN_UNION_ALL);

            }
            catch (DSIException)
            {
            }
        }

        public VMetadataSource GetMetadataSource(MetadataSourceID metadataType, IDictionary<MetadataSourceColumnTag, string> restrictions,
            string escapeChar, string identifierQuoteChar, bool filterAsIdentifier)
        {
            // Creates a new VMetadataSource on every call, bound to this connection, with the
            // given restrictions and the escape and quote characters.
            return new VMetadataSource(this, metadataType, restrictions, escapeChar, identifierQuoteChar, filterAsIdentifier);
        }
    }
}
