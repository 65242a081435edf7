using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melnolia.Data.Internal.Core;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.IO;
using Melnolia.Data.Internal.Parser;
using Melnolia.Data.Internal.Util;
using Melnolia.Data.Properties;
using DSIOperationCanceledException = Melnolia.Data.Internal.DotNetDSI.DataEngine.OperationCanceledException;

namespace Melnolia.Data.Internal.DataEngine
{
  /// <summary>
  /// Runs one statement prepared by <see cref="VDataEngine"/>: binds each parameter set, executes,
  /// syncs and hands out the results; COPY ... FROM LOCAL statements and batches with a COPY
  /// rewrite are fed to the server as copy data.
  /// </summary>
  internal class VQueryExecutor : IQueryExecutor
  {
    /// <summary>
    /// Tags of statements that the server runs as a copy.
    /// </summary>
    private const string COPY_LOCAL_TAG = "COPY_LOCAL";
    private const string COPY_TAG = "COPY";

    /// <summary>
    /// The name of the unnamed statement and of the portal every execution uses.
    /// </summary>
    private const string UNNAMED = "";

    /// <summary>
    /// Constructs an executor for a statement prepared on the server under a name.
    /// </summary>
    /// <param name="statement">The statement that owns this executor.</param>
    /// <param name="sql">The statement text, or the server's COPY rewrite of it.</param>
    /// <param name="statementName">The server name the statement was prepared under.</param>
    /// <param name="parameterMetadata">The parameters the server described.</param>
    /// <param name="rowDescription">The columns the server described.</param>
    /// <param name="metadataTags">The command tag the server gave for the statement.</param>
    /// <param name="isBatch">Whether the text is a batch of joined statements.</param>
    /// <param name="usePreparedForBatches">
    /// True to run several parameter sets by binding the prepared statement once per set; false
    /// when <paramref name="sql"/> is a COPY rewrite that loads several parameter sets as rows.
    /// </param>
    public VQueryExecutor(VStatement statement, string sql, string statementName, IList<ParameterMetadata> parameterMetadata,
      IList<IColumn> rowDescription, List<string> metadataTags, bool isBatch, bool usePreparedForBatches)
    {
      m_statement = statement;
      m_connection = statement.Connection;
      m_protocolStream = m_connection.ProtocolStream;
      m_log = m_connection.Log;
      m_sql = sql;
      m_statementName = statementName;
      m_parameterMetadata = parameterMetadata;
      m_rowDescription = rowDescription;
      m_metadataTags = metadataTags;
      m_isPrepared = true;
      m_usePreparedForBatches = usePreparedForBatches;
      m_pushedParamData = new Dictionary<int, Dictionary<int, List<object>>>();
      m_rejectedRows = new List<long>();
      LogUtilities.LogFunctionEntrance(m_log, statement, sql, statementName, parameterMetadata, rowDescription, metadataTags, isBatch, usePreparedForBatches);
    }

    /// <summary>
    /// Constructs an executor for a statement parsed as the unnamed statement, such as a compound
    /// query, an internal query or a COPY.
    /// </summary>
    /// <param name="statement">The statement that owns this executor.</param>
    /// <param name="sql">The statement text.</param>
    /// <param name="metadataTags">One command tag per statement in the text.</param>
    /// <param name="isBatch">Whether the text is a batch of joined statements.</param>
    public VQueryExecutor(VStatement statement, string sql, List<string> metadataTags, bool isBatch)
      : this(statement, sql, UNNAMED, new List<ParameterMetadata>(), null, metadataTags, isBatch, true)
    {
      m_isPrepared = false;
    }

    #region Properties

    /// <summary>
    /// The statement that owns this executor.
    /// </summary>
    public VStatement ParentStatement
    {
      get { return m_statement; }
    }

    /// <summary>
    /// True when every statement of the text returns rows, so results may be streamed a row at a
    /// time.
    /// </summary>
    public bool GeneratesOnlyResultSets
    {
      get { return m_metadataTags.Count > 0 && m_metadataTags.All(tag => ParseUtils.ReturnsResultSet(tag)); }
    }

    /// <summary>
    /// The number of rows the last finished COPY loaded.
    /// </summary>
    public long CopyRowCount
    {
      get { return m_copyRowCount; }
    }

    /// <inheritdoc />
    public IList<ParameterMetadata> ParameterMetadata
    {
      get { return m_parameterMetadata; }
    }

    /// <summary>
    /// The results of the last execution. Before the first execution a prepared statement gives
    /// one unread result per command tag, so its columns can be read without running it.
    /// </summary>
    public IList<IResult> Results
    {
      get
      {
        if (m_results == null)
        {
          m_results = new List<IResult>();
          if (m_isPrepared && m_rowDescription != null)
          {
            foreach (string tag in m_metadataTags)
            {
              m_results.Add(new VResultSet(this, new Queue<VResultSet>(), tag, m_rowDescription));
            }
          }
        }
        return m_results;
      }
    }

    private bool IsCopy
    {
      get { return m_metadataTags.Count == 1 && (COPY_LOCAL_TAG == m_metadataTags[0] || COPY_TAG == m_metadataTags[0]); }
    }

    #endregion

    #region IQueryExecutor

    /// <summary>
    /// Asks the server to cancel the running statement; does nothing when this executor has
    /// nothing running or being read.
    /// </summary>
    public void CancelExecute()
    {
      LogUtilities.LogFunctionEntrance(m_log);
      if (!m_isExecuting && !IsReadingResults())
      {
        return;
      }
      m_isCanceled = true;
      if (m_connection.IsAlive)
      {
        m_protocolStream.CancelCurrentStatement();
      }
    }

    /// <inheritdoc />
    public void ClearCancel()
    {
      m_isCanceled = false;
    }

    /// <inheritdoc />
    public void ClearPushedParamData()
    {
      m_pushedParamData.Clear();
    }

    /// <summary>
    /// Pushed data is complete once pushed; nothing is left to do before execution.
    /// </summary>
    public void FinalizePushedParamData()
    {
      LogUtilities.LogFunctionEntrance(m_log);
    }

    /// <summary>
    /// Adds a piece of data for a pushed parameter; pieces of one parameter are sent in the order
    /// pushed.
    /// </summary>
    public void PushParamData(int parameterSet, ParameterInputValue value)
    {
      Dictionary<int, List<object>> setData;
      if (!m_pushedParamData.TryGetValue(parameterSet, out setData))
      {
        setData = new Dictionary<int, List<object>>();
        m_pushedParamData[parameterSet] = setData;
      }
      int index = value.Metadata.Number - 1;
      List<object> pieces;
      if (!setData.TryGetValue(index, out pieces))
      {
        pieces = new List<object>();
        setData[index] = pieces;
      }
      pieces.Add(value.Data);
    }

    /// <summary>
    /// Runs the statement once per parameter set, or loads the streams of a
    /// <see cref="VCopyStreamExecutionContexts"/>. The results are left in <see cref="Results"/>.
    /// </summary>
    public void Execute(ExecutionContexts contexts, IWarningListener warningListener)
    {
      LogUtilities.LogFunctionEntrance(m_log, contexts, warningListener);
      Utilities.NullCheck("contexts", contexts);

      DSIException rejectError = null;
      lock (m_connection)
      {
        if (m_isCanceled)
        {
          throw new DSIOperationCanceledException();
        }
        m_connection.SocketTimeout = m_statement.CommandTimeout;
        m_connection.EnsureNotInLRS(m_sql);
        try
        {
          // A copy left open by this executor goes on; any other one ends first.
          if (m_connection.CurrentCopyExecutor != this)
          {
            m_connection.EndCurrentCopy();
          }
        }
        catch (DSIException ex)
        {
          m_connection.HandleError(false, ex);
          throw;
        }

        CloseResults();
        m_results = new List<IResult>();
        m_rejectedRows = new List<long>();
        m_sentRequest = false;
        m_syncSent = false;
        m_atReadyForQuery = false;
        m_isExecuting = true;
        VCopyStreamExecutionContexts copyContexts = contexts as VCopyStreamExecutionContexts;
        try
        {
          if (copyContexts != null)
          {
            ExecuteCopyStreams(copyContexts);
          }
          else if (!m_usePreparedForBatches && contexts.Count > 1)
          {
            rejectError = ExecuteBatchAsCopy(contexts);
          }
          else if (IsCopy)
          {
            ExecuteCopy();
          }
          else
          {
            ExecuteStatement(contexts);
          }
        }
        catch (DSIException ex)
        {
          m_results = new List<IResult>();
          if (copyContexts != null)
          {
            CloseOwnedStreams(copyContexts);
          }
          Recover(ex);
          throw;
        }
        finally
        {
          m_isExecuting = false;
          ClearPushedParamData();
        }
      }
      if (rejectError != null)
      {
        throw rejectError;
      }
    }

    /// <summary>
    /// Closes the results of the last execution.
    /// </summary>
    public void Dispose()
    {
      LogUtilities.LogFunctionEntrance(m_log);
      CloseResults();
    }

    #endregion

    #region Copy

    /// <summary>
    /// Ends the COPY this executor left open: sends copy-done and sync and reads the row count.
    /// A server error is thrown with the stream not yet back at ReadyForQuery; callers recover
    /// with <see cref="VConnection.HandleError"/>.
    /// </summary>
    public void EndCopy()
    {
      LogUtilities.LogFunctionEntrance(m_log);
      lock (m_connection)
      {
        if (!m_inCopy)
        {
          return;
        }
        m_inCopy = false;
        SendCopyDone();
        if (ReadCopyResponses())
        {
          throw m_protocolStream.MakeProtocolConfusionException(MessageType.CopyIn);
        }
      }
    }

    /// <summary>
    /// Loads each stream as one batch of copy data. The COPY stays open for later streams unless
    /// autocommit is on, in which case every execution is a COPY of its own.
    /// </summary>
    private void ExecuteCopyStreams(VCopyStreamExecutionContexts contexts)
    {
      if (!m_inCopy && !StartCopy(m_sql))
      {
        // The server finished the COPY without asking for data.
        contexts.Rejects = m_rejectedRows.ToArray();
        return;
      }

      // A COPY left open by an earlier execution had its sync sent when it started.
      m_sentRequest = true;
      m_syncSent = true;
      for (int i = 0; i < contexts.Count; i++)
      {
        m_protocolStream.SendMessage(new CopyDataRequestMessage(contexts[i].Stream));
        m_protocolStream.SendMessage(new EndOfBatchRequestMessage());
        ReadEndOfBatch();
        contexts[i].Succeeded = true;
      }

      if (m_connection.IsAutocommitEnabled)
      {
        EndCopy();
      }
      contexts.Rejects = m_rejectedRows.ToArray();
    }

    /// <summary>
    /// Runs a COPY statement given as a command: local files are sent as the server asks for
    /// them; a COPY from STDIN gets no data. The result is the loaded row count.
    /// </summary>
    private void ExecuteCopy()
    {
      if (StartCopy(m_sql))
      {
        EndCopy();
      }
      m_results.Add(new DSIRowCountResult(m_copyRowCount));
    }

    /// <summary>
    /// Loads several parameter sets as rows of the server's COPY rewrite. Each set gets a row
    /// count of 1, or 0 when the server rejected its row; rejected rows are returned as an error
    /// to throw once the connection is back in step.
    /// </summary>
    private DSIException ExecuteBatchAsCopy(ExecutionContexts contexts)
    {
      string copySql = m_statement.DirectBatchInsert ? m_sql + " DIRECT" : m_sql;
      if (!StartCopy(copySql))
      {
        throw m_protocolStream.MakeProtocolConfusionException(MessageType.ReadyForQuery);
      }

      int numParams = m_parameterMetadata.Count;
      for (int i = 0; i < contexts.Count; i++)
      {
        // The native copy header goes before the first row only.
        m_protocolStream.SendMessage(new CopyDataRequestMessage(i == 0, numParams, contexts[i].Inputs, GetPushedParamData(i)));
      }
      m_protocolStream.SendMessage(new EndOfBatchRequestMessage());
      ReadEndOfBatch();
      EndCopy();

      for (int i = 0; i < contexts.Count; i++)
      {
        bool rejected = m_rejectedRows.Contains(i + 1);
        contexts[i].Succeeded = !rejected;
        m_results.Add(new DSIRowCountResult(rejected ? 0 : 1));
      }

      if (m_rejectedRows.Count == 1)
      {
        return new DSIException(ErrorCode.DIAG_GENERAL_ERROR,
          String.Format(Resources.ERROR_ROW_REJECTED, m_rejectedRows[0]), MelnoliaErrorCode.ERROR_ROW_REJECTED);
      }
      if (m_rejectedRows.Count > 1)
      {
        return new DSIException(ErrorCode.DIAG_GENERAL_ERROR,
          String.Format(Resources.ERROR_ROWS_REJECTED, m_rejectedRows.Count, String.Join(", ", m_rejectedRows)), MelnoliaErrorCode.ERROR_ROW_REJECTED);
      }
      if (m_copyRowCount < contexts.Count)
      {
        // The rewrite returned no row numbers, so only the count of missing rows is known.
        return new DSIException(ErrorCode.DIAG_GENERAL_ERROR,
          String.Format(Resources.ERROR_ROWS_REJECTED2, contexts.Count - m_copyRowCount, contexts.Count), MelnoliaErrorCode.ERROR_ROW_REJECTED);
      }
      return null;
    }

    /// <summary>
    /// Parses, binds and executes a COPY on the unnamed statement and reads until the server asks
    /// for data (true) or the COPY has finished (false).
    /// </summary>
    private bool StartCopy(string sql)
    {
      m_copyRowCount = 0;
      m_copyCountColumns = null;
      m_filesLeft = -1;
      m_protocolStream.SendMessage(new ParseRequestMessage(UNNAMED, sql, new int[0]));
      m_sentRequest = true;
      m_protocolStream.SendMessage(new BindRequestMessage(new List<ParameterInputValue>(), new Dictionary<int, List<object>>(), UNNAMED, UNNAMED, m_connection.IsBinaryTransfer));
      m_protocolStream.SendMessage(new ExecuteRequestMessage(UNNAMED, 0));
      // This sync is answered when the COPY fails to start or runs without copy data; the server
      // ignores it once it takes copy data, so copy-done brings a sync of its own.
      m_protocolStream.SendMessage(new SyncRequestMessage());
      m_syncSent = true;
      m_copyStarted = false;
      m_copyDoneSent = false;
      m_connection.CurrentCopyExecutor = this;
      m_inCopy = true;
      return ReadCopyResponses();
    }

    /// <summary>
    /// Reads the server's side of a COPY, answering file checks and file loads, until it asks for
    /// stream data (true) or sends ReadyForQuery (false).
    /// </summary>
    private bool ReadCopyResponses()
    {
      DSIException writeError = null;
      while (true)
      {
        ResponseMessage message = m_protocolStream.ReadMessage();
        switch (message.Type)
        {
          case MessageType.CommandDescription:
          case MessageType.ParseComplete:
          case MessageType.BindComplete:
          case MessageType.NoData:
          case MessageType.EmptyQuery:
            break;

          case MessageType.CopyIn:
            m_copyStarted = true;
            return true;

          case MessageType.VerifyFiles:
            m_copyStarted = true;
            SendVerifiedFiles((VerifyFilesResponseMessage)message);
            break;

          case MessageType.LoadFile:
            SendFile(((LoadFileResponseMessage)message).FileName);
            break;

          case MessageType.ServerEndOfBatch:
            // After the last local file the copy is done.
            if (m_filesLeft == 0)
            {
              m_filesLeft = -1;
              SendCopyDone();
            }
            break;

          case MessageType.WriteFile:
            writeError = AddRejects((WriteFileResponseMessage)message) ?? writeError;
            break;

          case MessageType.RowDescription:
            m_copyCountColumns = ((RowDescriptionResponseMessage)message).RowDescription;
            break;

          case MessageType.DataRow:
            ReadCopyCount((DataRowResponseMessage)message);
            break;

          case MessageType.CommandComplete:
            ReadCopyCount(((CommandCompleteResponseMessage)message).Tag);
            break;

          case MessageType.ReadyForQuery:
            m_inCopy = false;
            m_atReadyForQuery = true;
            if (m_connection.CurrentCopyExecutor == this)
            {
              m_connection.CurrentCopyExecutor = null;
            }
            m_connection.SetServerTxnState(((ReadyForQueryResponseMessage)message).TxnState, !m_connection.InTransactionAPICall, false);
            m_connection.ExecuteLRSWorkQueue();
            if (writeError != null)
            {
              // Thrown as a client error, the stream being in step again.
              throw new ClientException(writeError.ErrorCode, writeError.Message, writeError.NativeErrorCode, writeError);
            }
            return false;

          case MessageType.Error:
            throw ((ErrorResponseMessage)message).ErrorData.buildException();

          default:
            throw m_protocolStream.MakeProtocolConfusionException(message.Type);
        }
      }
    }

    /// <summary>
    /// Ends the copy data with copy-done and a sync.
    /// </summary>
    private void SendCopyDone()
    {
      m_copyDoneSent = true;
      m_protocolStream.SendMessage(new CopyDoneRequestMessage());
      m_protocolStream.SendMessage(new SyncRequestMessage());
    }

    /// <summary>
    /// Reads the answer to an end-of-batch: any rejected rows, then the server's end-of-batch.
    /// </summary>
    private void ReadEndOfBatch()
    {
      DSIException writeError = null;
      while (true)
      {
        ResponseMessage message = m_protocolStream.ReadExpectedMessage(EndOfBatchRequestMessage.LEGAL_RESPONSES);
        if (message.Type == MessageType.ServerEndOfBatch)
        {
          break;
        }
        writeError = AddRejects((WriteFileResponseMessage)message) ?? writeError;
      }
      if (writeError != null)
      {
        throw writeError;
      }
    }

    /// <summary>
    /// Keeps the rejected row numbers of a write-file message and returns its write failure.
    /// </summary>
    private DSIException AddRejects(WriteFileResponseMessage message)
    {
      m_rejectedRows.AddRange(message.RejectedRows);
      return message.WriteError;
    }

    /// <summary>
    /// Checks the local files the server named and answers with their sizes: input files must be
    /// readable files, rejection and exception files must go into an existing directory.
    /// </summary>
    private void SendVerifiedFiles(VerifyFilesResponseMessage message)
    {
      List<FileInfo> files = new List<FileInfo>();
      foreach (string fileName in message.InputFileNames)
      {
        files.Add(CheckFiles(fileName, false));
      }
      CheckFiles(message.RejectionsFileName, true);
      CheckFiles(message.ExceptionsFileName, true);
      m_filesLeft = files.Count;
      m_protocolStream.SendMessage(new VerifiedFilesRequestMessage(files));
      m_protocolStream.SendMessage(new FlushRequestMessage());
    }

    /// <summary>
    /// Checks one local file of a COPY; an empty output file name means no such file.
    /// </summary>
    private FileInfo CheckFiles(string fileName, bool isOutput)
    {
      if (isOutput && String.IsNullOrEmpty(fileName))
      {
        return null;
      }
      FileInfo file;
      try
      {
        file = new FileInfo(fileName);
      }
      catch (Exception e)
      {
        if (!(e is ArgumentException || e is PathTooLongException || e is NotSupportedException || e is UnauthorizedAccessException))
        {
          throw;
        }
        throw ExceptionBuilder.CreateException(e, String.Format(Resources.ERROR_INVALID_FILE_NAME, fileName));
      }

      if (Directory.Exists(file.FullName))
      {
        throw ExceptionBuilder.CreateException(String.Format(Resources.ERROR_FILE_IS_DIRECTORY, fileName));
      }
      if (isOutput)
      {
        if (file.Directory == null || !file.Directory.Exists)
        {
          throw ExceptionBuilder.CreateException(String.Format(Resources.ERROR_DIRECTORY_NOT_WRITABLE, fileName));
        }
        return file;
      }
      if (!file.Exists)
      {
        throw ExceptionBuilder.CreateException(String.Format(Resources.ERROR_FILE_NOT_EXIST, fileName));
      }
      try
      {
        using (File.OpenRead(file.FullName))
        {
        }
      }
      catch (Exception e)
      {
        if (!(e is IOException || e is UnauthorizedAccessException))
        {
          throw;
        }
        throw ExceptionBuilder.CreateException(e, String.Format(Resources.ERROR_FILE_NOT_READABLE, fileName));
      }
      return file;
    }

    /// <summary>
    /// Sends a local file the server asked for as one batch of copy data.
    /// </summary>
    private void SendFile(string fileName)
    {
      Stream stream;
      try
      {
        stream = File.OpenRead(fileName);
      }
      catch (Exception e)
      {
        if (!(e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException))
        {
          throw;
        }
        throw ExceptionBuilder.CreateException(e, String.Format(Resources.ERROR_FILE_ACCESS, fileName));
      }
      try
      {
        m_protocolStream.SendMessage(new CopyDataRequestMessage(new OwnedStream(stream, true)));
      }
      catch (IOException e)
      {
        throw ExceptionBuilder.CreateException(e, String.Format(Resources.ERROR_LOADING_COPY_INPUT, fileName));
      }
      m_protocolStream.SendMessage(new EndOfBatchRequestMessage());
      if (m_filesLeft > 0)
      {
        m_filesLeft--;
      }
    }

    /// <summary>
    /// Takes the loaded row count from the first column of a row the server sent for the COPY.
    /// </summary>
    private void ReadCopyCount(DataRowResponseMessage message)
    {
      if (m_copyCountColumns == null || m_copyCountColumns.Count == 0)
      {
        return;
      }
      ColumnDescription column = (ColumnDescription)m_copyCountColumns[0];
      RowData row = message.Row;
      row.OIDList = new int[] { column.TypeOID };
      row.FormatCodeList = new FormatCode[] { column.formatCode };
      object value;
      if (!TypeUtils.Deserialize(column.Type, column.TypeOID, column.TypeMod, column.formatCode, 0, 0, out value, row, 0) && value != null)
      {
        m_copyRowCount = Convert.ToInt64(value);
      }
    }

    /// <summary>
    /// Takes the loaded row count from the last word of a command tag such as "COPY 10".
    /// </summary>
    private void ReadCopyCount(string tag)
    {
      long count;
      string[] words = (tag ?? "").Split(' ');
      if (words.Length > 1 && Int64.TryParse(words[words.Length - 1], out count))
      {
        m_copyRowCount = count;
      }
    }

    /// <summary>
    /// Closes the owned streams of a failed copy execution; closing a sent one again is harmless.
    /// </summary>
    private static void CloseOwnedStreams(VCopyStreamExecutionContexts contexts)
    {
      for (int i = 0; i < contexts.Count; i++)
      {
        if (contexts[i].Stream.Own)
        {
          contexts[i].Stream.Stream.Close();
        }
      }
    }

    #endregion

    #region Statements

    /// <summary>
    /// Binds and executes every parameter set, then syncs. A named statement is bound as
    /// prepared; the unnamed one is parsed again first, since another query may have replaced it.
    /// The first result is read up to its first rows; the others follow as it is read.
    /// </summary>
    private void ExecuteStatement(ExecutionContexts contexts)
    {
      int sets = m_isPrepared ? Math.Max(1, contexts.Count) : 1;
      if (!m_isPrepared)
      {
        m_protocolStream.SendMessage(new ParseRequestMessage(UNNAMED, m_sql, new int[0]));
        m_sentRequest = true;
      }
      for (int i = 0; i < sets; i++)
      {
        IList<ParameterInputValue> inputs = contexts.Count > i ? contexts[i].Inputs : new List<ParameterInputValue>();
        m_protocolStream.SendMessage(new BindRequestMessage(inputs, GetPushedParamData(i), m_statementName, UNNAMED, m_connection.IsBinaryTransfer));
        m_sentRequest = true;
        m_protocolStream.SendMessage(new ExecuteRequestMessage(UNNAMED, 0));
      }
      m_protocolStream.SendMessage(new SyncRequestMessage());
      m_syncSent = true;

      List<string> tags = m_metadataTags;
      if (!m_isPrepared)
      {
        // A prepared result reads its own bind reply; an unprepared one expects rows next, so a
        // bind reply, when the server sends one, is read here.
        tags = ReadParseReplies();
        ResponseMessage bindReply = m_protocolStream.ReadMessage();
        if (bindReply.Type == MessageType.Error)
        {
          throw ((ErrorResponseMessage)bindReply).ErrorData.buildException();
        }
        if (bindReply.Type != MessageType.BindComplete)
        {
          m_protocolStream.PutBack(bindReply);
        }
      }

      if (tags.Count == 0)
      {
        ReadToReadyForQuery();
        return;
      }

      Queue<VResultSet> futureResults = new Queue<VResultSet>();
      for (int i = 0; i < sets; i++)
      {
        for (int j = 0; j < tags.Count; j++)
        {
          VResultSet result = m_isPrepared
            ? new VResultSet(this, futureResults, tags[j], m_rowDescription)
            : new VResultSet(this, futureResults, tags[j], null, j);
          futureResults.Enqueue(result);
          m_results.Add(result);
        }
      }
      ((VResultSet)m_results[0]).Initialize();

      for (int i = 0; i < contexts.Count; i++)
      {
        contexts[i].Succeeded = true;
      }
    }

    /// <summary>
    /// Reads the command descriptions and parse-complete that answer a new parse of the unnamed
    /// statement; gives the tags, or the ones from preparing when none came.
    /// </summary>
    private List<string> ReadParseReplies()
    {
      List<string> tags = new List<string>();
      while (true)
      {
        ResponseMessage message = m_protocolStream.ReadExpectedMessage(new MessageType[] { MessageType.CommandDescription, MessageType.ParseComplete });
        if (message.Type == MessageType.ParseComplete)
        {
          break;
        }
        tags.Add(((CommandDescriptionResponseMessage)message).Tag);
      }
      if (tags.Count > 0)
      {
        m_metadataTags = tags;
      }
      return m_metadataTags;
    }

    /// <summary>
    /// Reads a statement that gave no result up to ReadyForQuery.
    /// </summary>
    private void ReadToReadyForQuery()
    {
      while (true)
      {
        ResponseMessage message = m_protocolStream.ReadMessage();
        if (message.Type == MessageType.Error)
        {
          throw ((ErrorResponseMessage)message).ErrorData.buildException();
        }
        if (message.Type == MessageType.ReadyForQuery)
        {
          m_atReadyForQuery = true;
          m_connection.SetServerTxnState(((ReadyForQueryResponseMessage)message).TxnState, !m_connection.InTransactionAPICall, false);
          m_connection.ExecuteLRSWorkQueue();
          return;
        }
      }
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Brings the connection back in step after a failed execution. Server errors go to the
    /// connection's handler; for client-side failures a copy is failed, or a sync sent, and the
    /// replies are read up to ReadyForQuery.
    /// </summary>
    private void Recover(DSIException ex)
    {
      m_inCopy = false;
      // Nothing is owed by the server when nothing was sent or its ReadyForQuery was already read;
      // a transaction state error is only raised after that.
      if (!m_sentRequest || m_atReadyForQuery || ex is TransactionStateException || !m_connection.IsAlive)
      {
        return;
      }
      // While the server takes copy data it has dropped the sync sent with the COPY.
      bool copyOpen = m_connection.CurrentCopyExecutor == this && m_copyStarted && !m_copyDoneSent;
      if (ex is ServerException)
      {
        // An error ends the server's copy and it waits for a sync; the connection then reads up
        // to ReadyForQuery and handles the error's severity.
        if (m_connection.CurrentCopyExecutor == this)
        {
          m_connection.CurrentCopyExecutor = null;
        }
        if (copyOpen)
        {
          try
          {
            m_protocolStream.SendMessage(new SyncRequestMessage());
          }
          catch (DSIException sendError)
          {
            LogUtilities.LogError(m_log, sendError);
          }
        }
        m_connection.HandleError(false, ex);
        return;
      }
      try
      {
        if (copyOpen)
        {
          m_protocolStream.SendMessage(new CopyErrorRequestMessage(ex.InnerException ?? ex));
        }
        else if (!m_syncSent)
        {
          m_protocolStream.SendMessage(new SyncRequestMessage());
        }
        ResponseMessage message = m_protocolStream.ReadMessage();
        while (message.Type != MessageType.ReadyForQuery)
        {
          message = m_protocolStream.ReadMessage();
        }
        m_connection.SetServerTxnState(((ReadyForQueryResponseMessage)message).TxnState, false, false);
      }
      catch (DSIException drainError)
      {
        LogUtilities.LogError(m_log, drainError);
        if (m_connection.IsAlive)
        {
          m_connection.Disconnect();
        }
      }
      finally
      {
        if (m_connection.CurrentCopyExecutor == this)
        {
          m_connection.CurrentCopyExecutor = null;
        }
        m_connection.InLRS = false;
        m_connection.CurrentResult = null;
      }
    }

    /// <summary>
    /// The data pushed for one parameter set, by parameter index.
    /// </summary>
    private Dictionary<int, List<object>> GetPushedParamData(int parameterSet)
    {
      Dictionary<int, List<object>> setData;
      return m_pushedParamData.TryGetValue(parameterSet, out setData) ? setData : new Dictionary<int, List<object>>();
    }

    /// <summary>
    /// True while one of this executor's results is the one being read from the connection.
    /// </summary>
    private bool IsReadingResults()
    {
      VResultSet current = m_connection.CurrentResult;
      return current != null && m_results != null && m_results.Contains(current);
    }

    /// <summary>
    /// Closes the results of the last execution, best effort.
    /// </summary>
    private void CloseResults()
    {
      if (m_results == null)
      {
        return;
      }
      foreach (IResult result in m_results)
      {
        VResultSet resultSet = result as VResultSet;
        if (resultSet != null)
        {
          resultSet.Close();
        }
      }
      m_results = null;
    }

    #endregion

    #region Fields

    private readonly VStatement m_statement;
    private readonly VConnection m_connection;
    private readonly ProtocolStream m_protocolStream;
    private readonly ILogger m_log;
    private readonly string m_sql;
    private readonly string m_statementName;
    private readonly IList<ParameterMetadata> m_parameterMetadata;
    private readonly IList<IColumn> m_rowDescription;
    private List<string> m_metadataTags;
    private bool m_isPrepared;
    private readonly bool m_usePreparedForBatches;

    /// <summary>
    /// Pushed parameter data by parameter set, then by parameter index.
    /// </summary>
    private readonly Dictionary<int, Dictionary<int, List<object>>> m_pushedParamData;

    private List<IResult> m_results;

    /// <summary>
    /// Rows the server reported rejected during the current execution, numbered from 1.
    /// </summary>
    private List<long> m_rejectedRows;

    private long m_copyRowCount;

    /// <summary>
    /// The columns of a row the server sends with the loaded row count of a COPY.
    /// </summary>
    private IList<IColumn> m_copyCountColumns;

    /// <summary>
    /// Local files still to be sent, or -1 when the COPY reads no local files.
    /// </summary>
    private int m_filesLeft;

    /// <summary>
    /// True while the server takes copy data from this executor.
    /// </summary>
    private bool m_inCopy;

    /// <summary>
    /// Whether the server has begun the current COPY (asked for data or files), and whether
    /// copy-done has been sent for it.
    /// </summary>
    private bool m_copyStarted;
    private bool m_copyDoneSent;

    private volatile bool m_isExecuting;
    private volatile bool m_isCanceled;

    /// <summary>
    /// Whether the current execution has put messages on the wire, and a sync among them.
    /// </summary>
    private bool m_sentRequest;
    private bool m_syncSent;

    /// <summary>
    /// Whether this executor has read the server's ReadyForQuery for the current execution.
    /// </summary>
    private bool m_atReadyForQuery;

    #endregion
  }
}
