/*
 * Receives warnings by standard WarningCode or a custom string code, each with a native error
 * number and message.
 */
using System;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI
{
	[ComVisible(false)]
	public interface IWarningListener : IDisposable
	{
		void PostWarning(WarningCode code, int nativeErrorCode, string message);
		void PostWarning(string customCode, int nativeErrorCode, string message);
		/// <summary>
		/// These overloads add a row and a column number to the same data.
		/// </summary>
		void PostWarning(WarningCode code, int nativeErrorCode, string message, int rowNumber, int columnNumber);
		void PostWarning(string customCode, int nativeErrorCode, string message, int rowNumber, int columnNumber);
	}
}
