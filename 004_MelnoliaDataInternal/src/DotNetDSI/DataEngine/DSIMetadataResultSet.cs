using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Melnolia.Data.Internal.DotNetDSI.DataEngine.Filters;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// Result set over a metadata source, with convenience functions to support creating result sets
    /// with different meta data requirements
    /// </summary>
    [ComVisible(false)]
    public class DSIMetadataResultSet : IResultSet
    {
        #region Private Members
        /// <summary>
        /// Set to null on Dispose, so members used after Dispose throw.
        /// </summary>
        private IMetadataSource m_MetadataSource;
        private readonly IList<IFilter> m_Filters;
        private readonly IList<DSIMetadataColumn> m_Columns;

        private bool m_PerformFiltering; //Whether filters are set to true within driver properties map for this resultSet.

        /// <summary>
        /// Creates a DSIMetadataResultSet with filters and columns from the MetadataSourceID.
        /// </summary>
        /// <param name="statement">the referenced IStatement.</param>
        /// <param name="metadataSourceID">the metadata source id to setup the result set.</param>
        /// <param name="metadataSource">the metadata source referenced by this resultSet.</param>
        /// <param name="filters">the filters that have been provided for this resultSet.</param>
        public DSIMetadataResultSet(IStatement statement, MetadataSourceID metadataSourceID, IMetadataSource metadataSource,
                                    IList<IFilter> filters)
        {
            Utilities.NullCheck("statement", statement);
            Utilities.NullCheck("metadataSource", metadataSource);
            Utilities.NullCheck("filters", filters);

            Log = statement.Connection.Log;
            LogUtilities.LogFunctionEntrance(Log, statement, metadataSourceID, metadataSource, filters);

            // The ODBC version must be stored as int; it is read once here and later drives the
            // date/time type conversion in GetData.
            m_ODBC2 = (2 == (int)statement.Connection.Environment.GetProperty(EnvironmentPropertyKey.DSI_ENV_ODBC_VERSION));//2 is odbc2.x, 3 is 3.x

            m_MetadataSource = metadataSource;
            m_Filters = filters;

            // SelectColumns holds the same column objects as m_Columns, in the same order, so
            // column indexes agree between the two.
            SelectColumns = new List<IColumn>(); //supply our own list to pass to DSI.

            m_Columns = DSIMetadataColumnFactory.CreateMetadataColumns(statement, metadataSourceID);
            foreach (DSIMetadataColumn c in m_Columns)
            {
                SelectColumns.Add(c);
            }
            IDriver driver = statement.Connection.Environment.Driver;
            // Read once at construction; a later change to the driver property does not affect
            // this result set.
            m_PerformFiltering = 1u == (uint)driver.GetProperty(DriverPropertyKey.DSI_FILTER_METADATA_SOURCE);
        }

        #endregion

        #region IResultSet Members

        public ResultType ResultType
        {
            get { return ResultType.ResultSet; }
        }

        /// <summary>
        /// Always -1, since the row count of a metadata result set cannot be told in advance.
        /// </summary>
        public long RowCount
        {
            get { return -1; }
        }

        public IList<IColumn> SelectColumns { get; private set; }

        private bool m_ODBC2;
        public bool GetData(int column, long offset, long maxSize, out object out_data)
        {
            LogUtilities.LogFunctionEntrance(Log, column, offset, maxSize, "out_data");
            // Only the upper bound is checked; a negative column index reaches the list indexer.
            if (column >= m_Columns.Count)
            {
                LogUtilities.LogError(Log, Properties.Resources.INVALID_COLUMN_NUM + column);
                throw ExceptionBuilder.CreateException(Properties.Resources.INVALID_COLUMN_NUM + column);
            }

            // A column flagged IsNull gives null without asking the metadata source.
            if (m_Columns[column].IsNull)
            {
                out_data = null;
                return false;
            }

            MetadataSourceColumnTag metadataTag = m_Columns[column].Tag;
            // The result from the metadata source is returned unchanged after any type conversion
            // below.
            bool result = m_MetadataSource.GetMetadata(metadataTag, offset, maxSize, out out_data);

            // For ODBC 2.x callers, DATA_TYPE values 91, 92 and 93 are mapped to 9, 10 and 11; all
            // other type codes pass through unchanged.
            if (m_ODBC2 && (MetadataSourceColumnTag.DATA_TYPE == metadataTag))
            {
                //Convert the ODBC 3.x date/time types to their ODBC 2.x equivalents.
                switch ((short)out_data)
                {
                    case 91: //SQL_TYPE_DATE
                        out_data = (short)9; //SQL_DATE
                        break;
                    case 92: //SQL_TYPE_TIME
                        out_data = (short)10; //SQL_TIME
                        break;
                    case 93: //SQL_TYPE_TIMESTAMP
                        out_data = (short)11; //SQL_TIMESTAMP
                        break;
                    
                }
                
            }
            return result;
        }

        public bool Move(MoveDirection direction, long offset)
        {
            LogUtilities.LogFunctionEntrance(Log, direction, offset);
            // Only forward movement is supported; the offset argument is ignored.
            if (MoveDirection.Next != direction)
            {
                LogUtilities.LogError(Log, Properties.Resources.DIRECTION_NOT_SUPPORTED);
                throw ExceptionBuilder.CreateException(Properties.Resources.DIRECTION_NOT_SUPPORTED);
            }

            if (m_PerformFiltering)
            {
                // Rows that fail any filter are skipped, so one Move can advance the source many
                // rows; returns false once the source is exhausted.
                while (m_MetadataSource.MoveToNextRow())
                {
                    if (CheckRow())
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                return m_MetadataSource.MoveToNextRow();
            }
        }

        public void SetCursorType(CursorType cursorType)
        {
            LogUtilities.LogFunctionEntrance(Log, cursorType);
            // Only forward-only cursors are accepted, to match Move.
            if (CursorType.ForwardOnly != cursorType)
            {
                LogUtilities.LogError(Log, Properties.Resources.CURSOR_TYPE_NOT_SUPPORTED);
                throw ExceptionBuilder.CreateException(Properties.Resources.CURSOR_TYPE_NOT_SUPPORTED);
            }
        }

        /// <summary>
        /// Rows are fetched one at a time from the metadata source, so the rowset size is ignored.
        /// </summary>
        public void SetFetchRowsetSize(uint rowsetSize) { }

        #endregion

        #region IDisposable Members

        public virtual void Dispose()
        {
            // Dispose is not guarded, so a second call dereferences the null source and throws.
            m_MetadataSource.Dispose();
            m_MetadataSource = null;
        }

        /// <summary>
        /// Closes the result set cursor.
        /// </summary>
        public void CloseCursor()
        {
            LogUtilities.LogFunctionEntrance(Log);
            m_MetadataSource.CloseCursor();
        }
        #endregion

        private ILogger Log { get; set; }

        /// <summary>
        /// Cycles through the list of filters checking to see if the row returned from the
        /// metadatasource passes through the filter.
        /// </summary>
        /// <returns> TRUE if all column values for the given row pass through all the filters, FALSE otherwise.</returns>
        private bool CheckRow()
        {
            object data = null;
            // Filters are applied in list order and stop at the first rejection; with an empty
            // list every row passes.
            foreach (IFilter filter in m_Filters)
            {
                // Each filter re-reads its column value from the source's current row, with offset
                // 0 and maxSize -1.
                m_MetadataSource.GetMetadata(filter.Column, 0, -1, out data);
                if (!filter.Filter(data))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
