/*
 * Log levels numbered from None at 0 up to Trace at 6.
 */
namespace Melnolia.Data.MelnoliaClient
{
	public enum MelnoliaLogLevel
	{
		None = 0,
		Fatal = 1,
		Error = 2,
		Warning = 3,
		Info = 4,
		Debug = 5,
		Trace = 6,
	}
}
