/*
 * Implements an ADO.NET connection over a DSI driver layer, together with a static logger that
 * tags each message with its caller. SLog lets a message through only when its level is enabled
 * and the caller's namespace matches. It then forwards the message to a shared ILogger, which may
 * start as a preload file logger and is replaced by the driver's log. SConnection parses its
 * connection string into a case-insensitive dictionary and creates the process-wide driver and
 * data-engine singletons once, under a lock. On each Open it then builds an environment and a DSI
 * connection, checks required settings and connects. HasTransaction tracks the active transaction
 * and switches DSI autocommit while the connection is open, driven both by BeginTransaction and by
 * the DSI connection's begin, commit and rollback notifications.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Internal.ADO.Net.Properties;

namespace Melnolia.Data.Internal.ADO.Net
{
    using System = global::System;

    #region SLog

    /// <summary>
    /// Every logging entry point checks the level first and only then walks the stack, so building
    /// a StackTrace is paid for only by messages that may actually be written.
    /// </summary>
    internal static class SLog
    {
        // Preloading the logger (i.e. creating the logger before an error occurs) is intended only for debugging purposes.
        // It is unsupported in production environments.
        private const string REGISTRY_PRELOADLOGGING_VALUE = "C#PreloadLogging";

        /// <summary>
        /// Master switch; logging also needs a non-null Log that itself reports being enabled.
        /// </summary>
        private static bool m_IsEnabled;

        static SLog()
        {
            m_IsEnabled = true;
        }

        internal static bool IsEnabled
        {
            get
            {
                // Short-circuit order matters: Log is tested for null before its IsEnabled is
                // read, and ShouldLogLevel relies on this to read Log.Level safely.
                return m_IsEnabled &&
                    Log != null && Log.IsEnabled;
            }

            set
            {
                m_IsEnabled = value;
            }
        }

        internal static ILogger Log
        {
            get;
            set;
        }

        internal static bool ShouldLogLevel(LogLevel level)
        {
            // A message passes when its level is at or below the configured Log.Level in the
            // LogLevel ordering; the preload logger sets Trace so that trace calls pass.
            return IsEnabled &&
                level <= Log.Level;
        }
        internal static bool ShouldLogNamespace(string namespaceStr)
        {
            // Case-insensitive prefix test: IndexOf returning 0 means the caller's namespace
            // starts with the configured LogNamespace, so a match elsewhere in the string fails.
            // Called only after ShouldLogLevel, so Log is non-null here.
            return namespaceStr.IndexOf(Log.LogNamespace, StringComparison.OrdinalIgnoreCase) == 0;
        }
        internal static void LogError(Exception ex)
        {
            if (!ShouldLogLevel(LogLevel.Error))
            {
                return;
            }

            // Frame 0 is this method and frame 1 is the method that called it, whose namespace,
            // type and name label the entry.
            StackTrace trace = new StackTrace();
            MethodBase method = trace.GetFrame(1).GetMethod();
            if (!ShouldLogNamespace(method.DeclaringType.Namespace))
            {
                return;
            }

            string functionName = method.Name;
            // Constructors report their name as ".ctor", so the declaring type name is logged
            // instead.
            if (method.IsConstructor)
            {
                functionName = method.DeclaringType.Name;
            }
            // The exception's message and its stack trace are joined on separate lines into one
            // entry.
            Log.LogError(method.DeclaringType.Namespace, method.DeclaringType.Name, functionName, ex.Message + Environment.NewLine + ex.StackTrace);
        }

        /// <summary>
        /// Same caller lookup as the exception overload, but the given text is logged as it stands.
        /// </summary>
        internal static void LogError(string message)
        {
            if (!ShouldLogLevel(LogLevel.Error))
            {
                return;
            }

            StackTrace trace = new StackTrace();
            MethodBase method = trace.GetFrame(1).GetMethod();
            if (!ShouldLogNamespace(method.DeclaringType.Namespace))
            {
                return;
            }

            string functionName = method.Name;
            if (method.IsConstructor)
            {
                functionName = method.DeclaringType.Name;
            }
            Log.LogError(method.DeclaringType.Namespace, method.DeclaringType.Name, functionName, message);
        }

        /// <summary>
        /// Same as LogError(string), but gated on the Warning level.
        /// </summary>
        internal static void LogWarning(string message)
        {
            if (!ShouldLogLevel(LogLevel.Warning))
            {
                return;
            }

            StackTrace trace = new StackTrace();
            MethodBase method = trace.GetFrame(1).GetMethod();
            if (!ShouldLogNamespace(method.DeclaringType.Namespace))
            {
                return;
            }

            string functionName = method.Name;
            if (method.IsConstructor)
            {
                functionName = method.DeclaringType.Name;
            }
            Log.LogWarning(method.DeclaringType.Namespace, method.DeclaringType.Name, functionName, message);
        }

        /// <summary>
        /// Logs the calling method's name followed by "()" at Trace level, without argument values.
        /// </summary>
        internal static void LogFunctionEntrance()
        {
            if (!ShouldLogLevel(LogLevel.Trace))
            {
                return;
            }

            StackTrace trace = new StackTrace();
            MethodBase method = trace.GetFrame(1).GetMethod();
            if (!ShouldLogNamespace(method.DeclaringType.Namespace))
            {
                return;
            }

            string functionName = method.Name;
            if (method.IsConstructor)
            {
                functionName = method.DeclaringType.Name;
            }
            Log.LogFunctionEntrance(method.DeclaringType.Namespace, method.DeclaringType.Name,
                functionName + "()", LogLevel.Trace);
        }

        /// <summary>
        /// Builds a call signature from the arguments. For example, BeginTransaction logs
        /// BeginTransaction(Unspecified), and GetSchema with "Tables" and an array {a, null} logs
        /// GetSchema("Tables", &lt;a, null&gt;).
        /// </summary>
        public static void LogFunctionEntrance(params object[] parameters)
        {
            if (!ShouldLogLevel(LogLevel.Trace))
            {
                return;
            }

            StackTrace trace = new StackTrace();
            MethodBase method = trace.GetFrame(1).GetMethod();
            if (!ShouldLogNamespace(method.DeclaringType.Namespace))
            {
                return;
            }

            StringBuilder sb;
            if (method.IsConstructor)
            {
                sb = new StringBuilder(method.DeclaringType.Name);
            }
            else
            {
                sb = new StringBuilder(method.Name);
            }

            sb.Append("(");
            // parameters is null only when a caller passes a null array explicitly; a single null
            // argument arrives as a one-element array and prints "null" through the final branch.
            if (parameters == null)
            {
                sb.Append("null");
            }
            else
            {
                bool first = true;
                foreach (object parameter in parameters)
                {
                    // add a comma and a space to separate each of the function parameters
                    if (!first) sb.Append(", ");
                    first = false;

                    // add the parameter to the log
                    if (parameter as string != null)
                    {
                        if (parameter == null)
                        {
                            sb.Append("null");
                        }
                        else
                        {
                            // string parameters will be printed with quotation marks around them
                            sb.Append("\"").Append(parameter).Append("\"");
                        }
                    }
                    // special case collection classes to print out each of its members
                    else if (parameter is System.Collections.IEnumerable)
                    {
                        // Collection members are written inside angle brackets, comma-separated,
                        // with null members printed as "null"; the same flag is reused for the
                        // inner list.
                        sb.Append("<");
                        first = true;
                        foreach (object obj in (System.Collections.IEnumerable)parameter)
                        {
                            if (!first)
                            {
                                sb.Append(", ");
                            }
                            first = false;
                            sb.Append(obj == null ? "null" : obj);
                        }
                        first = false;
                        sb.Append(">");
                    }
                    else
                    {
                        sb.Append(parameter == null ? "null" : parameter);
                    }
                }
            }
            sb.Append(")");

            Log.LogFunctionEntrance(method.DeclaringType.Namespace, method.DeclaringType.Name,
                sb.ToString(), LogLevel.Trace);
        }


        /// <summary>
        /// Trace-level free text, labelled with the caller the same way as the other methods.
        /// </summary>
        internal static void LogTrace(string message)
        {
            if (!ShouldLogLevel(LogLevel.Trace))
            {
                return;
            }

            StackTrace trace = new StackTrace();
            MethodBase method = trace.GetFrame(1).GetMethod();
            if (!ShouldLogNamespace(method.DeclaringType.Namespace))
            {
                return;
            }

            string functionName = method.Name;
            if (method.IsConstructor)
            {
                functionName = method.DeclaringType.Name;
            }
            Log.LogTrace(method.DeclaringType.Namespace, method.DeclaringType.Name, functionName, message);
        }
        /// <summary>
        /// Runs from each SConnection constructor; once any logger exists, including the driver's
        /// log set by Open, it does nothing.
        /// </summary>
        internal static void SetPreloadLogging(bool useRegistry)
        {
            if (Log != null)
                return;

            // Without the registry check, preloading is switched on unconditionally.
            bool preloadLogging = true;

            if (useRegistry)
            {
                try
                {
                    string regValue = Utilities.GetDriverRegistryValue(REGISTRY_PRELOADLOGGING_VALUE) as string;
                    // Only the exact string "1" enables preloading; a missing value, a non-string
                    // value or any other text leaves it off.
                    preloadLogging = "1" == regValue;
                }
                catch
                {
                    // any exceptions - no preloading
                    preloadLogging = false;
                }
            }

            // The preload logger writes to a file named InitialDotNet.log at Trace level until
            // driver creation replaces SLog.Log with the driver's own log.
            if (preloadLogging)
            {
                // create the preload Log
                Log = new DSILogger("InitialDotNet.log");
                Log.Level = LogLevel.Trace;
                IsEnabled = true;
            }
        }
    }

    #endregion

    /// <summary>
    /// Represents a connection to a data source - the Melnolia .NET Data Provider's database Connection type.
    /// </summary>
    [DefaultEvent("Warning")]
    abstract public class SConnection : DbConnection,
        System.ICloneable, ITransactionStateListener
    {
        /// <summary>
        /// Guards the one-time creation of the static DSIDriver and the data-engine singletons
        /// across all connections and threads.
        /// </summary>
        private static object s_SingletonLock = new object();

        /// <summary>
        /// Changed through SetConnectionState and copied by CloneFrom. SetConnectionState fires
        /// StateChange on real transitions, and the shown code only sets Open or Closed.
        /// </summary>
        private System.Data.ConnectionState m_ConnectionState;
        /// <summary>
        /// Created fresh on each Open; Close drops the DSI connection but leaves this reference in
        /// place.
        /// </summary>
        private IEnvironment m_DSIEnvironment;
        /// <summary>
        /// Backing flag for HasTransaction; Close writes it directly to skip the setter's
        /// autocommit change.
        /// </summary>
        private bool m_hasTransaction;
        /// <summary>
        /// Set by BeginTransaction; cleared by Close, or when HasTransaction becomes false while
        /// the connection is open.
        /// </summary>
        private STransaction m_currentTransaction;
        /// <summary>
        /// Delegate behind the InfoMessage event; OnWarning invokes it.
        /// </summary>
        private WarningEventHandler m_infoMessage;

        abstract public System.Object Clone();

        /// <summary>
        /// Subclasses build the driver from the parsed connection settings; Open calls this only
        /// while the static DSIDriver is still null, so it runs until one call succeeds.
        /// </summary>
        protected abstract IDriver CreateDSIDriverInstance(Dictionary<string, object> connectionSettings);

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SConnection class.
        /// </summary>
        protected SConnection()
        {
            // Branding is applied before logging is set up, and only when the overridable
            // GetConfigurationBranding returns non-null.
            string configBranding = GetConfigurationBranding();
            if (configBranding != null)
            {
                Utilities.SetConfigurationBranding(configBranding);
            }

            SLog.SetPreloadLogging(/*useRegistry=*/ true);
            // Starts Closed; with the empty connection string, Open would pass an empty settings
            // dictionary.
            m_ConnectionState = ConnectionState.Closed;
            this.ConnectionString = "";
            // HasTransaction is set while Closed, so the setter only stores the flag and makes no
            // DSI call.
            this.HasTransaction = false;
            // The listener is built around this connection and is handed to the environment and
            // the DSI connection in Open.
            this.WarningListener = new WarningListener(this);
        }

        /// <summary>
        /// Initializes a new instance of the SConnection class when given the string used to open a database.
        /// </summary>
        /// <param name="connectionString">Connection parameters</param>
        protected SConnection(string connectionString) : this()
        {
            // Runs after the parameterless constructor has already applied branding and preload
            // logging; the repeated SetPreloadLogging returns early if that first call created a
            // logger.
            string configBranding = GetConfigurationBranding();
            if (configBranding != null)
            {
                Utilities.SetConfigurationBranding(configBranding);
            }

            SLog.SetPreloadLogging(/*useRegistry=*/ true);
            // Overwrites the empty string set by the chained constructor; nothing is parsed until
            // Open.
            this.ConnectionString = connectionString;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the string used to open the data store.
        /// </summary>
        /// <value>The string used to open the connection.</value>
        [SettingsBindable(true)]
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.All)]
        public override string ConnectionString
        {
            // Plain storage; changing it on an open connection has no effect until the next Open
            // parses it.
            get;
            set;
        }

        /// <summary>
        /// Gets the current database for a connection.
        /// </summary>
        /// <value>The name of the current database for the connection.</value>
        public override string Database
        {
            get
            {
                // A closed connection reports an empty name rather than throwing, unlike
                // ServerVersion.
                if (State == ConnectionState.Closed)
                {
                    return "";
                }

                try
                {
                    // The "as string" cast yields null if the DSI property is not a string.
                    return DSIConnection.GetProperty(ConnectionPropertyKey.DSI_CONN_CURRENT_CATALOG) as string;
                }
                catch (DotNetDSI.DSIException dsiEx)
                {
                    SLog.LogError(dsiEx);
                    // DSI failures are logged and rethrown as the provider's exception type; any
                    // other exception is logged and rethrown unchanged, keeping its stack.
                    throw SExceptionFactory.Instance.CreateException(dsiEx);
                }
                catch (Exception e)
                {
                    SLog.LogError(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets the current database host for an open connection.
        /// </summary>
        /// <value>The current host name, or an empty string if the connection is closed.</value>
        public override string DataSource
        {
            get
            {
                if (State == ConnectionState.Closed)
                {
                    return "";
                }

                try
                {
                    // Reads the server name reported by the DSI connection; a closed connection
                    // already returned "" above.
                    return DSIConnection.GetProperty(ConnectionPropertyKey.DSI_CONN_SERVER_NAME) as string;
                }
                catch (DotNetDSI.DSIException dsiEx)
                {
                    SLog.LogError(dsiEx);
                    throw SExceptionFactory.Instance.CreateException(dsiEx);
                }
                catch (Exception e)
                {
                    SLog.LogError(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Tracks whether a transaction is active. While the connection is open, setting it also
        /// switches DSI autocommit: 0 turns it off for a transaction and 1 turns it back on.
        /// </summary>
        internal bool HasTransaction
        {
            get
            {
                return m_hasTransaction;
            }
            set
            {
                m_hasTransaction = value;
                // On a closed connection only the flag changes, since there is no DSI connection
                // to configure.
                if (ConnectionState.Open == State)
                {
                    if (value)
                    {
                        DSIConnection.SetProperty(ConnectionPropertyKey.DSI_CONN_AUTOCOMMIT, 0U);
                    }
                    else
                    {
                        // Clearing the flag also drops the current transaction object, so later
                        // commit and rollback notifications clear the flag directly.
                        m_currentTransaction = null;
                        DSIConnection.SetProperty(ConnectionPropertyKey.DSI_CONN_AUTOCOMMIT, 1U);
                    }
                }
            }
        }
        /// <summary>
        /// Gets a string that represents the version of the driver of an open connection.
        /// </summary>
        /// <value>The version of the connection driver.</value>
        /// <remarks>The version has the form of major.minor.build, for example "8.5.2". Must have at least a major version.</remarks>
        [Browsable(false)]
        public override string ServerVersion
        {
            get
            {
                // Unlike Database and DataSource, this throws on a closed connection. The version
                // comes from the static driver, not from the server.
                CheckIfConnected();
                try
                {
                    // To preserve performance, we should only get the version from the driver as we don't want to incur round trip server calls.
                    return DSIDriver.GetProperty(DriverPropertyKey.DSI_DRIVER_VER) as string;
                }
                catch (DotNetDSI.DSIException dsiEx)
                {
                    SLog.LogError(dsiEx);
                    throw SExceptionFactory.Instance.CreateException(dsiEx);
                }
                catch (Exception e)
                {
                    SLog.LogError(e);
                    throw;
                }
            }
        }
        /// <summary>
        /// Gets the current state of the connection.
        /// </summary>
        /// <value>One of the <see cref="ConnectionState"/> values. Of importance are <c>Open</c> and <c>Closed</c>.</value>
        [DefaultValue(System.Data.ConnectionState.Closed)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override ConnectionState State
        {
            get
            {
                return m_ConnectionState;
            }
        }
        #endregion

        #region Internal Properties

        /// <summary>
        /// Gets the singleton DSI Driver.
        /// </summary>
        /// <value>Singleton DSI Driver.</value>
        internal static IDriver DSIDriver
        {
            // Static: one driver instance is shared by every SConnection in the process once the
            // first successful Open creates it.
            get;
            private set;
        }

        /// <summary>
        /// Gets the underlying DSI Connection object.
        /// </summary>
        /// <value>Underlying DSI Connection.</value>
        protected internal IConnection DSIConnection
        {
            // Null until Open; Close sets it back to null after a successful disconnect.
            get;
            private set;
        }

        /// <summary>
        /// Shared by reference with clones through CloneFrom.
        /// </summary>
        internal WarningListener WarningListener
        {
            get;
            private set;
        }


        public event WarningEventHandler InfoMessage
        {
            // The synchronized accessors lock on this instance, so concurrent subscribers don't
            // lose updates to the multicast delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_infoMessage += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_infoMessage -= value;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Begins a database transaction.
        /// </summary>
        /// <returns>An object representing the new transaction.</returns>
        protected override System.Data.Common.DbTransaction BeginDbTransaction(System.Data.IsolationLevel isolationLevel)
        {
            // Routes DbConnection.BeginTransaction calls to the typed overload.
            return this.BeginTransaction(isolationLevel);
        }

        /// <summary>
        /// Begins a database transaction.
        /// </summary>
        /// <returns>An object representing the new transaction.</returns>
        public new STransaction BeginTransaction()
        {
            // Unspecified leaves the choice of isolation to CreateTransaction and the transaction
            // type.
            return this.BeginTransaction(System.Data.IsolationLevel.Unspecified);
        }

        /// <summary>
        /// Begins a database transaction.
        /// </summary>
        /// <param name="isolationLevel">Specifies the isolation level for the transaction.</param>
        /// <returns>An object representing the new transaction.</returns>
        public new STransaction BeginTransaction(System.Data.IsolationLevel isolationLevel)
        {
            SLog.LogFunctionEntrance(isolationLevel);
            CheckIfConnected();

            // Only one transaction per connection; a second begin fails until the first one ends.
            if (HasTransaction)
            {
                SLog.LogError(Resources.INVALID_CONN_TRANS);
                throw new InvalidOperationException(Resources.INVALID_CONN_TRANS);
            }

            // The transaction is created before the flag is set, so if CreateTransaction throws,
            // autocommit stays on and HasTransaction stays false.
            m_currentTransaction = CreateTransaction(isolationLevel);
            // While the connection is open, this turns DSI autocommit off.
            HasTransaction = true;
            return m_currentTransaction;
        }

        /// <summary>
        /// Changes the current database for an open connection.
        /// </summary>
        /// <param name="databaseName">Specifies the name of the database for the connection to use.</param>
        public override void ChangeDatabase(string databaseName)
        {
            SLog.LogFunctionEntrance(databaseName);
            CheckIfConnected();

            try
            {
                // Delegates to the DSI connection's current-catalog property, which Database reads
                // back.
                DSIConnection.SetProperty(ConnectionPropertyKey.DSI_CONN_CURRENT_CATALOG, databaseName);
            }
            catch (DotNetDSI.DSIException dsiEx)
            {
                SLog.LogError(dsiEx);
                throw SExceptionFactory.Instance.CreateException(dsiEx);
            }
            catch (Exception e)
            {
                SLog.LogError(e);
                throw;
            }
        }

        protected void CloneFrom(SConnection source)
        {
            SLog.LogFunctionEntrance();

            // Copies references, so the clone and the source share one environment, DSI connection
            // and warning listener; transaction fields and InfoMessage subscribers are not copied.
            m_ConnectionState = source.m_ConnectionState;
            m_DSIEnvironment = source.m_DSIEnvironment;
            DSIConnection = source.DSIConnection;
            ConnectionString = source.ConnectionString;
            WarningListener = source.WarningListener;
        }

        /// <summary>
        /// Closes the connection to the data source.
        /// </summary>
        /// <remarks>This is the preferred method of closing any open connection.</remarks>
        public override void Close()
        {
            SLog.LogFunctionEntrance();
            // Closing an already-closed connection does nothing.
            if (ConnectionState.Closed != State)
            {
                // Disconnect the DSIConnection then release its reference. But don't release the DSIEnvironment in
                // case other connections are using it.
                if (DSIConnection != null)
                {
                    try
                    {
                        // If Disconnect throws, DSIConnection stays set and the state stays as it
                        // was, because the exception leaves before SetConnectionState.
                        DSIConnection.Disconnect();
                        DSIConnection = null;
                    }
                    catch (DotNetDSI.DSIException dsiEx)
                    {
                        SLog.LogError(dsiEx);
                        throw SExceptionFactory.Instance.CreateException(dsiEx);
                    }
                    catch (Exception e)
                    {
                        SLog.LogError(e);
                        throw;
                    }
                }

                // The state change fires StateChange before the transaction fields are reset.
                SetConnectionState(ConnectionState.Closed);
                // Writes the field rather than HasTransaction; the state is already Closed, so no
                // autocommit change is attempted anyway.
                m_hasTransaction = false;
                m_currentTransaction = null;
            }
        }

        /// <summary>
        /// Releases all resources used by the <A>SConnection</A>
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Errors from Close are swallowed so that base.Dispose always runs.
                Close();
            }
            catch (Exception)
            {
                // Nothing to do.
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns a <A>DataTable</A> that contains schema information from the data source.
        /// </summary>
        /// <returns>A <A>DataTable</A></returns>
        public override DataTable GetSchema()
        {
            SLog.LogFunctionEntrance();
            CheckIfConnected();

            try
            {
                // SchemaHelper builds the table from this connection; errors are mapped as in the
                // other members.
                return SchemaHelper.GetSchema(this);
            }
            catch (DotNetDSI.DSIException dsiEx)
            {
                SLog.LogError(dsiEx);
                throw SExceptionFactory.Instance.CreateException(dsiEx);
            }
            catch (Exception e)
            {
                SLog.LogError(e);
                throw;
            }
        }

        /// <summary>
        /// Returns schema information for the data source of this <A>SConnection</A> using the specified
        /// collection name.
        /// </summary>
        /// <param name="collectionName">The name of the collection.</param>
        /// <returns>A <A>DataTable</A></returns>
        public override DataTable GetSchema(string collectionName)
        {
            SLog.LogFunctionEntrance(collectionName);
            CheckIfConnected();

            try
            {
                return SchemaHelper.GetSchema(this, collectionName);
            }
            catch (DotNetDSI.DSIException dsiEx)
            {
                SLog.LogError(dsiEx);
                throw SExceptionFactory.Instance.CreateException(dsiEx);
            }
            catch (Exception e)
            {
                SLog.LogError(e);
                throw;
            }
        }

        /// <summary>
        /// Returns schema information for the data source of this <A>SConnection</A> using the specified
        /// collection name and restriction values.
        /// </summary>
        /// <param name="collectionName">The name of the collection.</param>
        /// <param name="restrictionValues">The values to restrict.</param>
        /// <returns>A <A>DataTable</A></returns>
        public override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            // restrictionValues is logged in angle brackets by LogFunctionEntrance, with null
            // members shown as "null".
            SLog.LogFunctionEntrance(collectionName, restrictionValues);
            CheckIfConnected();

            try
            {
                return SchemaHelper.GetSchema(this, collectionName, restrictionValues);
            }
            catch (DotNetDSI.DSIException dsiEx)
            {
                SLog.LogError(dsiEx);
                throw SExceptionFactory.Instance.CreateException(dsiEx);
            }
            catch (Exception e)
            {
                SLog.LogError(e);
                throw;
            }
        }

        /// <summary>
        /// Opens a database connection with the current property settings.
        /// </summary>
        public override void Open()
        {
            // Parsing happens before the driver lock, so a bad connection string fails without
            // creating the driver.
            Dictionary<string, object> connectionSettings = ParseConnectionString();

            // Double-checked under the static lock: only the first successful Open in the process
            // creates the driver, routes SLog to its log and sets the data-engine singletons.
            lock (s_SingletonLock)
            {
                if (DSIDriver == null)
                {
                    try
                    {
                        // If creation throws, DSIDriver stays null and the next Open tries again.
                        DSIDriver = CreateDSIDriverInstance(connectionSettings);
                        SLog.Log = DSIDriver.Log;
                    }
                    catch (Exception e)
                    {
                        SLog.LogError(e);
                        throw;
                    }
                    // Runs inside the lock, so another thread cannot get past the null check and
                    // use the converters before they are set.
                    InitializeSingletons();
                }
            }

            try
            {
                // Logged here, after SLog.Log may have been replaced by the driver's log.
                SLog.LogFunctionEntrance();
                // Each Open gets its own environment and DSI connection from the shared driver.
                m_DSIEnvironment = DSIDriver.CreateEnvironment();
                m_DSIEnvironment.WarningListener = this.WarningListener;

                DSIConnection = m_DSIEnvironment.CreateConnection();
                DSIConnection.WarningListener = this.WarningListener;
                // The DSI connection reports transaction begin, commit and rollback back through
                // this object's ITransactionStateListener members.
                DSIConnection.TransactionStateListener = this;

                // The DSI connection takes the parsed settings and returns its own setting
                // descriptions; any entry still marked required names a value the connection
                // string lacks.
                Dictionary<string, ConnectionSetting> userSettings = DSIConnection.UpdateConnectionSettings(connectionSettings);
                IList<string> missingSettings = new List<string>();
                foreach (KeyValuePair<string, ConnectionSetting> entry in userSettings)
                {
                    if (entry.Value.IsRequired())
                    {
                        missingSettings.Add(entry.Value.Label);
                    }
                }
                if (missingSettings.Count > 0)
                {
                    // Labels are joined with ", ", so missing User and Password produce "User,
                    // Password" after the resource message.
                    string missingSettingString = "";
                    foreach (string missing in missingSettings)
                    {
                        if (!String.IsNullOrEmpty(missingSettingString))
                        {
                            missingSettingString += ", ";
                        }
                        missingSettingString += missing;
                    }
                    // Thrown before Connect, so no connection attempt is made; the generic catch
                    // below logs it and rethrows it.
                    throw new InvalidOperationException(Resources.INVALID_CONN_AUTH + missingSettingString);
                }
                DSIConnection.Connect(connectionSettings);
                // State becomes Open only after Connect succeeds, so a failed Open leaves State
                // Closed.
                SetConnectionState(System.Data.ConnectionState.Open);
            }
            catch (DotNetDSI.DSIException dsiEx)
            {
                SLog.LogError(dsiEx);
                throw SExceptionFactory.Instance.CreateException(dsiEx);
            }
            catch (Exception e)
            {
                SLog.LogError(e);
                throw;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Checks if the connection is open and raises an exception if it is not.
        /// </summary>
        private void CheckIfConnected()
        {
            // Only Closed is rejected; any other state passes.
            if (System.Data.ConnectionState.Closed == State)
            {
                SLog.LogError(Resources.CONNECTION_CLOSED);
                throw SExceptionFactory.Instance.CreateException(ExceptionBuilder.CreateException(ErrorCode.DIAG_CONN_DOES_NOT_EXIST, Resources.CONNECTION_CLOSED));
            }
        }

        internal static void InitializeSingletons()
        {
            // The driver's utility factory supplies the data converter, type metadata factory and
            // type utilities as process-wide static instances.
            UtilityFactory utils = DSIDriver.CreateUtilityFactory();
            Internal.DotNetDSI.DataEngine.DataConverter.Instance = utils.CreateDataConverter();
            DotNetDSI.DataEngine.TypeMetadataFactory.Instance = utils.CreateTypeMetadataFactory();
            DotNetDSI.DataEngine.TypeUtilities.Instance = utils.CreateTypeUtilities();
        }

        protected static IDriver LoadDSIDriverFromAssembly(string assemblyName)
        {
            // Loads a driver assembly by path or by name, then instantiates the first type that
            // implements an interface named IDriver and has a public parameterless constructor.
            if (String.IsNullOrEmpty(assemblyName))
            {
                SLog.LogError(Resources.MISSING_ASSEMBLY_NAME);
                throw new ArgumentException(Resources.MISSING_ASSEMBLY_NAME);
            }

            Assembly ddAssembly = null;
            try
            {
                // First try as a path.
                ddAssembly = Assembly.LoadFile(assemblyName);
            }
            catch
            {
                try
                {
                    //Maybe its just a name. 
                    ddAssembly = Assembly.Load(assemblyName);
                }
                catch
                {
                    SLog.LogError(Resources.ERROR_LOAD_ASSEMBLY + assemblyName);
                    throw new ArgumentException(Resources.ERROR_LOAD_ASSEMBLY + assemblyName);
                }
            }

            // Types are examined in the order GetTypes returns them; implementers without a public
            // parameterless constructor are skipped.
            Type[] exportedClass = ddAssembly.GetTypes();
            foreach (Type type in exportedClass)
            {
                // GetInterface matches by simple name, so an interface called IDriver qualifies
                // whatever its namespace.
                if (type.GetInterface("IDriver") != null)
                {
                    ConstructorInfo constructor = type.GetConstructor(new Type[] { });
                    if (constructor != null)
                    {
                        IDriver dotNetDSIDriver = (IDriver)constructor.Invoke(null);
                        // The new driver's log becomes the logger for SLog, replacing any preload
                        // logger.
                        SLog.Log = dotNetDSIDriver.Log;
                        return dotNetDSIDriver;
                    }
                }
            }

            SLog.LogError(Resources.MISSING_IDRIVER + assemblyName);
            throw new Exception(Resources.MISSING_IDRIVER + assemblyName);
        }
        #endregion

        #region Protected Methods

        protected virtual string GetConfigurationBranding()
        {
            // Subclasses may override this to supply another value; returning null makes the
            // constructors skip Utilities.SetConfigurationBranding.
            return "Renbevia";
        }

        #endregion

        #region ITransactionStateListener Members

        void ITransactionStateListener.NotifyBegin()
        {
            // Called by the DSI connection when it starts a transaction itself; a begin while one
            // is active fails, otherwise the flag is set and autocommit is turned off.
            if (HasTransaction)
            {
                SLog.LogError(Resources.INVALID_CONN_TRANS);
                throw new InvalidOperationException(Resources.INVALID_CONN_TRANS);
            }
            HasTransaction = true;
        }

        void ITransactionStateListener.NotifyCommit()
        {
            if (!HasTransaction)
            {
                SLog.LogError(Resources.TRANSACTION_CLOSED);
                throw new InvalidOperationException(Resources.TRANSACTION_CLOSED);
            }
            // With a transaction object from BeginTransaction, closing is left to that object;
            // otherwise the flag is cleared here, which turns autocommit back on while the
            // connection is open.
            if (m_currentTransaction != null)
            {
                m_currentTransaction.CloseTransaction();
            }
            else
            {
                HasTransaction = false;
            }
        }

        void ITransactionStateListener.NotifyRollback()
        {
            // Rollback follows the same rules as commit.
            if (!HasTransaction)
            {
                SLog.LogError(Resources.TRANSACTION_CLOSED);
                throw new InvalidOperationException(Resources.TRANSACTION_CLOSED);
            }
            if (m_currentTransaction != null)
            {
                m_currentTransaction.CloseTransaction();
            }
            else
            {
                HasTransaction = false;
            }
        }

        #endregion

        internal ICollection<SchemaInfo> DoGetCustomSchemas()
        {
            // Lets code elsewhere in this assembly reach the protected, overridable
            // GetCustomSchemas.
            return GetCustomSchemas();
        }

        internal void OnWarning(WarningEventArgs e)
        {
            // Does nothing when no handler has subscribed to InfoMessage.
            if (m_infoMessage != null)
            {
                m_infoMessage(this, e);
            }
        }

        protected virtual ICollection<SchemaInfo> GetCustomSchemas()
        {
            // By default there are no custom schemas; subclasses add their own SchemaInfo entries.
            return new List<SchemaInfo>();
        }

        protected virtual STransaction CreateTransaction(System.Data.IsolationLevel level)
        {
            // Hook for subclasses to return a derived transaction; BeginTransaction calls it
            // before marking the connection as being in a transaction.
            return new STransaction(this, level);
        }

        private Dictionary<string, object> ParseConnectionString()
        {
            // Keys compare case-insensitively, so lookups for "PWD" and "pwd" find the same entry.
            Dictionary<string, object> connectionSettings = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            // A null or empty connection string yields an empty dictionary without needing a
            // provider factory.
            if (string.IsNullOrEmpty(ConnectionString))
            {
                return connectionSettings;
            }

            // DbProviderFactory comes from DbConnection; a subclass must expose a factory for a
            // non-empty string to be parsed.
            if (DbProviderFactory == null)
            {
                throw SExceptionFactory.Instance.CreateException(ExceptionBuilder.CreateException(ErrorCode.DIAG_GENERAL_ERROR, Resources.INVALID_DBPROVIDER_FACTORY));
            }

            DbConnectionStringBuilder connStrBuilder = DbProviderFactory.CreateConnectionStringBuilder();
            if (connStrBuilder == null)
            {
                throw SExceptionFactory.Instance.CreateException(ExceptionBuilder.CreateException(ErrorCode.DIAG_GENERAL_ERROR, Resources.INVALID_CONN_STRING_BUILDER));
            }

            // Assigning the string makes the builder parse it into key/value pairs, each of which
            // is then copied into the result.
            connStrBuilder.ConnectionString = ConnectionString;
            if (connStrBuilder.Keys != null)
            {
                foreach (string key in connStrBuilder.Keys)
                {
                    connectionSettings[key] = connStrBuilder[key];
                }
            }
            return connectionSettings;
        }

        private void SetConnectionState(ConnectionState newState)
        {
            // Same-state calls return early, so StateChange fires only on real transitions; for
            // example, going from Open to Closed raises args (Open, Closed).
            ConnectionState oldState = State;
            if (oldState == newState)
            {
                return;
            }

            m_ConnectionState = newState;
            // CanRaiseEvents comes from Component; when it is false, the state still changes but
            // no event is raised.
            if (CanRaiseEvents)
            {
                OnStateChange(new StateChangeEventArgs(oldState, newState));
            }
        }
    }
}
