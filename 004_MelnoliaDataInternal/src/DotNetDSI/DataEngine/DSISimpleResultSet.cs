/*
 * Provides a forward-only result set base that tracks a zero-based row index. Move advances the
 * index and asks the subclass, through MoveToNextRow, whether a row is there. CloseCursor resets
 * the index and then calls DoCloseCursor. Subclasses supply the columns, data retrieval and the
 * two hooks. Only the Next direction and the ForwardOnly cursor type are accepted, and any other
 * value throws. The index starts at -1, so the first Move lands on row 0.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    [ComVisible(false)]
    public abstract class DSISimpleResultSet : IResultSet, IResult, IDisposable
    {
        protected DSISimpleResultSet(ILogger log)
        {
            Utilities.NullCheck("log", log);

            CurrentRow = -1;
            // Stays -1 until a subclass sets it.
            RowCount = -1;
            Log = log;

            LogUtilities.LogFunctionEntrance(Log, log);
        }

        // IResult
        public ResultType ResultType
        {
            get { return ResultType.ResultSet; }
        }

        /// <summary>
        /// The zero-based index of the current row.
        /// </summary>
        protected Int64 CurrentRow { get; private set; }

        protected ILogger Log { get; private set; }

        /// <summary>
        /// The number of rows affected by the statement.
        /// </summary>
        public Int64 RowCount { get; protected set; }

        public abstract IList<IColumn> SelectColumns { get; }

        public void CloseCursor()
        {
            LogUtilities.LogFunctionEntrance(Log);

            CurrentRow = -1;

            DoCloseCursor();
        }

        /// <summary>
        /// Dispose of this object, releasing any resources it holds.
        /// </summary>
        public virtual void Dispose()
        {
        }

        public abstract Boolean GetData(Int32 column, Int64 offset, Int64 maxSize, out Object out_data);

        public Boolean Move(MoveDirection direction, Int64 offset)
        {
            if (Log.IsEnabled)
            {
                LogUtilities.LogFunctionEntrance(Log, direction, offset);
            }

            if (MoveDirection.Next != direction)
            {
                throw ExceptionBuilder.CreateException(Properties.Resources.DIRECTION_NOT_SUPPORTED);
            }

            // The index is raised before MoveToNextRow runs, so the subclass reads the row it must
            // position on; it is raised even when no row follows.
            CurrentRow++;

            return MoveToNextRow();
        }

        public void SetCursorType(CursorType cursorType)
        {
            LogUtilities.LogFunctionEntrance(Log, cursorType);

            if (CursorType.ForwardOnly != cursorType)
            {
                throw ExceptionBuilder.CreateException(Properties.Resources.CURSOR_TYPE_NOT_SUPPORTED);
            }
        }

        /// <summary>
        /// Row-set size hints are ignored.
        /// </summary>
        public void SetFetchRowsetSize(UInt32 rowsetSize)
        {
            // do nothing
        }

        protected abstract void DoCloseCursor();

        protected abstract Boolean MoveToNextRow();
    }
}
