/*
 * The environment level of the driver is built from a VDriver. It sets the maximum driver
 * connections property to zero, ignoring a DSIException, and creates VConnections.
 */
using Melnolia.Data.Internal.DotNetDSI;


namespace Melnolia.Data.Internal.Core
{
    #region VEnvironment Class

    internal class VEnvironment : DSIEnvironment
    {
        #region VEnvironment Constructors

        public VEnvironment(VDriver melnoliaDriver) : base(melnoliaDriver)
        {
            try
            {
                SetProperty(EnvironmentPropertyKey.DSI_ENV_MAX_DRIVER_CONNECTIONS, (short)0);
            }
            catch (DSIException) { }
        }

        #endregion

        #region Misc Methods

        public void Close()
        {
        }
        #endregion

        #region Factory Methods

        /// <summary>
        /// Each call makes a fresh connection bound to this environment; nothing is cached.
        /// </summary>
        public override IConnection CreateConnection()
        {
            return new VConnection(this);
        }

        #endregion

    }

    #endregion

}
