using System;
using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// A result that carries the number of rows affected by a statement, for example an INSERT;
    /// the count is read through <see cref="IResult.RowCount"/>.
    /// </summary>
    /// <seealso cref="IResult"/>
    [ComVisible(false)]
    public interface IRowCountResult : IResult
    {
    }
}
