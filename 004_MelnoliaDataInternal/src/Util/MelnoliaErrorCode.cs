/*
 * Numeric driver error codes passed alongside exceptions, grouped by area: protocol,
 * authentication, connection timeout, row rejection, copy, pool sizing, compound statements,
 * network and integer parsing, and transaction state changes. DEFAULT_ERROR_CODE is zero and every
 * other code is a six-digit value above 100000. ERROR_IN_LRS is the code that LRSException
 * reports.
 */
namespace Melnolia.Data.Internal.Util
{
	internal class MelnoliaErrorCode
	{
		public const int DEFAULT_ERROR_CODE = 0;

		public const int PROTOCOL_ERROR_UNEXPECTED_TYPE = 100023;

		public const int ERROR_AUTH_FAILED_BAD_ALGO = 100068;
		public const int ERROR_AUTH_FAILED_PW_EXPIRED = 100067;
		public const int ERROR_AUTH_FAILED_GSS_SERVICE_TICKET = 100070;
		public const int ERROR_AUTH_FAILED_GSS_TGT = 100071;

		public const int ERROR_CONNECT_TIMEOUT = 100080;

		public const int ERROR_IN_LRS = 100102;

		public const int ERROR_ROW_REJECTED = 100172;

		public const int ERROR_NO_PREPARED_COPY_LOCAL = 100182;

		public const int ERROR_MAX_POOL_SIZE_EXCEEDED = 100200;
		public const int ERROR_INVALID_POOL_SIZE = 100201;
		public const int ERROR_INVALID_POOL_LOAD_BALANCE_TIMEOUT = 100202;

		public const int ERROR_COMPOUND_STMT_SCHEMAONLY_NOT_SUPPORTED = 100300;
		public const int ERROR_COMPOUND_STMT_WITH_PARAMETER_NOT_SUPPORTED = 100301;

		public const int ERROR_NETWORK_FAILURE = 100400;
		public const int ERROR_INTEGER_PARSE_FAILED = 100401;

		public const int ERROR_INVALID_OPERATION_IN_TRANSACTION_STATE_CHANGE = 100500;
	}
}
