/*
 * Wraps a DSIException as a DbException with a bracketed code before its message. The code is the
 * custom one when the inner exception has it, otherwise the native one. Column, row and native
 * error are copied from the inner exception. GetObjectData saves them under the names the
 * serialization constructor reads. Source returns the driver name.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;
using Melnolia.Data.Internal.DotNetDSI;

namespace Melnolia.Data.Internal.ADO.Net
{
    [Serializable]
    public class SException : DbException
    {
        protected internal SException(DSIException e) : base(SException.GetFormattedMessage(e), e)
        {
            ColumnNumber = e.ColumnNumber;
            RowNumber = e.RowNumber;
            NativeError = e.NativeErrorCode;
        }

        // the constructor that's called by deserialization
        protected internal SException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The names and types must match GetObjectData: Int64 for column and row, Int32 for
            // native error.
            ColumnNumber = info.GetInt64("ColumnNumber");
            RowNumber = info.GetInt64("RowNumber");
            NativeError = info.GetInt32("NativeError");
        }

        public long ColumnNumber { get; private set; }
        public int NativeError { get; private set; }
        public long RowNumber { get; private set; }
        public override string Source { get { return SConnection.DSIDriver.GetProperty(DriverPropertyKey.DSI_DRIVER_DRIVER_NAME) as string; } }

        // serialization support
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException();
            info.AddValue("ColumnNumber", ColumnNumber);
            info.AddValue("RowNumber", RowNumber);
            info.AddValue("NativeError", NativeError);
            base.GetObjectData(info, context);
        }

        // other methods
        public override string ToString()
        {
            // Custom code 7, native 42 and message "bad" give Message "[7] bad" and ToString "[42]
            // [7] bad".
            return "[" + NativeError + "] " + Message;
        }

        private static string GetFormattedMessage(DSIException ex)
        {
            // A custom error code takes precedence over the native code in the message prefix.
            if (ex.HasCustomErrorCode)
                return "[" + ex.CustomErrorCode + "] " + ex.Message;

            return "[" + ex.NativeErrorCode + "] " + ex.Message;
        }
    }
}
