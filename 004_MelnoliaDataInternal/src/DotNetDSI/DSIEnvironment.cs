/*
 * Keeps a driver's environment properties in a table. The constructor checks and stores the
 * driver, then seeds three defaults. GetProperty and SetProperty read and write that table,
 * logging each call through the driver's log, and subclasses supply connection creation.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI
{
    /// <summary>
    /// The base implementation for a DSI Environment. Stores environment properties and 
    /// maintains access to the driver.
    /// </summary>
    [ComVisible(false)]
    public abstract class DSIEnvironment : IEnvironment, IDisposable
    {
        #region Public Properties
        public IDriver Driver { get; private set; }
        public IWarningListener WarningListener { get; set; }
        #endregion

        #region Ctor
        protected DSIEnvironment(IDriver driver)
        {
            Utilities.NullCheck("driver", driver);

            // Driver must be assigned before the logging call below, which reads Driver.Log.
            Driver = driver;
            LogUtilities.LogFunctionEntrance(Driver.Log, driver);

            // The field initializer has already built the dictionary, so defaults can be added
            // here.
            LoadDefaultProperties();
        }
        #endregion

        #region Public Methods
        #region IDisposable
        public virtual void Dispose()
        {
            Driver = null;
            m_EnvironmentSettings = null;
        }
        #endregion

        #region IEnvironment
        public abstract IConnection CreateConnection();

        public virtual object GetProperty(EnvironmentPropertyKey key)
        {
            LogUtilities.LogFunctionEntrance(Driver.Log, key);
            object value;
            // A key with no stored value, default or set, throws rather than returning null.
            if (!m_EnvironmentSettings.TryGetValue(key, out value))
            {
                var error = string.Format(Properties.Resources.ENV_PROP_NOT_FOUND, key);
                LogUtilities.LogError(Driver.Log, error);
                throw ExceptionBuilder.CreateException(error);
            }

            return value;
        }

        public virtual void SetProperty(EnvironmentPropertyKey key, object value)
        {
            LogUtilities.LogFunctionEntrance(Driver.Log, key, value);

            // Only a boxed uint equal to 1 passes: an int 1, null, or any other number gives 0
            // from GetValueOrDefault and is rejected as unsupported.
            if ((EnvironmentPropertyKey.DSI_ENV_OUTPUT_NTS == key) &&
                (((value as uint?).GetValueOrDefault() != 1) || !(value as uint?).HasValue))
            {
                LogUtilities.LogError(Driver.Log, Properties.Resources.ENV_NTS_NOT_SUPPORTED);
                throw ExceptionBuilder.CreateException(ErrorCode.DIAG_OPTL_FEAT_NOT_IMPLD, Properties.Resources.ENV_NTS_NOT_SUPPORTED);
            }

            // Any other key is stored or overwritten with no check on its value.
            m_EnvironmentSettings[key] = value;
        }
        #endregion
        #endregion

        #region Fields
        /// <summary>
        /// Keys are compared with EnvironmentPropertyKeyComparator.Default.
        /// </summary>
        private IDictionary<EnvironmentPropertyKey, object> m_EnvironmentSettings = new Dictionary<EnvironmentPropertyKey, object>(EnvironmentPropertyKeyComparator.Default);
        #endregion

        #region Private Methods
        /// <summary>
        /// Add throws on a duplicate key, so this relies on running once, from the constructor, on
        /// an empty table; the values are boxed as int, UInt16 and int.
        /// </summary>
        private void LoadDefaultProperties()
        {
            m_EnvironmentSettings.Add(EnvironmentPropertyKey.DSI_ENV_OUTPUT_NTS, 1);
            m_EnvironmentSettings.Add(EnvironmentPropertyKey.DSI_ENV_MAX_DRIVER_CONNECTIONS, (UInt16)0);
            m_EnvironmentSettings.Add(EnvironmentPropertyKey.DSI_ENV_ODBC_VERSION, 3);
        }
        #endregion
    }
}
