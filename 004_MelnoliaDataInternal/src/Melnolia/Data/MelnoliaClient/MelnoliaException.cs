/*
 * Wraps a DSIException as the client's public exception type and prints it with its native error
 * code first.
 */
using System.Data.Common;
using Melnolia.Data.Internal.ADO.Net;
using System.Runtime.Serialization;
using Melnolia.Data.Internal.DotNetDSI;

namespace Melnolia.Data.MelnoliaClient
{
    /// <summary>
    /// An exception for Melnolia Analytic Database database problems.
    /// </summary>
    public sealed class MelnoliaException : SException
    {
        internal MelnoliaException(DSIException e) : base(e) {}

        internal MelnoliaException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        public override string ToString()
        {
            // For NativeError 1234 and message "bad", this gives "[1234] bad", then a newline and
            // the stack trace.
            return "[" + NativeError + "] " + Message + "\n" + StackTrace;
        }
    }
}
