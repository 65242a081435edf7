using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Melnolia.Data.Internal.ADO.Net;
using Melnolia.Data.Internal.Core;
using Melnolia.Data.Internal.DataEngine;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Internal.Parser;
using Melnolia.Data.Internal.Util;
using Melnolia.Data.Properties;

namespace Melnolia.Data.MelnoliaClient
{
	/// <summary>
	/// Runs one COPY ... FROM LOCAL STDIN statement over the added streams, collecting the reported
	/// rejected rows.
	/// </summary>
	public sealed class MelnoliaCopyStream
	{
		private readonly string m_copySql;
		private readonly VConnection m_conn;
		private VQueryExecutor m_executor;
	    private readonly IList<OwnedStream> m_inputs;
		private bool m_hasRejects;

		/// <summary>
		/// Initializes an instance of <see cref="MelnoliaCopyStream"/> with the
		/// specified COPY statement.  Defaults the
		/// RETURN REJECTED DATA behavior if not specified by the user.
		/// </summary>
		/// <param name="conn">The connection to execute the COPY statement on.</param>
		/// <param name="copyStatement">A COPY statement.</param>
		/// <exception cref="MelnoliaException">Thrown if <paramref name="copyStatement"/> is not a valid COPY statement.</exception>
		public MelnoliaCopyStream(MelnoliaConnection conn, string copyStatement)
		{
			Utilities.NullCheck("conn", conn);
			Utilities.NullCheck("copyStatement", copyStatement);

            m_conn = conn.GetInternalConnection();
			m_copySql = CheckAndRewriteCopy(copyStatement);

            Rejects = new List<long>();
            m_inputs = new List<OwnedStream>();

		}

		/// <summary>
		/// Adds the given <paramref name="stream"/> to the COPY.
		/// </summary>
		/// <param name="stream">A stream containing data to copy.  This stream
		/// may not be larger than 1GB.</param>
		/// <param name="own">If <c>true</c>, <c>stream</c> will be closed when the
		/// contents have been fully read, or when an error occurs and the stream has
		/// not yet been read, or when the <c>MelnoliaCopyStream</c> is
		/// disposed - whichever happens earliest.  If <c>false</c>, the
		/// caller is responsible for closing the underlying stream
		/// manually.</param>
		public void AddStream(Stream stream, bool own)
		{
			Utilities.NullCheck("stream", stream);
			this.m_inputs.Add(new OwnedStream(stream, own));
		}

		/// <summary>
		/// Rewrites the COPY text token by token. It inserts LOCAL after FROM when LOCAL is
		/// missing, and adds RETURNREJECTED when no REJECTED or EXCEPTIONS clause is given. It then
		/// checks that COPY, FROM, LOCAL and STDIN all appear.
		/// </summary>
		private string CheckAndRewriteCopy(string copyStatement)
		{
			// The extra 21 characters leave room for the LOCAL and RETURNREJECTED tokens that may
			// be inserted.
			StringBuilder result = new StringBuilder(copyStatement.Length + 21);

			Tokenizer toks = new Tokenizer(copyStatement, m_conn.UseStandardConformingStrings);

            bool hasLocal = false;
            bool hasFrom = false;
            bool copy_from_local_last = false;
            bool hasCopy = false;
            bool hasStdIn = false;
            bool hasReturnRejected = false;
            bool hasReturn = false;

			Token tok = null;
			try
			{
				while (toks.hasNext())
				{
					tok = toks.next();
					// The previous token was FROM, so LOCAL goes in before this token unless this
					// token is LOCAL itself.
					if (copy_from_local_last && tok != Token.LOCAL)
					{
						result.Append(Token.LOCAL.ToStringWithDelimiter());
						hasLocal = true;
					}

					// RETURNREJECTED is placed before NO COMMIT or COMMIT so it stays ahead of
					// those trailing clauses.
					if (!hasReturnRejected && !hasReturn && (tok == Token.NO && Token.COMMIT == toks.peek()))
					{
						result.Append(Token.RETURNREJECTED.ToStringWithDelimiter());
						hasReturnRejected = true;
					}
					if (!hasReturnRejected && !hasReturn && (tok == Token.COMMIT))
					{
						result.Append(Token.RETURNREJECTED.ToStringWithDelimiter());
						hasReturnRejected = true;
					}

					// Semicolons are dropped, so the appended RETURNREJECTED cannot end up after a
					// statement terminator.
					if (tok != Token.SEMICOLON)
					{
						result.Append(tok.ToStringWithDelimiter());
					}

					copy_from_local_last = (tok == Token.FROM);

					hasFrom |= copy_from_local_last;
					hasCopy |= (tok == Token.COPY);
					hasStdIn |= (tok == Token.STDIN);
					hasLocal |= (tok == Token.LOCAL);

					hasReturnRejected |= (tok == Token.RETURNREJECTED);
					// A REJECTED or EXCEPTIONS clause from the caller suppresses the automatic
					// RETURNREJECTED.
					hasReturn |= (tok == Token.REJECTED || tok == Token.EXCEPTIONS);

				}

				// No commit clause was seen, so RETURNREJECTED is appended at the end.
				if (!hasReturnRejected && !hasReturn)
				{
					result.Append(" ");
					result.Append(Token.RETURNREJECTED.ToStringWithDelimiter());
					hasReturnRejected = true;
				}

				// Rejects are only filled from the server when RETURNREJECTED is part of the
				// statement.
				this.m_hasRejects = hasReturnRejected;

				if (!(hasCopy && hasFrom && hasLocal && hasStdIn) || ((!hasReturnRejected || hasReturn)
																	  && !(!hasReturnRejected && hasReturn)))
				{
					throw new DSIException(ErrorCode.DIAG_SYNTAX_ERR_OR_ACCESS_VIOLATION, String.Format(Resources.ERROR_INVALID_COPY_STMT, copyStatement), 0);
				}
			}
			catch (DSIException e)
			{
				throw new MelnoliaException(e);
			}

			return result.ToString();
		}

		/// <summary>
		/// Starts executing this COPY statement.  Must not be called more than
		/// once until<see cref="Finish"/> is called.  Use Execute for subsequent
		/// execution of streams.
		/// </summary>
		public void Start()
		{
			// A second Start before Finish is refused because m_executor still holds the running
			// COPY.
			if (m_executor != null)
				throw new InvalidOperationException(Resources.ERROR_COPY_IN_PROGRESS);
			try
			{
                RowCount = 0;
                Rejects.Clear();

				// Each Start prepares the rewritten statement on a new statement and data engine.
				VDataEngine de = ((VStatement)m_conn.CreateStatement()).CreateDataEngine() as VDataEngine;
				m_executor = de.Prepare(m_copySql) as VQueryExecutor;
				Execute();
			}
			catch (DSIException e)
			{
				throw new MelnoliaException(e);
			}
		}

        /// <summary>
        /// If not yet started, this calls Start, which calls back into Execute once m_executor is
        /// set. Rejects hold only this call's results.
        /// </summary>
        public void Execute()
        {
            try
            {
                if (m_executor == null)
                {
                    Start();
                }
                else
                {
                    Rejects.Clear();

                    if (m_inputs.Count > 0)
                    {
                        // With autocommit each Execute commits on its own, so Rejects and RowCount
                        // describe only the latest batch.
                        if (m_conn.IsAutocommitEnabled)
                        {
                            LogUtilities.LogWarning(m_conn.Log, "Executing COPY operation with autocommit enabled. Any new streams added to this MelnoliaCopyStream will be copied in a separate transaction.");
                        }

                        VCopyStreamExecutionContexts vCopyStreamExecutionContexts = new VCopyStreamExecutionContexts(m_executor.ParameterMetadata);

                        foreach (OwnedStream stream in m_inputs)
                        {
                            vCopyStreamExecutionContexts.AddContext(stream);
                        }
                        m_executor.Execute(vCopyStreamExecutionContexts, m_conn.WarningListener);

                        foreach (long reject in vCopyStreamExecutionContexts.Rejects)
                        {
                            Rejects.Add(reject);
                        }
                    }
                }
            }
            catch (DSIException e)
            {
                throw new MelnoliaException(e);
            }
            finally
            {
                // The streams are dropped even on failure, so a stream that failed is never sent
                // again in a later Execute.
                m_inputs.Clear(); // clear the stream list once execute is complete.
            }
        }

		/// <summary>
		/// Finishes executing this COPY statement and returns the row count.
		/// </summary>
		/// <returns>The number of rows successfully copied from the input streams
		/// or files.</returns>
		public long Finish()
		{
			try
			{
                // Streams added since the last Execute are sent before the COPY is ended.
                if (m_inputs.Count > 0)
                {
                    Execute();
                }
                m_conn.EndCurrentCopy();
			}
			catch (DSIException e)
			{
				try
				{
					// HandleError may itself throw DSIException, which is wrapped as well.
					m_conn.HandleError(false, e);
					throw new MelnoliaException(e);
				}
				catch (DSIException ex)
				{
					throw new MelnoliaException(ex);
				}
			}
			finally
			{
				// This runs even when an error occurs, so m_executor is reset and Start can be
				// called again. It assumes Start was called, because m_executor is read here.
				RowCount = m_executor.CopyRowCount;
				m_executor = null;
			}

			return RowCount;
		}

        /// <summary>
		/// Returns the total number of rows successfully copied since this MelnoliaCopyStream was started.
		/// <para>
		/// Adding multiple streams in autocommit mode will mean each stream is treated as a separate transaction and
		/// this property will only return the <b>RowCount of the last executed stream.</b> 
        /// This would equal the total number of rows copied if autocommit is not enabled and multiple streams were added.
        /// </para>
		/// </summary>
        public long RowCount { get; private set; }

        /// <summary>
        /// Returns an IList of all the rejected rows.
        /// <para> 
        /// Adding multiple streams in autocommit mode will mean each stream is treated as a separate transaction and
        /// rejects will not be accumulated for streams executed in previous transactions.
        /// </para> 
        /// </summary>
        public IList<long> Rejects { get; private set; }
	}
}
