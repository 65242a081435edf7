/*
 * Numbers the driver-level properties read through IDriver.GetProperty. Each member has an
 * explicit value, so the numbers stay fixed even if members are reordered or new ones are added.
 */
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI
{
	[ComVisible(false)]
	public enum DriverPropertyKey
	{
		/// <summary>
		/// Zero is the ALL member rather than a single property; the remaining members run from 1
		/// to 22 with no gaps.
		/// </summary>
		DSI_DRIVER_ALL							   = 0,
		DSI_DRIVER_ACTIVE_ENVIRONMENTS             = 1,
		DSI_DRIVER_ASYNC_MODE                      = 2,
		DSI_DRIVER_DRIVER_NAME                     = 3,
		DSI_DRIVER_ODBC_VER                        = 4,
		DSI_DRIVER_VER                             = 5,
		DSI_DRIVER_FILE_USAGE                      = 6,
		DSI_DRIVER_MAXIMUM_EXTRA_RETRIEVE_DATA_FOR_LENGTH     = 7,
		DSI_DRIVER_MAXIMUM_PUSH_PARAM_DATA_CHUNK_SIZE         = 8,
		DSI_DRIVER_MAXIMUM_RETRIEVE_DATA_CHUNK_SIZE           = 9,
		DSI_DRIVER_NATIVE_SQL_BEFORE_PREPARE       = 10,
		DSI_DRIVER_ODBC_INTERFACE_CONFORMANCE      = 11,
		DSI_RETRIEVE_DATA_ORDER_RESTRICTION        = 12,
		DSI_DRIVER_STANDARD_CLI_CONFORMANCE        = 13,
		DSI_DRIVER_STRING_DATA_ENCODING            = 14,
		DSI_DRIVER_WIDE_STRING_DATA_ENCODING       = 15,
		DSI_DRIVER_XOPEN_CLI_YEAR                  = 16,
		DSI_DRIVER_KEEP_NUMSTRING_LEADING_ZERO     = 17,
		DSI_MEM_MANAGER_STRATEGY                   = 18,
		DSI_MEM_MANAGER_MEMORY_LIMIT               = 19,
		DSI_DRIVER_SUPPORTS_INTEGRATED_SECURITY    = 20,
		DSI_DRIVER_PAD_LEADING_INTERVAL_FIELD      = 21,
		/// <summary>
		/// The trailing comma is legal in C# and lets a member 23 be added on its own line.
		/// </summary>
		DSI_FILTER_METADATA_SOURCE                 = 22,
	}
}
