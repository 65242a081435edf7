/*
 * Statement object for one VConnection: it copies the connection's protocol stream, log, result
 * buffer size and batch insert flag at construction. A server-side name is used only after
 * MakeStatementName sets Name. Closing a named statement sends Close and Flush messages and waits
 * for CloseComplete. Close queues that work on the connection's LRSWorkQueue, while
 * FallbackToUnnamed does it at once and clears the name. Close and the server close both lock the
 * connection object.
 */
using System;
using Melnolia.Data.Internal.IO;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.DataEngine;
using Melnolia.Data.Internal.Parser;

namespace Melnolia.Data.Internal.Core
{
    internal class VStatement : DSIStatement
    {
        private VConnection m_connection;
        private ProtocolStream ProtocolStream;
        private ILogger m_log;
        private bool m_isClosed = false;
        /// <summary>
        /// Built once as "s" plus the hash code; it stays unused until MakeStatementName copies it
        /// into Name.
        /// </summary>
        private string m_uniqname;

        #region VStatement Constructors
        public VStatement(VConnection vConnection) : base(vConnection)
        {
            m_connection = vConnection;

            m_log = m_connection.Log;
            LogUtilities.LogFunctionEntrance(m_log);

            ProtocolStream = m_connection.ProtocolStream;

            // An empty Name marks an unnamed statement, and CloseStatementOnServer sends nothing
            // for those.
            this.Name = "";
            this.ResultBufferSize = m_connection.ResultBufferSize;
            this.DirectBatchInsert = m_connection.DirectBatchInsert;
            this.MaxRows = 0;

            // Generate a unique name
            m_uniqname = "s" + GetHashCode();
        }
        #endregion

        #region Cleanup Methods

        /// <summary>
        /// The server close is only queued here. m_isClosed is set in finally even if enqueueing
        /// throws, so a second Close queues nothing.
        /// </summary>
        public void Close()
        {
            lock (m_connection)
            {
                try
                {
                    if (!m_isClosed)
                    {
                        m_connection.LRSWorkQueue.Enqueue(delegate
                        {
                            CloseStatementOnServer();
                        });
                    }
                }
                finally
                {
                    m_isClosed = true;
                }
            }
        }

        /// <summary>
        /// Errors from Close or base disposal are logged, not passed to the caller.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                Close();
                base.Dispose();
            }
            catch (Exception e)
            {
                LogUtilities.LogError(m_log, e);
            }
        }

        /// <summary>
        /// Closes the named statement on the server right away, bypassing the queue, then clears
        /// Name so later work runs unnamed.
        /// </summary>
        public void FallbackToUnnamed()
        {
            LogUtilities.LogFunctionEntrance(m_log);

            CloseStatementOnServer();

            Name = "";
        }
        #endregion

        #region Processing (Prepare/Execute) Methods

        /// <summary>
        /// Sends nothing for an unnamed statement or a dead connection. An active copy is ended
        /// first; if that throws, HandleError gets the error and the close messages are still
        /// attempted unless HandleError throws. A disposed socket is only logged; a DSIException is
        /// logged and rethrown.
        /// </summary>
        private void CloseStatementOnServer()
        {
            try
            {
                // Locks protect against when the connection might fail unexpectedly with NPE.
                lock (m_connection)
                {
                    if ("" != Name) // unnamed statements not closed explicitly
                    {
                        try
                        {
                            // Check if connection is alive
                            if (!m_connection.IsAlive)
                            {
                                return;
                            }

                            m_connection.EndCurrentCopy();
                        }
                        catch (DSIException ex)
                        {
                            // If the copy was still active because we encountered an error during the copy,
                            // the connection will be marked not alive.  We will need to indicate the checking
                            // of the copy state did not succeed because the connection was bad.
                            m_connection.HandleError(false, ex);
                        }

                        try
                        {
                            ProtocolStream.SendMessage(new CloseRequestMessage(Name, false));
                            // The flush asks the server to reply now; CloseComplete is read so the
                            // reply is not left for the next reader of the stream.
                            ProtocolStream.SendMessage(new FlushRequestMessage());
                            ProtocolStream.ReadExpectedMessage(MessageType.CloseComplete);
                        }
                        catch (ObjectDisposedException odpe)
                        {
                            LogUtilities.LogError(m_log, "Socket already closed when attempting to free statement resources.");
                            LogUtilities.LogError(m_log, odpe);
                        }
                    }
                }
            }
            catch (DSIException e)
            {
                LogUtilities.LogError(m_log, e);
                throw;
            }
        }

        public override IDataEngine CreateDataEngine()
        {
            LogUtilities.LogFunctionEntrance(m_log);
            return new VDataEngine(this, false);
        }

        #endregion

        public override void SetProperty(StatementPropertyKey paramKey, Object value)
        {
            if (paramKey == StatementPropertyKey.DSI_STMT_MAX_ROWS)
            {
                // The value arrives as ulong, so anything above long.MaxValue turns negative in
                // the cast (ulong.MaxValue gives -1) and is then stored as long.MaxValue.
                MaxRows = (long)(ulong)value;
                if (MaxRows < 0)
                {
                    MaxRows = long.MaxValue;
                }
            } else if (paramKey == StatementPropertyKey.DSI_STMT_QUERY_TIMEOUT) {
                // Seconds become milliseconds, so 30 gives 30000. A large value can wrap in the
                // int cast or the multiply; a negative result becomes 0.
                CommandTimeout = (int)(ulong)value * 1000;
                if (CommandTimeout < 0)
                {
                    CommandTimeout = 0;
                }
            }

            // The base still receives every key with the raw value, including the two handled
            // above.
            base.SetProperty(paramKey, value);
        }

        public ParsedQuery ParseInfo { get; set; }

        #region Properties
        public VConnection Connection
        {
            get
            {
                return m_connection;
            }
        }

        public long ResultBufferSize { get; set; }
        public long MaxRows { get; set; }
        public int CommandTimeout { get; private set; }

        /// <summary>
        /// From now on the statement is named, so closes reach the server. Every call returns the
        /// same name.
        /// </summary>
        public string MakeStatementName()
        {
            Name = m_uniqname;
            return m_uniqname;
        }

        public string Name { get; private set; }
        
        public bool DirectBatchInsert { get; set; }

        #endregion

    }
}
