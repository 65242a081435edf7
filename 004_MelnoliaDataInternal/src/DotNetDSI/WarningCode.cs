using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI
{
    /// <summary>
    /// These warning codes are device generic.
    /// </summary>
    [ComVisible(false)]
    public enum WarningCode
    {
        /// <summary>
        /// The values follow the ODBC-style warning numbering, so codes may be persisted or
        /// compared by number and must not be renumbered.
        /// </summary>
        GENERAL_WARNING                         = 0,        // General warning. 
        CURSOR_OPER_CONFLICT                    = 1,        // A cursor operation conflict. 
        /// <summary>
        /// Code 2 is skipped, so the values are not a dense range and must not be used as array
        /// indexes.
        /// </summary>
        NULL_VAL_ELIM_IN_SET_FUNC               = 3,        // NULLs eliminated in set function. 
        STR_RIGHT_TRUNC_WARNING                 = 4,        // A right truncation of a string data, where the
                                                            //   truncated chars are all spaces.
        PRIVILEGE_NOT_REVOKED                   = 5,        // REVOKE failed due to missing privileges.
        PRIVILEGE_NOT_GRANTED                   = 6,        // Privileges not granted.
        /// <summary>
        /// Raised when a connection string attribute is dropped instead of failing the connection.
        /// </summary>
        INVALID_CONN_STR_ATTR                   = 7,        // A connection string attribute was ignored.
        ERR_IN_ROW                              = 8,        // A FETCH or GetData was successful but the row had errors.
        OPT_VAL_CHANGED                         = 9,        // An optional feature was unavailable
                                                            //  and was replaced by a similar one.
        CANCEL_TREATED_AS_CLOSE                 = 10,       // Cancel was treated as close because the statement wasn't cancelable.
        FETCH_BEFORE_FIRST_ROWSET_RETURNED      = 11,       // A FETCH was executed before the first rowset was returned.
        FRACTIONAL_TRUNC                        = 12,       // Fractional truncation occurs when rounding a number.
        //
        // Melnolia-specific codes.
        //
        INVALID_KEYWORD                         =14         // The keyword specified in the connection string is invalid.
    }

}
