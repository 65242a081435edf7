using System;
using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// The base interface that represents a result of a query execution.
    /// </summary>
    /// <seealso cref="IResultSet"/>
    [ComVisible(false)]
    public interface IResult : IDisposable
    {
        /// <summary>
        /// Indicates the result's type.
        /// </summary>
        ResultType ResultType { get; }

        /// <summary>
        /// The number of rows affected by the operation that generated this result.
        /// </summary>
        Int64 RowCount { get; }
    }
}
