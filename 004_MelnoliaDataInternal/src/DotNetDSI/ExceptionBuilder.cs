using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI
{
    // <summary>
    // A utility for building exceptions.
    // </summary>
    [ComVisible(false)]
    public static class ExceptionBuilder
    {
        // <overloads>
        // Creates a general error exception, using the specified raw message.
        // The message determines the value of the Native Error Code property.
        // If the message indicates an error code, the property is set to that
        // value; otherwise, the property is set to 0, indicating no error code.
        // </overloads>
        // <param name="rawMessage">
        // The raw message on which to base the exception.
        // </param>
        // <returns>
        // The exception that is built from the specified message(s).
        // </returns>
        public static DSIException CreateException(
                string rawMessage)
        {
            // A message without a code prefix yields native error code 0 and keeps its full text.
            return new DSIException(
                ErrorCode.DIAG_GENERAL_ERROR,
                GetMessage(rawMessage),
                GetNativeErrorCode(rawMessage));
        }

        // <param name="rawMessage">
        // The raw message on which to base the exception. If the message
        // includes one or more format items, each format item is replaced by
        // the string representation of the corresponding parameter in the
        // specified arguments.
        // </param>
        // <param name="args">
        // An array containing zero or more parameters to insert into the 
        // specified message.
        // </param>
        public static DSIException CreateException(
                string rawMessage,
                params object[] args)
        {
            // The message part is formatted with args after the code prefix is stripped, so the
            // prefix itself never takes part in formatting. Braces in the text must be valid
            // format items or String.Format throws.
            return new DSIException(
                ErrorCode.DIAG_GENERAL_ERROR,
                String.Format(GetMessage(rawMessage), args),
                GetNativeErrorCode(rawMessage));
        }

        // <overloads>
        // Creates an exception, using the specified message and specified error
        // code.
        // </overloads>
        // <param name="errorCode">
        // The error code of the exception.
        // </param>
        // <param name="rawMessage">
        // The raw message on which to base the exception.
        // </param>
        public static DSIException CreateException(
                ErrorCode errorCode,
                string rawMessage)
        {
            return new DSIException(
                errorCode,
                GetMessage(rawMessage),
                GetNativeErrorCode(rawMessage));
        }

        // <param name="errorCode">
        // The SQLSTATE error code of the exception.
        // </param>
        // <param name="rawMessage">
        // The raw message on which to base the exception. If the message
        // includes one or more format items, each format item is replaced by
        // the string representation of the corresponding parameter in the
        // specified arguments.
        // </param>
        // <param name="args">
        // An array containing zero or more parameters to insert into the 
        // specified message.
        // </param>
        public static DSIException CreateException(
                ErrorCode errorCode,
                string rawMessage,
                params object[] args)
        {
            return new DSIException(
                errorCode,
                String.Format(GetMessage(rawMessage), args),
                GetNativeErrorCode(rawMessage));
        }

        // <overloads>
        // <summary>
        // Creates a general error exception that wraps another exception, using
        // the specified raw message. The message determines the value of the
        // Native Error Code property. If the message indicates an error code,
        // the property is set to that value; otherwise, the property is set to
        // 0, indicating no error code.
        // </summary>
        // <devdoc>
        // Background:
        // <list type="bullet">
        // <item>
        // If a constructor takes an inner exception, it should not, per FxCop.
        // This allows subclasses to take advantage of exception chaining,
        // without remembering to add a constructor that takes that parameter.
        // </item>
        // </list>
        // </devdoc>
        // </overloads>
        // <param name="cause">
        // The exception that caused the exception that is being created.
        // </param>
        // <param name="rawMessage">
        // The raw message on which to base the exception.
        // </param>
        // <returns>
        // The exception created, using the information provided.
        // </returns>
        public static DSIException CreateException(
                Exception cause,
                string rawMessage)
        {
            // The cause becomes the inner exception; the code and message still come only from
            // rawMessage.
            return new DSIException(
                ErrorCode.DIAG_GENERAL_ERROR,
                GetMessage(rawMessage),
                GetNativeErrorCode(rawMessage),
                cause);
        }

        // <param name="cause">
        // The exception that caused the exception that is being created.
        // </param>
        // <param name="rawMessage">
        // The raw message on which to base the exception. If the message
        // includes one or more format items, each format item is replaced by
        // the string representation of the corresponding parameter in the
        // specified arguments.
        // </param>
        // <param name="args">
        // An array containing zero or more parameters to insert into the
        // specified message.
        // </param>
        public static DSIException CreateException(
                Exception cause,
                string rawMessage,
                params object[] args)
        {
            return new DSIException(
                ErrorCode.DIAG_GENERAL_ERROR,
                String.Format(GetMessage(rawMessage), args),
                GetNativeErrorCode(rawMessage),
                cause);
        }

        // <overloads>
        // Creates an exception that wraps another exception, using the
        // specified message and specified error code.
        // </overloads>
        // <param name="cause">
        // The exception that caused the exception that is being created.
        // </param>
        // <param name="errorCode">
        // The error code of the exception.
        // </param>
        // <param name="rawMessage">
        // The raw message on which to base the exception.
        // </param>
        public static DSIException CreateException(
                Exception cause,
                ErrorCode errorCode,
                string rawMessage)
        {
            return new DSIException(
                errorCode,
                GetMessage(rawMessage),
                GetNativeErrorCode(rawMessage),
                cause);
        }

        // <param name="cause">
        // The exception that caused the exception that is being created.
        // </param>
        // <param name="errorCode">
        // The error code of the exception.
        // </param>
        // <param name="rawMessage">
        // The raw message on which to base the exception. If the message
        // includes one or more format items, each format item is replaced by
        // the string representation of the corresponding parameter in the
        // specified arguments.
        // </param>
        // <param name="args">
        // An array containing zero or more parameters to insert into the 
        // specified message.
        // </param>
        public static DSIException CreateException(
                Exception cause,
                ErrorCode errorCode,
                string rawMessage,
                params object[] args)
        {
            return new DSIException(
                errorCode,
                String.Format(GetMessage(rawMessage), args),
                GetNativeErrorCode(rawMessage),
                cause);
        }

        /// <summary>
        /// Extracts the native error code and the message from the raw
        /// message.
        /// </summary>
        /// <param name="rawMessage">
        /// The raw message on which to extract the code and message.
        /// </param>
        /// <returns>
        /// The key of the key-value pair that contains the error code and
        /// the value is the message.
        /// </returns>
        public static KeyValuePair<int, string> ExtractMessage(
                string rawMessage)
        {
            // Key is the native error code, 0 when absent or unparsable; value is the text after
            // the first comma.
            return new KeyValuePair<int, string>(
                GetNativeErrorCode(rawMessage),
                GetMessage(rawMessage));
        }

        // <overloads>
        // <summary>
        // Posts a warning, using the specified raw message. The message
        // determines the value of the Native Error Code property. If the
        // message indicates an error code, the property is set to that value;
        // otherwise, the property is set to 0, indicating no error code.
        // </summary>
        // <devdoc>
        // Background:
        // <list type="bullet">
        // <item>
        // Unfortunately, you can't limit a method based on the structure of its
        // parameters, only on their actual types. Thus we can't add an
        // IWarningListener to all of the signatures above. We could add one to
        // the functions that don't take an inner exception, but that would just
        // confuse people. Thus, none of the functions that take an inner
        // exception can also post warnings.
        // </item>
        // </list>
        // </devdoc>
        // </overloads>
        // <param name="warningListener">
        // The listener object that listens for this warning.
        // </param>
        // <param name="warningCode">
        // The warning code that indicates the type of warning that occurred.
        // </param>
        // <param name="rawMessage">
        // The raw message of the warning.
        // </param>
        public static void PostWarning(
                IWarningListener warningListener,
                WarningCode warningCode,
                string rawMessage)
        {
            // The listener must not be null; this overload does no formatting, so braces in the
            // text pass through unchanged.
            warningListener.PostWarning(
                warningCode,
                GetNativeErrorCode(rawMessage),
                GetMessage(rawMessage));
        }

        // <overloads>
        // Posts a warning, using the specified message and warning code.
        // </overloads>
        // <param name="warningListener">
        // The listener object that listens for this warning.
        // </param>
        // <param name="warningCode">
        // The warning code that indicates the type of warning that occurred.
        // This parameter is of type WarningCode.
        // </param>
        // <param name="rawMessage">
        // The raw message of the warning. If the message includes one or more
        // format items, each format item is replaced by the string
        // representation of the corresponding parameter in the specified
        // parameters.
        // </param>
        // <param name="parameters">
        // An array containing zero or more parameters to insert into the
        // specified message.
        // </param>
        public static void PostWarning(
                IWarningListener warningListener,
                WarningCode warningCode,
                string rawMessage,
                params object[] parameters)
        {
            // Formatting happens before posting, so a format error throws here and no warning
            // reaches the listener.
            warningListener.PostWarning(
                warningCode,
                GetNativeErrorCode(rawMessage),
                String.Format(GetMessage(rawMessage), parameters));
        }

        // Gets the message of the exception from the raw message.
        private static string GetMessage(string rawMessage)
        {
            // When there is no comma, IndexOf returns -1, so the whole raw message is kept;
            // otherwise everything after the first comma is the message, e.g. "1234,Bad value"
            // gives "Bad value". Only the first comma splits, so commas inside the text stay.
            return rawMessage.Substring(rawMessage.IndexOf(',') + 1);
        }

        // Gets the error code from the raw message.
        private static int GetNativeErrorCode(string rawMessage)
        {
            // Raw messages are expected as "code,text"; this must split at the same first comma
            // that GetMessage uses, or the code and the message would not match.
            int commaIndex = rawMessage.IndexOf(',');

            // If there is no comma, then there is no error code.
            if (-1 == commaIndex)
            {
                return 0;
            }

            try
            {
                // Text before the comma that is not an integer, such as "abc" or an empty prefix
                // from ",text", makes Parse throw, and that is turned into 0 below. Surrounding
                // whitespace like " 42" is accepted by int.Parse.
                return int.Parse(rawMessage.Substring(0, commaIndex));
            }
            catch (Exception)
            {
                // Protect against the possibility that the raw message isn't
                // formatted the way that we expect.
                return 0;
            }
        }
    }
}
