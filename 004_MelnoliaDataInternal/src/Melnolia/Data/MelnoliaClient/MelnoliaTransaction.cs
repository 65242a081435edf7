/*
 * Tracks whether a transaction was committed or rolled back. On dispose it rolls back an
 * unfinished one if the connection is still open.
 */
using System;
using System.Data;
using System.Data.Common;
using Melnolia.Data.Internal.ADO.Net;

namespace Melnolia.Data.MelnoliaClient {
public sealed class MelnoliaTransaction : STransaction {

    private bool used;

    internal MelnoliaTransaction(MelnoliaConnection connection) 
        : this(connection, IsolationLevel.ReadCommitted) { } 

    internal MelnoliaTransaction(MelnoliaConnection connection, IsolationLevel isolationLevel)
        : base(connection, isolationLevel) { }

    /// <summary>
    /// Null when the underlying connection is not a MelnoliaConnection, which also skips the
    /// rollback in Dispose.
    /// </summary>
    public MelnoliaConnection Connection {
        get { return this.DbConnection as MelnoliaConnection; }
    }

    public override void Commit() {
        try {
            base.Commit();
        } finally {
            // Set in finally so a failed commit still counts as finished, and Dispose does not
            // roll back afterward.
            this.used = true;
        }
    }

    public override void Rollback() {
        try {
            base.Rollback();
        } finally {
            this.used = true;
        }
    }

    protected override void Dispose(bool disposing) {
        try {
            // The automatic rollback happens when the transaction was never finished
            // and the connection is still open.
            if (!used && Connection != null && Connection.State == ConnectionState.Open) {
                Rollback();
            }
        } catch (Exception) {
            throw;
        } finally {
            // Runs even when the rollback throws, so base disposal always happens before the
            // exception propagates.
            base.Dispose(disposing);
        }
    }
}
}
