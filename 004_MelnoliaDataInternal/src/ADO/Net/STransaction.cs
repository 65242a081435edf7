/*
 * Wraps a DSI connection's transaction in the ADO.NET DbTransaction contract. A constructor begins
 * the transaction on the connection's DSIConnection; when given a level other than Unspecified, it
 * first checks that level against the driver's supported-options bitmask and sets it. Commit and
 * Rollback first confirm the transaction is still open, then call the DSI operation, then detach
 * through CloseTransaction. CloseTransaction clears the connection's HasTransaction flag and nulls
 * the stored reference, so any later Commit or Rollback fails. DSIException is converted by
 * SExceptionFactory; other exceptions are logged and rethrown unchanged.
 */
using System;
using System.Data;
using System.Data.Common;

using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Internal.ADO.Net.Properties;

namespace Melnolia.Data.Internal.ADO.Net
{
    public class STransaction : DbTransaction
    {
        #region Members

        /// <summary>
        /// Holds the owning connection while the transaction is open. CloseTransaction sets it to
        /// null after commit, rollback or dispose, and CheckTransaction treats null as the closed
        /// state.
        /// </summary>
        private SConnection m_Connection = null;

        #endregion Members

        #region Interface

        /// <summary>
        /// Begins the transaction without setting an isolation level, so it runs at whatever level
        /// the DSI connection currently has.
        /// </summary>
        public STransaction(SConnection connection)
        {
            SLog.LogFunctionEntrance(connection);

            if (null == connection)
            {
                throw new ArgumentNullException();
            }

            m_Connection = connection;

            try
            {
                //Begin transaction
                m_Connection.DSIConnection.BeginTransaction();
            }
            catch (DSIException ex)
            {
                SLog.LogError(ex);
                // DSI failures are turned into provider exceptions by the factory. Other
                // exceptions are rethrown with a bare throw, which keeps their original stack
                // trace.
                throw SExceptionFactory.Instance.CreateException(ex);
            }
            catch (Exception ex)
            {
                SLog.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// The level is set before BeginTransaction so that it applies to the transaction being
        /// started. Passing Unspecified skips SetIsolationLevel and keeps the connection's current
        /// level.
        /// </summary>
        public STransaction(SConnection connection, IsolationLevel isolationLevel)
        {
            SLog.LogFunctionEntrance(connection, isolationLevel);

            if (null == connection)
            {
                throw new ArgumentNullException();
            }

            m_Connection = connection;

            try
            {
                //Verify and set isolation level
                if (IsolationLevel.Unspecified != isolationLevel)
                {
                    SetIsolationLevel(isolationLevel);
                }

                //Begin transaction
                m_Connection.DSIConnection.BeginTransaction();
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

        public SConnection Connection
        {
            get { return m_Connection; }

            // The internal setter lets code in this assembly rebind or detach the transaction
            // without going through CloseTransaction, so HasTransaction is left untouched.
            internal set { m_Connection = value; }
        }

        /// <summary>
        /// DbTransaction.Connection returns the value of this override, so it also becomes null
        /// once the transaction is closed.
        /// </summary>
        protected override DbConnection DbConnection
        {
            get { return m_Connection; }
        }

        /// <summary>
        /// Reads the level from the DSI connection property on every call rather than remembering
        /// the requested level. A driver value that is not recognised is reported as Unspecified.
        /// </summary>
        public override IsolationLevel IsolationLevel
        {
            get
            {
                try
                {
                    //Get current isolation level
                    return GetIsolationLevel();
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
        }

        /// <summary>
        /// CloseTransaction is reached only if the DSI Commit returns normally; if Commit throws,
        /// the transaction stays attached and a Rollback can still be attempted.
        /// </summary>
        public override void Commit()
        {
            try
            {
                SLog.LogFunctionEntrance();

                // A second Commit, or a Commit after Rollback, stops here with
                // InvalidOperationException and never reaches the driver.
                CheckTransaction();

                //Commit the transaction
                m_Connection.DSIConnection.Commit();

                //There will be no more operation in this transaction; so dispose nows
                CloseTransaction();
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
        /// Mirrors Commit: the transaction detaches only after the DSI Rollback succeeds, and any
        /// exception leaves it attached.
        /// </summary>
        public override void Rollback()
        {
            try
            {
                SLog.LogFunctionEntrance();

                CheckTransaction();

                //Rollback the transaction
                m_Connection.DSIConnection.Rollback();

                //There will be no more operation in this transaction; so dispose now
                CloseTransaction();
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

        protected override void Dispose(bool disposing)
        {
            // Dispose only detaches the transaction; it does not call the DSI Rollback. Because
            // CloseTransaction checks for null, disposing after Commit or Rollback changes nothing
            // further.
            CloseTransaction(); 
            base.Dispose(disposing);
        }

        #endregion Interface

        #region Private methods

        private void CheckTransaction()
        {
            if (null == m_Connection)
            {
                SLog.LogError(Melnolia.Data.Internal.ADO.Net.Properties.Resources.TRANSACTION_CLOSED);
                throw new InvalidOperationException(Melnolia.Data.Internal.ADO.Net.Properties.Resources.TRANSACTION_CLOSED);
            }
        }

        /// <summary>
        /// HasTransaction is cleared before the reference is dropped, since afterwards the
        /// connection can no longer be reached. Calling this a second time finds null and does
        /// nothing.
        /// </summary>
        internal void CloseTransaction()
        {
            if (null != m_Connection)
            {
                m_Connection.HasTransaction = false;
                m_Connection = null;
            }
        }

        /// <summary>
        /// The unboxing cast requires GetProperty to return a boxed uint; any other boxed type
        /// throws InvalidCastException, which the getter logs and rethrows.
        /// </summary>
        private IsolationLevel GetIsolationLevel()
        {
            //GetProperty
            uint isolationLevel = (uint)(m_Connection.DSIConnection.GetProperty(ConnectionPropertyKey.DSI_CONN_TRANSACTION_ISOLATION));

            //Convert to IsolationLevel and return
            return ConvertToIsolationLevel(isolationLevel);
        }

        private void SetIsolationLevel(IsolationLevel isolationLevel)
        {
            if (IsolationLevel.Unspecified != isolationLevel)
            {
                //GetProperty
                uint isolationLevelOption = (uint)(m_Connection.DSIConnection.GetProperty(ConnectionPropertyKey.DSI_CONN_TXN_ISOLATION_OPTION));

                //Convert to dsiIsolationLevel
                uint dsiIsolationLevel = ConvertFromIsolationLevel(isolationLevel);

                //Verify isolation option
                if (0 == (isolationLevelOption & dsiIsolationLevel))
                {
                    // The option property is treated as a bitmask of supported levels, and the
                    // converted level is tested as a flag within it. For example, if the mask
                    // lacks Serializable's bit, the AND is 0, so this throws before
                    // TRANSACTION_ISOLATION is written.
                    SLog.LogError(Melnolia.Data.Internal.ADO.Net.Properties.Resources.INVALID_ISOLATION_LEVEL + isolationLevel);
                    throw new ArgumentOutOfRangeException(Melnolia.Data.Internal.ADO.Net.Properties.Resources.INVALID_ISOLATION_LEVEL + isolationLevel);
                }

                //SetProperty
                m_Connection.DSIConnection.SetProperty(ConnectionPropertyKey.DSI_CONN_TRANSACTION_ISOLATION, dsiIsolationLevel);
            }
            else
            {
                m_Connection.DSIConnection.SetProperty(ConnectionPropertyKey.DSI_CONN_TRANSACTION_ISOLATION, 1u);
            }
        }

        /// <summary>
        /// Only four ADO.NET levels map to DSI values. Any other IsolationLevel member falls to the
        /// default branch, which logs and throws ArgumentOutOfRangeException before the driver's
        /// options are compared.
        /// </summary>
        private static uint ConvertFromIsolationLevel(IsolationLevel isolationLevel)
        {
            switch (isolationLevel)
            {
                case IsolationLevel.ReadCommitted:
                    return (uint)ConnectionPropertyValueTransactionIsolation.DSI_TXN_READ_COMMITTED;

                case IsolationLevel.ReadUncommitted:
                    return (uint)ConnectionPropertyValueTransactionIsolation.DSI_TXN_READ_UNCOMMITTED;

                case IsolationLevel.RepeatableRead:
                    return (uint)ConnectionPropertyValueTransactionIsolation.DSI_TXN_REPEATABLE_READ;

                case IsolationLevel.Serializable:
                    return (uint)ConnectionPropertyValueTransactionIsolation.DSI_TXN_SERIALIZABLE;

                default:
                    SLog.LogError(Melnolia.Data.Internal.ADO.Net.Properties.Resources.INVALID_ISOLATION_LEVEL + isolationLevel);
                    throw new ArgumentOutOfRangeException(Melnolia.Data.Internal.ADO.Net.Properties.Resources.INVALID_ISOLATION_LEVEL + isolationLevel);
            }
        }

        /// <summary>
        /// Inverse of ConvertFromIsolationLevel. It returns Unspecified for unknown values instead
        /// of throwing, so reading IsolationLevel never fails just because the driver reports an
        /// unmapped level.
        /// </summary>
        private static IsolationLevel ConvertToIsolationLevel(uint isolationLevel)
        {
            switch (isolationLevel)
            {
                case (uint)ConnectionPropertyValueTransactionIsolation.DSI_TXN_READ_UNCOMMITTED:
                    return IsolationLevel.ReadUncommitted;

                case (uint)ConnectionPropertyValueTransactionIsolation.DSI_TXN_READ_COMMITTED:
                    return IsolationLevel.ReadCommitted;

                case (uint)ConnectionPropertyValueTransactionIsolation.DSI_TXN_REPEATABLE_READ:
                    return IsolationLevel.RepeatableRead;

                case (uint)ConnectionPropertyValueTransactionIsolation.DSI_TXN_SERIALIZABLE:
                    return IsolationLevel.Serializable;

                default:
                    return IsolationLevel.Unspecified;
            }
        }

        #endregion Private methods
    }
}
