namespace Melnolia.Data.MelnoliaClient
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.ComponentModel.DataAnnotations;
    using Melnolia.Data.Internal.ADO.Net;
    using Melnolia.Data.Internal.IO;
    using Melnolia.Data.Internal.Util;
    using Melnolia.Data.Internal.DotNetDSI;

    using StringComparer = System.StringComparer;

    #endregion Using Directives

    /// <summary> A helper class for Melnolia .NET connection strings. </summary>
    public sealed class MelnoliaConnectionStringBuilder: SConnectionStringBuilder
    {
        #region Connection Strings Keys

        /// <summary>
        /// Connection string key for User
        /// </summary>
        internal static readonly string KEY_USER = "User";

        /// <summary>
        /// Connection string key for Password
        /// </summary>
        internal static readonly string KEY_PASSWORD = "Password";

        /// <summary>
        /// Connection string key for SSL
        /// </summary>
        internal static readonly string KEY_SSL = "SSL";

        /// <summary>
        /// Connection string key for ConnecitonTimeout
        /// </summary>
        internal static readonly string KEY_CONNECTION_TIMEOUT = "ConnectionTimeout";

        /// <summary>
        /// Connection string key for Host
        /// </summary>
        internal static readonly string KEY_HOST = "Host";

        /// <summary>
        /// Connection string key for Database
        /// </summary>
        internal static readonly string KEY_DATABASE = "Database";

        /// <summary>
        /// Connection string key for Port
        /// </summary>
        internal static readonly string KEY_PORT = "Port";

        /// <summary>
        /// Connection string key for BinaryTransfer
        /// </summary>
        internal static readonly string KEY_BINARY_TRANSFER = "BinaryTransfer";

        /// <summary>
        /// Connection string key for BackupServerNode
        /// </summary>
        internal static readonly string KEY_BACKUP_SERVER_NODE = "BackupServerNode";

        /// <summary>
        /// Connection string key for ConnectionLoadBalance
        /// </summary>
        internal static readonly string KEY_CONNECTION_LOAD_BALANCE = "ConnectionLoadBalance";

        /// <summary>
        /// Connection string key for Preload Logging
        /// </summary>
        internal static readonly string KEY_PRELOAD_LOGGING = "PreloadLogging";

        /// <summary>
        /// Connection string key for ResultBufferSize
        /// </summary>
        internal static readonly string KEY_RESULT_BUFFER_SIZE = "ResultBufferSize";

        /// <summary>
        /// Connection string key for BatchInsertMethod
        /// </summary>
        internal static readonly string KEY_BATCH_INSERT_DIRECT = "DirectBatchInsert";

        /// <summary>
        /// Connection string key for AutoCommit
        /// </summary>
        internal static readonly string KEY_AUTOCOMMIT = "AutoCommit";

        /// <summary>
        /// Connection string key for Locale (String Value)
        /// </summary>
        internal static readonly string KEY_LOCALE = "Locale";

        /// <summary>
        /// Connection string key for Timezone
        /// </summary>
        internal static readonly string KEY_TIMEZONE = "Timezone";

        /// <summary>
        /// Connection string key for Label
        /// </summary>
        internal static readonly string KEY_SESSION_LABEL = "Label";

        /// <summary>
        /// Connection string key for ThreePartNaming
        /// </summary>
        internal static readonly string KEY_THREE_PART_NAMING = "ThreePartNaming";

        /// <summary>
        /// Connection string key for IsolationLevel
        /// </summary>
        internal static readonly string KEY_ISOLATION_LEVEL = "IsolationLevel";

        /// <summary>
        /// Connection string key for ConnSettings
        /// </summary>
        internal static readonly string KEY_CONN_SETTINGS = "ConnSettings";

        /// <summary>
        /// Connection string key for ReadOnly
        /// </summary>
        internal static readonly string KEY_READONLY = "ReadOnly";

        /// <summary>
        /// Connection string key for Pooling
        /// </summary>
        internal static readonly string KEY_POOLING = "Pooling";

        /// <summary>
        /// Connection string key for LoadBalanceTimeout
        /// </summary>
        internal static readonly string KEY_LOAD_BALANCE_TIMEOUT = "LoadBalanceTimeout";

        /// <summary>
        /// Connection string key for MinPoolSize
        /// </summary>
        internal static readonly string KEY_MIN_POOL_SIZE = "MinPoolSize";

        /// <summary>
        /// Connection string key for MaxPoolSize
        /// </summary>
        internal static readonly string KEY_MAX_POOL_SIZE = "MaxPoolSize";

        /// <summary>
        /// Connection string key for IntegratedSecurity
        /// </summary>
        internal static readonly string KEY_INTEGRATED_SECURITY = "IntegratedSecurity";

        /// <summary>
        /// Connection string key for KerberosServiceName
        /// </summary>
        internal static readonly string KEY_KERBEROS_SERVICE_NAME = "KerberosServiceName";

        /// <summary>
        /// Connection string key for KerberosHostName
        /// </summary>
        internal static readonly string KEY_KERBEROS_HOST_NAME = "KerberosHostName";

        /// <summary>
        /// Connection string key for PreferredAddressFamily
        /// </summary>
        internal static readonly string KEY_PREFERRED_ADDRESS_FAMILY = "PreferredAddressFamily";

        /// <summary>
        /// Connection string key for Protocol
        /// </summary>
        internal static readonly string KEY_PROTOCOL = "Protocol";
        #endregion Connection Strings Keys

        #region Defaults

        /// <summary>
        /// Default for password
        /// </summary>
        internal const string DEFAULT_PASSWORD = "";

        /// <summary>
        /// Default for connection timeout
        /// </summary>
        internal const int DEFAULT_CONNECTION_TIMEOUT = 0;

        /// <summary>
        /// Default for result buffer size
        /// </summary>
        internal const int DEFAULT_RESULT_BUFFER_SIZE = 8192;

        /// <summary>
        /// Default for log level
        /// </summary>
        internal const LogLevel DEFAULT_LOG_LEVEL = LogLevel.None;

        /// <summary>
        /// Default for log namespace
        /// </summary>
        internal const string DEFAULT_LOG_NS = "Melnolia";

        // These are the top-level namespaces for melnolia code log builders
        private const string LOG_NS_IO = "Melnolia.Data.Internal.IO";
        private const string LOG_NS_CORE = "Melnolia.Data.Internal.Core";
        private const string LOG_NS_ADO = "Melnolia.Data.MelnoliaClient";
        private const string LOG_NS_DATAENIGNE = "Melnolia.Data.Internal.DataEngine";

        // This is specific to the .Net driver. The driver itself should specify the namespaces
        // from above.
        private const string LOG_NS_ALL = "Melnolia";

        /// <summary>
        /// Default for autocommit
        /// </summary>
        internal const bool DEFAULT_AUTOCOMMIT = true;

        /// <summary>
        /// Default value for connection port
        /// </summary>
        internal const int DEFAULT_PORT = 5433;

        /// <summary>
        /// Default for login timeout
        /// </summary>
        internal const int DEFAULT_LOGIN_TIMEOUT = 0;

        /// <summary>
        /// Default for ssl
        /// </summary>
        internal const bool DEFAULT_SSL = false;

        /// <summary>
        /// Default for three part naming
        /// </summary>
        internal const bool DEFAULT_THREE_PART_NAMING = true;

        /// <summary>
        /// Default for bind/insert enforce length
        /// </summary>
        internal const bool DEFAULT_BI_ENFORCE_LENGTH = false;

        /// <summary>
        /// Default for bind/insert direct
        /// </summary>
        internal const bool DEFAULT_BI_DIRECT = false;

        /// <summary>
        /// Default for Isolation Level
        /// </summary>
        internal const IsolationLevel DEFAULT_ISOLATION_LEVEL = IsolationLevel.ReadCommitted;

        /// <summary>
        /// Default for locale
        /// </summary>
        internal const string DEFAULT_LOCALE = "en_US@collation=binary";

        /// <summary>
        /// Default for timezone
        /// </summary>
        internal const string DEFAULT_TIMEZONE = "";

        /// <summary>
        /// Default for read only
        /// </summary>
        internal const bool DEFAULT_READONLY = false;
        
        /// <summary>
        /// Default for conn settings
        /// </summary>
        internal const string DEFAULT_CONN_SETTINGS = "";

        /// <summary>
        /// Default for pooling
        /// </summary>
        internal const bool DEFAULT_POOLING = false;

        /// <summary>
        /// Default for load balance timeout
        /// </summary>
        internal const int DEFAULT_LOAD_BALANCE_TIMEOUT = 0;

        /// <summary>
        /// Default for min pool size
        /// </summary>
        internal const int DEFAULT_MIN_POOL_SIZE = 1;

        /// <summary>
        /// Default for max pool size
        /// </summary>
        internal const int DEFAULT_MAX_POOL_SIZE = 20;

        /// <summary>
        /// Default for binary transfer
        /// </summary>
        internal const bool DEFAULT_BINARY_TRANSFER = true;

        /// <summary>
        /// Default backup server node
        /// </summary>
        internal const string DEFAULT_BACKUP_SERVER_NODE = "";

        /// <summary>
        /// Default connection load balance
        /// </summary>
        internal const bool DEFAULT_CONNECTION_LOAD_BALANCE = false;

        /// <summary>
        /// Default for integrated security
        /// </summary>
        internal const bool DEFAULT_INTEGRATED_SECURITY = false;

        /// <summary>
        /// Default for Kerberos service name
        /// </summary>
        internal const string DEFAULT_KERBEROS_SERVICE_NAME = "melnolia";

        /// <summary>
        /// Default for Kerberos host name
        /// </summary>
        internal const string DEFAULT_KERBEROS_HOST_NAME = "";

        /// <summary>
        /// Default for protocol
        /// </summary>
        internal const string DEFAULT_PROTOCOL = "3.5";

        /// <summary>
        /// Default for preferred address family
        /// </summary>
        internal const AddressFamilyPreference DEFAULT_PREFERRED_ADDRESS_FAMILY = AddressFamilyPreference.None;
        #endregion Defaults

        #region Connection String Values

        /// <summary>
        /// Boolean true
        /// </summary>
        private const string TRUE = "true";

        /// <summary>
        /// Boolean false
        /// </summary>
        private const string FALSE = "false";

        /// <summary>
        /// Returns None for null and for any unrecognised text, so this method never throws.
        /// </summary>
        internal static AddressFamilyPreference AddressFamilyPreferenceFromString(string value)
        {
            if (value == null)
            {
                return AddressFamilyPreference.None;
            }

            if (value.Equals("ipv4", StringComparison.OrdinalIgnoreCase))
            {
                return AddressFamilyPreference.Ipv4;
            }

            if (value.Equals("ipv6", StringComparison.OrdinalIgnoreCase))
            {
                return AddressFamilyPreference.Ipv6;
            }

            return AddressFamilyPreference.None;
        }
        #endregion Connection String Values

        #region Int properties

        /// <summary>
        /// These integer identifiers are not used anywhere in this file.
        /// </summary>
        internal const int BI_DIRECT_INT = 2001;
        internal const int LOCALE_INT = 2002;
        internal const int RESULT_BUFFER_SIZE_INT = 20003;

        #endregion Int properties

        #region Fields

        /// <summary>
        /// Exposes the constant so that other code can read the port default without building an
        /// instance.
        /// </summary>
        internal static int DefaultPort { get { return DEFAULT_PORT; } }
        internal static bool DefaultSSL { get { return DEFAULT_SSL; } }

        private static readonly IList<String> legalKeys = new List<String> {
            KEY_AUTOCOMMIT,
            KEY_BATCH_INSERT_DIRECT,
            KEY_CONNECTION_TIMEOUT,
            KEY_DATABASE,
            KEY_HOST,
            KEY_LOCALE,
            KEY_TIMEZONE,
            KEY_PASSWORD,
            KEY_PORT,
            KEY_RESULT_BUFFER_SIZE,
            KEY_SESSION_LABEL,
            KEY_SSL,
            KEY_THREE_PART_NAMING,
            KEY_ISOLATION_LEVEL,
            KEY_USER,
            KEY_PRELOAD_LOGGING,
            KEY_CONN_SETTINGS,
            KEY_READONLY,
            KEY_POOLING,
            KEY_LOAD_BALANCE_TIMEOUT,
            KEY_MIN_POOL_SIZE,
            KEY_MAX_POOL_SIZE,
            KEY_BACKUP_SERVER_NODE,
            KEY_CONNECTION_LOAD_BALANCE,
            KEY_KERBEROS_HOST_NAME,
            KEY_KERBEROS_SERVICE_NAME,
            KEY_PREFERRED_ADDRESS_FAMILY,
            KEY_BINARY_TRANSFER,
        };

        private static readonly Dictionary<string, string> keyAliases =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private static readonly Dictionary<string, HashSet<string>> legalValues =
                new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);

        private static readonly Dictionary<string, Dictionary<string, string>> valueAliases =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructs a new instance with empty properties
        /// </summary>
        public MelnoliaConnectionStringBuilder() : base()
        {
        }

        /// <summary>
        /// Constructs a new instance with properties from the given connection string
        /// </summary>
        /// <param name="connectionString">Connection string with which to populate the connection string builder</param>
        public MelnoliaConnectionStringBuilder(String connectionString) : base()
        {
            // Assigning ConnectionString through the base builder parses the pairs, and each one
            // can pass through the overridden indexer. If so, aliases are translated and values
            // validated while the object is being constructed, and an invalid value throws from
            // this constructor.
            ConnectionString = connectionString;
        }

        #endregion Constructors


        private static readonly HashSet<string> BOOL_VALUES = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, string> BOOL_ALIASES = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Order matters here: BOOL_ALIASES and BOOL_VALUES have to be filled before the helper
        /// calls reference them, and IntegratedSecurity has to be registered before its alias table
        /// is copied below.
        /// </summary>
        static MelnoliaConnectionStringBuilder()
        {
            BOOL_ALIASES["no"] = FALSE;
            BOOL_ALIASES["0"] = FALSE;
            BOOL_ALIASES["off"] = FALSE;
            BOOL_ALIASES["yes"] = TRUE;
            BOOL_ALIASES["on"] = TRUE;
            BOOL_ALIASES["1"] = TRUE;

            BOOL_VALUES.Add(TRUE);
            BOOL_VALUES.Add(FALSE);

            AddBooleanParameter(KEY_SSL);
            AddBooleanParameter(KEY_THREE_PART_NAMING);
            AddBooleanParameter(KEY_BATCH_INSERT_DIRECT);
            AddBooleanParameter(KEY_AUTOCOMMIT);
            AddBooleanParameter(KEY_PRELOAD_LOGGING);
            AddBooleanParameter(KEY_READONLY);
            AddBooleanParameter(KEY_POOLING);
            AddBooleanParameter(KEY_CONNECTION_LOAD_BALANCE);
            AddBooleanParameter(KEY_INTEGRATED_SECURITY);
            AddBooleanParameter(KEY_BINARY_TRANSFER);

            AddEnumParameter(KEY_ISOLATION_LEVEL, typeof(IsolationLevel));
            AddEnumParameter(KEY_PREFERRED_ADDRESS_FAMILY, typeof(AddressFamilyPreference));

            // IntegratedSecurity also supports SSPI as an alias
            {
                // The sspi alias must not be added to the shared BOOL_ALIASES table, because every
                // boolean key holds a reference to that same dictionary and would then accept
                // "sspi" as well. The entries are copied into a private table for
                // IntegratedSecurity alone.
                var sspiSpec = valueAliases[KEY_INTEGRATED_SECURITY];
                var newSpec = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                // Replacing the entry swaps in the private copy; the shared table itself is left
                // unchanged.
                valueAliases[KEY_INTEGRATED_SECURITY] = newSpec;
                newSpec["sspi"] = TRUE;
                // The copy is case-insensitive like the original, so both "SSPI" and "No" still
                // resolve.
                foreach (string key in sspiSpec.Keys)
                {
                    newSpec[key] = sspiSpec[key];
                }
            }

            // Must add key aliases after any properties added via helper methods!
            keyAliases["server"] = KEY_HOST;
            // Key aliases are matched case-insensitively, so "SERVER", "Server" and "server" all
            // resolve to Host.
            keyAliases["servername"] = KEY_HOST;
            keyAliases["hostname"] = KEY_HOST;
            keyAliases["uid"] = KEY_USER;
            keyAliases["username"] = KEY_USER;
            keyAliases["pwd"] = KEY_PASSWORD;
            keyAliases["maxmemorycache"] = KEY_RESULT_BUFFER_SIZE;
            keyAliases["maxlrsmemory"] = KEY_RESULT_BUFFER_SIZE;
            keyAliases["rowbuffersize"] = KEY_RESULT_BUFFER_SIZE;
            keyAliases["sessionlabel"] = KEY_SESSION_LABEL;
            keyAliases["batchinsertdirect"] = KEY_BATCH_INSERT_DIRECT;
            keyAliases["defaultautocommit"] = KEY_AUTOCOMMIT;
            keyAliases["logintimeout"] = KEY_CONNECTION_TIMEOUT;
            keyAliases["timeout"] = KEY_CONNECTION_TIMEOUT;
            keyAliases["transactionisolation"] = KEY_ISOLATION_LEVEL;
            keyAliases["txnisolation"] = KEY_ISOLATION_LEVEL;
            keyAliases["isolationlevel"] = KEY_ISOLATION_LEVEL;
            // A key that has no alias passes through TranslateKey unchanged, so unknown keys are
            // neither rejected nor renamed at this level.
            keyAliases["connectionlifetime"] = KEY_LOAD_BALANCE_TIMEOUT;
        }
        /// <summary>
        /// Enum keys get validation only and no value aliases, so the value must be one of the enum
        /// member names, compared without regard to case. Numeric forms such as "4096" are rejected
        /// by TranslateValue.
        /// </summary>
        private static void AddEnumParameter(String key, Type enumType)
        {
            legalValues[key] = new HashSet<String>(StringComparer.OrdinalIgnoreCase);
            // The Select call passes each name through unchanged.
            foreach (var name in Enum.GetNames(enumType).Select(name => name))
                legalValues[key].Add(name);
        }

        /// <summary>
        /// All boolean keys share the same two static collections, so a change made to them through
        /// one key affects every boolean key.
        /// </summary>
        private static void AddBooleanParameter(String key)
        {
            valueAliases[key] = BOOL_ALIASES;
            legalValues[key] = BOOL_VALUES;
        }

        #region Localized UI Keys

        /// <summary>
        /// Type for user key
        /// </summary>
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_CONN_SETTINGS")]
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_USER")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_USER")]
        [RefreshProperties(RefreshProperties.All)]
        public String User
        {
            get
            {
                // Returns null when the key is unset; no default is applied.
                return NullSafeGetString(KEY_USER) as String;
            }
            set
            {
                this[KEY_USER] = value;
            }
        }

        /// <summary>
        /// Type for password
        /// </summary>
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_CONN_SETTINGS")]
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_PASSWORD")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_PASSWORD")]
        [RefreshProperties(RefreshProperties.All)]
        [PasswordPropertyText(true)]
        public String Password
        {
            get
            {
                return NullSafeGetString(KEY_PASSWORD);
            }
            set
            {
                this[KEY_PASSWORD] = value;
            }
        }

        /// <summary>
        /// Gets or sets the BinaryTransfer
        /// </summary>
        [DefaultValue(DEFAULT_BINARY_TRANSFER)]
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_BINARY_TRANSFER")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_BINARY_TRANSFER")]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_SESSION_SETTINGS")]
        [RefreshProperties(RefreshProperties.All)]
        public Boolean BinaryTransfer
        {
            get
            {
                return NullSafeGetBool(KEY_BINARY_TRANSFER) ?? DEFAULT_BINARY_TRANSFER;
            }
            set
            {
                this[KEY_BINARY_TRANSFER] = value;
            }
        }

        /// <summary>
        /// Gets or sets whether integrated security is used.
        /// </summary>
        [DefaultValue(DEFAULT_INTEGRATED_SECURITY)]
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_INTEGRATED_SECURITY")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_INTEGRATED_SECURITY")]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_CONN_SETTINGS")]
        [RefreshProperties(RefreshProperties.All)]
        public Boolean IntegratedSecurity
        {
            get
            {
                return NullSafeGetBool(KEY_INTEGRATED_SECURITY) ?? DEFAULT_INTEGRATED_SECURITY;
            }
            set
            {
                this[KEY_INTEGRATED_SECURITY] = value;
            }
        }

        /// <summary>
        /// Gets or sets the kerberos service name.
        /// </summary>
        [DefaultValue(DEFAULT_KERBEROS_SERVICE_NAME)]
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_KERBEROS_SERVICE_NAME")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_KERBEROS_SERVICE_NAME")]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_CONN_SETTINGS")]
        [RefreshProperties(RefreshProperties.All)]
        public string KerberosServiceName
        {
            get
            {
                // The fallback to "melnolia" applies only when the key is absent. A key that was
                // set to an empty string is removed by TranslateValue, so that case also reads
                // back as the default.
                return NullSafeGetString(KEY_KERBEROS_SERVICE_NAME) ?? DEFAULT_KERBEROS_SERVICE_NAME;
            }
            set
            {
                this[KEY_KERBEROS_SERVICE_NAME] = value;
            }
        }

        /// <summary>
        /// Gets or sets the kerberos host name.
        /// </summary>
        [DefaultValue(DEFAULT_KERBEROS_HOST_NAME)]
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_KERBEROS_HOST_NAME")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_KERBEROS_HOST_NAME")]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_CONN_SETTINGS")]
        [RefreshProperties(RefreshProperties.All)]
        public string KerberosHostName
        {
            get
            {
                return NullSafeGetString(KEY_KERBEROS_HOST_NAME) ?? DEFAULT_KERBEROS_HOST_NAME;
            }
            set
            {
                this[KEY_KERBEROS_HOST_NAME] = value;
            }
        }

        /// <summary>
        /// Gets or sets the Database
        /// </summary>
        [Required]
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_DB")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_DB")]
        [RefreshProperties(RefreshProperties.All)]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_CONN_SETTINGS")]
        public String Database
        {
            get
            {
                return NullSafeGetString(KEY_DATABASE) as String;
            }
            set
            {
                this[KEY_DATABASE] = value;
            }
        }

        /// <summary>
        /// Gets or sets the host.
        /// </summary>
        [Required]
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_HOST")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_HOST")]
        [RefreshProperties(RefreshProperties.All)]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_CONN_SETTINGS")]
        public String Host
        {
            get
            {
                return NullSafeGetString(KEY_HOST) as String;
            }
            set
            {
                this[KEY_HOST] = value;
            }
        }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        [DefaultValue(DEFAULT_PORT)]
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_PORT")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_PORT")]
        [RefreshProperties(RefreshProperties.All)]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_CONN_SETTINGS")]
        public int Port
        {
            get
            {
                // A non-numeric stored value can only reach this getter if something bypasses the
                // setter validation, and in that case it reads back as 5433.
                return NullSafeGetInt(KEY_PORT) ?? DEFAULT_PORT;
            }
            set
            {
                this[KEY_PORT] = value;
            }
        }

        /// <summary>
        /// Gets or sets the SSL
        /// </summary>
        [DefaultValue(DEFAULT_SSL)]
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_SSL")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_SSL")]
        [RefreshProperties(RefreshProperties.All)]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_CONN_SETTINGS")]
        public Boolean SSL
        {
            get
            {
                return NullSafeGetBool(KEY_SSL) ?? DEFAULT_SSL;
            }
            set
            {
                this[KEY_SSL] = value;
            }
        }

        /// <summary>
        /// Type for connection timeout key
        /// </summary>
        [DefaultValue(DEFAULT_CONNECTION_TIMEOUT)]
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_CONNECTION_TIMEOUT")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_CONNECTION_TIMEOUT")]
        [RefreshProperties(RefreshProperties.All)]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_CONN_SETTINGS")]
        public int ConnectionTimeout
        {
            get
            {
                return NullSafeGetInt(KEY_CONNECTION_TIMEOUT) ?? DEFAULT_CONNECTION_TIMEOUT;
            }
            set
            {
                this[KEY_CONNECTION_TIMEOUT] = value;
            }
        }

        /// <summary>
        /// Gets or sets a list of hosts to be used for earch connection attempt
        /// </summary>
        [DefaultValue(DEFAULT_BACKUP_SERVER_NODE)]
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_BACKUP_SERVER_NODE")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_BACKUP_SERVER_NODE")]
        [RefreshProperties(RefreshProperties.All)]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_CONN_SETTINGS")]
        public string BackupServerNode
        {
            get
            {
                // Returns null rather than DEFAULT_BACKUP_SERVER_NODE when the key is unset.
                return NullSafeGetString(KEY_BACKUP_SERVER_NODE);
            }
            set
            {
                this[KEY_BACKUP_SERVER_NODE] = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the connection should be load-balanced or not.
        /// </summary>
        [DefaultValue(DEFAULT_CONNECTION_LOAD_BALANCE)]
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_CONNECTION_LOAD_BALANCE")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_CONNECTION_LOAD_BALANCE")]
        [RefreshProperties(RefreshProperties.All)]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_CONN_SETTINGS")]
        public Boolean ConnectionLoadBalance
        {
            get
            {
                return NullSafeGetBool(KEY_CONNECTION_LOAD_BALANCE) ?? DEFAULT_CONNECTION_LOAD_BALANCE;
            }
            set
            {
                this[KEY_CONNECTION_LOAD_BALANCE] = value;
            }
        }

        /// <summary>
        /// Gets or sets whether we prefer to connect to hosts using IPv4 addresses or IPv6 addresses,
        /// if the host has both.
        /// </summary>
        [DefaultValue(DEFAULT_PREFERRED_ADDRESS_FAMILY)]
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_PREFERRED_ADDRESS_FAMILY")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_PREFERRED_ADDRESS_FAMILY")]
        [RefreshProperties(RefreshProperties.All)]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_CONN_SETTINGS")]
        public AddressFamilyPreference PreferredAddressFamily
        {
            get
            {
                // Any value other than ipv4 or ipv6, whatever its case, reads back as None. This
                // includes the stored enum name "None" and any missing key.
                return AddressFamilyPreferenceFromString(NullSafeGetString(KEY_PREFERRED_ADDRESS_FAMILY));
            }
            set
            {
                // The enum is stored by its member name through ToString, and AddEnumParameter
                // accepts exactly those names.
                this[KEY_PREFERRED_ADDRESS_FAMILY] = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the client should use connection pooling.
        /// </summary>
        [DefaultValue(DEFAULT_POOLING)]
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_POOLING")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_POOLING")]
        [RefreshProperties(RefreshProperties.All)]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_CONNECTION_POOLING")]
        public Boolean Pooling
        {
            get
            {
                return NullSafeGetBool(KEY_POOLING) ?? DEFAULT_POOLING;
            }
            set
            {
                this[KEY_POOLING] = value;
            }
        }

        /// <summary>
        /// Gets or sets the load balance timeout.
        /// </summary>
        [DefaultValue(DEFAULT_LOAD_BALANCE_TIMEOUT)]
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_LOAD_BALANCE_TIMEOUT")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_LOAD_BALANCE_TIMEOUT")]
        [RefreshProperties(RefreshProperties.All)]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_CONNECTION_POOLING")]
        public int LoadBalanceTimeout
        {
            get
            {
                return NullSafeGetInt(KEY_LOAD_BALANCE_TIMEOUT) ?? DEFAULT_LOAD_BALANCE_TIMEOUT;
            }
            set
            {
                this[KEY_LOAD_BALANCE_TIMEOUT] = value;
            }
        }

        /// <summary>
        /// Gets or sets the minimum pool size.
        /// </summary>
        [DefaultValue(DEFAULT_MIN_POOL_SIZE)]
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_MIN_POOL_SIZE")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_MIN_POOL_SIZE")]
        [RefreshProperties(RefreshProperties.All)]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_CONNECTION_POOLING")]
        public int MinPoolSize
        {
            get
            {
                return NullSafeGetInt(KEY_MIN_POOL_SIZE) ?? DEFAULT_MIN_POOL_SIZE;
            }
            set
            {
                this[KEY_MIN_POOL_SIZE] = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum pool size.
        /// </summary>
        [DefaultValue(DEFAULT_MAX_POOL_SIZE)]
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_MAX_POOL_SIZE")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_MAX_POOL_SIZE")]
        [RefreshProperties(RefreshProperties.All)]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_CONNECTION_POOLING")]
        public int MaxPoolSize
        {
            get
            {
                return NullSafeGetInt(KEY_MAX_POOL_SIZE) ?? DEFAULT_MAX_POOL_SIZE;
            }
            set
            {
                this[KEY_MAX_POOL_SIZE] = value;
            }
        }

        /// <summary>
        /// Gets or sets the Timezone
        /// </summary>
        [Browsable(false)]
        [Bindable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public String Timezone
        {
            get
            {
                return NullSafeGetString(KEY_TIMEZONE) as String;
            }
            set
            {
                this[KEY_TIMEZONE] = value;
            }
        }

        /// <summary>
        /// Gets or sets the Locale
        /// </summary>
        [Browsable(false)]
        [Bindable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public String Locale
        {
            get
            {
                return NullSafeGetString(KEY_LOCALE) as String;
            }
            set
            {
                this[KEY_LOCALE] = value;
            }
        }

        /// <summary>
        /// Gets or sets the Label
        /// </summary>
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_SESSION_LABEL")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_SESSION_LABEL")]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_SESSION_SETTINGS")]
        [RefreshProperties(RefreshProperties.All)]
        public String Label
        {
            get
            {
                return NullSafeGetString(KEY_SESSION_LABEL) as String;
            }
            set
            {
                this[KEY_SESSION_LABEL] = value;
            }
        }
        #endregion Localized UI Keys

        #region Private Keys

        /// <summary>
        /// Gets or sets ThreePartNaming
        /// </summary>
        [Browsable(false)]
        [Bindable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Boolean ThreePartNaming
        {
            get
            {
                return NullSafeGetBool(KEY_THREE_PART_NAMING) ?? DEFAULT_THREE_PART_NAMING;
            }
            set
            {
                this[KEY_THREE_PART_NAMING] = value;
            }
        }

        /// <summary>
        /// Gets or sets the AutoCommit
        /// </summary>
        [Browsable(false)]
        [Bindable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Boolean AutoCommit
        {
            get
            {
                return NullSafeGetBool(KEY_AUTOCOMMIT) ?? DEFAULT_AUTOCOMMIT;
            }
            set
            {
                this[KEY_AUTOCOMMIT] = value;
            }
        }

        /// <summary>
        /// Gets or sets the Bind/Insert Direct Setting
        /// </summary>
        [DefaultValue(DEFAULT_BI_DIRECT)]
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_BI_DIRECT")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_BI_DIRECT")]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_SESSION_SETTINGS")]
        [RefreshProperties(RefreshProperties.All)]
        public Boolean DirectBatchInsert
        {
            get
            {
                return NullSafeGetBool(KEY_BATCH_INSERT_DIRECT) ?? DEFAULT_BI_DIRECT;
            }
            set
            {
                this[KEY_BATCH_INSERT_DIRECT] = value;
            }
        }

        /// <summary>
        /// Gets or sets the result buffer size.
        /// </summary>
        [DefaultValue(DEFAULT_RESULT_BUFFER_SIZE)]
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_RESULT_BUFFER_SIZE")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_RESULT_BUFFER_SIZE")]
        [RefreshProperties(RefreshProperties.All)]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_SESSION_SETTINGS")]
        public int ResultBufferSize
        {
            get
            {
                // A value that was set through an alias key, such as "rowbuffersize", is stored
                // under ResultBufferSize and is returned here.
                return NullSafeGetInt(KEY_RESULT_BUFFER_SIZE) ?? DEFAULT_RESULT_BUFFER_SIZE;
            }
            set
            {
                this[KEY_RESULT_BUFFER_SIZE] = value;
            }
        }

        /// <summary>
        /// Gets or sets Isolation Level
        /// </summary>
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_TXN_ISOLATION")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_TXN_ISOLATION")]
        [DefaultValue(IsolationLevel.Unspecified)]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_SESSION_SETTINGS")]
        [TypeConverter(typeof(IsolationLevelEnumConverter))]
        [RefreshProperties(RefreshProperties.All)]
        public IsolationLevel IsolationLevel
        {
            get
            {
                object value;
                // An unrecognised stored value, signalled by ArgumentException from the parser,
                // falls back to ReadCommitted instead of throwing when the value is read.
                if (TryGetValue(KEY_ISOLATION_LEVEL, out value))
                {
                    try
                    {
                        return TypeUtils.GetIsolationLevelFromString(value as String);
                    }
                    catch (ArgumentException) { }
                }
                // This returns ReadCommitted, while the DefaultValue attribute above declares
                // Unspecified, so the property editor will always treat the current value as
                // differing from the default.
                return DEFAULT_ISOLATION_LEVEL;
            }
            set
            {
                this[KEY_ISOLATION_LEVEL] = value;
            }
        }

        /// <summary>
        /// Gets or sets ConnSettings
        /// </summary>
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_CONN_SETTINGS")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_CONN_SETTINGS")]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_SESSION_SETTINGS")]
        [DefaultValue(DEFAULT_CONN_SETTINGS)]
        [RefreshProperties(RefreshProperties.All)]
        public String ConnSettings
        {
            get
            {
                return NullSafeGetString(KEY_CONN_SETTINGS) as String;
            }
            set
            {
                this[KEY_CONN_SETTINGS] = value;
            }
        }

        /// <summary>
        /// Gets or sets ReadOnly
        /// </summary>
        [LocalizedDisplayName("CONNECTION_GUI_DISPLAY_KEY_READONLY")]
        [LocalizedDescription("CONNECTION_GUI_DESCRIPTION_KEY_READONLY")]
        [LocalizedCategory("CONNECTION_GUI_CATEGORY_SESSION_SETTINGS")]
        [DefaultValue(DEFAULT_READONLY)]
        [RefreshProperties(RefreshProperties.All)]
        public Boolean ReadOnly
        {
            get
            {
                return NullSafeGetBool(KEY_READONLY) ?? DEFAULT_READONLY;
            }
            set
            {
                this[KEY_READONLY] = value;
            }
        }
        #endregion Private Keys

        #region Util

        /// <summary>
        /// Maps an alias to its canonical key, or returns the key unchanged. Every read and write
        /// goes through this method, so "uid" and "User" always reach the same underlying entry.
        /// </summary>
        private String TranslateKey(String key)
        {
            if (key == null) return null;
            if (keyAliases.ContainsKey(key)) return keyAliases[key];
            return key;
        }

        /// <summary>
        /// A null value is returned as null without any validation, which lets callers clear a key
        /// through the indexer.
        /// </summary>
        private Object TranslateValue(String key, Object value)
        {
            if (value == null) return null;

            // The original spelling is kept so that the integer parse error reports the key
            // exactly as the caller wrote it, for example "timeout" rather than
            // "ConnectionTimeout".
            var origKey = key;
            key = TranslateKey(key);
            return (TranslateValue(key, value, origKey));
        }

        /// <summary>
        /// Applies value aliases first and then validation, so an alias such as "yes" is accepted
        /// for a boolean key because it is rewritten to "true" before the legal-value check runs.
        /// Swapping these two steps would reject every alias. The key must already be canonical;
        /// origKey is carried only so the integer parse error can name the key the caller actually
        /// typed.
        /// </summary>
        private Object TranslateValue(String key, Object value, string origKey)
        {
            // Every value is handled as text, so a Boolean set through a typed property becomes
            // "True" or "False" here, and the case-insensitive sets still match it.
            var sValue = value.ToString();

            // Check if this is in the value aliases mapping
            if (valueAliases.ContainsKey(key))
            {
                // The alias lookup is case-insensitive, so "YES", "On" and "0" all map. Values
                // with no alias pass through unchanged to the legal-value check.
                if (valueAliases[key].ContainsKey(sValue))
                {
                    sValue = valueAliases[key][sValue];
                }
            }

            // Check for legal values
            if (legalValues.ContainsKey(key) && !legalValues[key].Contains(sValue) && !sValue.Equals(""))
            {
                // An empty string skips this check, so "SSL=" is accepted here and later stored as
                // a removal rather than rejected as an illegal value.
                throw new ArgumentException(
                    String.Format(Properties.Resources.ERROR_INVALID_PROPERTY_VALUE, value),
                    "value");
            }

            // Check for integer property
            if (IsIntProperty(key) && !sValue.Equals(""))
            {
                // This parse only validates; the value is still stored as a string. Only
                // FormatException is caught, so a value that is numeric but out of Int32 range,
                // such as "99999999999", escapes as an OverflowException rather than the driver
                // exception.
                try
                {
                    int.Parse(sValue);
                }
                catch (FormatException)
                {
                    throw new MelnoliaException(new DSIException(ErrorCode.DIAG_INVALID_ATTR_VAL,
                        String.Format(Properties.Resources.ERROR_INTEGER_PARSE_FAILED, sValue, origKey),
                        100401));
                }
            }

            // An empty value becomes null, which makes the base builder drop the key rather than
            // store an empty entry. For example, setting Port to "" removes Port, and the getter
            // then falls back to the 5433 default.
            return (sValue.Equals("") ? null : sValue);
        }

        private static Boolean IsIntProperty(string key)
        {
            // Only these six canonical keys are checked as integers. Aliases such as "timeout" or
            // "rowbuffersize" reach this check only because the caller translates the key first.
            return 
                key.Equals(KEY_CONNECTION_TIMEOUT, StringComparison.OrdinalIgnoreCase) ||
                key.Equals(KEY_PORT, StringComparison.OrdinalIgnoreCase) ||
                key.Equals(KEY_RESULT_BUFFER_SIZE, StringComparison.OrdinalIgnoreCase) ||
                key.Equals(KEY_LOAD_BALANCE_TIMEOUT, StringComparison.OrdinalIgnoreCase) ||
                key.Equals(KEY_MIN_POOL_SIZE, StringComparison.OrdinalIgnoreCase) ||
                key.Equals(KEY_MAX_POOL_SIZE, StringComparison.OrdinalIgnoreCase);
        }

        #endregion Util

        #region Basic Helpers
        /// <summary>
        /// Helper method to safely get a string value from the mapping
        /// </summary>
        /// <param name="key">Property key</param>
        /// <returns>Value of the given key in the mapping if the key exists; null otherwise</returns>
        private String NullSafeGetString(string key)
        {
            object value;

            // Unlike the int and bool helpers, this returns the stored text without any parsing,
            // so properties built on it report null for a missing key unless they apply their own
            // default.
            if (TryGetValue(TranslateKey(key), out value))
            {
                return value.ToString();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Helper method to safely get an int value from the mapping
        /// </summary>
        /// <param name="key">Property key</param>
        /// <returns>Value of the given key in the mapping if the key exists; null otherwise</returns>
        private int? NullSafeGetInt(string key)
        {
            object value;
            int intValue;

            // A stored value that cannot be parsed, or a missing key, both yield null, and the
            // property getters then substitute their defaults. Values are stored as strings, so
            // the cast succeeds for anything that was set through this class.
            if (TryGetValue(TranslateKey(key), out value) && int.TryParse(value as String, out intValue))
            {
                return intValue;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Helper method to safely get a bool value from the mapping
        /// </summary>
        /// <param name="key">Property key</param>
        /// <returns>Value of the given key in the mapping if the key exists; null otherwise</returns>
        private Boolean? NullSafeGetBool(string key)
        {
            object value;
            bool boolValue;

            // bool.TryParse only accepts true or false, ignoring case, and that holds because
            // aliases were already normalized to "true" or "false" when the value was set.
            if (TryGetValue(TranslateKey(key), out value) && bool.TryParse(value as String, out boolValue))
            {
                return boolValue;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the value associated with the specified key.
        /// </summary>
        /// <value>The value of the key.</value>
        public override object this[string key]
        {
            get
            {
                // Reads return the stored string form, for example "true" or "5433", and never a
                // typed value.
                return base[TranslateKey(key)];
            }
            set
            {
                // Here the key is translated twice, once for storage and once inside
                // TranslateValue for validation, and both translations must produce the same
                // canonical key. Validation throws before the base store is touched, so a rejected
                // value leaves the builder unchanged.
                base[TranslateKey(key)] = TranslateValue(key, value);
            }
        }

        /// <summary>
        /// Retrieves a value corresponding to the supplied key from this DbConnectionStringBuilder.
        /// </summary>
        /// <param name="keyword">The key of the item to retrieve.</param>
        /// <param name="value">The value corresponding to the key.</param>
        /// <returns>true if keyword was found within the connection string, false otherwise.</returns>
        public override bool TryGetValue(string keyword, out object value)
        {
            // Overriding this method also routes the Null* helpers and IsolationLevel through
            // alias translation. The Null* helpers translate the key first as well, which has no
            // effect on a key that is already canonical.
            return base.TryGetValue(TranslateKey(keyword), out value);
        }
        #endregion
    }
}
