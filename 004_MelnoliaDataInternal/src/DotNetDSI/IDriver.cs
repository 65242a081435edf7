/*
 * Starts the object chain: a driver creates environments, which create connections; it also
 * exposes a logger, vendor name and properties.
 */
using System;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI
{
	[ComVisible(false)]
	public interface IDriver : IDisposable
	{
		ILogger Log { get; }
		string VendorName { get; }
		IEnvironment CreateEnvironment();
		UtilityFactory CreateUtilityFactory();
		object GetProperty(DriverPropertyKey key);
	}
}
