using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI
{
    /// <summary>
    /// This is the subset of COM's ADO connection property keys that is sufficient for DotNet DSI users.
    /// </summary>
    /// <remarks>
    /// Although they are from the COM ADO, they aren't defined in the header (msado27.h).
    /// But the documentation is given at http://msdn.microsoft.com/en-us/library/ms678118(VS.85).aspx.
    /// The naming convention is the constant name in lower case upon #include "adoconst.inc".
    /// </remarks>
    [ComVisible(false)]
    public enum StatementPropertyKey
    {
        /// <summary>
        /// Zero is kept apart from the real keys, so a caller can use it to address all statement
        /// properties at once.
        /// </summary>
        DSI_STMT_ALL                        = 0,
        DSI_STMT_MAX_LENGTH                 = 1,
        DSI_STMT_MAX_ROWS                   = 2,
        DSI_STMT_QUERY_TIMEOUT              = 3,
        DSI_STMT_ADVANCED_CURSOR_TYPES      = 4,
        /// <summary>
        /// Keys from 100 up are the bounds of the settings in 1 to 3, so each limit sits 100 above
        /// its own range of settings.
        /// </summary>
        DSI_STMT_MAX_LENGTH_MAX_LIMIT       = 100,      // adStmtMaxLengthMaxLimit
        DSI_STMT_MAX_LENGTH_MIN_LIMIT       = 101,      // adStmtMaxLengthMinLimit
        DSI_STMT_MAX_ROWS_MAX_LIMIT         = 102,      // adStmtMaxRowsMaxLimit
        DSI_STMT_MAX_ROWS_MIN_LIMIT         = 103,      // adStmtMaxRowsMinLimit
        /// <summary>
        /// The timeout bounds pair with DSI_STMT_QUERY_TIMEOUT the same way the length and row
        /// bounds pair with their settings.
        /// </summary>
        DSI_STMT_QUERY_TIMEOUT_MAX_LIMIT    = 104,      // adStmtQueryTimeoutMaxLimit
        DSI_STMT_QUERY_TIMEOUT_MIN_LIMIT    = 105,      // adStmtQueryTimeoutMinLimit
    };


}
