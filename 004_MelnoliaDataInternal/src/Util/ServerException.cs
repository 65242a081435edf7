/*
 * Exception built from parsed server error data, passing its SQLSTATE, verbosity-dependent report
 * text and numeric code to DSIException while keeping the data for inspection.
 */
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Properties;

namespace Melnolia.Data.Internal.Util
{
	internal class ServerException : DSIException
	{
		private readonly ServerErrorData m_error;

		/// <summary>
		/// The base-constructor arguments read error, so it must be non-null.
		/// </summary>
		public ServerException(ServerErrorData error)
			: base(error.getSQLState(), error.toString(), error.getErrorCode())
		{
			m_error = error;
		}

		public ServerErrorData ErrorData
		{
			get
			{
				return m_error;
			}
		}
	}
}
