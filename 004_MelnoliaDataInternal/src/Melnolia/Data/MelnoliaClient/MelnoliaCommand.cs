/*
 * Exposes the shared SCommand logic through Melnolia-typed connection, transaction, parameter and
 * reader members, and makes every execute call prepare the statement first unless it is already
 * prepared. A private flag records a successful Prepare, and assigning CommandText clears it, so
 * the next ExecuteReader, ExecuteScalar or ExecuteNonQuery prepares again. Before preparing,
 * ExecuteReader stores the requested CommandBehavior on the internal connection, and ExecuteScalar
 * unwraps VType results into native values.
 */
using System.Collections.Generic;
using Melnolia.Data.Internal.ADO.Net;
using System.Data.Common;
using System.Data;
using Melnolia.Data.Internal.DataEngine;
using Melnolia.Data.Internal.Core;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;

namespace Melnolia.Data.MelnoliaClient
{
    public sealed class MelnoliaCommand : SCommand
    {
        /// <summary>
        /// This is true only after base.Prepare returns without throwing, and a failed Prepare
        /// resets it so the next execute retries preparation.
        /// </summary>
        private bool alreadyPrepared = false;

        public MelnoliaCommand()
            : base()
        {
        }

        public MelnoliaCommand(string command)
            : base(command)
        {
        }

        public MelnoliaCommand(string command, MelnoliaConnection connection)
            : base(command, connection)
        {
        }

        public override object Clone()
        {
            // The new instance starts with its flag false, so the clone prepares on its first
            // execute whatever the source's state.
            MelnoliaCommand clone = new MelnoliaCommand(CommandText, Connection);
            clone.CloneFrom(this);
            return clone;
        }

        new public MelnoliaConnection Connection
        {
            get
            {
                // This returns null when the base connection is not a MelnoliaConnection.
                return base.Connection as MelnoliaConnection;
            }

            set
            {
                base.Connection = value;
            }
        }

        protected override DbParameter CreateDbParameter()
        {
            return new MelnoliaParameter();
        }

        new public MelnoliaDataReader ExecuteReader()
        {
            // The parameterless overload always resets the stored behavior to Default before
            // preparing and executing.
            SetCurrentCommandBehavior(CommandBehavior.Default);
            PrepareIfNecessary();
            // A direct cast throws if the base reader is not a MelnoliaDataReader, while the
            // overload below yields null instead.
            return (MelnoliaDataReader)base.ExecuteReader();
        }

        new public MelnoliaDataReader ExecuteReader(CommandBehavior behavior)
        {
            SetCurrentCommandBehavior(behavior);
            PrepareIfNecessary();
            return base.ExecuteReader(behavior) as MelnoliaDataReader;
        }

        private void SetCurrentCommandBehavior(CommandBehavior behavior)
        {
            // This silently does nothing when there is no MelnoliaConnection or no internal
            // connection.
            MelnoliaConnection connection = DbConnection as MelnoliaConnection;
            if (connection != null)
            {
                VConnection melnoliaConnection = connection.GetInternalConnection();
                if (melnoliaConnection != null)
                {
                    melnoliaConnection.CurrentResultCommandBehavior = behavior;
                }
            }
        }

        protected override SDataReader CreateDataReader(System.Collections.Generic.ICollection<IResult> results, CommandBehavior behaviour, SConnection connection)            
        {
            // The cast throws InvalidCastException if the connection passed in is not a
            // MelnoliaConnection.
            return new MelnoliaDataReader(results, behaviour, (MelnoliaConnection)connection);            
        }

        new public MelnoliaParameterCollection Parameters
        {
            get { return base.Parameters as MelnoliaParameterCollection; }
        }

        new public MelnoliaTransaction Transaction
        {
            get
            {
                return base.Transaction as MelnoliaTransaction;
            }

            set
            {
                base.Transaction = value;
            }
        }

        protected override SParameterCollection CreateParameterCollection()
        {
            return new MelnoliaParameterCollection();
        }

        public override object ExecuteScalar()
        {
            PrepareIfNecessary();
            object val = base.ExecuteScalar();
            // For example, a VType result returns its NativeValue, while other values, including
            // null, pass through unchanged.
            if (val is VType)
            {
                return ((VType)val).NativeValue;
            }

            return val;
        }

        public override int ExecuteNonQuery()
        {
            PrepareIfNecessary();
            return base.ExecuteNonQuery();
        }

        /// <summary>
        /// Cancel goes through the internal connection's protocol stream, so it needs an open
        /// MelnoliaConnection.
        /// </summary>
        public override void Cancel()
        {
            Connection.GetInternalConnection().ProtocolStream.CancelCurrentStatement();
        }

        private void PrepareIfNecessary()
        {
            if (!alreadyPrepared)
            {
                Prepare();
            }
        }

        public override void Prepare()
        {
            try
            {
                base.Prepare();
                alreadyPrepared = true;
            }
            catch
            {
                alreadyPrepared = false;
                // A bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }

        public override string CommandText
        {
            set
            {
                base.CommandText = value;
                // The flag is cleared even when the same text is assigned again, which forces a
                // fresh Prepare on the next execute.
                alreadyPrepared = false;
            }
        }
    }
}
