using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.DotNetDSI.Properties;

namespace Melnolia.Data.Internal.DotNetDSI
{
    /// <summary>
    /// Base exception class for the DSI layer.
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    public class DSIException : Exception
    {
        /// <summary>
        /// Custom SQLSTATE code, or null.
        /// </summary>
        private string m_customErrorCode;

        /// <summary>
        /// Constructs a <see cref="DSIException"/> object.
        /// </summary>
        /// <param name="errorCode">
        /// ODBC error code associated with the exception.
        /// </param>
        /// <param name="message">Error message associated with the exception.</param>
        /// <param name="nativeErrorCode">
        /// Data store native error code associated with the exception.
        /// </param>
        /// <param name="cause">
        /// <see cref="Exception"/> that caused this exception to be thrown.
        /// </param>
        public DSIException( ErrorCode errorCode, string message, int nativeErrorCode, Exception cause )
            : base( message, cause )
        {
            this.ErrorCode = errorCode;
            this.NativeErrorCode = nativeErrorCode;
            // Row and column both default to -2 when no position is given, so callers can tell "no
            // position supplied" apart from any real row or column index.
            this.RowNumber = -2L;
            this.ColumnNumber = -2L;
        }

        /// <summary><see cref="DSIException"/>DSIException(ErrorCode, string, int).</summary>
        public DSIException( ErrorCode errorCode, string message, int nativeErrorCode )
            : this( errorCode, message, nativeErrorCode, null )
        {
        }

        /// <summary>
        /// Constructs a <see cref="DSIException"/> object for exceptions where SQLSTATE is custom.
        /// </summary>
        /// <param name="customErrorCode">
        /// Custom Error code associated with the exception.
        /// </param>
        /// <param name="message">Error message associated with the exception.</param>
        /// <param name="nativeErrorCode">
        /// Data store native error code associated with the exception.
        /// </param>
        /// <param name="cause">
        /// <see cref="Exception"/> that caused this exception to be thrown.
        /// </param>
        public DSIException( string customErrorCode, string message, int nativeErrorCode, Exception cause )
            : base( message, cause )
        {
            // The setter normalizes the code to exactly five characters, so this must go through
            // the property and not the backing field.
            this.CustomErrorCode = customErrorCode;
            // A custom SQLSTATE always pairs with DIAG_GENERAL_ERROR, so ErrorCode is never left
            // at its default for custom exceptions.
            this.ErrorCode = ErrorCode.DIAG_GENERAL_ERROR;
            NativeErrorCode = nativeErrorCode;
            // Same -2 sentinel as the ErrorCode constructors, meaning no row or column position is
            // attached.
            RowNumber = -2L;
            ColumnNumber = -2L;
        }

        /// <summary><see cref="DSIException"/>DSIException(String, int).</summary>
        public DSIException( string customErrorCode, string message, int nativeErrorCode )
            : this( customErrorCode, message, nativeErrorCode, null )
        {
        }

        /// <summary>
        /// Constructs a <see cref="DSIException"/> object.
        /// </summary>
        /// <param name="errorCode">
        /// ODBC error code associated with the exception.
        /// </param>
        /// <param name="message">Error message associated with the exception.</param>
        /// <param name="nativeErrorCode">
        /// Data store native error code associated with the exception.
        /// </param>
        /// <param name="rowNumber">Result set row for which the exception occurred.</param>
        /// <param name="columnNumber">Result set column for which the exception occurred.</param>
        /// <param name="cause">
        /// <see cref="Exception"/> that caused this exception to be thrown.
        /// </param>
        public DSIException( ErrorCode errorCode, string message, int nativeErrorCode, long rowNumber, long columnNumber, Exception cause )
            : base( message, cause )
        {
            // Row and column are stored as given, with no range check; passing -2 gives the same
            // "no position" meaning as the shorter overloads.
            this.ErrorCode = errorCode;
            this.NativeErrorCode = nativeErrorCode;
            this.RowNumber = rowNumber;
            this.ColumnNumber = columnNumber;
        }

        /// <summary><see cref="DSIException"/>DSIException(ErrorCode, string, int, long, long, cause).</summary>
        public DSIException( ErrorCode errorCode, string message, int nativeErrorCode, long rowNumber, long columnNumber )
            : this( errorCode, message, nativeErrorCode, rowNumber, columnNumber, null )
        {
        }

        /// <summary>
        /// Constructs a <see cref="DSIException"/> object. This overload is to be used when SQLSTATE is custom.
        /// </summary>
        /// <param name="customErrorCode">
        /// Custom error code associated with the exception.
        /// </param>
        /// <param name="message">Error message associated with the exception.</param>
        /// <param name="nativeErrorCode">
        /// Data store native error code associated with the exception.
        /// </param>
        /// <param name="rowNumber">Result set row for which the exception occurred.</param>
        /// <param name="columnNumber">Result set column for which the exception occurred.</param>
        /// <param name="cause">
        /// <see cref="Exception"/> that caused this exception to be thrown.
        /// </param>
        public DSIException( string customErrorCode, string message, int nativeErrorCode, long rowNumber, long columnNumber, Exception cause )
            : base( message, cause )
        {
            // The custom code is normalized through the property setter here as well; ErrorCode is
            // forced to DIAG_GENERAL_ERROR as in the other custom overloads.
            this.CustomErrorCode = customErrorCode;
            this.ErrorCode = ErrorCode.DIAG_GENERAL_ERROR;
            NativeErrorCode = nativeErrorCode;
            RowNumber = rowNumber;
            ColumnNumber = columnNumber;
        }

        /// <summary><see cref="DSIException"/>DSIException(String, int, long, long, cause).</summary>
        public DSIException( string customErrorCode, string message, int nativeErrorCode, long rowNumber, long columnNumber )
            : this( customErrorCode, message, nativeErrorCode, rowNumber, columnNumber, null )
        {
        }

        /// <summary>
        /// Constructs a new DSIException object with serialized data.
        /// </summary>
        /// <param name="info">
        /// <see cref="SerializationInfo"/> for serialized data.
        /// </param>
        /// <param name="context">
        /// <see cref="StreamingContext"/> for serialized data.
        /// </param>
        protected DSIException( SerializationInfo info, StreamingContext context )
            : base( info, context )
        {
            // Keys and types must match those written in GetObjectData exactly, or deserialization
            // throws. The order of reads does not matter because lookup is by name.
            ColumnNumber = info.GetInt64( "ColumnNumber" );
            ErrorCode = ( ErrorCode ) info.GetValue( "ErrorCode", typeof( ErrorCode ) );
            NativeErrorCode = info.GetInt32( "NativeErrorCode" );
            RowNumber = info.GetInt64( "RowNumber" );
            // A null custom code round-trips as null. A non-null one passes through the setter
            // again, which leaves an already five-character code unchanged.
            CustomErrorCode = info.GetString( "CustomErrorCode" );
        }

        /// <summary>
        /// Gets the ODBC error code associated with the ODBC exception. It will return
        /// ErrorCode.DIAG_GENERAL_ERROR for custom exceptions.
        /// </summary>
        /// <returns>
        /// The ODBC error code associated with the exception.
        /// </returns>
        public ErrorCode ErrorCode { get; private set; }

        /// <summary>
        /// Gets the custom error SQLSTATE code associated with the ODBC exception.
        /// </summary>
        /// <returns>
        /// The custom error code associated with the exception, or null if this is not a custom ODBC exception.
        /// </returns>
        public string CustomErrorCode { get => this.m_customErrorCode;
            // Trims, pads with '0' on the right, then cuts to five characters. For example, " 42S"
            // becomes "42S00", and "HY0001" becomes "HY000". An all-blank string becomes "00000".
            // Null stays null, so HasCustomErrorCode stays false.
            private set => this.m_customErrorCode = value?.Trim().PadRight( 5, '0' ).Substring( 0, 5 ); }

        /// <summary>
        /// Returns true if the ODBC exception has a custom error SQLSTATE code associated with it.
        /// </summary>
        /// <returns>
        /// True if the exception has a custom error code associated with it, false otherwise.
        /// </returns>
        public bool HasCustomErrorCode
        {
            // True only when a string-code constructor received a non-null code, or when one was
            // restored by deserialization.
            get => CustomErrorCode != null;
        }

        /// <summary>
        /// Gets the native error code associated with the ODBC exception.
        /// </summary>
        /// <returns>
        /// The native error code associated with the exception.
        /// </returns>
        public int NativeErrorCode { get; private set; }

        /// <summary>
        /// Gets the row number of the row that caused this exception to occur.
        /// </summary>
        /// <returns>
        /// The row number of the row that caused this exception to occur.
        /// </returns>
        public long RowNumber { get; private set; }

        /// <summary>
        /// Gets the column number of the column that caused this exception to occur.
        /// </summary>
        /// <returns>
        /// The column number of the column that caused this exception to occur.
        /// </returns>
        public long ColumnNumber { get; private set; }

        /// <summary>
        /// Sets SerializationInfo with information about the exception.
        /// </summary>
        /// <param name="info">
        /// Information for serialization of an exception object.
        /// </param>
        /// <param name="context">
        /// Contextual information about the source or destination.
        /// </param>
        public override void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            // Checks the argument before any AddValue call, so a null info is rejected before
            // anything is written.
            Utilities.NullCheck( "info", info );

            info.AddValue( "ColumnNumber", ColumnNumber );
            info.AddValue( "ErrorCode", ErrorCode, typeof( ErrorCode ) );
            info.AddValue( "NativeErrorCode", NativeErrorCode );
            info.AddValue( "RowNumber", RowNumber );
            // Every field read by the serialization constructor must be added here under the same
            // key, or deserialization fails.
            info.AddValue( "CustomErrorCode", CustomErrorCode );

            // Called after the custom values are added so the base Exception state (message, inner
            // exception, stack) is stored in the same info.
            base.GetObjectData( info, context );
        }
    }
}
