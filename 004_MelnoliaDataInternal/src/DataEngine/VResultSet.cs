/*
 * Reads one query result from the server protocol stream in chunks of data rows. It caches each
 * column's SQL type, type OID, type modifier and format code so that GetData can deserialize
 * values from the current row. Initialize takes the row description, either the prepared one or
 * the one sent by the server, and then FetchChunk reads rows until the result ends, a row count
 * set by the fetch size is reached, or a byte count set by the statement's buffer size is reached.
 * MoveToNextRow walks the cached chunk and fetches the next chunk when it reaches the chunk's last
 * row. Results of one multi-statement execution share a queue: when a result finishes,
 * SetupNextResult removes the head and initializes the next result, or clears the connection's
 * InLRS flag when none remain.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.Util;
using Melnolia.Data.Internal.Core;
using Melnolia.Data.Internal.IO;

using ILogger = Melnolia.Data.Internal.DotNetDSI.ILogger;
using Melnolia.Data.Internal.Parser;
using Melnolia.Data.Internal.DotNetDSI;
using System.Collections;

namespace Melnolia.Data.Internal.DataEngine
{
    internal class VResultSet : IRowCountResult, IResultSet
    {
        /// <summary>
        /// Either of these messages closes a result's rows. After the last row, FetchChunk reads
        /// exactly one of them so that the next message on the stream belongs to the following
        /// result or is ReadyForQuery.
        /// </summary>
        public static readonly MessageType[] END_OF_RESULT_RESPONSES =
        {
            MessageType.PortalSuspended,
            MessageType.CommandComplete
        };

        /// <summary>
        /// Guards this result's cursor fields. Reads from the stream are serialized separately by
        /// locking m_connection. Initialize, and TryFinishReadingResult through FetchChunk, take
        /// this lock first and m_connection second.
        /// </summary>
        private readonly object m_lock;

        private readonly ILogger m_log;
        private readonly VConnection m_connection;
        private readonly VStatement m_statement;
        private readonly ProtocolStream ProtocolStream;
        /// <summary>
        /// Queue shared by the results of one execution. SetupNextResult assumes the head is the
        /// result currently being read. CloseCursor and SetupNextResult lock the queue object
        /// itself.
        /// </summary>
        private readonly Queue<VResultSet> m_futureResults;
        private IList<IColumn> m_rowDescription;
        private int m_subStatementIdx;
        /// <summary>
        /// These per-column caches are indexed by column ordinal and filled by SetRowDescription.
        /// FetchChunk attaches the OID and format-code arrays to every row it reads, and GetData
        /// passes all four arrays to the deserializer.
        /// </summary>
        private SqlType[] m_sqlTypeCache;
        private int[] m_oidTypeCache;
        private int[] m_typemodCache;
        private FormatCode[] m_formatCodeCache;
        /// <summary>
        /// Holds only the current chunk. FetchChunk(true) clears it before reading more rows, so
        /// earlier chunks are gone.
        /// </summary>
        private IList<RowData> m_rows;
        /// <summary>
        /// Last row of the previous chunk, saved before that chunk was cleared. GetData reads this
        /// row while m_currentRowIdx is -1.
        /// </summary>
        private RowData m_lastRowInChunk;

        /// <summary>
        /// The index of the last row in this chunk
        /// </summary>
        private int m_lastRowIdx;

        /// <summary>
        /// Index into m_rows. A value of -1 means the cursor is before the first row, or on
        /// m_lastRowInChunk right after a new chunk was fetched.
        /// </summary>
        private int m_currentRowIdx;

        private bool m_isClosed;
        private bool m_isInitialized;
        private bool m_hasMoreRows;
        /// <summary>
        /// Set once a message other than DataRow follows the rows. After that, no further chunk is
        /// read for this result.
        /// </summary>
        private bool m_finishedReadingRows;
        private readonly bool m_isPrepared;
        private readonly bool m_isRowCount;
        private readonly String m_commandTag;
        /// <summary>
        /// Sum of rows read across all chunks. RowCount reports this value for ordinary result
        /// sets, so it grows as more chunks arrive.
        /// </summary>
        private long m_totalRowsRead;
        /// <summary>
        /// Counts MoveToNextRow calls that got past the early return. MoveToNextRow compares this
        /// count with the statement's MaxRows.
        /// </summary>
        private long m_totalRowsIterated;
        private bool m_enforceMaxRows;
        /// <summary>
        /// Rows per chunk. A value of 0 switches FetchChunk to a byte limit of m_resultBufferSize
        /// instead.
        /// </summary>
        private uint m_fetchSize;
        private readonly long m_resultBufferSize;
        private bool m_tryFinishCalled;
        /// <summary>
        /// True when the command completed without a row description. RowCount then reports -1.
        /// </summary>
        private bool m_isPseudoRowCount;
        /// <summary>
        /// An empty name means there is no server portal to close. CloseCursor sends a Close
        /// message only for a non-empty name.
        /// </summary>
        private string m_portalName;

        /// <summary>
        /// Shared single-column description used when a command completes without a RowDescription.
        /// Initialize detects it by reference equality, so it must stay this one instance.
        /// </summary>
        public static IList<IColumn> PSEUDO_ROWCOUNT_DESCRIPTION = new List<IColumn>(1);

        static VResultSet()
        {
            // Any exception while building the column is swallowed, so the type still loads. In
            // that case the description list stays empty.
            try
            {
                PSEUDO_ROWCOUNT_DESCRIPTION.Add(new ColumnDescription("OUTPUT", "", "", "", 6, 0, 0, 0, 0,
                    TypeUtils.GetTypeName(6, 0)));
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Same as the five-argument constructor with sub-statement index 0.
        /// </summary>
        public VResultSet(
            VQueryExecutor parentExecutor,
            Queue<VResultSet> futureResults,
            string command, IList<IColumn> preparedRowDescription)
            : this(parentExecutor, futureResults, command, preparedRowDescription, 0)
        { }

        /// <summary>
        /// Only captures settings here; nothing is read from the stream until Initialize. A
        /// non-null preparedRowDescription marks the result as prepared and fills the column caches
        /// at once.
        /// </summary>
        public VResultSet(
            VQueryExecutor parentExecutor,
            Queue<VResultSet> futureResults,
            string command, IList<IColumn> preparedRowDescription, int subStatementIdx)
        {
            this.m_statement = parentExecutor.ParentStatement;
            this.m_connection = this.m_statement.Connection;
            this.ProtocolStream = this.m_connection.ProtocolStream;

            this.m_lock = new object();
            this.m_hasMoreRows = true;
            this.m_enforceMaxRows = true;
            this.m_rows = new List<RowData>();

            this.m_log = this.m_connection.Log;
            this.m_subStatementIdx = subStatementIdx;
            this.m_futureResults = futureResults;
            this.m_isPrepared = preparedRowDescription != null;
            this.m_portalName = "";

            this.m_commandTag = command;
            // The command text alone decides whether this result is a row count or a result set.
            this.m_isRowCount = !ParseUtils.ReturnsResultSet(command);
            // For example, an executor that generates only result sets reads 1 row per chunk. Any
            // other executor gets 0, meaning chunks are bounded by bytes.
            this.m_fetchSize = (uint)(parentExecutor.GeneratesOnlyResultSets ? 1 : 0);
            // Row-count results get long.MaxValue, so the byte limit never ends one of their
            // chunks.
            this.m_resultBufferSize = m_isRowCount ? long.MaxValue : this.m_statement.ResultBufferSize;

            LogUtilities.LogFunctionEntrance(this.m_log, parentExecutor, futureResults, command, preparedRowDescription, this);
            if (this.m_isPrepared)
            {
                // Prepared results already know their columns, so Initialize does not install a
                // description from the stream.
                this.SetRowDescription(preparedRowDescription);
            }
        }

        /// <summary>
        /// Any exception from CloseCursor is swallowed. Dispose relies on this too.
        /// </summary>
        public void Close()
        {
            LogUtilities.LogFunctionEntrance(this.m_log);
            // Best effort close
            try
            {
                CloseCursor();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Every entry must be a ColumnDescription, or the cast throws. Column names are rewritten
        /// in place through the parsed sub-statement's alias map, so the list passed in is changed.
        /// </summary>
        private void SetRowDescription(IList<IColumn> rowDescription)
        {
            this.m_rowDescription = rowDescription;

            int numCols = m_rowDescription.Count;
            this.m_sqlTypeCache = new SqlType[numCols];
            this.m_oidTypeCache = new int[numCols];
            this.m_typemodCache = new int[numCols];
            this.m_formatCodeCache = new FormatCode[numCols];

            ParsedStatement parsedStatement =
                (m_statement.ParseInfo == null) ? null : m_statement.ParseInfo.Statements[m_subStatementIdx];
            for (int i = 0; i < numCols; i++)
            {
                ColumnDescription desc = (ColumnDescription)m_rowDescription[i];
                // If the parsed sub-statement maps this column's name, the mapped name replaces
                // it; names without an entry keep their server name.
                if (parsedStatement != null && parsedStatement.AliasToColumnMap.ContainsKey(desc.Name))
                {
                    desc.Name = parsedStatement.AliasToColumnMap[desc.Name];
                }
                this.m_sqlTypeCache[i] = desc.Type;
                this.m_oidTypeCache[i] = desc.TypeOID;
                this.m_typemodCache[i] = desc.TypeMod;
                this.m_formatCodeCache[i] = desc.formatCode;
            }
        }

        /// <summary>
        /// Reads one more chunk of this result into memory without discarding the rows already
        /// cached. Before reading, it sets the fetch size to 0 on this result and on every queued
        /// result, so the chunk is bounded by bytes. It runs at most once: m_tryFinishCalled is set
        /// in finally, even when the read fails. It does nothing once the rows are finished.
        /// </summary>
        internal void TryFinishReadingResult()
        {
            lock (m_lock)
            {
                if (m_finishedReadingRows || m_tryFinishCalled)
                    return;
                try
                {
                    m_fetchSize = 0;
                    foreach (VResultSet vrs in m_futureResults)
                    {
                        vrs.SetFetchRowsetSize(0);
                    }
                    FetchChunk(false);
                }
                catch (DSIException re)
                {
                    // The connection is told about the error before it is rethrown to the caller.
                    m_connection.HandleError(false, re);
                    throw;
                }
                finally
                {
                    m_tryFinishCalled = true;
                }
            }
        }

        /// <summary>
        /// Closes the cursor once. First it ends any copy in progress and advances with
        /// MoveToNextRow until that returns false, which also fetches any remaining chunks, so the
        /// rest of this result is consumed from the stream. Then it closes the named portal if this
        /// is the last queued result.
        /// </summary>
        public void CloseCursor()
        {
            lock (m_lock)
            {
                if (m_isClosed)
                {
                    return;
                }
                // Kept so that a later failure while closing the portal can carry this first error
                // as its inner exception.
                var initialException = null as DSIException;
                try
                {
                    m_connection.EndCurrentCopy();
                    // Call MoveToNextRow until it is required to fetch
                    // a new chunk. This will avoid leaving the stream
                    // out of sync.

                    while (m_isInitialized && MoveToNextRow())
                    {
                    }
                }
                catch (ServerException)
                {
                    // ServerException-s are logged when they are thrown.
                }
                catch (DSIException ex)
                {
                    initialException = ex;
                    m_connection.HandleError(false, ex);
                }
                finally
                {
                    // The result is marked closed before the portal is closed, so a second call
                    // returns early even if closing the portal throws.
                    m_hasMoreRows = false;
                    m_isClosed = true;
                    try
                    {
                        if (m_connection.IsAlive)
                        {
                            bool fempty = false;
                            lock (m_futureResults)
                                fempty = m_futureResults.Count == 0;
                            // The portal is closed only when no queued results remain and a portal
                            // name was set. The Flush makes the server answer at once, and the
                            // reply must be CloseComplete.
                            if (fempty && "" != m_portalName)
                            {
                                ProtocolStream.SendMessage(new CloseRequestMessage(m_portalName, true));
                                ProtocolStream.SendMessage(new FlushRequestMessage());
                                ProtocolStream.ReadExpectedMessage(MessageType.CloseComplete);
                            }
                        }
                    }
                    catch (DSIException ex)
                    {
                        this.m_connection.HandleError(false, ex);
                        if (initialException != null)
                        {
                            // When both steps failed, the exception thrown carries the close
                            // error's details and the first error as its inner exception.
                            throw new DSIException(ex.ErrorCode, ex.Message,
                                ex.NativeErrorCode, ex.RowNumber, ex.ColumnNumber, initialException);
                        }
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// This is invoked only if we are in a multi-statement query session.
        /// We must first remove the next result from the queue of future results.
        /// If there are more results we must initialize the underlying
        /// connection results. If there are no more results we reset the
        /// InLRS flag to false, so that we accept another Query
        /// </summary>
        private void SetupNextResult()
        {
            lock (m_futureResults)
            {
                // Removes the head, which must be this result.
                m_futureResults.Dequeue();

                if (m_futureResults.Count > 0)
                {
                    VResultSet nextResult = m_futureResults.Peek();
                    LogUtilities.LogInfo(m_log, "Initializing next result: " + nextResult);
                    // Initialize reads the next result's description and first chunk. If that
                    // chunk finishes the next result, its own FetchChunk calls SetupNextResult
                    // again; this thread already holds the queue lock, so the nested call
                    // proceeds.
                    nextResult.Initialize();
                }
                else
                {
                    this.m_connection.InLRS = false;
                }
            }
        }

        /// <summary>
        /// Reads DataRow messages into m_rows. With fetch size 1 it reads one row. With fetch size
        /// 0 and a 8192-byte buffer, rows of 3000 bytes stop the loop after the third row, at 9000
        /// bytes. It then peeks one message so that a chunk ending on the final row is already
        /// marked finished. When finished, it consumes the end-of-result message and either hands
        /// over to the next queued result or, on ReadyForQuery, updates transaction state and
        /// clears the connection's current result.
        /// </summary>
        protected void FetchChunk(bool clearExistingRowCache)
        {
            bool done = false;
            bool limitResultBufferSize = m_fetchSize == 0;
            int rowsRead = 0;
            long bufferSize = 0;

            if (clearExistingRowCache)
            {
                // Index -1 puts the cursor before the new chunk, so the next MoveToNextRow lands
                // on row 0.
                this.m_rows.Clear();
                this.m_currentRowIdx = -1;
            }

            lock (m_connection)
            {
                if (!IsRowCount && limitResultBufferSize)
                {
                    LogUtilities.LogInfo(m_log, "LRS mode will be enabled after " + m_resultBufferSize + " bytes have been read");
                }

                while (!done)
                {
                    ResponseMessage response = ProtocolStream.ReadMessage();
                    MessageType type = response.Type;
                    if (type == MessageType.DataRow)
                    {
                        DataRowResponseMessage rowResponse = (DataRowResponseMessage)response;
                        // Attaches this result's column caches to the row so that it can be
                        // decoded later.
                        rowResponse.Row.OIDList = this.m_oidTypeCache;
                        rowResponse.Row.FormatCodeList = this.m_formatCodeCache;
                        RowData row = rowResponse.Row;
                        bufferSize += rowResponse.RowLength;
                        rowsRead++;
                        this.m_rows.Add(row);
                    }
                    else
                    {
                        if (type == MessageType.Error)
                        {
                            // Rows read before the error stay in the cache and remain reachable
                            // before the server error is thrown.
                            this.m_lastRowIdx = m_rows.Count - 1;
                            this.m_hasMoreRows = this.m_rows.Count > 0;
                            throw ((ErrorResponseMessage)response).ErrorData.buildException();
                        }
                        else
                        {
                            // Puts the message back so that the end-of-result handling below, or
                            // the next result, reads it.
                            ProtocolStream.PutBack(response);
                            this.m_finishedReadingRows = true;
                            this.m_hasMoreRows = m_rows.Count > 0;
                        }
                    }

                    // Determine whether to continue looping.
                    if (m_finishedReadingRows ||
                        (limitResultBufferSize && bufferSize >= m_resultBufferSize) ||
                        (!limitResultBufferSize && rowsRead == m_fetchSize))
                    {
                        done = true;
                    }
                }

                if (!m_finishedReadingRows)
                {
                    // Peeks without consuming, so that m_finishedReadingRows is correct even when
                    // the loop stopped on a limit exactly at the last row.
                    ResponseMessage peekedMessage = ProtocolStream.ReadMessage();
                    m_finishedReadingRows = peekedMessage.Type != MessageType.DataRow;
                    ProtocolStream.PutBack(peekedMessage);
                }
                this.m_totalRowsRead += rowsRead;
                this.m_lastRowIdx = m_rows.Count - 1;
                char transactionState = this.m_connection.ServerTxnState;
                if (this.m_finishedReadingRows)
                {
                    if (IsRowCount)
                    {
                        LogUtilities.LogInfo(m_log, "Successfully read row count " + this.RowCount);
                    }
                    else
                    {
                        LogUtilities.LogInfo(m_log, "Successfully read " + rowsRead + " rows (" + bufferSize + " bytes total)");
                    }

                    // Make sure we get in sync with the server stream.
                    ProtocolStream.ReadExpectedMessage(END_OF_RESULT_RESPONSES);
                    ResponseMessage nextMessage = ProtocolStream.ReadMessage();
                    if (nextMessage.Type != MessageType.ReadyForQuery)
                    {
                        // Another result follows on the stream. The connection stays in LRS mode
                        // and the queue moves on to that result.
                        ProtocolStream.PutBack(nextMessage);
                        m_connection.InLRS = true;
                        SetupNextResult();
                        return;
                    }

                    SetupNextResult();
                    m_connection.CurrentResult = null;
                    transactionState = ((ReadyForQueryResponseMessage)nextMessage).TxnState;
                    CheckForTransactionStateChanges(transactionState);
                    // Runs only once the stream has reached ReadyForQuery, so no result is still
                    // reading from it.
                    m_connection.ExecuteLRSWorkQueue();
                }
                else
                {
                    // Unread rows remain on the stream, so the connection is flagged as being in
                    // LRS mode.
                    this.m_connection.InLRS = true;
                }
            }
        }

        /// <summary>
        /// Treats the change as transactional when a transaction API call is in progress, or when
        /// the whole command text is exactly COMMIT or ROLLBACK, compared case-sensitively. In
        /// those two command cases it also notifies the listener. The new server state is recorded
        /// in finally, even if the listener throws; that failure is rethrown as
        /// TransactionStateException.
        /// </summary>
        private void CheckForTransactionStateChanges(char newState)
        {
            bool inTxn = false;
            try
            {
                if (this.m_connection.InTransactionAPICall)
                {
                    inTxn = true;
                }
                else if ("COMMIT" == m_commandTag)
                {
                    LogUtilities.LogWarning(m_log,
                        "COMMIT command detected outside of the ADO.NET Transaction API. Please use a MelnoliaTransaction so that the driver may properly track transaction state.");
                    inTxn = true;
                    this.m_connection.TransactionStateListener.NotifyCommit();
                }
                else if ("ROLLBACK" == m_commandTag)
                {
                    LogUtilities.LogWarning(m_log,
                        "ROLLBACK command detected outside of the ADO.NET Transaction API. Please use a MelnoliaTransaction so that the driver may properly track transaction state.");
                    inTxn = true;
                    this.m_connection.TransactionStateListener.NotifyRollback();
                }
            }
            catch (DSIException e)
            {
                throw new TransactionStateException(e);
            }
            finally
            {
                m_connection.SetServerTxnState(newState, !inTxn, false);
            }
        }

        /// <summary>
        /// Runs once per result. It makes this result the connection's current result, then reads
        /// the first message. For prepared results, a BindComplete is skipped if present. An Error
        /// or DataRow is put back so that FetchChunk throws it or stores it. A CommandComplete
        /// without a description marks a pseudo row count. Without a prepared description, any
        /// other message type is consumed without being put back.
        /// </summary>
        public void Initialize()
        {
            LogUtilities.LogFunctionEntrance(this.m_log);
            lock (m_lock)
            {
                if (this.m_isInitialized)
                {
                    return;
                }
                lock (m_connection)
                {
                    this.m_connection.CurrentResult = this;

                    ResponseMessage nextMessage = ProtocolStream.ReadMessage();

                    if (m_isPrepared)
                    {
                        // If the message is not BindComplete it is put back, so the next read
                        // returns it again; otherwise the read moves past the BindComplete.
                        if (nextMessage.Type != MessageType.BindComplete)
                        {
                            ProtocolStream.PutBack(nextMessage);
                        }
                        nextMessage = ProtocolStream.ReadMessage();
                        switch (nextMessage.Type)
                        {
                            case MessageType.RowDescription:
                                // Normally this is pre-filled by the prepare statement.
                                break;

                            case MessageType.Error: // may happen for e.g. invalid device location
                            case MessageType.DataRow: // may happen when preparing DML queries
                                ProtocolStream.PutBack(nextMessage);
                                break;
                            case MessageType.CommandComplete:
                            case MessageType.PortalSuspended:
                                // Only a description that is the shared pseudo list instance marks
                                // this prepared result as a pseudo row count.
                                this.m_isPseudoRowCount = (this.m_rowDescription == PSEUDO_ROWCOUNT_DESCRIPTION);
                                ProtocolStream.PutBack(nextMessage);
                                break;
                        }
                    }
                    else
                    {
                        switch (nextMessage.Type)
                        {
                            case MessageType.Error:
                                ProtocolStream.PutBack(nextMessage);
                                break;
                            case MessageType.RowDescription:
                                RowDescriptionResponseMessage rowDescription = (RowDescriptionResponseMessage)nextMessage;
                                SetRowDescription(rowDescription.RowDescription);
                                break;
                            case MessageType.CommandComplete:
                                this.m_isPseudoRowCount = true;
                                SetRowDescription(PSEUDO_ROWCOUNT_DESCRIPTION);
                                ProtocolStream.PutBack(nextMessage);
                                break;
                        }
                    }

                    // Set before the first fetch, so a failure reading the first chunk does not
                    // lead to another Initialize.
                    this.m_isInitialized = true;
                    this.FetchChunk(true);
                }
            }
        }

        public bool IsRowCount
        {
            get { return m_isRowCount; }
        }

        public bool HasMoreRows
        {
            get
            {
                lock (m_lock)
                {
                    return m_hasMoreRows;
                }
            }
        }

        /// <summary>
        /// A row count is known up front for row-count commands, and for result sets only once all
        /// rows have been read.
        /// </summary>
        public bool HasRowCount
        {
            get
            {
                lock (m_lock)
                {
                    return m_isRowCount || m_finishedReadingRows;
                }
            }
        }

        /// <summary>
        /// Returns -1 for a pseudo row count. For a row-count command it decodes column 0 of row 0
        /// by moving the cursor there and back, and GetData must yield a boxed long for the cast.
        /// Otherwise it returns the rows read so far.
        /// </summary>
        public long RowCount
        {
            get
            {
                lock (m_lock)
                {
                    if (m_isPseudoRowCount)
                        return -1;
                    else if (m_isRowCount)
                    {
                        int before = m_currentRowIdx;
                        m_currentRowIdx = 0;
                        Object dummy = new object();
                        GetData(0, 0, 0, out dummy);
                        m_currentRowIdx = before;
                        // returns value already casted by GetData
                        return (long)dummy;
                    }
                    else
                        return m_totalRowsRead;
                }
            }
        }

        /// <summary>
        /// Returns the value m_hasMoreRows had before this move. Example: with a finished chunk of
        /// 3 rows, the last row index is 2. Calls move the index to 0, 1 and 2 and return true each
        /// time, although the third call clears m_hasMoreRows so that the next call returns false.
        /// If the chunk was not finished, reaching row 2 saves it, fetches a new chunk, and leaves
        /// the index at -1 on the saved row.
        /// </summary>
        public bool MoveToNextRow()
        {
            lock (m_lock)
            {
                if (!m_hasMoreRows)
                {
                    return false;
                }

                if (m_currentRowIdx == -1)
                {
                    // Resetting the cursor to the begining.
                    m_lastRowInChunk = null;
                }

                bool hasOldRows = this.m_hasMoreRows;

                if (++m_currentRowIdx >= this.m_lastRowIdx)
                {
                    if (!this.m_finishedReadingRows)
                    {
                        bool connectionLost = false;
                        try
                        {
                            // The last row is saved before FetchChunk clears the cache, so it
                            // stays readable at index -1.
                            this.m_lastRowInChunk = this.m_rows[m_lastRowIdx];
                            this.FetchChunk(true);
                        }
                        catch (ServerException e) // ALL ServerException-s are logged when thrown.
                        {
                            connectionLost = true;
                            this.m_hasMoreRows = false;
                            m_connection.HandleError(false, e);
                            throw;
                        }
                        catch (DSIException e)
                        {
                            connectionLost = true;
                            this.m_hasMoreRows = false;
                            m_connection.HandleError(false, e);
                            throw;
                        }
                        finally
                        {
                            // The cursor is closed only when the error also left the connection
                            // dead.
                            if (connectionLost && !m_connection.IsAlive)
                            {
                                Close();
                            }
                        }
                    }
                    else
                    {
                        m_hasMoreRows = false;
                    }
                }
                ++m_totalRowsIterated;

                // A MaxRows of 0 or less means no limit. With MaxRows 2, the third move counts 3
                // iterations, which is more than 2, so it closes the cursor and returns false.
                long maxRows = m_statement.MaxRows;
                // Moving past MaxRows closes the cursor once; the flag stops the check from closing
                // it again on later calls.
                if (m_enforceMaxRows && maxRows > 0 && m_totalRowsIterated > maxRows)
                {
                    LogUtilities.LogInfo(m_log, "This result's maxRows limit (" + maxRows + ") has been reached");
                    m_enforceMaxRows = false;
                    CloseCursor();
                    return false;
                }
                return hasOldRows;
            }
        }

        /// <summary>
        /// Only logs the call; the cursor stays forward-only.
        /// </summary>
        public void SetCursorType(CursorType cursorType)
        {
            LogUtilities.LogFunctionEntrance(this.m_log, "SetCursorType");
        }

        public IList<RowData> Rows
        {
            get { return this.m_rows; }
        }

        public String CommandTag
        {
            get { return m_commandTag; }
        }

        public long ResultBufferSize
        {
            get { return this.m_resultBufferSize; }
        }

        public string PortalName
        {
            get
            {
                return m_portalName;
            }
            set
            {
                m_portalName = value;
            }
        }

        /// <summary>
        /// The listener is ignored; GetData posts warnings to the connection's listener instead.
        /// </summary>
        public void RegisterWarningListener(IWarningListener listener)
        {
        }

        /// <summary>
        /// Caps truncation warnings at 1000 per result. Beyond the cap, such errors are still
        /// swallowed but no longer posted.
        /// </summary>
        private int warn_count = 0;

        private int warn_limit = 1000;

        /// <summary>
        /// The row is picked under the lock and decoded outside it. Index -1 selects the saved last
        /// row of the previous chunk. An ArgumentOutOfRangeException, when the connection has a
        /// warning listener, becomes a fractional-truncation warning and the method returns false.
        /// Any other exception is rethrown.
        /// </summary>
        public bool GetData(int column, long offset, long maxSize, out object wrapper)
        {
            RowData data = null;

            lock (m_lock)
            {
                if (m_currentRowIdx >= m_rows.Count)
                {

                    // Closes the connection's current result repeatedly until the connection
                    // reports none, so this loop depends on Close clearing CurrentResult.
                    while (m_connection.CurrentResult != null)
                    {
                        m_connection.CurrentResult.Close();
                    }

                    throw new LRSException();
                }

                if (m_currentRowIdx == -1)
                {
                    data = m_lastRowInChunk;
                }
                else
                {
                    data = m_rows[m_currentRowIdx];
                }
            }

            bool isDBNull = false;
            wrapper = null;
            try
            {
                isDBNull = TypeUtils.Deserialize(m_sqlTypeCache[column],
                    m_oidTypeCache[column], m_typemodCache[column], m_formatCodeCache[column],
                    offset, maxSize, out wrapper, data, column);
            }
            catch (Exception e)
            {
                LogUtilities.LogWarning(m_log, e.ToString());

                IWarningListener listener = m_connection.WarningListener;
                if (listener != null && e is ArgumentOutOfRangeException)
                {
                    if (warn_count < warn_limit)
                    {
                        listener.PostWarning(WarningCode.FRACTIONAL_TRUNC, 0, e.ToString(), m_currentRowIdx, column);
                        warn_count++;
                    }
                }
                else
                {
                    throw;
                }
            }

            return isDBNull;
        }

        /// <summary>
        /// Only forward moves are supported. It calls MoveToNextRow offset times and returns the
        /// last answer, so an offset of 0 returns false without moving.
        /// </summary>
        public bool Move(MoveDirection direction, long offset)
        {
            if (direction != MoveDirection.Next)
            {
                throw new NotImplementedException();
            }

            bool result = false;
            for (int i = 0; i < offset; i++)
            {
                result = MoveToNextRow();
            }
            return result;
        }


        /// <summary>
        /// Returns an empty list, rather than null, until a row description has been set.
        /// </summary>
        public IList<IColumn> SelectColumns
        {
            get
            {
                if (m_rowDescription == null)
                {
                    if (m_log.IsEnabled)
                    {
                        string query = (m_statement.ParseInfo == null) ? "" : m_statement.ParseInfo.ToString();
                        LogUtilities.LogError(m_log,
                            "Column metadata requested for query " + query + ", but it is not avaiable yet.");
                    }
                    return new List<IColumn>();
                }

                return m_rowDescription;
            }
        }

        /// <summary>
        /// Takes effect on the next FetchChunk. A value of 0 bounds chunks by bytes instead of
        /// rows.
        /// </summary>
        public void SetFetchRowsetSize(uint rowsetSize)
        {
            this.m_fetchSize = rowsetSize;
        }

        public ResultType ResultType
        {
            get
            {
                return IsRowCount ? ResultType.RowCount : ResultType.ResultSet;
            }
        }

        /// <summary>
        /// The cursor is read-only, so each member that edits a row throws NotSupportedException.
        /// </summary>
        public void AppendRow()
        {
            throw new System.NotSupportedException();
        }

        public void DeleteRow()
        {
            throw new System.NotSupportedException();
        }

        public void OnFinishRowUpdate()
        {
            throw new System.NotSupportedException();
        }

        public void OnStartRowUpdate()
        {
            throw new System.NotSupportedException();
        }

        public bool RowDeleted()
        {
            throw new System.NotSupportedException();
        }

        public bool RowInserted()
        {
            throw new System.NotSupportedException();
        }

        public bool RowUpdated()
        {
            throw new System.NotSupportedException();
        }

        public bool WriteData(int arg0, object arg1, long arg2, bool arg3)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Same as Close, so exceptions raised while closing are swallowed.
        /// </summary>
        public void Dispose()
        {
            Close();
        }
    }
}
