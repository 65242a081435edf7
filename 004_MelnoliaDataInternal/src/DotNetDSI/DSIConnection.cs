namespace Melnolia.Data.Internal.DotNetDSI
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using Melnolia.Data.Internal.DotNetDSI.Properties;

	/// <summary>
	///  Presents the concept of connecting to a DBMS for SQL database operations.
	/// </summary>
	[ComVisible(false)]
	public abstract class DSIConnection : IConnection, IDisposable
	{
		/// <summary>
		///  The connection number (for logging). The logging code sets the
		///  current value of s_ConnectionNumber as the log file suffix, then
		/// increments by 1 for the next connection.
		/// </summary>
		protected static int s_ConnectionNumber;

		/// <summary>
		///  The parameters requested by connect to connection.
		/// </summary>
		protected Dictionary<string, object> m_ConnectionSettings;

		/// <summary>
		/// The keys are compared through ConnectionPropertyKeyComparator.Default, not the default
		/// equality, so lookups follow whatever that comparer treats as the same key.
		/// </summary>
		private IDictionary<ConnectionPropertyKey, object> m_ConnectionProperties = new Dictionary<ConnectionPropertyKey, object>(ConnectionPropertyKeyComparator.Default);

		/// <summary>
		///  The logger object that logs operations that are performed from any objects
		///  child object instance.
		/// </summary>
		protected DSILogger m_Logger;
		private String m_Locale;

		#region Constructor

		/// <summary>
		///  Constructs a DSIConnection.
		/// </summary>
		/// <param name="environment">
		///  An IEnvironment to use as a reference for this connection. Must not be null.
		/// </param>
		protected DSIConnection(IEnvironment environment)
		{
			// Make sure environment isn't null.
			Utilities.NullCheck("environment", environment);
			Environment = environment;

			// Log is read here, so every constructed connection creates its logger at once and
			// uses up one connection number, even if it never connects. Environment is assigned
			// first so that it is already set while logging.
			LogUtilities.LogFunctionEntrance(Log, environment);

			// Default connection property values.
			this.LoadDefaultProperties();
		}

		#endregion Constructor

		#region Properties

		/// <summary>
		///  Gets the data source name of the DSIConnection.
		/// </summary>
		/// <value>The DBMS name property, or null if it is not a string.</value>
		public virtual string DataSource
		{
			get
			{
				// GetProperty throws if the key is missing. The "as" cast only turns a non-string
				// value into null, so a missing key is never reported as null.
				return this.GetProperty(ConnectionPropertyKey.DSI_CONN_DBMS_NAME) as string;
			}
		}

		/// <summary>
		///  Gets the Environment object corresponding to the DSIConnection.
		/// </summary>
		public IEnvironment Environment { get; private set; }

		/// <summary>
		///  Gets the Locale provided by the connection string.
		/// </summary>
		/// <value>Gets the locale.</value>
		/// <remarks>
		/// If the connection settings hold a locale, its text is returned.
		/// Otherwise the last locale read, or null, is returned.
		/// </remarks>
		public virtual string Locale
		{
			get
			{
				Object localeValue;
				// m_ConnectionSettings must be assigned before Locale is read. Dispose sets it
				// back to null. A stored LOCALE value that is null makes ToString throw.
				if (m_ConnectionSettings.TryGetValue("LOCALE", out localeValue))
				{
					// The value found is cached in m_Locale. If LOCALE is later removed from the
					// settings, the last value read is still returned.
					m_Locale = localeValue.ToString();
				}

				return m_Locale;
			}
		}

		/// <summary>
		///  Gets the DSILogger object corresponding to the DSIConnection.
		/// </summary>
		public virtual ILogger Log
		{
			get
			{
				if (m_Logger == null)
				{
					// The static counter is shared by all connections in the process. The first
					// logger created writes to "connection0.log", the next to "connection1.log",
					// and so on. The number is taken only when a logger is first created, not per
					// call.
					m_Logger = new DSILogger(string.Format("{0}{1}{2}", "connection", s_ConnectionNumber, ".log"));
					s_ConnectionNumber++;
				}

				return m_Logger;
			}
		} // end Logger

		public IWarningListener WarningListener
		{
			get;
			set;
		}

		public ITransactionStateListener TransactionStateListener
		{
			get;
			set;
		}

		#endregion Properties

		#region Public Methods

		/// <summary>
		///  Creates a statement object.
		/// </summary>
		/// <returns>
		///  A statement.
		/// </returns>
		public abstract IStatement CreateStatement();

		/// <summary>
		///  Attempts to connect to a DBMS server.
		/// </summary>
		/// <param name="requestSettings">
		///  A Dictionary of settings and values.
		///  These values are used to identify the server to connect to
		///  and the way to authenticate the connection request.
		/// </param>
		public abstract void Connect(Dictionary<string, object> requestSettings);

		/// <summary>
		/// Attempts to terminate a connection to a data server.
		/// </summary>
		public abstract void Disconnect();

		/// <summary>
		/// Discover information about the connect request to the target server with
		/// the provided settings and values.
		/// </summary>
		/// <param name="requestSettings">
		/// A Dictionary of settings and values.
		/// These values are used to identify the server to connect to
		/// and the way to authenticate the connection request.
		/// </param>
		/// <returns>A dictionary of connection settings with status information.</returns>
		public abstract Dictionary<string, ConnectionSetting> UpdateConnectionSettings(Dictionary<string, object> requestSettings);

		#region Transactions

		/// <summary>
		/// No transactions by default. A derived class must override BeginTransaction, Commit and
		/// Rollback together to support them.
		/// </summary>
		public virtual void BeginTransaction()
		{
			LogUtilities.LogFunctionEntrance(Log);

			LogUtilities.LogError(Log, Resources.FUNC_NOT_SUPPORTED);
			throw ExceptionBuilder.CreateException(Resources.FUNC_NOT_SUPPORTED);
		}

		/// <summary>
		/// Throws like BeginTransaction unless overridden.
		/// </summary>
		public virtual void Commit()
		{
			LogUtilities.LogFunctionEntrance(Log);

			LogUtilities.LogError(Log, Resources.FUNC_NOT_SUPPORTED);
			throw ExceptionBuilder.CreateException(Resources.FUNC_NOT_SUPPORTED);
		}

		#endregion Transactions

		// Inherit the XML documentation.
		public virtual void Dispose()
		{
			// Disconnect runs before the references are cleared, so a derived Disconnect can still
			// use Environment and the settings. Each Dispose call runs Disconnect again.
			Disconnect();
			Environment = null;
			// After this, reading Locale throws until the settings are assigned again.
			m_ConnectionSettings = null;
		}

		#region Custom Connection Attributes

		/// <summary>
		/// Custom properties are refused by default. This method, GetCustomPropertyType and
		/// SetCustomProperty all throw unless overridden.
		/// </summary>
		public virtual object GetCustomProperty(int key)
		{
			LogUtilities.LogFunctionEntrance(Log, key);

			LogUtilities.LogError(Log, Resources.FUNC_NOT_SUPPORTED);
			throw ExceptionBuilder.CreateException(Resources.FUNC_NOT_SUPPORTED);
		}

		/// <summary>
		/// Returns the type of a custom connection attribute.
		/// Not supported by default; an exception is thrown.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		public virtual PropertyType GetCustomPropertyType(int key)
		{
			LogUtilities.LogFunctionEntrance(Log, key);

			LogUtilities.LogError(Log, Resources.FUNC_NOT_SUPPORTED);
			throw ExceptionBuilder.CreateException(Resources.FUNC_NOT_SUPPORTED);
		}

		public virtual object GetProperty(ConnectionPropertyKey key)
		{
			LogUtilities.LogFunctionEntrance(Log, key);

			object value;

			// A missing key is logged and raised as an error rather than returned as null. A null
			// stored under a key, such as DSI_CONN_PARAM_NAME_PATTERN, is found and returned as
			// null.
			if (!m_ConnectionProperties.TryGetValue(key, out value))
			{
				string message = string.Format(Resources.CONN_PROP_NOT_FOUND, key);
				LogUtilities.LogError(Log, message);
				throw ExceptionBuilder.CreateException(message);
			}

			return value;
		}

		public virtual bool IsCustomProperty(int key)
		{
			LogUtilities.LogFunctionEntrance(Log, key);

			// By default no key counts as custom, which matches the get and set methods that
			// throw.
			return false;
		}

		#endregion Custom Attributes

		public virtual bool PromptDialog(Dictionary<string, ConnectionSetting> connResponseMap, Dictionary<string, object> connectionSettings, System.Windows.Forms.IWin32Window parentWindow, PromptType promptType)
		{
			// Returning false means no dialog was shown and nothing in the maps was changed.
			return false;
		}

		/// <summary>
		/// Throws like BeginTransaction unless overridden.
		/// </summary>
		public virtual void Rollback()
		{
			LogUtilities.LogFunctionEntrance(Log);

			LogUtilities.LogError(Log, Resources.FUNC_NOT_SUPPORTED);
			throw ExceptionBuilder.CreateException(Resources.FUNC_NOT_SUPPORTED);
		}

		public virtual void SetCustomProperty(int key, object value)
		{
			LogUtilities.LogFunctionEntrance(Log, key, value);

			LogUtilities.LogError(Log, Resources.FUNC_NOT_SUPPORTED);
			throw ExceptionBuilder.CreateException(Resources.FUNC_NOT_SUPPORTED);
		}

		// Inherit the XML documentation.
		public virtual void SetProperty(ConnectionPropertyKey key, object value)
		{
			LogUtilities.LogFunctionEntrance(Log, key, value);

			// The indexer adds the key or overwrites an existing value. Unlike Add, it never fails
			// on a duplicate, so it can replace any of the defaults.
			m_ConnectionProperties[key] = value;
		}

		public virtual string ToNativeSQL(string sql)
		{
			LogUtilities.LogFunctionEntrance(Log, sql);

			// By default the SQL text is passed through unchanged.
			return sql;
		}

		#endregion Public Methods

		#region Protected Methods

		/// <summary>
		/// This method check whether a specified setting is in requestSettings dictionary. 
		/// If it is not, a connection response setting is added to responseSettings dictionary 
		/// and set its setting status to required.
		/// </summary>
		/// <param name="settingName">Indicate the setting to be checked</param>
		/// <param name="requestSettings">The requestSettings dictionary</param>
		/// <param name="responseSettings">The responseSettings dictionary</param>
		protected void VerifyRequiredSetting(String settingName, Dictionary<string, object> requestSettings,
			Dictionary<string, ConnectionSetting> responseSettings)
		{
			if (!requestSettings.ContainsKey(settingName))
			{
				// Only a missing key makes the setting required. A key that is present with a null
				// value counts as supplied.
				ConnectionSetting setting = new ConnectionSetting(ConnectionSettingStatus.Required);
				setting.Label = settingName;
				// "?" is put in as the single value of a setting the caller has not supplied. An
				// entry already in responseSettings under the same name is replaced.
				setting.Values.Add("?");
				responseSettings[settingName] = setting;
			}
		}

		/// <summary>
		/// This method check whether a specified setting is in requestSettings dictionary. 
		/// If it is not, a connection response setting is added to responseSettings dictionary 
		/// and set its setting status to optional.
		/// </summary>
		/// <param name="settingName">Indicate the setting to be checked</param>
		/// <param name="requestSettings">The requestSettings dictionary</param>
		/// <param name="responseSettings">The responseSettings dictionary</param>
		protected void VerifyOptionalSetting(string settingName, Dictionary<string, object> requestSettings,
			Dictionary<string, ConnectionSetting> responseSettings)
		{
			if (!requestSettings.ContainsKey(settingName))
			{
				// This works like VerifyRequiredSetting, except that the status is Optional.
				ConnectionSetting setting = new ConnectionSetting(ConnectionSettingStatus.Optional);
				setting.Label = settingName;
				setting.Values.Add("?");
				responseSettings[settingName] = setting;
			}
		}

		/// <summary>
		/// Searches the requestSettings dictionary for the settingName parameter
		/// and returns the found value if any, otherwise the required value was
		/// not sent and an exception is thrown.
		/// </summary>
		/// <param name="settingName">The setting name to return a value for</param>
		/// <param name="requestSettings">A dictionary of connection parameters and values</param>
		/// <returns>The value from the found setting</returns>
		protected object GetRequiredSetting(string settingName, Dictionary<string, object> requestSettings)
		{
			object value = null;
			// A key that is present but holds null is returned as null and does not throw.
			if (requestSettings.TryGetValue(settingName, out value))
			{
				return value;
			}

			// The message is the resource text followed directly by the setting name, with no
			// separator added here. The error code marks the failure as an authorization
			// specification error.
			throw ExceptionBuilder.CreateException(ErrorCode.DIAG_INVALID_AUTH_SPEC, Resources.CONN_SETTINGS_REC_NOTFOUND + settingName);
		}

		/// <summary>
		/// Searches the requestSettings dictionary for the settingName parameter
		/// and returns true if it's found and populates the out_data parameter
		/// with the value found.
		///
		/// If the key is found, out_data will contain the setting's object property value.
		/// If the key is not found, out_data will be null.
		/// </summary>
		/// <param name="settingName">The setting name to return a value for</param>
		/// <param name="requestSettings">A dictionary of connection parameters and values</param>
		/// <param name="out_data">The value if the element is found, otherwise null.</param>
		/// <returns>True if the value is found, else false.</returns>
		protected bool GetOptionalSetting(string settingName, Dictionary<string, object> requestSettings, out object out_data)
		{
			// When the key is missing, TryGetValue sets out_data to null and the method returns
			// false.
			return requestSettings.TryGetValue(settingName, out out_data);
		}

		#endregion Protected Methods

		#region Private Methods

		private void LoadDefaultProperties()
		{
			PropertyUtilities.SetCatalogSupport(this, true);
			PropertyUtilities.SetReadOnly(this, true);
			PropertyUtilities.SetSchemaSupport(this, true);
			PropertyUtilities.SetStoredProcedureSupport(this, false);

			// Add throws ArgumentException on a duplicate key, so each key may appear only once in
			// this list. A key already stored by an earlier SetProperty call must not also be
			// added here.
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_ACCESSIBLE_PROCEDURES, "Y");
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_ACCESSIBLE_TABLES, "Y");
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_CATALOG_NAME_SEPARATOR, ".");
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_COLLATION_SEQ, string.Empty);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_COLUMN_ALIAS, "Y");
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_CURRENT_CATALOG, string.Empty);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_DBMS_NAME, "TEXT");
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_DBMS_VER, "00.00.0000");
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_DESCRIBE_PARAMETER, "N");
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_EXPRESSIONS_IN_ORDERBY, "Y");
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_IDENTIFIER_QUOTE_CHAR, "\"");
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_INTEGRITY, "N");
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_KEYWORDS, string.Empty);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_LIKE_ESCAPE_CLAUSE, "Y");
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_ROW_SIZE_INCLUDES_LONG, "N");
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MULT_RESULT_SETS, "N");
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MULTIPLE_ACTIVE_TXN, "N");
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_ORDER_BY_COLUMNS_IN_SELECT, "N");
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_OUTER_JOINS, "Y");
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SERVER_NAME, string.Empty);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SPECIAL_CHARACTERS, string.Empty);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_TABLE_TERM, "table");
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_USER_NAME, string.Empty);
			// The boxed type of each default matters: some are UInt16, some UInt32, ulong, Int16
			// or plain int. A caller that unboxes a value to a different numeric type gets an
			// InvalidCastException, so a replacement value must keep the same type.
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_ADVANCED_CURSOR_TYPES, Convert.ToUInt16(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_AGGREGATE_FUNCTIONS, (UInt32)127);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_ALTER_DOMAIN, (UInt32)1);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_ALTER_TABLE, (UInt32)256);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_BOOKMARK_PERSISTENCE, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_CATALOG_LOCATION, Convert.ToUInt16(1));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_CONCAT_NULL_BEHAVIOR, Convert.ToUInt16(0));
			// This literal is boxed as int, not as an unsigned type like its neighbours.
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_ANSI_APP, 0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_AUTO_IPD, (UInt32)1);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_AUTOCOMMIT, (UInt32)1);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_CONNECTION_DEAD, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_CONNECTION_TIMEOUT, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_LOGIN_TIMEOUT, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_PACKET_SIZE, (UInt32)4096);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_QUIET_MODE, (ulong)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_TRANSACTION_ISOLATION, (UInt32)1);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_CONVERT_FUNCTIONS, (UInt32)3);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_CORRELATION_NAME, Convert.ToUInt16(2));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_CREATE_ASSERTION, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_CREATE_CHARACTER_SET, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_CREATE_COLLATION, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_CREATE_DOMAIN, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_CREATE_SCHEMA, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_CREATE_TABLE, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_CREATE_TRANSLATION, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_CREATE_VIEW, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_CURSOR_COMMIT_BEHAVIOR, Convert.ToUInt16(1));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_CURSOR_ROLLBACK_BEHAVIOR, Convert.ToUInt16(1));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_CURSOR_SENSITIVITY, (ulong)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_DATETIME_LITERALS, (UInt32)0xFFFF);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_DDL_INDEX, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_DEFAULT_TXN_ISOLATION, (UInt32)1);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_DROP_ASSERTION, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_DROP_CHARACTER_SET, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_DROP_COLLATION, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_DROP_DOMAIN, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_DROP_SCHEMA, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_DROP_TABLE, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_DROP_TRANSLATION, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_DROP_VIEW, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_GROUP_BY, Convert.ToUInt16(2));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_IDENTIFIER_CASE, Convert.ToUInt16(4));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_INDEX_KEYWORDS, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_INSERT_STATEMENT, (UInt32)7);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_ASYNC_CONCURRENT_STATEMENTS, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_BINARY_LITERAL_LEN, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_CATALOG_NAME_LEN, Convert.ToUInt16(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_CHAR_LITERAL_LEN, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_COLUMN_NAME_LEN, Convert.ToUInt16(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_COLUMNS_IN_GROUP_BY, Convert.ToUInt16(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_COLUMNS_IN_INDEX, Convert.ToUInt16(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_COLUMNS_IN_ORDER_BY, Convert.ToUInt16(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_COLUMNS_IN_SELECT, Convert.ToUInt16(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_COLUMNS_IN_TABLE, Convert.ToUInt16(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_CONCURRENT_ACTIVITIES, Convert.ToUInt16(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_CURSOR_NAME_LEN, Convert.ToUInt16(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_IDENTIFIER_LEN, Convert.ToUInt16(255));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_INDEX_SIZE, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_PROCEDURE_NAME_LEN, Convert.ToUInt16(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_ROW_SIZE, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_STATEMENT_LEN, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_TABLE_NAME_LEN, Convert.ToUInt16(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_TABLES_IN_SELECT, Convert.ToUInt16(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_USER_NAME_LEN, Convert.ToUInt16(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_NON_NULLABLE_COLUMNS, Convert.ToUInt16(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_NULL_COLLATION, Convert.ToUInt16(1));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_NUMERIC_FUNCTIONS, (UInt32)16777215);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_ODBC_SQL_CONFORMANCE, Convert.ToInt16(1));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_OJ_CAPABILITIES, (UInt32)127);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_PARAM_ARRAY_ROW_COUNTS, (UInt32)2);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_QUOTED_IDENTIFIER_CASE, Convert.ToUInt16(3));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SQL_CONFORMANCE, (UInt32)1);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_STRING_FUNCTIONS, (UInt32)491519);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUBQUERIES, (UInt32)31);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_CHAR_CONVERSIONS, (UInt32)33554431);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_VARCHAR_CONVERSIONS, (UInt32)33554431);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_LONGVARCHAR_CONVERSIONS, (UInt32)33289215);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_WCHAR_CONVERSIONS, (UInt32)33554431);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_WVARCHAR_CONVERSIONS, (UInt32)33554431);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_WLONGVARCHAR_CONVERSIONS, (UInt32)33289215);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_BIT_CONVERSIONS, (UInt32)14974975);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_BINARY_CONVERSIONS, (UInt32)14946049);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_VARBINARY_CONVERSIONS, (UInt32)14946049);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_LONGVARBINARY_CONVERSIONS, (UInt32)14946049);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_NUMERIC_CONVERSIONS, (UInt32)16278527);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_DECIMAL_CONVERSIONS, (UInt32)16278527);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_TINYINT_CONVERSIONS, (UInt32)16285695);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_SMALLINT_CONVERSIONS, (UInt32)16285695);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_INTEGER_CONVERSIONS, (UInt32)16285695);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_BIGINT_CONVERSIONS, (UInt32)16285695);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_REAL_CONVERSIONS, (UInt32)16285695);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_FLOAT_CONVERSIONS, (UInt32)16285695);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_DOUBLE_CONVERSIONS, (UInt32)16285695);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_DATE_CONVERSIONS, (UInt32)14847745);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_TIME_CONVERSIONS, (UInt32)14880513);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_TIMESTAMP_CONVERSIONS, (UInt32)14913281);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_INTERVAL_YEAR_MONTH_CONVERSIONS, (UInt32)15232799);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_INTERVAL_DAY_TIME_CONVERSIONS, (UInt32)15757087);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SUPPORTED_SQL_GUID_CONVERSIONS, (UInt32)31461121);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SYSTEM_FUNCTIONS, (UInt32)7);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_TIMEDATE_ADD_INTERVALS, (UInt32)511);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_TIMEDATE_DIFF_INTERVALS, (UInt32)511);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_TIMEDATE_FUNCTIONS, (UInt32)1048575);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_TXN_CAPABLE, Convert.ToUInt16(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_TXN_ISOLATION_OPTION, (UInt32)1);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_UNION, (UInt32)3);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_BATCH_ROW_COUNT, Convert.ToUInt32(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_BATCH_SUPPORT, Convert.ToUInt32(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_DYNAMIC_CURSOR_ATTRIBUTES1, Convert.ToUInt32(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_DYNAMIC_CURSOR_ATTRIBUTES2, Convert.ToUInt32(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_FORWARD_ONLY_CURSOR_ATTRIBUTES1, Convert.ToUInt32(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_FORWARD_ONLY_CURSOR_ATTRIBUTES2, Convert.ToUInt32(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_INFO_SCHEMA_VIEWS, Convert.ToUInt32(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_KEYSET_CURSOR_ATTRIBUTES1, Convert.ToUInt32(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_KEYSET_CURSOR_ATTRIBUTES2, Convert.ToUInt32(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_PARAM_ARRAY_SELECTS, (UInt32)3);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_ROW_UPDATES, "N");
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SEARCH_PATTERN_ESCAPE, "\\");
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_STATIC_CURSOR_ATTRIBUTES1, Convert.ToUInt32(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_STATIC_CURSOR_ATTRIBUTES2, Convert.ToUInt32(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SQL92_DATETIME_FUNCTIONS, (UInt32)7);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SQL92_FOREIGN_KEY_DELETE_RULE, Convert.ToUInt32(0));
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SQL92_FOREIGN_KEY_UPDATE_RULE, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SQL92_NUMERIC_VALUE_FUNCTIONS, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SQL92_PREDICATES, (UInt32)16135);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SQL92_GRANT, (UInt32)16);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SQL92_RELATIONAL_JOIN_OPERATORS, (UInt32)346);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SQL92_REVOKE, (UInt32)16);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SQL92_ROW_VALUE_CONSTRUCTOR, (UInt32)15);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SQL92_STRING_FUNCTIONS, (UInt32)239);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_SQL92_VALUE_EXPRESSIONS, (UInt32)15);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_MAX_PARAMSET_COUNT, (UInt32)0);
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_PARAM_MARKER_FORMAT, "?");
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_PARAM_MARKER_PATTERN, "?");
			// This literal is boxed as int.
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_PARAM_NAME_MAX_LENGTH, 0);
			// A null value is stored on purpose. GetProperty then returns null instead of
			// throwing.
			m_ConnectionProperties.Add(ConnectionPropertyKey.DSI_CONN_PARAM_NAME_PATTERN, null);
		}

		#endregion Private Methods
	} // End DSIConnection
}
