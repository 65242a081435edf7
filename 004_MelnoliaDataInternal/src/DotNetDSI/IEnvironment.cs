/*
 * Links driver and connection: an environment points back to its IDriver, creates connections, and
 * reads and writes its own properties.
 */
using System;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI
{
	[ComVisible(false)]
	public interface IEnvironment : IDisposable
	{
		IDriver Driver { get; }
		IWarningListener WarningListener { get; set; }
		IConnection CreateConnection();
		object GetProperty(EnvironmentPropertyKey key);
		void SetProperty(EnvironmentPropertyKey key, Object value);
	}
}
