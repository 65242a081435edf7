using System.Runtime.InteropServices;
using Melnolia.Data.Internal.DotNetDSI.Properties;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// Exception class for the operation was cancelled exception.
    /// </summary>
    [ComVisible( false )]
    public class OperationCanceledException : DSIException
    {
        /// <summary>
        /// Constructs an <see cref="OperationCanceledException"/> object.
        /// </summary>
        public OperationCanceledException()
            : base( ErrorCode.DIAG_OPER_CANCELED, ExceptionBuilder.ExtractMessage( Resources.OPERATION_CANCELED ).Value, ExceptionBuilder.ExtractMessage( Resources.OPERATION_CANCELED ).Key )
        {
        }
    }
}
