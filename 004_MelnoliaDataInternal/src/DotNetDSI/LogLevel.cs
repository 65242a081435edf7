/*
 * Ordered by detail: None is 0, Fatal is 1, and so on to Trace at 6.
 */
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI
{
	[ComVisible(false)]
	public enum LogLevel
	{
		None,
		Fatal,
		Error,
		Warning,
		Info,
		Debug,
		Trace
	}
}
