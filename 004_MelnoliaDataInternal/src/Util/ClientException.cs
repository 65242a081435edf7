using System;
using Melnolia.Data.Internal.DotNetDSI;

namespace Melnolia.Data.Internal.Util
{
	/// <summary>
	/// An error raised on the client side. It has not disturbed the wire protocol, so the
	/// connection does not try to recover from it (see VConnection.HandleError).
	/// </summary>
	internal class ClientException : DSIException
	{
		public ClientException(ErrorCode errorCode, string message, int nativeErrorCode)
			: base(errorCode, message, nativeErrorCode)
		{
		}

		public ClientException(ErrorCode errorCode, string message, int nativeErrorCode, Exception cause)
			: base(errorCode, message, nativeErrorCode, cause)
		{
		}
	}
}
