using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
  /// <summary>   <para>IMetadataSource implementation for TableTypes.</para> </summary> 
  /// 
  /// <seealso cref="T:IMetadataSource" />
  /// <seealso cref="T:IDisposable" />
  [ComVisible(false)]
  public class DSITableTypeOnlyMetadataSource : IMetadataSource
  {
    /// <summary>
    /// False until the first MoveToNextRow, which then places the cursor on row 0.
    /// </summary>
    private bool m_IsFetching;
    private int m_Current = 0;
    private readonly IList<string> m_TableTypes = new List<string>();

    /// <summary>   <para>Initializes a new instance with the default table types. </para> </summary>
    /// <param name="log">   Data Source logger. </param>
    public DSITableTypeOnlyMetadataSource(ILogger log)
    {
      LogUtilities.LogFunctionEntrance(log, log);

      Log = log;
      // Default list, in this fixed order, when the caller supplies no table types.
      m_TableTypes.Add("SYSTEM TABLE");
      m_TableTypes.Add("TABLE");
      m_TableTypes.Add("VIEW");
    }

    /// <summary>   <para>Initializes a new instance with the given table types. </para> </summary>
    /// <param name="log">   Data Source logger. </param>
    /// <param name="tableTypes">   list of table types. </param>
    public DSITableTypeOnlyMetadataSource(ILogger log, IList<string> tableTypes)
    {
      LogUtilities.LogFunctionEntrance(log, log, tableTypes);

      Utilities.NullCheck("tableTypes", tableTypes);

      Log = log;
      // The caller's list is kept, not copied, so later changes to it show up in the rows
      // returned.
      m_TableTypes = tableTypes;
    }

    private ILogger Log { get; set; }

    #region IMetadataSource Members

    /// <summary>   <para>Stops fetching rows.</para> </summary>
    public void CloseCursor()
    {
      LogUtilities.LogFunctionEntrance(Log);

      // The next MoveToNextRow restarts at the first table type.
      m_IsFetching = false;
    }

    #endregion

    #region IDisposable Members

    /// <summary>   <para>Closes the cursor.</para> </summary> 
    public virtual void Dispose()
    {
      CloseCursor();
    }

    #endregion

    #region IMetadataSource Members

    /// <summary>   <para>Sets <c>out_data</c> to the value of the column at <c>columnTag</c> metadata tag.</para> </summary> 
    /// <param name="columnTag">   Value for columnTag. </param>
    /// <param name="offset">   Value for offset. </param>
    /// <param name="maxSize">   Value for maxSize. </param>
    /// <param name="out_data">   Output: the value, or <c>null</c>. </param>
    /// <returns>   Whether more data is available for current offset and columnTag. </returns>
    public bool GetMetadata(MetadataSourceColumnTag columnTag, long offset, long maxSize, out object out_data)
    {
      LogUtilities.LogFunctionEntrance(Log, columnTag, offset, maxSize, "out_data");

      switch (columnTag)
      {
        case MetadataSourceColumnTag.TABLE_TYPE:
          // Valid only after MoveToNextRow returned true; otherwise the index may be out of range.
          out_data = m_TableTypes[m_Current];
          break;
        default:
          out_data = null;
          break;
      }
      // Always false, since each value is returned whole and offset and maxSize are ignored.
      return false;
    }

    /// <summary>   <para>Moves to Next Available Metadata if any.</para> </summary>
    /// <returns>   true if there is a next row available. </returns>
    public bool MoveToNextRow()
    {
      LogUtilities.LogFunctionEntrance(Log);

      // The first call starts at 0 instead of incrementing, so the first type isn't skipped.
      if (m_IsFetching)
        m_Current++;
      else
      {
        m_IsFetching = true;
        m_Current = 0;
      }

      // An empty list gives false on the first call.
      return m_Current < m_TableTypes.Count;
    }
    #endregion
  }
}
