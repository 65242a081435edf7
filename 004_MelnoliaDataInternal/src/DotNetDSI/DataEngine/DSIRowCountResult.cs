using System;
using System.Diagnostics.Contracts;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
  /// <summary>   <para>A result that contains a row count for some SQL statement.</para> </summary>
  /// 
  /// <seealso cref="T:IRowCountResult" />
  /// <seealso cref="T:IResult" />
  [ComVisible(false)]
  public class DSIRowCountResult : IRowCountResult
  {
    /// <summary>   <para>Value for row count.</para> </summary>
    /// <param name="rowCount"> Number of rows in this result.</param>
    public DSIRowCountResult(long rowCount)
    {
      // The count is stored as given; a negative value is not rejected, so callers decide what an
      // unknown count looks like.
      RowCount = rowCount;
    }
    #region IRowCountResult Members

    /// <summary>   <para>Gets the row count.</para> </summary>
    /// <returns>   <para> Number of rows in this result.</para> </returns>
    public long RowCount { get; private set; }
    #endregion

    #region IResult Members

    /// <summary>   <para>Gets the type of the result.</para> </summary>
    /// <returns>   <para> Result type.</para> </returns>
    /// 
    /// <seealso cref="T:DataEngine.ResultType" />
    public ResultType ResultType
    {
      // Fixed for this type, so consumers can switch on the result kind without casting to
      // IRowCountResult first.
      get { return DotNetDSI.DataEngine.ResultType.RowCount; }
    }

    #endregion

    #region IDisposable Members

    /// <summary>   <para>No resources to release.</para> </summary>  
    public void Dispose()
    {
    }

    #endregion
  }
}
