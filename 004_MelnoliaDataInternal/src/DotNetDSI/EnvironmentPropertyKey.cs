/*
 * Numbers the environment properties used by IEnvironment.GetProperty and SetProperty; zero is the
 * ALL member.
 */
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI
{
	[ComVisible(false)]
	public enum EnvironmentPropertyKey
	{
		DSI_ENV_ALL							      = 0,
		DSI_ENV_OUTPUT_NTS                        = 1,
		DSI_ENV_MAX_DRIVER_CONNECTIONS            = 2,
		DSI_ENV_ODBC_VERSION                      = 3,
	}
}
