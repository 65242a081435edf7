namespace Melnolia.Data.Internal.ADO.Net
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlTypes;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using Melnolia.Data.Internal.ADO.Net.Properties;
    using Melnolia.Data.Internal.DotNetDSI;
    using Melnolia.Data.Internal.DotNetDSI.DataEngine;
    using System.Text;
    using DataEngine = Melnolia.Data.Internal.DotNetDSI.DataEngine;
    using ParameterDirection = System.Data.ParameterDirection;

    /// <include file="ADONet.doc.xml" path='docs/class[@name="SCommand"]/overview/*'/>
    /// <include file="ADONet.doc.xml" path='docs/class[@name="SCommand"]/remarks/*'/>
    /// <include file="ADONet.doc.xml" path='docs/class[@name="SCommand"]/example/*'/>
    public abstract class SCommand : DbCommand, ICloneable
    {
        private static int s_CursorNumber;

        // Represents the connection with the Melnolia database to 
        // which this object belongs.
        private SConnection m_Connection;

        // Represents the transaction with the Melnolia database to 
        // which this object belongs.
        private STransaction m_Transaction;

        // Each execute creates a new statement instance.
        private IStatement m_CurrentStatement;

        // Keeps track of the last executed query's state.
        // Initializing to null means we didn't have a query, 
        // which also doubles as a false indicator for last executed result.
        private IQueryExecutor m_QueryExecutor;

        // Used to keep track of whether or not this object is prepared.
        private bool m_IsPrepared;

        // C# Property, which points to m_CommandText.
        private string m_CommandText;

        // C# Property, which points to m_CommandType.
        private CommandType m_CommandType;

        // C# Property, which points to m_CommandTimeout.
        private int m_CommandTimeout;

        // C# Property, which points to m_Parameters.
        private SParameterCollection m_Parameters;

        // Keeps track of mappings from query metadata to parameter collection,
        // since the collection and metadata list may not be in the correct order
        private Dictionary<int, int> m_MetadataToParam;

        private bool m_IsInUseByDataReader;

        /// <summary>
        /// Creates a copy of this command.
        /// </summary>
        /// <returns>The copied command.</returns>
        public abstract object Clone();

        private IDictionary<IStatement, IQueryExecutor> m_readerStatements = new Dictionary<IStatement, IQueryExecutor>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SCommand"/> class.
        /// Must be used by child class.
        /// </summary>
        protected SCommand() :
            base()
        {
            SLog.LogFunctionEntrance();

            // Instantiate the data members.
            m_Parameters = CreateParameterCollection();

            // Set default values for the properties.
            CommandText = "";
            CommandTimeout = 0;
            CommandType = CommandType.Text;
            DesignTimeVisible = true;


            // Setup event wiring
            m_Parameters.Changed += new ChangedEventHandler(ParameterCollectionChanged);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SCommand"/> class.
        /// Must be used by child class.
        /// </summary>
        /// <param name="commandText">The query for execution.</param>
        protected SCommand(string commandText) :
            this()
        {
            CommandText = commandText;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SCommand"/> class.
        /// Must be used by child class.
        /// </summary>
        /// <param name="commandText">The query for execution.</param>
        /// <param name="connection">The connection to associate with the command.</param>
        protected SCommand(string commandText, SConnection connection) :
            this()
        {
            CommandText = commandText;
            Connection = connection;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SCommand"/> class.
        /// Must be used by child class.
        /// </summary>
        /// <param name="commandText">The query or procedure for execution.</param>
        /// <param name="connection">The connection to associate with the command.</param>
        /// <param name="transaction">The transaction to associate with the command.</param>
        protected SCommand(string commandText, SConnection connection, STransaction transaction) :
            this()
        {
            CommandText = commandText;
            Connection = connection;
            Transaction = transaction;
        }

        /// <summary>
        /// Gets or sets the command text, which is a query 
        /// or a stored procedure name, based on the command type.
        /// </summary>
        [
        DefaultValue(""), 
        RefreshProperties(RefreshProperties.All)
        ]
        /// <include file="ADONet.doc.xml" path='docs/class[@name="SCommand"]/property[@name="CommandText"]/*'/>
        public override string CommandText
        {
            get
            {
                return m_CommandText;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0",
             Justification = "CommandText can be set to null")]
            set
            {
                //
                // If the new value is a change...
                if (m_CommandText != value)
                {
                    // The existing statement will no longer behave as expected.
                    InvalidateExecutedStatements(false);

                    // Set the new value.
                    m_CommandText = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the amount of time to wait while execute 
        /// or executing a command and generating an error.
        /// </summary>
        [
        DefaultValue(0),
        ]
        /// <include file="ADONet.doc.xml" path='docs/class[@name="SCommand"]/property[@name="CommandTimeout"]/*'/>
        public override int CommandTimeout
        {
            get { return m_CommandTimeout; }

            set
            {
                // Zero is allowed and means no timeout. Negative values are rejected.
                if (0 > value)
                {
                    SLog.LogError(Resources.INVALID_COMMAND_TIMEOUT + value);
                    throw new ArgumentException(Resources.INVALID_COMMAND_TIMEOUT + value);
                }

                m_CommandTimeout = value;

                // Only the current statement is updated. A statement lent to a reader gets the new
                // value when ReaderClosed returns it.
                if (null != m_CurrentStatement)
                {
                    m_CurrentStatement.SetProperty(StatementPropertyKey.DSI_STMT_QUERY_TIMEOUT, (ulong)value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating how the command text is to be interpreted.
        /// </summary>
        /// <include file="ADONet.doc.xml" path='docs/class[@name="SCommand"]/remarks/*'/>
        [
        DefaultValue(CommandType.Text),
        RefreshProperties(RefreshProperties.All)
        ]
        /// <include file="ADONet.doc.xml" path='docs/class[@name="SCommand"]/property[@name="CommandType"]/*'/>
        public override CommandType CommandType
        {
            get
            {
                return m_CommandType;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0", Justification = "Stored procedure support is checked here.")]
            set
            {
                //
                // If the new value is a change...
                if (m_CommandType != value)
                {
                    // The existing statement will no longer behave as expected.
                    InvalidateExecutedStatements(false);
                }

                // Stored procedure support can only be checked against an open connection.
                // Otherwise the check happens when the command text is formatted.
                if (null != m_Connection)
                {
                    if (ConnectionState.Open == m_Connection.State && CommandType.StoredProcedure == value)
                    {
                        if (!PropertyUtilities.HasStoredProcedureSupport(m_Connection.DSIConnection))
                        {
                            SLog.LogError(Resources.STORED_PROCEDURES_NOT_SUPPORTED);
                            throw new InvalidOperationException(Resources.STORED_PROCEDURES_NOT_SUPPORTED);
                        }
                    }
                }

                // Set the new value.
                m_CommandType = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="SConnection">the data source</see> which is 
        /// connection to work on for this command. 
        /// </summary>
        [
        Browsable(false),
        DefaultValue((string)null),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        ]
        /// <include file="ADONet.doc.xml" path='docs/class[@name="SCommand"]/property[@name="Connection"]/*'/>
        public SConnection Connection
        {
            get { return DbConnection as SConnection; }

            set { DbConnection = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="DbConnection"/> to use when the command 
        /// executes.
        /// </summary>
        [
        Browsable(false),
        DefaultValue((string)null),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        ]
        /// <include file="ADONet.doc.xml" path='docs/class[@name="SCommand"]/property[@name="DbConnection"]/*'/>
        protected sealed override DbConnection DbConnection
        {
            get
            {
                return m_Connection;
            }

            [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0", Justification="If value is null we'll use the connection from this.")]
            set
            {
                // Just return if we're not changing anything.
                DbConnection conn = value;
                SConnection currConn = DbConnection as SConnection;
                // Setting the same connection again returns early, so the prepared executor and
                // the statement are kept.
                if (currConn == conn)
                {
                    return;
                }

                if (null != conn)
                {
                    SConnection converted = conn as SConnection;
                    if (null == converted)
                    {
                        SLog.LogError(Resources.INVALID_CONNECTION_TYPE);
                        throw new ArgumentException(Resources.INVALID_CONNECTION_TYPE);
                    }

                    m_Connection = converted;
                }
                else
                {
                    m_Connection = null;
                }

                // Make sure we don't accidentally execute with a bad connection.
                // Only dispose the statement if we asssociate a new connection,
                // and don't want to reuse this command with the old connection
                InvalidateExecutedStatements(true);
            }
        }

        /// <summary>
        /// Gets the <see cref="DbParameterCollection"/> for queries 
        /// with positional or named parameters.
        /// </summary>
        protected sealed override DbParameterCollection DbParameterCollection
        {
            get
            {
                return Parameters;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="DbTransaction"/> within which 
        /// this <see cref="SCommand"/> will execute.
        /// </summary>
        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        /// <include file="ADONet.doc.xml" path='docs/class[@name="SCommand"]/property[@name="DbTransaction"]/*'/>
        protected override DbTransaction DbTransaction
        {
            get
            {
                return Transaction;
            }

            set
            {
                Transaction = (STransaction)value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the command object should be visible 
        /// in a Windows Form Designer control.
        /// </summary>
        [
        DefaultValue(true),
        DesignOnly(true),
        Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never)
        ]
        /// <include file="ADONet.doc.xml" path='docs/class[@name="SCommand"]/property[@name="DesignTimeVisible"]/*'/>
        public override bool DesignTimeVisible
        {
            get;
           
            set;
        }

        /// <summary>
        /// Gets the <see cref="SParameterCollection">SParameterCollection</see>.
        /// </summary>
        [
        Browsable(false), 
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        /// <include file="ADONet.doc.xml" path='docs/class[@name="SCommand"]/property[@name="Parameters"]/*'/>
        public SParameterCollection Parameters
        {
            get { return m_Parameters; }
        }

        /// <summary>
        /// Gets or sets the <see cref="SConnection">the data source</see> which is 
        /// connection to work on for this command. 
        /// </summary>
        [
        Browsable(false), 
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        ]
        /// <include file="ADONet.doc.xml" path='docs/class[@name="SCommand"]/property[@name="Transaction"]/*'/>
        public STransaction Transaction
        {
            get { return m_Transaction; }

            [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0", Justification = "null is okay")]
            set
            {
                if (value != null)
                {
                    // A transaction that has no connection is attached to this command's
                    // connection. A transaction on another connection is rejected.
                    if (value.Connection == null)
                    {
                        value.Connection = Connection;
                    }
                    else if (Connection != value.Connection)
                    {
                        SLog.LogError(Resources.INVALID_TRANS_CONN);
                        throw new InvalidOperationException(Resources.INVALID_TRANS_CONN);
                    }
                }

                m_Transaction = value;
            }
        }

        /// <summary>
        /// Gets or sets a value that specifies how query results are 
        /// applied to the row being updated. (Overrides DbCommand.UpdatedRowSource)
        /// </summary>
        /// <include file="ADONet.doc.xml" path='docs/class[@name="SCommand"]/property[@name="UpdatedRowSource"]/*'/>
        public override UpdateRowSource UpdatedRowSource
        {
            get;

            set;
        }

        /// <summary>
        /// Releases the resources used by the <see cref="DbCommand"/>.
        /// </summary>
        /// <param name="disposing">If true, disposes resources held by 
        /// references. If false, no references are modified.</param>
        protected override void Dispose(bool disposing)
        {
            InvalidateExecutedStatements(true);

            base.Dispose(disposing);
        }

        /// <summary>
        /// Attempts to cancel execution of the <see cref="SCommand"/>.
        /// </summary>
        /// <include file="ADONet.doc.xml" path='docs/class[@name="SCommand"]/remarks/*'/>
        public override void Cancel()
        {
            SLog.LogFunctionEntrance();

            // If we don't have a connection there's nothing to cancel
            if ((null == Connection) || (ConnectionState.Closed == Connection.State))
            {
                return;
            }

            try
            {
                CheckConnection();

                if (null != m_QueryExecutor)
                {
                    // Only a prepared executor can be cancelled. A direct execute or an executor
                    // owned by a reader is not reachable from here.
                    m_QueryExecutor.CancelExecute();
                }
            }
            catch (Exception ex)
            {
                SLog.LogError(ex);
            }
        }

        /// <summary>
        /// Executes the command and returns a <see cref="DbDataReader">SDataReader</see>, 
        /// using the supplied <see cref="CommandBehavior">command behavior</see>.
        /// </summary>
        /// <param name="behavior">Values of CommandBehavior enumeration indicating 
        /// desired SDataReader configuration.</param>
        /// <remarks>
        /// Requires an open connection before execution.
        /// </remarks>
        /// <returns>An <see cref="DbDataReader">SDataReader</see> instance.</returns> 
        protected sealed override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ExecuteReader(behavior);
        }

        /// <summary>
        /// Executes a transact-SQL statement against a connection 
        /// and returns the number of rows affected.
        /// </summary>
        /// <returns> The number of rows inserted, updated or deleted.  
        /// Returns -1 if the number of rows could not be obtained.</returns>
        [
        SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="Exception is rethrown")
        ]
        /// <include file="ADONet.doc.xml" path='docs/class[@name="SCommand"]/remarks/*'/>
        public override int ExecuteNonQuery()
        {
            SLog.LogFunctionEntrance();

            // Will throw an exception if connection is not valid.
            CheckConnection();

            if (m_IsInUseByDataReader)
            {
                throw new InvalidOperationException(Resources.DATAREADER_OPEN);
            }

            IQueryExecutor executor = null;
            if (m_IsPrepared)
            {
                executor = m_QueryExecutor;
                executor.ClearCancel();
            }
            else
            {
                // Use direct execute
                executor = Prepare(true);
            }

            try
            {
                // If we didn't set up this preparation manually...
                if (m_MetadataToParam == null)
                {
                    GetParameterMappings(executor.ParameterMetadata, Parameters);
                }

                IList<ParameterInputValue> inValues = GetExecutionContextInputs(executor.ParameterMetadata, Parameters, m_MetadataToParam);

                ExecutionContexts contexts = new ExecutionContexts(executor.ParameterMetadata, new List<IList<ParameterInputValue>>(1) { inValues });
                executor.Execute(contexts, m_Connection.WarningListener);
                GetExecutionContextOutputs(contexts[0], Parameters, m_MetadataToParam);
                long rowCount = 0;
                bool hasRowCountResult = false;
                // Row counts from several count results are added together. Result sets are closed
                // so their cursors do not stay open. Negative counts, meaning unknown, are left
                // out.
                foreach (IResult res in executor.Results)
                {
                    if (ResultType.RowCount == res.ResultType)
                    {
                        IRowCountResult rowCountRes = (IRowCountResult)res;
                        long addRowCount = rowCountRes.RowCount;
                        // Don't record negative row counts, just make sure we didn't get any
                        if (0 <= addRowCount)
                        {
                            hasRowCountResult = true;
                            rowCount += addRowCount;
                        }
                    }
                    else
                    {
                        // Close cursor for ResultSet
                        IResultSet resSet = (IResultSet)res;
                        resSet.CloseCursor();
                    }
                }

                // Returns -1 when no result gave a usable count, following the DbCommand
                // convention.
                if (!hasRowCountResult)
                {
                    return -1;
                }

                // The long total is narrowed to int, so a sum above int.MaxValue overflows without
                // an error.
                return (int)rowCount;
            }
            catch (DSIException dsiex)
            {
                SLog.LogError(dsiex);
                throw SExceptionFactory.Instance.CreateException(dsiex);
            }
            catch (Exception ex)
            {
                SLog.LogError(ex);
                throw;
            }
            finally
            {
                // An unprepared execute owns a one-time executor. A prepared executor is kept for
                // the next execute.
                if (!m_IsPrepared)
                {
                    executor.Dispose();
                }
            }
        }

        /// <summary>
        /// Used for executing a command with parameter batches.
        /// Needed for the data adapter, since it doesn't give back the parameters to us
        /// </summary>
        [
        SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exception is rethrown")
        ]
        /// <param name="parameterCollections">A list of parameter collections to pass in to the query.</param>
        internal IList<int> ExecuteNonQueryBatch(IList<SParameterCollection> parameterCollections)
        {
            SLog.LogFunctionEntrance();

            CheckConnection();

            IQueryExecutor executor = null;
            if (m_IsPrepared)
            {
                executor = m_QueryExecutor;
                executor.ClearCancel();
            }
            else
            {
                // Use direct execute
                executor = Prepare(true);
            }

            try
            {
                IList<int> rowCounts = new List<int>();

                // If we didn't set up this preparation manually...
                if (m_MetadataToParam == null)
                {
                    GetParameterMappings(executor.ParameterMetadata, Parameters);
                }

                // One input row is built per collection, all using the one mapping built from
                // Parameters. Each collection therefore has to match Parameters in order and size.
                IList<IList<ParameterInputValue>> inValues = new List<IList<ParameterInputValue>>(parameterCollections.Count);
                foreach (SParameterCollection paramCollection in parameterCollections)
                {
                    inValues.Add(GetExecutionContextInputs(executor.ParameterMetadata, paramCollection, m_MetadataToParam));
                }

                // Execute the query
                ExecutionContexts contexts = new ExecutionContexts(executor.ParameterMetadata, inValues);
                executor.Execute(contexts, m_Connection.WarningListener);
                // Every context writes its outputs into the same Parameters collection, so after
                // the loop only the last context's outputs are left.
                foreach (ExecutionContext context in contexts)
                {
                    GetExecutionContextOutputs(context, Parameters, m_MetadataToParam);
                }

                foreach (IResult res in executor.Results)
                {
                    rowCounts.Add((int)res.RowCount);
                }
                return rowCounts;
            }
            catch (DSIException ex)
            {
                SLog.LogError(ex);
                throw SExceptionFactory.Instance.CreateException(ex);
            }
            catch(Exception ex)
            {
                SLog.LogError(ex);
                throw;
            }
            finally
            {
                if (!m_IsPrepared)
                {
                    executor.Dispose();
                }
            }
        }

        /// <summary>
        /// Executes a query and returns a <see cref="SDataReader">SDataReader</see> object.
        /// </summary>
        /// <returns>A <see cref="SDataReader">SDataReader</see> object.</returns>
        [
        SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")
        ]
        /// <include file="ADONet.doc.xml" path='docs/class[@name="SCommand"]/remarks/*'/>
        public SDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        /// <summary>
        /// Executes a query and returns a <see cref="SDataReader">SDataReader</see> 
        /// object, using the supplied command behavior.
        /// </summary>
        /// <param name="behavior">Values of CommandBehavior enumeration indicating 
        /// desired SDataReader configuration.</param>
        /// <returns>A <see cref="SDataReader">SDataReader</see> object.</returns>
        [
        SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes"),
        SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")
        ]
        /// <include file="ADONet.doc.xml" path='docs/class[@name="SCommand"]/remarks/*'/>
        public SDataReader ExecuteReader(CommandBehavior behavior)
        {
            SLog.LogFunctionEntrance(behavior);

            CheckConnection();

            // If the schema only flag was passed, execute with SQLPrepare instead of SQLExecute.
            bool isPreparing = (CommandBehavior.SchemaOnly == (behavior & CommandBehavior.SchemaOnly));

            if(m_IsInUseByDataReader)
            {
                throw new InvalidOperationException(Resources.DATAREADER_OPEN);
            }

            IQueryExecutor executor = null;
            if (m_IsPrepared)
            {
                executor = m_QueryExecutor;
                executor.ClearCancel();
            }
            else
            {
                executor = Prepare(!isPreparing);
                
            }

            // Create the reader
            if (isPreparing)
            {
                return CreateDataReader(executor.Results, behavior, m_Connection);
            }
            // Set up & execute the query
            try
            {
                // If we didn't set up this preparation manually...
                if (m_MetadataToParam == null)
                {
                    GetParameterMappings(executor.ParameterMetadata, Parameters);
                }

                IList<ParameterInputValue> inValue = GetExecutionContextInputs(executor.ParameterMetadata, Parameters, m_MetadataToParam);

                ExecutionContexts contexts = new ExecutionContexts(executor.ParameterMetadata, new List<IList<ParameterInputValue>>(1) { inValue });
                executor.Execute(contexts, m_Connection.WarningListener);
                GetExecutionContextOutputs(contexts[0], Parameters, m_MetadataToParam);

                // Create the reader
                m_IsInUseByDataReader = true;
                // From this point the reader owns the statement and the executor. The command
                // drops both, so its next execute creates a fresh statement and does not disturb
                // the open reader. ReaderClosed may hand them back later.
                SDataReader reader = CreateDataReader(executor.Results, behavior, m_Connection);
                // Local copies are captured so the Closed handler gets this reader's own statement
                // and executor, even after the fields are cleared or reused.
                IStatement currentStatement = m_CurrentStatement;
                IQueryExecutor currentExecutor = executor;
                reader.Closed += (sender, args) => { ReaderClosed(currentStatement, currentExecutor); };
                m_readerStatements[currentStatement] = executor;
                m_CurrentStatement = null;
                m_QueryExecutor = null;
                return reader;
            }
            catch (DSIException dsiex)
            {
                SLog.LogError(dsiex);
                throw SExceptionFactory.Instance.CreateException(dsiex);
            }
            catch (Exception ex)
            {
                SLog.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Executes the query, and returns the first column of the first row in the
        /// result set returned by the query. All other columns and rows are ignored.
        /// </summary>
        /// <returns>The first column of the first row in the result set.</returns>
        [
        SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")
        ]
        /// <include file="ADONet.doc.xml" path='docs/class[@name="SCommand"]/remarks/*'/>
        public override object ExecuteScalar()
        {
            SLog.LogFunctionEntrance();

            CheckConnection();

            if (m_IsInUseByDataReader)
            {
                throw new InvalidOperationException(Resources.DATAREADER_OPEN);
            }

            IQueryExecutor executor = null;
            if (m_IsPrepared)
            {
                executor = m_QueryExecutor;
                executor.ClearCancel();
            }
            else
            {
                // Use direct execute
                executor = Prepare(true);
            }

            IResultSet resultSet = null;
            try
            {
                // If we didn't set up this preparation manually...
                if (m_MetadataToParam == null)
                {
                    GetParameterMappings(executor.ParameterMetadata, Parameters);
                }

                IList<ParameterInputValue> inValue = GetExecutionContextInputs(executor.ParameterMetadata, Parameters, m_MetadataToParam);

                // Execute the query
                ExecutionContexts contexts = new ExecutionContexts(executor.ParameterMetadata, new List<IList<ParameterInputValue>>(1) { inValue });
                executor.Execute(contexts, m_Connection.WarningListener);
                GetExecutionContextOutputs(contexts[0], Parameters, m_MetadataToParam);

                // A count result has no value to return.
                if (ResultType.RowCount == executor.Results[0].ResultType)
                {
                    return null;
                }

                resultSet = (IResultSet)executor.Results[0];

                // An empty result set gives null, while a null value in the first column gives
                // DBNull.Value, as ADO.NET callers expect.
                if (!resultSet.Move(MoveDirection.Next, 1))
                {
                    return null;
                }

                // Get the first column's data
                object val = null;
                resultSet.GetData(0, 0, -1, out val);

                // Convert it to an appropriate output type, if necessary
                if (null == val)
                {
                    return DBNull.Value;
                }

                return SDataReader.ConvertDataForOutput(
                    val, resultSet.SelectColumns[0].TypeMetadata);
            }
            catch (DSIException dsiex)
            {
                SLog.LogError(dsiex);
                throw SExceptionFactory.Instance.CreateException(dsiex);
            }
            catch (Exception ex)
            {
                SLog.LogError(ex);
                throw;
            }
            finally
            {
                // Cleanup
                if (!m_IsPrepared)
                {
                    executor.Dispose();
                }

                if (null != resultSet)
                {
                    resultSet.CloseCursor();
                    resultSet.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a prepared version of the command on the data source.
        /// </summary>
        /// <include file="ADONet.doc.xml" path='docs/class[@name="SCommand"]/remarks/*'/>
        public override void Prepare()
        {
            SLog.LogFunctionEntrance();

            // Prepare is a no-op while an executor exists. A change of text, type or connection
            // clears it and so forces a new prepare.
            if (null != m_QueryExecutor)
            {
                return;
            }

            m_QueryExecutor = Prepare(false);
            m_IsPrepared = true;
        }

        internal static string GetNewCursorName()
        {
            SLog.LogFunctionEntrance();

            // The counter is static and shared by all commands, and it is not incremented
            // atomically, e.g. "SQL_CUR0", then "SQL_CUR1".
            return "SQL_CUR" + s_CursorNumber++;
        }

        /// <summary>
        /// Takes all appropriate data from another command and assigns it to this one.
        /// </summary>
        /// <param name="source">The command to copy peroperties from.</param>
        protected void CloneFrom(SCommand source)
        {
            //
            // Shallow copy for most things...
            m_CommandText = source.m_CommandText;
            m_CommandTimeout = source.m_CommandTimeout;
            m_Connection = source.m_Connection;
            m_CurrentStatement = null;
            m_Parameters = source.m_Parameters;
            m_QueryExecutor = null;
            m_IsPrepared = false;
            // The parameters are cloned so the copy and the source can change their parameters
            // independently. The copy also starts unprepared, with no statement.
            m_Parameters = source.m_Parameters.Clone();
            m_Parameters.Changed += new ChangedEventHandler(ParameterCollectionChanged);
            m_CommandType = source.CommandType;
            DesignTimeVisible = source.DesignTimeVisible;
            m_Transaction = source.Transaction;
            UpdatedRowSource = source.UpdatedRowSource;
        }

        /// <summary>
        /// Packages up the correct information for the SDataReader implementation,
        /// as per the proper command behavior.
        /// </summary>
        /// <param name="results">Results to read from.</param>
        /// <param name="behavior">Behavior to be used for proper derivation.</param>
        /// <param name="connection">The connection the reader belongs to.</param>
        /// <returns>An instance of <see cref="SDataReader"/> as determined by command behavior.</returns>
        protected virtual SDataReader CreateDataReader(ICollection<IResult> results, CommandBehavior behavior, SConnection connection)
        {
            return new SDataReader(results, behavior, connection);
        }

        /// <summary>
        /// Override for mocking purposes of parameter collection creation.
        /// </summary>
        /// <returns>A parameter collection instance.</returns>
        protected virtual SParameterCollection CreateParameterCollection()
        {
            return new SParameterCollection();
        }

        /// <summary>
        /// Called before execution to ensure that we have a valid & open connection
        /// </summary>
        private void CheckConnection()
        {
            if ((null == Connection) || (ConnectionState.Open != Connection.State))
            {
                StackTrace stackTrace = new StackTrace();
                // Frame 1 is the public method that called this check, so the message names the
                // user's operation.
                string message = string.Format(Resources.INVALID_OPR_CLOSED_CONNECTION, stackTrace.GetFrame(1).GetMethod().Name);
                InvalidOperationException e = new InvalidOperationException(message);
                SLog.LogError(e);
                throw e;
            }

            // If the connection is different, we need to retrieve a new statement when 
            // executing, since we cannot attach one to a different connection
            if ((null != m_CurrentStatement) && 
                (m_CurrentStatement.Connection != Connection.DSIConnection))
            {
                InvalidateExecutedStatements(true);
            }

            if (null != Transaction)
            {
                // Every command has an associated connection. 
                // When you set the Transaction with the connection.
                if (null == Transaction.Connection)
                {
                    Transaction.Connection = Connection;
                }
                else if (Transaction.Connection != Connection)
                {
                    SLog.LogError(Resources.INVALID_TRANS_CONN);
                    throw new InvalidOperationException(Resources.INVALID_TRANS_CONN);
                }
            }
        }

        /// <summary>
        /// Clears out all results from the currentQr & results members.
        /// Current Qr & Results will be NULL as a result.
        /// </summary>
        /// <param name="disposeStatement"> If true, disposes of the statement in use for this command. </param>
        [
        SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="Swallowing exceptions during a cancel shouldn't take out the program.")
        ]
        private void InvalidateExecutedStatements(bool disposeStatement)
        {
            // Dispose/destroy current Qr
            if (null != m_QueryExecutor)
            {
                try
                {
                    m_QueryExecutor.CancelExecute();
                }
                catch (Exception)
                {
                    // The executor is disposed below anyway.
                }

                m_QueryExecutor.Dispose();
                m_QueryExecutor = null;
                m_IsPrepared = false;
            }
            
            // A text or type change keeps the statement, because it can prepare new text. A new
            // connection, a dispose or a connection check disposes it, since a statement is bound
            // to one connection.
            if (disposeStatement && null != m_CurrentStatement)
            {
                m_CurrentStatement.Dispose();
                m_CurrentStatement = null;
            }

            // Clear out QR->statement mappings
            m_readerStatements.Clear();
        }

        /// <summary>
        /// Performs all SQLPrepare Handling, including & depending on the 
        /// <paramref name="isExecDirect"> flag</paramref>
        /// </summary>
        /// <param name="isExecDirect">If true, uses SQLExecDirect instead of SQLPrepare.</param>
        [
        SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="Exception is rethrown to caller")
        ]
        private IQueryExecutor Prepare(bool isExecDirect)
        {
            // Ensure that the connection is open
            CheckConnection();

            // Prepare any new statements
            if (m_CurrentStatement == null)
            {
                try
                {
                    m_CurrentStatement = Connection.DSIConnection.CreateStatement();
                    m_CurrentStatement.WarningListener = Connection.DSIConnection.WarningListener;
                    m_CurrentStatement.NotifyCursorNameChange(GetNewCursorName());
                    // Zero means no timeout. In that case the property is left at the statement's
                    // own default.
                    if (0 != m_CommandTimeout)
                    {
                        m_CurrentStatement.SetProperty(StatementPropertyKey.DSI_STMT_QUERY_TIMEOUT, (ulong)m_CommandTimeout);
                    }
                }
                catch (Exception ex)
                {
                    SLog.LogError(ex);
                    throw;
                }
            }

            // Do SQLPrepare or SQLExecDirect for the statement
            try
            {
                // The data engine is disposed right after Prepare. The returned executor has to
                // remain usable without it.
                using (IDataEngine dataEngine = m_CurrentStatement.CreateDataEngine())
                {
                    dataEngine.IsDirectExecute = isExecDirect;
                    return dataEngine.Prepare(GetFormattedCommandText());
                }
            }
            catch (DSIException ex)
            {
                SLog.LogError(ex);
                throw SExceptionFactory.Instance.CreateException(ex);
            }
            catch (Exception ex)
            {
                SLog.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Builds one row of input values, in mapping order. Only Input and InputOutput parameters
        /// produce an entry, so Output and ReturnValue parameters are skipped here.
        /// </summary>
        private IList<ParameterInputValue> GetExecutionContextInputs(IList<ParameterMetadata> targetMetadataList, SParameterCollection paramCollection, IDictionary<int, int> metadataToParam)
        {
            IList<ParameterInputValue> inValues = new List<ParameterInputValue>(metadataToParam.Count);
            foreach (KeyValuePair<int, int> kvp in metadataToParam)
            {
                SParameter param = paramCollection[kvp.Value];
                ParameterMetadata metadata = targetMetadataList[kvp.Key];
                TypeMetadata paramMetadata = param.TypeMetadata;

                // Convert the C# type value -> db value
                if (ParameterDirection.Input == param.Direction ||
                    ParameterDirection.InputOutput == param.Direction)
                {
                    // Timespan conversion goes here instead of passing it along to DataConverter
                    if (param.Value is TimeSpan)
                    {
                        // This writes the converted value back into param.Value, so after an
                        // execute the caller's TimeSpan has been replaced by the converted value.
                        param.Value = TimeSpanConverter.FromTimeSpan((TimeSpan)param.Value, paramMetadata);
                    }

                    object convertedValue;
                    // Conversion has to test for specified type as well (since we could have a null value
                    // but user specified it
                    // otherwise Null should pass through
                    if (param.IsTypeSet || DBNull.Value != param.Value)
                    {
                        convertedValue = DataConverter.Convert(param.ValueAsDbType, paramMetadata, metadata.TypeMetadata, m_CurrentStatement.WarningListener);
                    }
                    else
                    {
                        convertedValue = null;
                    }
                    

                    inValues.Add(new ParameterInputValue(convertedValue, targetMetadataList[kvp.Key]));
                }
            }
            return inValues;
        }

        /// <summary>
        /// Copies values back into non-Input parameters. Metadata Number is 1-based, while the
        /// mapping keys are 0-based indexes.
        /// </summary>
        private void GetExecutionContextOutputs(ExecutionContext context, SParameterCollection paramCollection, IDictionary<int, int> metadataToParam)
        {
            // Early bail if the execution didn't succeed
            if (!context.Succeeded)
            {
                return;
            }

            foreach (ParameterOutputValue outValue in context.Outputs)
            {
                //Only bind if the type matches an existing parameter.
                if (metadataToParam.ContainsKey(outValue.Metadata.Number - 1))
                {
                    SParameter param = paramCollection[metadataToParam[outValue.Metadata.Number - 1]];
                    if (param.Direction != ParameterDirection.Input)
                    {
                        object output;
                        if (param.IsTypeSet)
                        {
                            // If the IsTypeSet flag is set, we need to get the parameter's type metadata,
                            // and attempt to convert the data with unambiguous interpretation.
                            TypeMetadata paramMetadata = param.TypeMetadata;
                            if (paramMetadata.Equals(outValue.Metadata.TypeMetadata))
                            {
                                output = outValue.Data;
                            }
                            else
                            {
                                output = DataConverter.Convert(
                                    outValue.Data,
                                    outValue.Metadata.TypeMetadata,
                                    paramMetadata,
                                    m_CurrentStatement.WarningListener);
                            }

                            // Interval results are turned back into a TimeSpan. This mirrors the
                            // TimeSpan conversion done on the input side.
                            if (paramMetadata.IsIntervalType)
                            {
                                output = TimeSpanConverter.ToTimeSpan(output, outValue.Metadata.TypeMetadata);
                            }
                        }
                        else
                        {
                            output = outValue.Data;
                        }

                        // If it's null, we need to convert to a null SqlType
                        if (null == output)
                        {
                            output = DBNull.Value;
                        }
                        
                        param.Value = output;
                    }
                }
            }
        }

        /// <summary>
        /// Runs when a reader closes. A statement that is still tracked is given back to the
        /// command if the command has no statement and the connection is open. Otherwise it is
        /// disposed together with its executor.
        /// </summary>
        private void ReaderClosed(IStatement statement, IQueryExecutor executor)
        {
            m_IsInUseByDataReader = false;

            if (m_readerStatements.ContainsKey(statement))
            {
                m_readerStatements.Remove(statement);
                // If we have no current statement and the connection has not been closed, 
                // we'll use that statement for more commands (by putting the current statment back)
                if (null == m_CurrentStatement && ConnectionState.Closed != Connection.State)
                {
                    m_CurrentStatement = statement;
                    // A prepared executor is restored only if nothing has replaced it since.
                    // m_IsPrepared may still be true from an earlier Prepare call.
                    if (m_IsPrepared && (null == m_QueryExecutor))
                    {
                        m_QueryExecutor = executor;
                    }
                    else
                    {
                        executor.Dispose();
                    }

                    // Set command & query timeout value 
                    m_CurrentStatement.SetProperty(StatementPropertyKey.DSI_STMT_QUERY_TIMEOUT, (ulong)CommandTimeout);
                }
                else
                {
                    executor.Dispose();
                    statement.Dispose();
                    if (null == m_QueryExecutor)
                    {
                        m_IsPrepared = false;
                    }
                }
            }
            else if (m_CurrentStatement == null &&
                m_QueryExecutor == null &&
                Connection != null &&
                statement.Connection == Connection.DSIConnection)
            {
                // Special case: Closing data readers doesn't invalidate a statement if ExecuteReader was 
                // called from ExecuteScalar or ExecuteNonQuery
                m_CurrentStatement = statement;
                executor.Dispose();
            }
            else
            {
                executor.Dispose();
                statement.Dispose();
            }

        }

        /// <summary>
        /// Converts command text to a format that the driver and server can understand. 
        /// For example, converts a stored procedure name "getid" to "{call getid(?)}".
        /// </summary>
        /// <returns>The command text after conversion, for example wrapping the 
        /// stored procedure name in a call escape.</returns>
        internal String GetFormattedCommandText()
        {
            string commandText = String.Empty;
            switch (CommandType)
            {
                case CommandType.Text:
                    commandText = CommandText;
                    break;

                // The table name is inserted as is, e.g. "Orders" gives "SELECT * FROM Orders",
                // with no quoting.
                case CommandType.TableDirect:
                    // Temporary work-around for UPS11 Driver. TableDirect CommandType.
                    commandText = "SELECT * FROM " + CommandText;
                    break;

                case CommandType.StoredProcedure:
                    if (!PropertyUtilities.HasStoredProcedureSupport(m_Connection.DSIConnection))
                    {
                        SLog.LogError(Resources.STORED_PROCEDURES_NOT_SUPPORTED); 
                        throw new InvalidOperationException(Resources.STORED_PROCEDURES_NOT_SUPPORTED); 
                    }

                    //If the command is a stored procedure, it's call string must follow this format:
                    // {[?=]call <procedure-name>[([parameter ][,[parameter]]...)]}

                    //Detect whether or not the sproc has a return value
                    DataTable procData = m_Connection.GetSchema("ProcedureColumns", new string[] { null, null, CommandText, null });

                    // Determine if the procedure has a return value by looking for the 
                    // 'ColumnType' of type 'RETURN_VALUE'
                    bool procHasReturn = false;

                    // Count the number of parameters by how many columns are marked as 
                    // 'IN', 'INOUT' or 'OUT'
                    int procParamCount = 0;

                    // Examine all the columns in the returned table.
                    foreach (DataRow row in procData.Rows)
                    {
                        // ProcedureColumns rows with types 5 and 3 are told apart by the inline
                        // labels. Every other type counts as a parameter placeholder.
                        switch ((Int16)row["COLUMN_TYPE"])
                        {
                            case 5:             // RETURN_VALUE
                                procHasReturn = true;
                                break;
                            case 3:             // RESULT
                                // do nothing.  Sprocs do not have results
                                break;
                            default:
                                procParamCount++;
                                break;
                        }
                    }

                    // Worked example: a procedure with a return value and two parameters gives "{?
                    // = call name(?, ?)}". A procedure with no parameters gives "{call name}".
                    StringBuilder procCall = new StringBuilder("{");
                    // The format of the call syntax is different when there is
                    // a return value, or not.
                    if (procHasReturn)
                    {
                        procCall.Append("? = ");
                    }

                    // Put in the procedure call here and the opening
                    // paren.
                    procCall.Append("call ");
                    procCall.Append(CommandText);

                    if (0 < procParamCount)
                    {
                        procCall.Append("(");
                        for (int i = 0; i < procParamCount; i++)
                        {
                            if (0 == i)
                            {
                                procCall.Append("?");
                            }
                            else
                            {
                                procCall.Append(", ?");
                            }
                        }
                        procCall.Append(")");
                    }

                    procCall.Append("}");

                    commandText = procCall.ToString();
                    break;

                // Default case.  Hopefully we wouldn't hit this.
                default:
                    commandText = CommandText;
                    break;
            }

            IDriver driver = Connection.DSIConnection.Environment.Driver;
            // A value of 1 means the text is rewritten into native SQL before it is prepared.
            int native = (int)driver.GetProperty(DriverPropertyKey.DSI_DRIVER_NATIVE_SQL_BEFORE_PREPARE);
            if (1 == native)
            {
                // Pass the SQL statement through our special recognizer first.
                commandText = m_Connection.DSIConnection.ToNativeSQL(commandText);
            }

            SLog.LogTrace(commandText);
            return commandText;
        }

        /// <summary>
        /// Utility method that inspects the schema of a parameter and returns
        /// the right nullability value.
        /// </summary>
        /// <param name="parameter">The parameter to inspect.</param>
        /// <returns>The nullability of the parameter's source column.</returns>
        internal static Nullability GetNullability(DbParameter parameter)
        {
            Nullability nullable;

            if (!string.IsNullOrEmpty(parameter.SourceColumn))
            {
                if (parameter.SourceColumnNullMapping)
                {
                    nullable = Nullability.Nullable;
                }
                else
                {
                    nullable = Nullability.NoNulls;
                }
            }
            else
            {
                nullable = Nullability.Unknown;
            }
            return nullable;
        }

        private static bool ParamDirectionsCompatible(ParameterDirection boundDirection, DataEngine.ParameterDirection metadataDirection)
        {
            switch (metadataDirection)
            {
                case Melnolia.Data.Internal.DotNetDSI.DataEngine.ParameterDirection.Input:
                    return boundDirection == System.Data.ParameterDirection.Input;
                case Melnolia.Data.Internal.DotNetDSI.DataEngine.ParameterDirection.Output:
                    return boundDirection == System.Data.ParameterDirection.Output;
                case Melnolia.Data.Internal.DotNetDSI.DataEngine.ParameterDirection.ReturnValue:
                    return boundDirection == System.Data.ParameterDirection.ReturnValue || boundDirection == System.Data.ParameterDirection.Output;
                case Melnolia.Data.Internal.DotNetDSI.DataEngine.ParameterDirection.InputOutput:
                    return boundDirection == System.Data.ParameterDirection.InputOutput || boundDirection == System.Data.ParameterDirection.Input;
                default:
                    SLog.LogError(Resources.INVALID_PARAM_DIRECTION + metadataDirection);
                    throw new ArgumentException(Resources.INVALID_PARAM_DIRECTION + metadataDirection);

            }
        }

        // Determines mappings between parameters in the query metadata list and parameters in the SParameterCollection
        // Builds a dictionary with metadataIndex->paramIndex
        private void GetParameterMappings(IList<ParameterMetadata> queryParamMetadata, SParameterCollection paramCollection)
        {
            // If we don't have a cached parameter mapping, create one.
            if (m_MetadataToParam == null)
            {
                // Mapping is keyed by metadata index (0-based) and holds the parameter collection
                // index. ParameterCollectionChanged nulls it, so any edit to the collection forces
                // a rebuild on the next execute.
                m_MetadataToParam = new Dictionary<int, int>();
            }
            else
            {
                m_MetadataToParam.Clear();
            }

            // A flag we need to generate an exception at the end of mapping (paramCollection.Count > queryMetadata.Count)
            bool error = false;

            // Get some information from the server using the driver
            int maxNameLength = (int)m_Connection.DSIConnection.GetProperty(ConnectionPropertyKey.DSI_CONN_PARAM_NAME_MAX_LENGTH);
            bool canUseNames = maxNameLength > 0;

            int returnValuesInMetadata = 0; // Keeps track of the total number of Order 0 parameters in the query
            int returnValues = 0; // Keeps track of any return-value direction parameters in the ParamCollection
            int returnValueIndex = 0;

            // Metadata indexes that could not be matched by name
            List<int> unmatchedIndexes = new List<int>();

            foreach (ParameterMetadata param in queryParamMetadata)
            {
                if (DataEngine.ParameterDirection.ReturnValue == param.Direction)
                {
                    returnValuesInMetadata++;
                }
            }

            // Fewer parameters than metadata entries is not rejected here: it only sets error,
            // which later blocks positional fallback. More parameters than metadata entries is
            // rejected outright, because some parameter could never be bound.
            if(paramCollection.Count < queryParamMetadata.Count)
            {
                error = true;
            }
            else if(paramCollection.Count > queryParamMetadata.Count)
            {
                throw new DataException(Resources.TOO_MANY_PARAMS_IN_COLLECTION);
            }

            // create collection of all parameter names, ensure they're all unique
            Dictionary<String, int> paramNames = new Dictionary<string,int>(StringComparer.OrdinalIgnoreCase);
            if (canUseNames)
            {
                for (int i = 0; i < paramCollection.Count; i++)
                {
                    if (ParameterDirection.ReturnValue == paramCollection[i].Direction)
                    {
                        returnValues++;
                        returnValueIndex = i;
                    }

                    if (!String.IsNullOrEmpty(paramCollection[i].ParameterName))
                    {
                        if (paramNames.ContainsKey(paramCollection[i].ParameterName))
                        {
                            // Name is unreliable - force param order
                            canUseNames = false;
                            break;
                        }
                        paramNames.Add(paramCollection[i].ParameterName, i);
                    }
                }
            }

            // If we have more return values in the collection than in the metadata, we don't know
            // which ones to match up
            if (returnValues > returnValuesInMetadata)
            {
                throw new DataException(Resources.AMBIGUOUS_PARAMS_IN_COLLECTION);
            }

            HashSet<int> mappingCheck = new HashSet<int>();

            // Start building mappings of metadata to parameter indexes
            for (int i = 0; i < queryParamMetadata.Count; i++)
            {
                ParameterMetadata metadataEntry = queryParamMetadata[i];

                try
                {
                    // Index i maps to metadata Number i + 1. GetExecutionContextOutputs relies on
                    // this when it looks outputs up by Number - 1, so metadata that is not
                    // numbered 1, 2, 3... cannot be mapped.
                    if (metadataEntry.Number != i + 1)
                    {
                        throw new DataException(Resources.PARAM_METADATA_NOT_SEQUENTIAL);
                    }

                    // First try to use the names
                    if (canUseNames)
                    {
                        try
                        {
                            bool nullOrEmptyName = string.IsNullOrEmpty(metadataEntry.Name);
                            bool isReturnValue = metadataEntry.Direction == DataEngine.ParameterDirection.ReturnValue;

                            // Can't use names if we don't have a first return value or a valid name
                            if (nullOrEmptyName && !isReturnValue)
                            {
                                canUseNames = false;
                            }
                            else
                            {
                                int mapIndex;
                                // Will not enter if the name is empty
                                if (!nullOrEmptyName && paramNames.TryGetValue(metadataEntry.Name, out mapIndex))
                                {
                                    // If the names match, bind the parameter to this key
                                    if (mapIndex != i)
                                    {
                                        error = true;
                                    }

                                    // Check to make sure the types are compatible
                                    if (!ParamDirectionsCompatible(paramCollection[mapIndex].Direction, metadataEntry.Direction))
                                    {
                                        string errors = string.Format(Resources.INCOMPATIBLE_PARAM_DIRECTIONS, metadataEntry.Name, paramCollection[mapIndex].Direction, metadataEntry.Direction);
                                        throw new DataException(errors);
                                    }

                                    m_MetadataToParam.Add(i, mapIndex);
                                    mappingCheck.Add(mapIndex);
                                }
                                else
                                {
                                    // If we can't resort to using ordinality because we have more than one IN/INOUT param, we have to disable
                                    // using names.
                                    if (DataEngine.ParameterDirection.Input == metadataEntry.Direction ||
                                        DataEngine.ParameterDirection.InputOutput == metadataEntry.Direction)
                                    {
                                        canUseNames = false;
                                    }
                                    // Only name is usable from a return value - use the first index
                                    else if (1 == returnValuesInMetadata && 1 == returnValues && isReturnValue)
                                    {
                                        m_MetadataToParam.Add(i, returnValueIndex);
                                        mappingCheck.Add(returnValueIndex);
                                    }
                                    else
                                    {
                                        // Try to match this one by index later
                                        unmatchedIndexes.Add(i);
                                    }
                                }
                                
                            }
                        }
                        catch (ArgumentException)
                        {
                            // Means we tried to enter the param in the map that already existed,
                            throw new DataException(Resources.AMBIGUOUS_PARAMS_IN_COLLECTION);
                        }
                    }

                    // If we can't use names, use indexes
                    if (!canUseNames)
                    {
                        // Positional binding is unsafe once names have placed a parameter out of
                        // order, or once the collection is shorter than the metadata, since
                        // position i may not exist or may mean something else.
                        if (error)
                        {
                            throw new DataException(Resources.UNABLE_TO_MATCH_ALL_PARAMS);
                        }

                        // If we can't match the direction, don't bother (this will stay the same throughout the first pass)
                        if (!ParamDirectionsCompatible(paramCollection[i].Direction, metadataEntry.Direction))
                        {
                            string errors = string.Format(Resources.INCOMPATIBLE_PARAM_DIRECTIONS, 
                                i.ToString(), paramCollection[i].Direction, metadataEntry.Direction);
                            throw new DataException(errors);
                        }

                        try
                        {
                            m_MetadataToParam.Add(i, i);
                            mappingCheck.Add(i);
                        }
                        catch (ArgumentException)
                        {
                            // Means we tried to enter the param in the map that already existed,
                            throw new DataException(Resources.AMBIGUOUS_PARAMS_IN_COLLECTION);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Find out why the parameter check failed, throw exception accordingly
                    string paramIdent;
                    
                    if (!String.IsNullOrEmpty(metadataEntry.Name))
                    {
                        paramIdent = string.Format(Resources.PARAM_NOT_FOUND_OR_INCOMPATIBLE_BY_NAME,
                            metadataEntry.Direction.ToString(), metadataEntry.Name);
                    }
                    else
                    {
                        paramIdent = string.Format(Resources.PARAM_NOT_FOUND_OR_INCOMPATIBLE_BY_INDEX,
                            metadataEntry.Direction.ToString(), i.ToString());
                    }

                    throw new DataException(paramIdent, ex);
                }
                
            }

            // If we had mismatched names in the query and paramset, let's try going in order
            if (!canUseNames && !error)
            {
                // Go back through unmatched entries & try to match indexes
                foreach (int i in unmatchedIndexes)
                {
                    SParameter param = paramCollection[i];
                    ParameterMetadata metadataEntry = queryParamMetadata[i];

                    try
                    {
                        // Can't if they don't match in params
                        if (!ParamDirectionsCompatible(param.Direction, metadataEntry.Direction))
                        {
                            string errors = string.Format(Resources.INCOMPATIBLE_PARAM_DIRECTIONS,
                                i.ToString(), param.Direction, metadataEntry.Direction);
                            throw new DataException(errors);
                        }

                        // Can't if param names in original order don't match
                        if (!String.IsNullOrEmpty(param.ParameterName) && !String.IsNullOrEmpty(metadataEntry.Name)
                            && !param.ParameterName.Equals(metadataEntry.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new DataException(Resources.UNABLE_TO_MATCH_ALL_PARAMS);
                        }

                        try
                        {
                            m_MetadataToParam.Add(i, i);
                            mappingCheck.Add(i);
                        }
                        catch (ArgumentException)
                        {
                            // Means we tried to enter the param in the map that already existed,
                            throw new DataException(Resources.AMBIGUOUS_PARAMS_IN_COLLECTION);
                        }
                    }
                    catch (Exception ex)
                    {
                        string paramIdent;
                        if (!String.IsNullOrEmpty(metadataEntry.Name))
                        {
                            paramIdent = string.Format(Resources.PARAM_NOT_FOUND_OR_INCOMPATIBLE_BY_NAME, 
                                metadataEntry.Direction.ToString(), metadataEntry.Name);
                        }
                        else
                        {
                            paramIdent = string.Format(Resources.PARAM_NOT_FOUND_OR_INCOMPATIBLE_BY_INDEX,
                                metadataEntry.Direction.ToString(), i.ToString());
                        }
                        throw new DataException(paramIdent, ex);
                    }
                }
            }

            // mappingCheck counts distinct parameter indexes that were bound. Any count other than
            // the collection size means some parameter was left unused or was bound twice.
            if (paramCollection.Count != mappingCheck.Count)
            {
                throw new DataException(Resources.UNABLE_TO_MATCH_ALL_PARAMS);
            }
        }

        /// <summary>
        /// If an event on the paramcollection fires (setting of value)
        /// we need to reset the param mappings.
        /// </summary>
        private void ParameterCollectionChanged(object sender, EventArgs e)
        {
            // For example: adding a new parameter, clearing the collection
            m_MetadataToParam = null;
        }
    }
}
