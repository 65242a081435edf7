using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Melnolia.Data.Internal.Core;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.IO;
using Melnolia.Data.Internal.Parser;
using Melnolia.Data.Internal.Util;
using Melnolia.Data.Properties;
using ParameterDirection = Melnolia.Data.Internal.DotNetDSI.DataEngine.ParameterDirection;

namespace Melnolia.Data.Internal.DataEngine
{
  /// <summary>
  /// Melnolia data engine is passed into VStatement to work with a VQueryExecutor
  /// </summary>
  internal class VDataEngine : DSIDataEngine
  {
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="stmt">Melnolia statement</param>
    /// <param name="isInternal">It's internal query executor</param>
    public VDataEngine(VStatement stmt, bool isInternal)
      : base(stmt)
    {
      m_statement = stmt;
      m_connection = stmt.Connection;
      m_protocolStream = m_connection.ProtocolStream;
      // Internal executors skip both prepare and the up-front parse.
      m_shouldBePrepared = !isInternal;
      m_needsResultBeforeExecute = !isInternal;
      m_log = m_connection.Log;
      LogUtilities.LogFunctionEntrance(m_log, stmt, isInternal);
    }

    /// <summary>
    /// Closes the datat engine 
    /// </summary>
    public void Close()
    {
      LogUtilities.LogFunctionEntrance(m_log);
    }

    /// <summary>
    /// Setting the SetDirectExecute
    /// </summary>
    public void SetDirectExecute()
    {
      // Only preparing is turned off; the parse for result metadata still runs.
      m_shouldBePrepared = false;
    }

    private VQueryExecutor PrepareImpl(String sqlQuery, bool isBatch)
    {
      LogUtilities.LogFunctionEntrance(m_log, sqlQuery, isBatch);

      // Parse for result metadata if needed but dont worry about params
      ParsedQuery pq = null;
      if (m_needsResultBeforeExecute)
      {
        pq = new ParsedQuery(sqlQuery, m_connection.UseStandardConformingStrings);
        pq.Parse();

        // The rewritten text from the parser, not the caller's text, is what gets sent.
        sqlQuery = pq.ToString();
      }
      // ParseInfo is always overwritten, with null when no parse was done.
      m_statement.ParseInfo = pq;

      // validate
      if (pq != null && pq.Statements.Count > 1)
      {
        // A compound query can only be run unprepared, so schema-only mode and parameters are
        // rejected before anything is sent; the numbers are error codes formatted into the
        // message.
        if ((m_connection.CurrentResultCommandBehavior & CommandBehavior.SchemaOnly) == CommandBehavior.SchemaOnly)
        {
          throw ExceptionBuilder.CreateException(String.Format(Resources.ERROR_COMPOUND_STMT_SCHEMAONLY_NOT_SUPPORTED, 100300));
        }

        if (pq.HasParameter())
        {
          throw ExceptionBuilder.CreateException(String.Format(Resources.ERROR_COMPOUND_STMT_WITH_PARAMETER_NOT_SUPPORTED, 100301));
        }

        // no prepare at compound statement
        m_shouldBePrepared = false;
      }

      List<String> metadataTags = new List<String>();
      string tempStmtName = "";
      bool emptyQuery = false;
      bool connectionClosed = false;
      try
      {
        // Locking the connection keeps this Parse/Describe/Flush exchange from interleaving with
        // other traffic on the shared protocol stream.
        lock (m_connection)
        {
          // The socket timeout follows this statement's command timeout for the whole exchange.
          m_connection.SocketTimeout = m_statement.CommandTimeout;
          // CommandText setter allows one to drain the current LRS
          m_connection.EnsureNotInLRS(sqlQuery);
          try
          {
            // Any open copy must end before new messages are sent; if ending it throws, the
            // connection is treated as closed, so the error handler is told not to use it.
            m_connection.EndCurrentCopy();
          }
          catch
          {
            connectionClosed = true;
            throw;
          }

          // non-compound prepare goes through normal prepare codepath
          if (m_shouldBePrepared)
          {
            tempStmtName = m_statement.MakeStatementName();
            int[] paramTypes = new int[0]; // perhaps in the future these will be sent
            // An empty type array leaves every parameter type to the server, whose answer arrives
            // in the parameter description.
            m_protocolStream.SendMessage( new ParseRequestMessage( tempStmtName, sqlQuery, paramTypes ) );

            m_protocolStream.SendMessage( new DescribeRequestMessage( false, tempStmtName ) );

            m_protocolStream.SendMessage(new FlushRequestMessage());

            // Replies are read in the order the requests were sent: parse reply, parameter
            // description, row description or no-data, then command description.
            m_protocolStream.ReadExpectedMessage( ParseRequestMessage.LEGAL_RESPONSE );

            // params
            ParameterDescriptionResponseMessage pr = (ParameterDescriptionResponseMessage)m_protocolStream.ReadExpectedMessage( DescribeRequestMessage.LEGAL_RESPONSE_STEP1 );
            int[] prTypes = pr.getParameterTypes();
            int[] prTypemods = pr.getParameterTypmods();
            // Each parameter is described by the same index across the type, typmod, not-null and
            // type-name arrays; the loop relies on all four having at least prTypes.Length
            // entries.
            bool[] prNotNulls = pr.getParameterNotNulls();
            string[] prTypeNames = pr.getParameterTypeNames();
            IList<ParameterMetadata> ColumnParams = new List<ParameterMetadata>();
            for (int i = 0; i < prTypes.Length; i++)
            {
              // Parameter ordinals are 1-based, so index 0 maps to ordinal 1 and to the name
              // pq.GetParameterName(1); pq is non-null here only because m_shouldBePrepared and
              // m_needsResultBeforeExecute are both set from !isInternal and compound queries
              // clear m_shouldBePrepared.
              ColumnParams.Add(new ParameterMetadata(i + 1, ParameterDirection.Input, TypeUtils.CreateTypeMetadata(prTypes[i], prTypemods[i], prTypeNames[i]), TypeUtils.GetColumnSize(prTypes[i], prTypemods[i]), pq.GetParameterName(i + 1), true, prNotNulls[i] ? Nullability.NoNulls : Nullability.Nullable));
            }

            // results
            ResponseMessage nextMessage = m_protocolStream.ReadExpectedMessage( DescribeRequestMessage.LEGAL_RESPONSES_STEP2 );
            MessageType responseType = nextMessage.Type;

            IList<IColumn> RSColumns;

            if (responseType.Equals( MessageType.RowDescription ))
            {
              RSColumns = ((RowDescriptionResponseMessage)nextMessage).RowDescription;
            }
            else
            {
              // A statement without a row description still gets a result shape, the pseudo
              // row-count column set.
              RSColumns = VResultSet.PSEUDO_ROWCOUNT_DESCRIPTION;
            }
            CommandDescriptionResponseMessage cr = (CommandDescriptionResponseMessage)m_protocolStream.ReadExpectedMessage( MessageType.CommandDescription );
            string tag = cr.Tag;
            metadataTags.Add( tag );

            // An empty tag means the server found no statement; emptyQuery keeps the catch block
            // from passing this to the connection's error handler.
            if ("".Equals(tag))
            {
              emptyQuery = true;
              throw new ParsingException(Resources.ERROR_EMPTY_QUERY_NOT_SUPPORTED);
            }

            // Copy statements cannot be prepared: parameters are rejected outright, and without
            // them the statement is re-parsed unnamed through the non-prepared path.
            if ("COPY_LOCAL".Equals( tag ) || "COPY".Equals( tag ))
            {
              // This is not going to work if users specify a tmpstmt name.
              if (ColumnParams.Count > 0)
              {
                throw new ClientException( ErrorCode.DIAG_GENERAL_ERROR, Resources.ERROR_NO_PREPARED_COPY_LOCAL, 100182 );
              }

              m_shouldBePrepared = false;
              m_statement.FallbackToUnnamed(); // Name had gone bad!
              return HandleNonPrepared( sqlQuery, m_statement.Name, isBatch );
            }

            // Now the fun stuff .. rewrites
            bool rewrote = cr.HasCopyRewrite && ColumnParams.Count > 0;
            if (rewrote)
            {
              // We do need to be really sure we don't have an e.g. comment containing "NO COMMIT"
              // or newlines, but the rewrite know we are just giving whatever they sent us, minus NO COMMIT
              sqlQuery = cr.CopyRewrite;

              // strip off no commit, if it's there
              if (sqlQuery.EndsWith( " NO COMMIT" ))
              {
                // Removes only the trailing " NO COMMIT", because EndsWith guarantees the last
                // occurrence is the suffix.
                sqlQuery = sqlQuery.Remove( sqlQuery.LastIndexOf( " NO COMMIT" ) );
              }
            }

            return new VQueryExecutor( m_statement, sqlQuery, tempStmtName, ColumnParams, RSColumns, metadataTags, false, !rewrote );
          }
          return HandleNonPrepared( sqlQuery, tempStmtName, isBatch );
        }
      }
      catch (DSIException ex)
      {
        if (!emptyQuery)
        {
          // The connection handles protocol errors unless it was found closed while ending a copy;
          // the exception is rethrown either way.
          m_connection.HandleError(!connectionClosed, ex);
        }
        throw;
      }
    }
    
    VQueryExecutor HandleNonPrepared(String sqlQuery, string name, bool isBatch)
    {
      List<String> metadataTags = new List<String>();

      // because we end with a flush we need not check for readiness
      m_protocolStream.SendMessage(new ParseRequestMessage(name, sqlQuery, new int[0]));
      // We FLush at the end of Parse because we don't really
      // have a reliable way forward after E~> describe.
      m_protocolStream.SendMessage(new FlushRequestMessage());

      // Ending with a flush means replies arrive without waiting for readiness, so the loop reads
      // until a message other than a command description shows up.
      ResponseMessage raw_nextMessage = m_protocolStream.ReadMessage();

      // Part 2 of the response will be another Command description .. on some commands like delete
      // we will get one for each delete in the compound query
      while (raw_nextMessage.Type.Equals(MessageType.CommandDescription))
      {
        string tag = ((CommandDescriptionResponseMessage)raw_nextMessage).Tag;

        metadataTags.Add(tag);

        // see if there is another tag waiting.  Should be null at the end of the tags
        raw_nextMessage = m_protocolStream.ReadMessage();
      }

      // Any final message other than an error is consumed and not examined further.
      if (raw_nextMessage.Type.Equals(MessageType.Error))
      {
        throw ((ErrorResponseMessage)raw_nextMessage).ErrorData.buildException();
      }

      return new VQueryExecutor(m_statement, sqlQuery, metadataTags, isBatch);
    }

    /// <inheritdoc />
    public override IQueryExecutor Prepare(String sql)
    {
      return PrepareImpl(sql, false);
    }

    /// <summary>
    /// Prepares a query batch
    /// </summary>
    /// <param name="sqls">Query statements</param>
    /// <returns>A query executor</returns>
    public VQueryExecutor PrepareBatch(List<String> sqls)
    {
      StringBuilder queryBuilder = new StringBuilder(2 * 1024);
      foreach (String sqlQuery in sqls)
      {
        queryBuilder.Append(sqlQuery);
        // Statements are joined with ";", so a statement that already ends in ";" gives an empty
        // statement between them.
        queryBuilder.Append(";"); // contract - user MUST trim ;s from sql strings
      }
      // The joined batch is prepared as a single compound text with isBatch set.
      return PrepareImpl(queryBuilder.ToString(), true);
    }

    /// <inheritdoc />
    public override IResultSet MakeNewMetadataResult(MetadataSourceID metadataID, IList<object> filterValues, string escapeChar, string identifierQuoteChar, bool filterAsIdentifier)
    {
      // JDBC shaver wants empty string filter equivalent to null
      if (filterValues.Count > 0 && "".Equals(filterValues[0]))
      {
        switch (metadataID)
        {
          case MetadataSourceID.Tables:
          case MetadataSourceID.Columns:
          case MetadataSourceID.PrimaryKeys:
          case MetadataSourceID.ForeignKeys:
            filterValues[0] = null;
            break;

          default:
            break;
        }
      }

      return base.MakeNewMetadataResult(metadataID, filterValues, escapeChar, identifierQuoteChar, filterAsIdentifier);
    }

    /// <inheritdoc />
    public override IMetadataSource MakeNewMetadataSource(MetadataSourceID metadataID, IDictionary<MetadataSourceColumnTag, string> restrictions, string escapeChar, string identifierQuoteChar, bool filterAsIdentifier)
    {
      LogUtilities.LogFunctionEntrance(m_log, "makeNewMetadataSource");
      IMetadataSource result;
      switch (metadataID)
      {
        case MetadataSourceID.Tables:
        case MetadataSourceID.CatalogOnly:
        case MetadataSourceID.SchemaOnly:
        case MetadataSourceID.TableTypeOnly:
        case MetadataSourceID.TablePrivileges:
        case MetadataSourceID.Columns:
        case MetadataSourceID.ColumnPrivileges:
        case MetadataSourceID.ForeignKeys:
        case MetadataSourceID.PrimaryKeys:
        case MetadataSourceID.SpecialColumns:
        case MetadataSourceID.TypeInfo:
        case MetadataSourceID.CatalogSchemaOnly:
          // The cast requires the restrictions to be a Dictionary instance; any other IDictionary
          // throws InvalidCastException.
          result = m_connection.GetMetadataSource(metadataID, (Dictionary<MetadataSourceColumnTag, string> )restrictions, escapeChar, identifierQuoteChar, filterAsIdentifier);
          break;
        case MetadataSourceID.Statistics:
        case MetadataSourceID.ProcedureColumns:
        // Statistics, procedure columns and unknown sources always return an empty result without
        // contacting the server.
        default:
          result = new DSIEmptyMetadataSource();
          break;
      }
      return result;
    }

    VStatement m_statement;

    ILogger m_log;

    ProtocolStream m_protocolStream;

    VConnection m_connection;

    bool m_shouldBePrepared;

    bool m_needsResultBeforeExecute;
  }
}
