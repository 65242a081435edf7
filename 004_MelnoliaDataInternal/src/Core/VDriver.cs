/*
 * Supplies the process's single driver object. A static constructor builds the one instance and
 * installs the exception factory, and the private constructor fills in the fixed driver
 * properties. The driver then hands out a new environment per call, a shared utility factory and a
 * log opened on first use.
 */
using System.Reflection;
using Melnolia.Data.Internal.ADO.Net;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.MelnoliaClient;

namespace Melnolia.Data.Internal.Core
{
    internal class VDriver : DSIDriver
    {
        protected static LogLevel DRIVER_LOG_LEVEL = LogLevel.None;
        private ILogger m_log;
        public static VDriver Instance;

        /// <summary>
        /// Runs once per process before the type is first used, so every reader of Instance gets
        /// the same driver.
        /// </summary>
        static VDriver()
        {
            Instance = new VDriver();
            SExceptionFactory.Instance = new MelnoliaExceptionFactory();
        }

        private VDriver()
        {
            SetDefaultProperties();
        }

        public override IEnvironment CreateEnvironment()
        {
            return new VEnvironment(this);
        }

        public override UtilityFactory CreateUtilityFactory()
        {
            return VUtilityFactory.Instance;
        }

        // Setup static driver properties.
        private void SetDefaultProperties()
        {
            // A DSIException from any SetProperty call is swallowed. The properties after the
            // failing one stay unset, yet construction still succeeds.
            try
            {
                SetProperty(DriverPropertyKey.DSI_DRIVER_KEEP_NUMSTRING_LEADING_ZERO, 0u);
                SetProperty(DriverPropertyKey.DSI_DRIVER_PAD_LEADING_INTERVAL_FIELD, 0u);
                SetProperty(DriverPropertyKey.DSI_DRIVER_ACTIVE_ENVIRONMENTS, (ushort)0);
                SetProperty(DriverPropertyKey.DSI_DRIVER_ASYNC_MODE, 0u);
                SetProperty(DriverPropertyKey.DSI_DRIVER_DRIVER_NAME, Properties.Resources.SERVER_PRODUCT_NAME);
                SetProperty(DriverPropertyKey.DSI_DRIVER_VER, Assembly.GetExecutingAssembly().GetName().Version.ToString());
                SetProperty(DriverPropertyKey.DSI_DRIVER_FILE_USAGE, (ushort)0);
                SetProperty(DriverPropertyKey.DSI_DRIVER_ODBC_INTERFACE_CONFORMANCE, 1u);
                SetProperty(DriverPropertyKey.DSI_DRIVER_STANDARD_CLI_CONFORMANCE, 0u);
                SetProperty(DriverPropertyKey.DSI_DRIVER_ODBC_VER, "3.52");
                SetProperty(DriverPropertyKey.DSI_DRIVER_XOPEN_CLI_YEAR, "1995");
                SetProperty(DriverPropertyKey.DSI_RETRIEVE_DATA_ORDER_RESTRICTION, (short)0);
                SetProperty(DriverPropertyKey.DSI_FILTER_METADATA_SOURCE, 0u);
            }
            catch (DSIException) { }
        }

        /// <summary>
        /// The first read opens the log and caches it in m_log; each later read returns that same
        /// logger.
        /// </summary>
        public override ILogger Log {
            get {
                if (null == m_log)
                    m_log = MelnoliaLogProperties.OpenLog();
                return m_log;
            }
        }

    }

}
