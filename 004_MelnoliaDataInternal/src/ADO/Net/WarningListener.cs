using System;
using Melnolia.Data.Internal.DotNetDSI;

namespace Melnolia.Data.Internal.ADO.Net
{
    /// <summary>
    /// Receives the warnings of the DSI layer and raises them as the
    /// <see cref="SConnection.InfoMessage"/> event of its connection.
    /// </summary>
    internal sealed class WarningListener : IWarningListener
    {
        /// <summary>
        /// The connection whose event is raised; null once disposed.
        /// </summary>
        private SConnection m_connection;

        /// <summary>
        /// Constructs a listener raising the warnings on the given connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        internal WarningListener(SConnection connection)
        {
            m_connection = connection;
        }

        public void PostWarning(WarningCode code, int nativeErrorCode, string message)
        {
            PostWarning(code, nativeErrorCode, message, (int)Constants.NO_ROW_NUMBER, (int)Constants.NO_COLUMN_NUMBER);
        }

        public void PostWarning(string customCode, int nativeErrorCode, string message)
        {
            PostWarning(customCode, nativeErrorCode, message, (int)Constants.NO_ROW_NUMBER, (int)Constants.NO_COLUMN_NUMBER);
        }

        public void PostWarning(WarningCode code, int nativeErrorCode, string message, int rowNumber, int columnNumber)
        {
            PostWarning(GetSqlState(code), nativeErrorCode, message, rowNumber, columnNumber);
        }

        public void PostWarning(string customCode, int nativeErrorCode, string message, int rowNumber, int columnNumber)
        {
            SConnection connection = m_connection;
            if (connection == null)
            {
                return;
            }

            // MelnoliaInfoMessageEventArgs reads the SQLSTATE from the first brackets and the
            // text from after the second.
            string text = "[" + customCode + "] [" + nativeErrorCode + "] " + message;
            connection.OnWarning(new WarningEventArgs(text, rowNumber, columnNumber));
        }

        public void Dispose()
        {
            m_connection = null;
        }

        /// <summary>
        /// Gives the SQLSTATE of a warning code (class 01).
        /// </summary>
        private static string GetSqlState(WarningCode code)
        {
            switch (code)
            {
                case WarningCode.CURSOR_OPER_CONFLICT:
                    return "01001";
                case WarningCode.NULL_VAL_ELIM_IN_SET_FUNC:
                    return "01003";
                case WarningCode.STR_RIGHT_TRUNC_WARNING:
                    return "01004";
                case WarningCode.PRIVILEGE_NOT_REVOKED:
                    return "01006";
                case WarningCode.PRIVILEGE_NOT_GRANTED:
                    return "01007";
                case WarningCode.INVALID_CONN_STR_ATTR:
                    return "01S00";
                case WarningCode.ERR_IN_ROW:
                    return "01S01";
                case WarningCode.OPT_VAL_CHANGED:
                    return "01S02";
                case WarningCode.CANCEL_TREATED_AS_CLOSE:
                    return "01S05";
                case WarningCode.FETCH_BEFORE_FIRST_ROWSET_RETURNED:
                    return "01S06";
                case WarningCode.FRACTIONAL_TRUNC:
                    return "01S07";
                case WarningCode.INVALID_KEYWORD:
                    return "01S09";
                default:
                    return "01000";
            }
        }
    }
}
