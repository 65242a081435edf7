using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.InteropServices;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.DotNetDSI.Properties;

namespace Melnolia.Data.Internal.DotNetDSI
{
    /// <summary>
    /// A managed, abstracted driver statement
    /// </summary>
    [ComVisible(false)]
    public abstract class DSIStatement : IStatement, IDisposable
    {
        #region Member Variables

        /// <summary>
        /// Gets the connection of the DSI statement
        /// </summary>
        public IConnection Connection { get; private set; }

        /// <summary>
        /// Gets and sets the warning listener of the DSI statement
        /// </summary>
        public IWarningListener WarningListener { get; set; }

        /// <summary>
        /// The collection of statement properties
        /// </summary>
        private readonly IDictionary<StatementPropertyKey, object> m_StatementSettings =
            new Dictionary<StatementPropertyKey, object>(StatementPropertyKeyComparator.Default);

        /// <summary>
        /// Lookup for statements limits settings
        /// </summary>
        private readonly IDictionary<StatementPropertyKey, KeyValuePair<StatementPropertyKey, StatementPropertyKey>>
            m_StatementLimits =
                new Dictionary<StatementPropertyKey, KeyValuePair<StatementPropertyKey, StatementPropertyKey>>(
                    StatementPropertyKeyComparator.Default);

        #endregion Member Variables

        #region Constructor

        /// <summary>
        /// DSIStatement Constructor
        /// </summary>
        /// <param name="connection">DSIConnection instance</param>
        protected DSIStatement(IConnection connection)
        {
            // The connection is required before anything else, since every method logs through
            // Connection.Log.
            Utilities.NullCheck("connection", connection);

            Connection = connection;
            LogUtilities.LogFunctionEntrance(Connection.Log, connection);
            // Defaults must load after Connection is set, so the property and limit tables exist
            // for every later call.
            LoadDefaultProperties();
        }

        #endregion Constructor

        #region public API

        /// <summary>
        /// Dispose the object
        /// </summary>
        public virtual void Dispose()
        {
            //DSIStatement do not implement any unmanaged resource, so it is empty
        }

        /// <summary>
        /// Retrieves a custom statement property
        /// </summary>
        /// <remarks>
        /// Developers should override this method to support custom properties
        /// </remarks>
        /// <param name="key">The key to the custom statement property</param>
        /// <returns>The value of the custom statement property</returns>
        public virtual object GetCustomProperty(int key)
        {
            LogUtilities.LogFunctionEntrance(Connection.Log, key);
            LogUtilities.LogError(Connection.Log, Resources.FUNC_NOT_SUPPORTED);
            // The base class supports no custom properties; derived drivers must override this to
            // avoid the exception.
            throw ExceptionBuilder.CreateException(Resources.FUNC_NOT_SUPPORTED);
        }

        /// <summary>
        /// Retrieves the type of a custom statement property
        /// </summary>
        /// <remarks>
        /// Developers should override this method to make use of the data store library
        /// </remarks>
        /// <param name="key">The key of the custom property</param>
        /// <returns>The type of the custom property</returns>
        public virtual PropertyType GetCustomPropertyType(int key)
        {
            LogUtilities.LogFunctionEntrance(Connection.Log, key);
            LogUtilities.LogError(Connection.Log, Resources.FUNC_NOT_SUPPORTED);
            throw ExceptionBuilder.CreateException(Resources.FUNC_NOT_SUPPORTED);
        }

        /// <summary>
        /// Retrieves a statement property
        /// </summary>
        /// <param name="key">The unique identifier for the statement property</param>
        /// <returns>The value of the statement property</returns>
        public virtual object GetProperty(StatementPropertyKey key)
        {
            LogUtilities.LogFunctionEntrance(Connection.Log, key);
            object value;

            // Only keys loaded by default or stored through SetProperty are found; any other key
            // throws.
            if (!m_StatementSettings.TryGetValue(key, out value))
            {
                string message = string.Format(Resources.STMT_PROP_NOT_FOUND, key);
                LogUtilities.LogError(Connection.Log, message);
                throw ExceptionBuilder.CreateException(message);
            }

            return value;
        }

        /// <summary>
        /// Gets the value of a statement property if the input value is invalid
        /// </summary>
        /// <param name="key">The key of the statement property</param>
        /// <param name="value">
        /// The value to check for influencing on the property. Usually the value has been already tested for being invalid
        /// </param>
        /// <returns>OUT: The value of the statement property if the input value was invalid</returns>
        public object GetSimilarValue(StatementPropertyKey key, object value)
        {
            LogUtilities.LogFunctionEntrance(Connection.Log, key, value);
            Utilities.NullCheck("value", value);
            KeyValuePair<StatementPropertyKey, StatementPropertyKey> setting;

            // Only MAX_LENGTH, MAX_ROWS and QUERY_TIMEOUT have a limit pair; any other key throws
            // here.
            if (!m_StatementLimits.TryGetValue(key, out setting))
            {
                string message = Resources.STMT_PROP_LIMIT_NOT_FOUND;
                LogUtilities.LogError(Connection.Log, message);
                throw ExceptionBuilder.CreateException(message);
            }

            // The value must be a boxed ulong; any other boxed type, even another integer type,
            // throws InvalidCastException here.
            ulong tempValue = (ulong) value;
            ulong? maxValue = default(ulong?);

            // A limit key may have no stored value; MAX_LENGTH_MIN_LIMIT and both MAX_ROWS limits
            // are never loaded by default, so that bound stays null and is not applied.
            if (m_StatementSettings.ContainsKey(setting.Key))
                maxValue = (ulong) m_StatementSettings[setting.Key];

            ulong? minValue = default(ulong?);

            if (m_StatementSettings.ContainsKey(setting.Value))
                minValue = (ulong) m_StatementSettings[setting.Value];

            //Check for exceeding MaxLength or MaxRows
            if (maxValue != null && minValue != null)
            {
                // Equal max and min limits mean no clamping is offered. With the defaults, query
                // timeout has max 0 and min 0, so any timeout value returns null.
                if (maxValue == minValue) return null;
            }

            // Example: with MAX_LENGTH_MAX_LIMIT at ulong.MaxValue no value can exceed it; with a
            // max of 100, an input of 150 returns 100.
            if (maxValue != null && maxValue < tempValue) return (ulong) maxValue;

            // Example: with a min of 10, an input of 3 returns 10. The max bound is checked first,
            // so it wins when both bounds are crossed.
            if (minValue != null && minValue > tempValue) return (ulong) minValue;

            // Null means the value is within the known bounds or no bound applies, and the caller
            // keeps the input.
            return null;
        }

        /// <summary>
        /// Determines if a key is for a driver specific statement property
        /// </summary>
        /// <remarks>
        /// Developers should override this method for supporting custom properties
        /// </remarks>
        /// <param name="key">The key of the custom property</param>
        /// <returns>True if the key is for a driver specific property, False if not</returns>
        public virtual bool IsCustomProperty(int key)
        {
            LogUtilities.LogFunctionEntrance(Connection.Log, key);
            // Returns false so that, by default, no key is routed to the custom property methods.
            return false;
        }

        /// <summary>
        /// Notifies the statement a cursor name has changed
        /// </summary>
        /// <remarks>
        /// Drivers that support the use of the cursor name property should override this method,
        /// otherwise this method will take no effect.
        /// </remarks>
        /// <param name="cursorName">The new name of the cursor</param>
        public virtual void NotifyCursorNameChange(string cursorName)
        {
            LogUtilities.LogFunctionEntrance(Connection.Log, cursorName);
        }

        /// <summary>
        /// Sets a custom statement property
        /// </summary>
        /// <remarks>
        /// Developers should override this method to support custom properties
        /// </remarks>
        /// <param name="key">The key to the custom statement property</param>
        /// <param name="value">The value of the custom statement property</param>
        public virtual void SetCustomProperty(int key, object value)
        {
            LogUtilities.LogFunctionEntrance(Connection.Log, key, value);
            LogUtilities.LogError(Connection.Log, Resources.FUNC_NOT_SUPPORTED);
            throw ExceptionBuilder.CreateException(Resources.FUNC_NOT_SUPPORTED);
        }

        /// <summary>
        /// Sets a statement property
        /// </summary>
        /// <param name="key">The unique identifier for the statement property</param>
        /// <param name="value">The value of the statement property</param>
        public virtual void SetProperty(StatementPropertyKey key, object value)
        {
            LogUtilities.LogFunctionEntrance(Connection.Log, key, value);
            // No limit check happens here, so values outside the limits are stored as given, and
            // keys not loaded by default are added.
            this.m_StatementSettings[key] = value;
        }

        #endregion public API

        #region Private Methods

        /// <summary>
        /// Loads the default statement properties
        /// </summary>
        private void LoadDefaultProperties()
        {
            //Load settings collection
            m_StatementSettings.Add(StatementPropertyKey.DSI_STMT_MAX_LENGTH, 0ul);
            // Defaults are boxed as ulong because GetSimilarValue unboxes limit values as ulong;
            // storing another type would make that cast throw.
            m_StatementSettings.Add(StatementPropertyKey.DSI_STMT_MAX_ROWS, 0ul);
            m_StatementSettings.Add(StatementPropertyKey.DSI_STMT_QUERY_TIMEOUT, 0ul);
            // This one is boxed as short, so callers must unbox it as short, not ulong.
            m_StatementSettings.Add(StatementPropertyKey.DSI_STMT_ADVANCED_CURSOR_TYPES,
                (short) 0);

            //Load limits collection
            m_StatementSettings.Add(StatementPropertyKey.DSI_STMT_MAX_LENGTH_MAX_LIMIT, ulong.MaxValue);
            m_StatementSettings.Add(StatementPropertyKey.DSI_STMT_QUERY_TIMEOUT_MAX_LIMIT,
                0ul);
            m_StatementSettings.Add(StatementPropertyKey.DSI_STMT_QUERY_TIMEOUT_MIN_LIMIT,
                0ul);

            //Load limit lookup
            m_StatementLimits.Add(StatementPropertyKey.DSI_STMT_MAX_LENGTH,
                new KeyValuePair<StatementPropertyKey, StatementPropertyKey>(
                    StatementPropertyKey.DSI_STMT_MAX_LENGTH_MAX_LIMIT, StatementPropertyKey.DSI_STMT_MAX_LENGTH_MIN_LIMIT));
            m_StatementLimits.Add(StatementPropertyKey.DSI_STMT_MAX_ROWS,
                new KeyValuePair<StatementPropertyKey, StatementPropertyKey>(
                    StatementPropertyKey.DSI_STMT_MAX_ROWS_MAX_LIMIT, StatementPropertyKey.DSI_STMT_MAX_ROWS_MIN_LIMIT));
            m_StatementLimits.Add(StatementPropertyKey.DSI_STMT_QUERY_TIMEOUT,
                new KeyValuePair<StatementPropertyKey, StatementPropertyKey>(
                    StatementPropertyKey.DSI_STMT_QUERY_TIMEOUT_MAX_LIMIT,
                    StatementPropertyKey.DSI_STMT_QUERY_TIMEOUT_MIN_LIMIT));
        }

        #endregion Private Methods

        #region Abstract Methods

        /// <summary>
        /// Generate a data engine object
        /// </summary>
        /// <remarks>
        /// Developers should override this method to setup their own data engine
        /// </remarks>
        /// <returns>The data engine object</returns>
        public abstract IDataEngine CreateDataEngine();

        #endregion Abstract Methods
    }
}
