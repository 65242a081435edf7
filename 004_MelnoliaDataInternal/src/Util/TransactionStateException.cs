using System;
using Melnolia.Data.Internal.DotNetDSI;

namespace Melnolia.Data.Internal.Util
{
	/// <summary>
	/// Raised when the transaction state reported by the server could not be passed on to the
	/// transaction state listener. It keeps the error code, native code and message of the
	/// cause when the cause is a <see cref="DSIException"/>.
	/// </summary>
	internal class TransactionStateException : DSIException
	{
		public TransactionStateException(Exception cause)
			: base((cause as DSIException)?.ErrorCode ?? ErrorCode.DIAG_GENERAL_ERROR,
				cause.Message,
				(cause as DSIException)?.NativeErrorCode ?? MelnoliaErrorCode.DEFAULT_ERROR_CODE,
				cause)
		{
		}
	}
}
