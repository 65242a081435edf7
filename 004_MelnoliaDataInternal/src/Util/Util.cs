/*
 * Format codes (STRING 0, BINARY 1) and a flag to throw or suppress exceptions.
 */
namespace Melnolia.Data.Internal.Util
{
	public enum FormatCode
	{
		STRING = 0,
		BINARY = 1,
	};

	public enum ExceptionFlag
	{
        SuppressExceptions = 0,
		ThrowExceptions = 1,
	}
}
