/*
 * Client exception with a fixed diagnostic code, the ERROR_IN_LRS resource message and the
 * matching driver error code.
 */
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Properties;

namespace Melnolia.Data.Internal.Util
{
	internal class LRSException : ClientException
	{
		public LRSException()
			: base(ErrorCode.DIAG_TRANSACTION_STILL_ACTIVE, string.Format(Resources.ERROR_IN_LRS), MelnoliaErrorCode.ERROR_IN_LRS)
		{
		}
	}
}
