using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;

using Melnolia.Data.Internal.DotNetDSI;

namespace Melnolia.Data.Internal.ADO.Net
{
    /// <summary>
    /// Provides a mechanism for filling data into <see cref="System.Data.DataTable"/> and 
    /// <see cref="System.Data.DataSet"/> objects, as well as updating the database with 
    /// modified data in those objects.
    /// </summary>
    [DefaultEvent("RowUpdated")]
    public abstract class SDataAdapter : System.Data.Common.DbDataAdapter
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        protected SDataAdapter()
        {
            SLog.LogFunctionEntrance();
            StrictBatchOrdering = false;
        }

        /// <summary>
        /// Constructor with an SCommand supplied for initialization.
        /// </summary>
        /// <param name="selectCommand">SCommand with which the SDataAdapter is initialized.</param>
        protected SDataAdapter(SCommand selectCommand)
        {
            SLog.LogFunctionEntrance(selectCommand);
            SelectCommand = selectCommand;
            StrictBatchOrdering = false;
        }

        /// <summary>
        /// Used during Update() to execute INSERT statements for new rows in the DataSet.
        /// </summary>
        /// <value>
        /// An SCommand.
        /// </value>
        [DefaultValue(null)]
        [Editor("Microsoft.VSDesigner.Data.Design.DBCommandEditor, Microsoft.VSDesigner, " +
            "Version=8.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
            "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, " +
            "PublicKeyToken=b03f5f7f11d50a3a")]
        public new SCommand InsertCommand
        {
            get
            {
                return (SCommand)base.InsertCommand;
            }
            set
            {
                base.InsertCommand = value;
            }
        }
        /// <summary>
        /// Used during Update() to execute DELETE statements for deleted rows in the DataSet.
        /// </summary>
        /// <value>
        /// An SCommand.
        /// </value>
        [DefaultValue(null)]
        [Editor("Microsoft.VSDesigner.Data.Design.DBCommandEditor, Microsoft.VSDesigner, " +
            "Version=8.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
            "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, " +
            "PublicKeyToken=b03f5f7f11d50a3a")]
        public new SCommand DeleteCommand
        {
            get
            {
                return (SCommand)base.DeleteCommand;
            }
            set
            {
                base.DeleteCommand = value;
            }
        }
        /// <summary>
        /// During Fill(), used to execute a SELECT command.  During Update(), used
        /// to execute an UPDATE command.
        /// </summary>
        /// <value>
        /// An SCommand.
        /// </value>
        [DefaultValue(null)]
        [Editor("Microsoft.VSDesigner.Data.Design.DBCommandEditor, Microsoft.VSDesigner, " +
            "Version=8.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
            "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, " +
            "PublicKeyToken=b03f5f7f11d50a3a")]
        public new SCommand SelectCommand
        {
            get
            {
                return (SCommand)base.SelectCommand;
            }
            set
            {
                base.SelectCommand = value;
            }
        }
        /// <summary>
        /// Used during Update() to execute UPDATE statements for updated rows in the DataSet.
        /// </summary>
        /// <value>
        /// An SCommand.
        /// </value>
        [DefaultValue(null)]
        [Editor("Microsoft.VSDesigner.Data.Design.DBCommandEditor, Microsoft.VSDesigner, " +
            "Version=8.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
            "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, " +
            "PublicKeyToken=b03f5f7f11d50a3a")]
        public new SCommand UpdateCommand
        {
            get
            {
                return (SCommand)base.UpdateCommand;
            }
            set
            {
                base.UpdateCommand = value;
            }
        }

        /// <summary>
        /// This property controls whether the Melnolia ADO.NET Provider performs DML
        /// batches that may be executed out of order compared with the order of operations
        /// specified in the DataTable.  Batching DML operations greatly improves
        /// efficiency when updating large DataTables.
        /// </summary>
        /// <remarks>
        /// When this property is set to true, DML operations are executed in the exact ordering
        /// suggested by the DataTable.  Because batching can still occur in this mode, the batches
        /// of inserts, updates, and deletes may execute out of order.
        /// 
        /// For example, if row A is inserted, row B deleted, then row C inserted,
        /// batching will be performed by the data adapter as follows:
        /// * Insert Batch contains rows A and C
        /// * Delete Batch contains row B
        /// Insert batch and delete batch are executed and rows A and C are still inserted last.
        /// So in this mode, the order of operation is strictly maintained, but all INSERT rows
        /// are executed in one batch, and all DELETE rows are batch-executed, and at the end
        /// of the day, the final insert and delete may appear reversed depending on which batch
        /// is executed last.
        /// </remarks>
        /// <value>
        /// Default: false.
        /// </value>
        [DefaultValue(false)]
        public bool StrictBatchOrdering { get; set; }

        /// <summary>
        /// The number of rows that are processed in a batch by the Melnolia ADO.NET Provider in a batch update.
        /// Default: 1.
        /// </summary>
        /// <remarks>
        /// A batch is defined as a set of commands which are executed simultaneously against the database.  
        /// Setting UpdateBatchSize to any value larger than 1 will cause the Melnolia ADO.NET Provider to 
        /// collect and group batch commands before executing them against the database.
        /// </remarks>
        [DefaultValue(1)]
	    public override int UpdateBatchSize 
	    { 
		    get { return m_BatchSize; }
		    set
		    {
			    // 0 is accepted, and the check runs before the new size is stored, so it tests
			    // against the previous size.
			    if (0 > value)
				    throw new ArgumentOutOfRangeException("UpdateBatchSize");

                //By checking the RowStatus properties of commands involved in the batch,
                //catch invalid usage scenarios ahead of time:
                CheckCommandRowSourceProperty();

			    m_BatchSize = value;
		    }
	    }

        /// <summary>
        /// Event raised during Update() after a result for a particular modified row has
        /// been received from the database.  A developer can use this event to retrieve
        /// the RETURNING/OUTPUT parameters after such an UPDATE/INSERT/DELETE.
        /// </summary>
        public new event RowUpdatedEventHandler RowUpdated
        {
            // Synchronized locks on the adapter instance, which serializes handler registration
            // against the removal below.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                m_RowUpdated += value;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                m_RowUpdated -= value;
            }
        }

        /// <summary>
        /// Event raised during Update() immediately before a database command is called for a particular changed RowState
        /// property for a particular row.
        /// </summary>
        public new event RowUpdatingEventHandler RowUpdating
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                m_RowUpdating += value;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                m_RowUpdating -= value;
            }
        }

        protected override int AddToBatch(System.Data.IDbCommand command)
        {
            SLog.LogFunctionEntrance(command);
            CheckIfBatchingInitialized();

            // ExecuteBatch runs every batched command on the first command's connection, so a
            // command bound to another connection cannot join the batch.
            if (0 < m_BatchedCommands.Count && m_BatchedCommands[0].Command.Connection != command.Connection)
            {
                SLog.LogError(Properties.Resources.INVALID_BATCH_CONN);
                throw new InvalidOperationException(Properties.Resources.INVALID_BATCH_CONN);
            }

            SCommand localCommand = (SCommand)command;
            // The parameters are copied because the adapter refills the same command's parameters
            // for each row. Without the copy, every queued row would see the last row's values.
            SParameterCollection parameterCollection = localCommand.Parameters.Clone();
            m_BatchedCommands.Add(new BatchedCommand(localCommand, parameterCollection));
            // The returned index identifies this row in GetBatchedParameter and
            // GetBatchedRecordsAffected, and it is the slot in m_BatchedResults.
            return m_BatchedCommands.Count - 1;
        }

        protected override void ClearBatch()
        {
            SLog.LogFunctionEntrance();
            CheckIfBatchingInitialized();
            m_BatchedCommands.Clear();
        }

        protected override System.Data.Common.RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
        {
            SLog.LogFunctionEntrance(dataRow, command, statementType, tableMapping);
            return new RowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
        }

        protected override System.Data.Common.RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
        {
            SLog.LogFunctionEntrance(dataRow, command, statementType, tableMapping);
            return new RowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
        }

        protected override int ExecuteBatch()
        {
            SLog.LogFunctionEntrance();
            CheckIfBatchingInitialized();
            CheckCommandRowSourceProperty();

            if (0 == m_BatchedCommands.Count)
            {
                throw new InvalidOperationException(Properties.Resources.NO_BATCHES_TO_EXECUTE);
            }

            IConnection connection = m_BatchedCommands[0].Command.Connection.DSIConnection;
            IStatement tmpStatement = connection.CreateStatement();
            tmpStatement.WarningListener = connection.WarningListener;
            tmpStatement.NotifyCursorNameChange(SCommand.GetNewCursorName());

            // A maximum paramset count of 0 means no limit on parameter sets per execution.
            uint maxParamsetCount = (uint)connection.GetProperty(ConnectionPropertyKey.DSI_CONN_MAX_PARAMSET_COUNT);
            // Unless the connection reports one row count per parameter set, each execution is
            // limited to a single parameter set.
            if (1 != (uint)connection.GetProperty(ConnectionPropertyKey.DSI_CONN_PARAM_ARRAY_ROW_COUNTS))
	        {
                maxParamsetCount = 1;
	        }
            try
            {
                IList<CommandBatch> commandBatches = GetGroupedCommandBatches(maxParamsetCount);

                //Allocate space for results in batch:
                m_BatchedResults = new KeyValuePair<int, Exception>[m_BatchedCommands.Count];

                // A failing batch records its exception per row in DoBatchExecute and does not
                // stop the later batches.
                foreach (CommandBatch commandBatch in commandBatches)
                {
                    DoBatchExecute(commandBatch);
                }

                // The count reported for the whole batch is the Key of the last added row's
                // result.
                return m_BatchedResults[m_BatchedResults.Length -1].Key;
            }
            finally
            {
                tmpStatement.Dispose();
            }
        }

        /// <summary>
        /// Groups the batched commands into command batches, each pairing one SCommand with a list of parameter collections.
        /// </summary>
        /// <remarks>
        /// Commands are embodied by the SCommand class and are supplied by the user.  The user supplies a
        /// command template and then parameters are supplied in the source data table to fill in the template.
        /// Parameters can be different for different execution of the same CommandText.  In this case,
        /// parameter collections for multiple executions of the same CommandText can be batched together to improve
        /// efficiency.  That is what this function does.  It takes a set of SCommand/Parameter pairs that were
        /// previously accumulated and then organizes them into groups of identical SCommands paired with a list
        /// of parameters.  This information is used to call ExecuteNonQueryBatch once for every unique Command,
        /// with all relevant parameter collections, instead of a most naive implementation which may just call
        /// ExecuteNonQuery for every execution of the CommandTemplate.  In the case of very large updates compared
        /// to batch size, this can offer significant savings in round-trips to the server and gains in performance.
        /// </remarks>
        /// <param name="maxParamsetCount"></param>
        /// <returns></returns>
        private IList<CommandBatch> GetGroupedCommandBatches(uint maxParamsetCount)
        {
            IList<CommandBatch> orderedCommandBatches = new List<CommandBatch>();

            if (StrictBatchOrdering)
            {
                uint batchOffset = 0;
                foreach (BatchedCommand batchedCommand in m_BatchedCommands)
                {
                    CommandBatch batch;

                    //if { there're no batches yet
                    //  or the current batch is of a different SQL command
                    //  or max batch size reached }
                    //then { create a new batch }
                    if (orderedCommandBatches.Count == 0 ||
                        orderedCommandBatches[orderedCommandBatches.Count - 1].Command.CommandText != batchedCommand.Command.CommandText ||
                        (0 != maxParamsetCount && 
                        orderedCommandBatches[orderedCommandBatches.Count - 1].ParameterCollections.Count >= maxParamsetCount))
                    {
                        batch = new CommandBatch(batchedCommand.Command);
                        orderedCommandBatches.Add(batch);
                    }
                    else
                    {
                        batch = orderedCommandBatches[orderedCommandBatches.Count - 1]; ;
                    }

                    batch.ParameterCollections.Add(batchedCommand.Parameters);
                    // BatchOrder records each parameter set's original AddToBatch index, which
                    // DoBatchExecute uses to place results.
                    batch.BatchOrder.Add(batchOffset);

                    batchOffset++;
                }
            }
            else
	        {
                //Rows are grouped by their operation and submitted as deletes first, followed by updates,
                //followed by inserts.

                IList<CommandBatch> queuedDeleteCommandBatches = new List<CommandBatch>();
                IList<CommandBatch> queuedUpdateCommandBatches = new List<CommandBatch>();
                IList<CommandBatch> queuedInsertCommandBatches = new List<CommandBatch>();

                uint batchOffset = 0;
                foreach (BatchedCommand batchedCommand in m_BatchedCommands)
                {
                    CommandBatch batch;
                    // Commands are classified by comparing CommandText with the adapter's own
                    // commands, checked in the order delete, update, insert. A command whose text
                    // matches none of them is rejected.
                    if (null != DeleteCommand && DeleteCommand.CommandText == batchedCommand.Command.CommandText)
                    {
                        //if { there're no batches yet
                        //  or the current batch has hit the max batch size }
                        //then { create a new batch }
                        if (0 == queuedDeleteCommandBatches.Count ||
                            (0 != maxParamsetCount &&
                            queuedDeleteCommandBatches[queuedDeleteCommandBatches.Count - 1].ParameterCollections.Count >= maxParamsetCount))
                        {
                            batch = new CommandBatch(batchedCommand.Command);
                            queuedDeleteCommandBatches.Add(batch);
                        }
                        else
                        {
                            batch = queuedDeleteCommandBatches[queuedDeleteCommandBatches.Count - 1]; ;
                        }
                    }
                    else if (null != UpdateCommand && UpdateCommand.CommandText == batchedCommand.Command.CommandText)
                    {
                        //if { there're no batches yet
                        //  or the current batch has hit the max batch size }
                        //then { create a new batch }
                        if (0 == queuedUpdateCommandBatches.Count ||
                            (0 != maxParamsetCount &&
                            queuedUpdateCommandBatches[queuedUpdateCommandBatches.Count - 1].ParameterCollections.Count >= maxParamsetCount))
                        {
                            batch = new CommandBatch(batchedCommand.Command);
                            queuedUpdateCommandBatches.Add(batch);
                        }
                        else
                        {
                            batch = queuedUpdateCommandBatches[queuedUpdateCommandBatches.Count - 1]; ;
                        }
                    }
                    else if (null != InsertCommand && InsertCommand.CommandText == batchedCommand.Command.CommandText)
                    {
                        //if { there're no batches yet
                        //  or the current batch has hit the max batch size }
                        //then { create a new batch }
                        if (0 == queuedInsertCommandBatches.Count ||
                            (0 != maxParamsetCount &&
                            queuedInsertCommandBatches[queuedInsertCommandBatches.Count - 1].ParameterCollections.Count >= maxParamsetCount))
                        {
                            batch = new CommandBatch(batchedCommand.Command);
                            queuedInsertCommandBatches.Add(batch);
                        }
                        else
                        {
                            batch = queuedInsertCommandBatches[queuedInsertCommandBatches.Count - 1]; ;
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException(Properties.Resources.INVALID_COMMAND_IN_BATCH);
                    }

                    batch.ParameterCollections.Add(batchedCommand.Parameters);
                    batch.BatchOrder.Add(batchOffset);

                    batchOffset++;
                }

                //Enqueue batches in the order that keeps deletes, updates, and inserts of SCommands together in
                //batches.
                foreach (var batch in queuedDeleteCommandBatches)
                {
                    orderedCommandBatches.Add(batch);
                }

                foreach (var batch in queuedUpdateCommandBatches)
                {
                    orderedCommandBatches.Add(batch);
                }

                foreach (var batch in queuedInsertCommandBatches)
                {
                    orderedCommandBatches.Add(batch);
                }
            }

            return orderedCommandBatches;
        }

        protected override IDataParameter GetBatchedParameter(int commandIdentifier, int parameterIndex)
        {
            SLog.LogFunctionEntrance(commandIdentifier, parameterIndex);
            CheckIfBatchingInitialized();

            // A negative identifier is not checked here and reaches the list indexer directly.
            if (commandIdentifier >= m_BatchedCommands.Count)
	        {
                throw new ArgumentException(Properties.Resources.INVALID_BATCHCOMMAND_INDEX);
	        }
            if (parameterIndex >= m_BatchedCommands[commandIdentifier].Parameters.Count)
	        {
                throw new ArgumentException(Properties.Resources.INVALID_BATCHPARAMETER_INDEX);
	        }

            return m_BatchedCommands[commandIdentifier].Parameters[parameterIndex];
        }

        protected override bool GetBatchedRecordsAffected(int commandIdentifier, out int recordsAffected, out Exception error)
        {
            SLog.LogFunctionEntrance(commandIdentifier, "out recordsAffected", "out error");
            CheckIfBatchingInitialized();

            if (commandIdentifier >= m_BatchedCommands.Count)
            {
                throw new ArgumentException(Properties.Resources.INVALID_BATCHCOMMAND_INDEX);
            }

            // Valid only after ExecuteBatch has filled m_BatchedResults for the current batch.
            recordsAffected = m_BatchedResults[commandIdentifier].Key;
            error = m_BatchedResults[commandIdentifier].Value;
            // True when this row's batch executed without an exception.
            return null == error;
        }

        protected override void InitializeBatching()
        {
            SLog.LogFunctionEntrance();
            // A non-null list means batching is already active. TerminateBatching resets it so
            // that batching can start again.
            if (null != m_BatchedCommands)
            {
                SLog.LogError(Properties.Resources.BATCHING_ALREADY_INITIALIZED);
                throw new InvalidOperationException(Properties.Resources.BATCHING_ALREADY_INITIALIZED);
            }
            m_BatchedCommands = new List<BatchedCommand>();
        }

        protected override void TerminateBatching()
        {
            SLog.LogFunctionEntrance();
            // After this, every batch operation throws until InitializeBatching runs again.
            m_BatchedCommands = null;
        }

        protected override void OnRowUpdated(System.Data.Common.RowUpdatedEventArgs args)
        {
            SLog.LogFunctionEntrance(args);
            if (null != m_RowUpdated)
            {
                // The handlers are typed for this provider's event args. The base call then raises
                // the handlers registered through the base event.
                m_RowUpdated(this,  /*sender*/ args as RowUpdatedEventArgs /*args*/ );
            }

            base.OnRowUpdated(args);
        }

        protected override void OnRowUpdating(System.Data.Common.RowUpdatingEventArgs args)
        {
            SLog.LogFunctionEntrance(args);
            if (null != m_RowUpdating)
            {
                m_RowUpdating(this, /*sender*/ args as RowUpdatingEventArgs /*args*/ );
            }

            base.OnRowUpdating(args);
        }

        private void CheckCommandRowSourceProperty()
        {
            SLog.LogFunctionEntrance();
            //if batching was initialized and an update batch size of greater than one is prepared, then,
            //iterate through all commands and make sure the UpdatedRowSource properties haven't been
            //set to either Both or FirstRowReturned:
            if (null != m_BatchedCommands && (1 < UpdateBatchSize))
            {
                foreach (var batch in m_BatchedCommands)
                {
                    // With more than one row per batch, only None and OutputParameters are
                    // accepted, because batched execution does not return per-row result records
                    // to copy back into the row.
                    if ((UpdateRowSource.None != batch.Command.UpdatedRowSource) &&
                        (UpdateRowSource.OutputParameters != batch.Command.UpdatedRowSource))
                    {
                        SLog.LogError(Properties.Resources.INVALID_BATCH_COMMANDPROPERTY);
                        throw new InvalidOperationException(Properties.Resources.INVALID_BATCH_COMMANDPROPERTY);
                    }
                }
            }
        }

        private void CheckIfBatchingInitialized()
        {
            SLog.LogFunctionEntrance();
            if (null == m_BatchedCommands)
            {
                SLog.LogError(Properties.Resources.BATCHING_NOT_INITIALIZED);
                throw new InvalidOperationException(Properties.Resources.BATCHING_NOT_INITIALIZED);
            }
        }

        private void DoBatchExecute(CommandBatch commandBatch)
        {
            SLog.LogFunctionEntrance(commandBatch);
            commandBatch.Command.Prepare();
            try
            {
                commandBatch.Command.Prepare();
                // Returns one entry per parameter set, in the same order as ParameterCollections
                // and therefore matching BatchOrder.
                IList<int> rowsAffectedList = commandBatch.Command.ExecuteNonQueryBatch(commandBatch.ParameterCollections);

                int i = 0;
                foreach (int rowsAffected in rowsAffectedList)
                {
                    // Each parameter set is recorded with the count returned for it, so a set that
                    // changed no row shows as a concurrency violation.
                    m_BatchedResults[commandBatch.BatchOrder[i]] = new KeyValuePair<int, Exception>(rowsAffected, null);
                    i++;
                }
            }
            catch (Exception e)
            {
                //The protocol does not specify what to do when a batch partially fails, so,
                //java JDBC just states that:
                //In some cases, it may be more appropriate to treat a batch update as a single command.
                //For example, 
                //If the batch contains an insert into a table with a foreign key constraint, such as an order that has multiple line items,
                //then if the insert for the order fails, the line items should not be inserted. Treating all the inserts as a single unit
                //allows the driver to perform appropriate, possibly database-specific, handling of such cases.

                //This behavior mirrors this ideal, so, additionally, there is no way to determine which execution failed in a batch:
                foreach (var commandIndex in commandBatch.BatchOrder)
                {
                    m_BatchedResults[commandIndex] = new KeyValuePair<int, Exception>(-1, e);
                }
            }
        }

        private RowUpdatedEventHandler m_RowUpdated;
        private RowUpdatingEventHandler m_RowUpdating;

        private int m_BatchSize = 1;

        private struct BatchedCommand
        {
            public BatchedCommand(SCommand command, SParameterCollection parameters)
            {
                Command = command;
                Parameters = parameters;
            }
            
            public readonly SCommand Command;
            public readonly SParameterCollection Parameters;
        }
        private IList<BatchedCommand> m_BatchedCommands;

        /// <summary>
        /// One execution unit: a single command with its parameter sets, plus the original row
        /// index of each set, kept at the same positions.
        /// </summary>
        private struct CommandBatch
        {
            public CommandBatch(SCommand command)
            {
                Command = command;
                ParameterCollections = new List<SParameterCollection>();
                BatchOrder = new List<uint>();
            }
            
            public readonly SCommand Command;
            public readonly IList<SParameterCollection> ParameterCollections;
            public readonly IList<uint> BatchOrder;
        }

        private KeyValuePair<int, Exception>[] m_BatchedResults;
    }
}
