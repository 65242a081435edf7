/*
 * Provides the base for drivers: it holds a table of driver settings keyed by DriverPropertyKey
 * and lets subclasses supply environments. The constructor fills that table with defaults.
 * GetProperty and SetProperty then read and write the table. SetProperty also copies two of the
 * flags into DataConverter so conversion follows the stored value. The logger is created lazily on
 * first use, and Dispose releases it and drops the table.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.DotNetDSI.Properties;

namespace Melnolia.Data.Internal.DotNetDSI
{
    /// <summary>
    /// Contains common functionality for DSI drivers.
    /// </summary>
    [ComVisible( false )]
    public abstract class DSIDriver : IDriver
    {
        #region Private Fields
        /// <summary>
        /// Logger instance. Use <see cref="Log"/> to retrieve the instance.
        /// </summary>
        protected ILogger m_Logger = null;

        /// <summary>
        /// Driver supported values for various driver settings.
        /// </summary>
        private IDictionary<DriverPropertyKey, Object> m_driverSettings;

        #endregion

        #region Constructors and Destructor
        /// <summary>
        /// Creates an instance of DSIDriver.
        /// </summary>
        protected DSIDriver()
        {
            // Key equality comes from DriverPropertyKeyComparator, so lookups, overwrites and
            // duplicate checks all follow that comparer rather than the key's own Equals.
            m_driverSettings = new Dictionary<DriverPropertyKey, Object>( new DriverPropertyKeyComparator() );
            // Defaults must be loaded here so that GetProperty succeeds for every standard key
            // before any SetProperty call.
            LoadDefaultProperties();
        }
        #endregion

        #region IDriver Members
        #region Public Properties
        /// <summary>
        /// Gets driver's logger.
        /// </summary>
        public virtual ILogger Log
        {
            get
            {
                // The logger is created on first access unless a subclass assigned m_Logger
                // earlier or overrides Log.
                if ( null == m_Logger )
                {
                    m_Logger = new DSILogger( "driver.log" );
                }

                return m_Logger;
            }
        }

        /// <summary>
        /// Gets driver's vendor name.
        /// </summary>
        public virtual String VendorName
        {
            get
            {
                return "Renbevia";
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Creates a new environment.
        /// </summary>
        /// <returns>
        /// An instance of IEnvironment.
        /// </returns>
        public abstract IEnvironment CreateEnvironment();

        /// <summary>
        /// Creates a new UtilityFactory.
        /// </summary>
        /// <returns>
        /// An instance of UtilityFactory.
        /// </returns>
        public virtual UtilityFactory CreateUtilityFactory()
        {
            return new UtilityFactory();
        }

        /// <summary>
        /// Cleans up the driver before it's unreferenced.
        /// </summary>
        public virtual void Dispose()
        {
            // Release log resources.
            Log.Dispose();

            // Any GetProperty or SetProperty call after Dispose dereferences this null table.
            m_driverSettings = null;
        }

        #endregion
        #endregion

        #region Protected Methods

        /// <summary>
        /// <see cref="IDriver.GetProperty"/>
        /// </summary>
        public virtual Object GetProperty( DriverPropertyKey key )
        {
            LogUtilities.LogFunctionEntrance( Log, key );

            Object value;

            // Only keys present in the table succeed: the defaults plus any keys added through
            // SetProperty. Any other key is logged and thrown.
            if ( !m_driverSettings.TryGetValue( key, out value ) )
            {
                LogUtilities.LogError( Log, Resources.DRIVER_PROP_NOT_FOUND );
                throw ExceptionBuilder.CreateException( Resources.DRIVER_PROP_NOT_FOUND );
            }

            return value;
        }

        /// <summary>
        /// <see cref="IDriver.SetProperty"/>
        /// </summary>
        public virtual void SetProperty( DriverPropertyKey key, Object value )
        {
            LogUtilities.LogFunctionEntrance( Log, key, value );

            // Both flags are unboxed as uint, so the value must be a boxed uint; an int or ushort
            // holding 1 throws InvalidCastException.
            if ( DriverPropertyKey.DSI_DRIVER_KEEP_NUMSTRING_LEADING_ZERO == key )
            {
                // Only exactly 1 enables the flag. For example, 1 gives true, while 0 or 2 gives
                // false.
                DataConverter.KeepNumStringLeadingZero = ( 1 == (uint)value );
            }
            else if ( DriverPropertyKey.DSI_DRIVER_PAD_LEADING_INTERVAL_FIELD == key )
            {
                DataConverter.PadLeadingIntervalField = ( 1 == (uint)value );
            }

            // The indexer adds or replaces the entry, so the table stores any key, known or not,
            // and keeps the raw value even for the two mirrored flags.
            m_driverSettings[key] = value;
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Initializes default properties.
        /// </summary>
        private void LoadDefaultProperties()
        {
            // Add throws on a duplicate key, so each key may appear only once here. The boxed
            // types differ per key (ushort, uint, short, int, string), and callers of GetProperty
            // must unbox to the matching type.
            m_driverSettings.Add( DriverPropertyKey.DSI_DRIVER_ACTIVE_ENVIRONMENTS, ((ushort)0) );
            m_driverSettings.Add( DriverPropertyKey.DSI_DRIVER_ASYNC_MODE, ((uint)0) );
            m_driverSettings.Add( DriverPropertyKey.DSI_DRIVER_DRIVER_NAME, "" );
            m_driverSettings.Add( DriverPropertyKey.DSI_DRIVER_ODBC_VER, "03.52" );
            // The product version needs at least four dot-separated parts or the indexing below
            // throws.
            string[] splitVersion = ProductVersion.VER_PRODUCTVERSION.Split( new char[] {'.'} );
            m_driverSettings.Add( DriverPropertyKey.DSI_DRIVER_VER, splitVersion[0] + "." + splitVersion[1] + "." + splitVersion[3] );
            m_driverSettings.Add( DriverPropertyKey.DSI_DRIVER_FILE_USAGE, ((ushort)0) );
            // These three literals are int, not uint, so readers must unbox them as int.
            m_driverSettings.Add( DriverPropertyKey.DSI_DRIVER_MAXIMUM_EXTRA_RETRIEVE_DATA_FOR_LENGTH, (65532) );
            m_driverSettings.Add( DriverPropertyKey.DSI_DRIVER_MAXIMUM_RETRIEVE_DATA_CHUNK_SIZE, (65532) );
            m_driverSettings.Add( DriverPropertyKey.DSI_DRIVER_MAXIMUM_PUSH_PARAM_DATA_CHUNK_SIZE, (65532) );
            m_driverSettings.Add( DriverPropertyKey.DSI_DRIVER_NATIVE_SQL_BEFORE_PREPARE, (1) );
            m_driverSettings.Add( DriverPropertyKey.DSI_DRIVER_ODBC_INTERFACE_CONFORMANCE, ((uint)1) );
            m_driverSettings.Add( DriverPropertyKey.DSI_RETRIEVE_DATA_ORDER_RESTRICTION, ((short)0) );
            m_driverSettings.Add( DriverPropertyKey.DSI_DRIVER_STANDARD_CLI_CONFORMANCE, ((uint)2) );
            m_driverSettings.Add( DriverPropertyKey.DSI_DRIVER_STRING_DATA_ENCODING, ((short)1) );
            m_driverSettings.Add( DriverPropertyKey.DSI_DRIVER_WIDE_STRING_DATA_ENCODING, ((short)1) );
            m_driverSettings.Add( DriverPropertyKey.DSI_DRIVER_XOPEN_CLI_YEAR, "1995" );
            m_driverSettings.Add( DriverPropertyKey.DSI_DRIVER_KEEP_NUMSTRING_LEADING_ZERO, ((uint)0) );
            // This sets the converter to match the 0 stored above, because only SetProperty would
            // otherwise update it.
            DataConverter.KeepNumStringLeadingZero = false;
            m_driverSettings.Add( DriverPropertyKey.DSI_MEM_MANAGER_STRATEGY, ((ushort)2) );
            m_driverSettings.Add( DriverPropertyKey.DSI_MEM_MANAGER_MEMORY_LIMIT, ((uint)1073741824) );
            m_driverSettings.Add( DriverPropertyKey.DSI_DRIVER_SUPPORTS_INTEGRATED_SECURITY, ((uint)0) );
            m_driverSettings.Add( DriverPropertyKey.DSI_DRIVER_PAD_LEADING_INTERVAL_FIELD, ((uint)0) );
            // This keeps DataConverter in step with the default 0 for this key, as with the
            // leading-zero flag.
            DataConverter.PadLeadingIntervalField = false;
            m_driverSettings.Add( DriverPropertyKey.DSI_FILTER_METADATA_SOURCE, ((uint)1) );
        }

        #endregion
    }
}
