#region Namespaces

using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using System.Net.Sockets;
using Melnolia.Data.Internal.Util;
using Melnolia.Data.Internal.IO;
using Melnolia.Data.Internal.DotNetDSI;

#endregion

namespace Melnolia.Data.Internal.Core {

    #region VConnectionPool Class

    /// <summary>
    /// Process-wide pool of server streams, one queue per key built from server, port, user, SSL
    /// flag and password. Every method that touches the queues locks this instance, and the timer
    /// handler takes the same lock.
    /// </summary>
    internal class VConnectionPool {
        // Instance is used internally to responsibly pool connections. We may
        // ultimately want a more complex pooling strategy.
        internal static VConnectionPool ConnectionPoolMgr = new VConnectionPool();

        /// <summary>
        /// Fires every second on a thread-pool thread. Each tick counts as one unit of
        /// InactiveTime, so LoadBalanceTimeout is measured in seconds.
        /// </summary>
        private readonly System.Timers.Timer Timer;   // Started with a 1-second interval in the constructor. Used to time out connections.

        // Each instance of StreamQueue corresponds to a ConnectionString. It
        // stores available and active streams keyed by stream.
        private class StreamQueue : Queue<VStream> {
            /// <summary>
            /// Streams handed out and not yet released. Together with Count (idle streams) this is
            /// the pool's total size checked against MaxPoolSize.
            /// </summary>
            public int UseCount;
            public int LoadBalanceTimeout;
            /// <summary>
            /// Ticks the pool has spent above MinPoolSize while holding idle streams. Reset to zero
            /// when no streams are idle or the pool is at or below the minimum.
            /// </summary>
            public int InactiveTime;
            public int MinPoolSize;
            public StreamQueue() : base() { }
        }


        private readonly Dictionary<string, StreamQueue> PooledStreams;

        #region VConnectionPool Constructors

        private VConnectionPool() {
            PooledStreams = new Dictionary<string, StreamQueue>();

            Timer = new System.Timers.Timer(1000.0);
            Timer.AutoReset = true;
            Timer.Elapsed += new ElapsedEventHandler(TimerElapsedHandler);
            Timer.Start();
        }

        /// <summary>
        /// Runs only if the singleton is collected. Exceptions are swallowed because a finalizer
        /// must not throw.
        /// </summary>
        ~VConnectionPool() {
            try {
                // It is often better to release resources in Dispose, but there is no
                // dispose pattern for a static singleton connnection pool, so just do it
                // here should it be collected.
                LogUtilities.LogInfo(VDriver.Instance.Log, "Clearing all pools on shutdown");
                ClearAllPools();
            }
            catch (Exception) {}
        }
        #endregion


        /// <summary>
        /// Shrinks each pool toward MinPoolSize, closing only idle streams and never streams in
        /// use.
        /// </summary>
        private void TimerElapsedHandler(object sender, ElapsedEventArgs e) {
            lock(this) {
                foreach (StreamQueue queue in PooledStreams.Values) {
                    if (queue.Count > 0) {
                        if (queue.Count + queue.UseCount > queue.MinPoolSize)
                        {
                        // close whatever idle connections we can, so that our used connection count gets closer to the min pool size
                            if (queue.LoadBalanceTimeout > 0 && queue.InactiveTime >= queue.LoadBalanceTimeout)
                            {
                                // close some now, and adjust inactive time backwards so that we close again soon if needed
                                int connsNeedingToClose = queue.Count + queue.UseCount - queue.MinPoolSize;
                                // should do something cooler eventually rather than just dividing by at least 2
                                int connsToClose = (connsNeedingToClose + 1) / 2;

                                // but we can't close more conns than what we already have
                                connsToClose = Math.Min(connsToClose, queue.Count);

                                // Keeps the log base 2 below at 1 or more. With 1 excess stream,
                                // log2(1) is 0 and the division would throw DivideByZeroException.
                                if(connsNeedingToClose < 2)
                                {
                                    connsNeedingToClose = 2;
                                }
                                // Moves InactiveTime back by less than a full timeout so the next
                                // trim comes sooner. For example, with 5 excess streams and a
                                // timeout of 60, log2(5) truncates to 2 and 60/2=30 is subtracted,
                                // so the next close happens 30 ticks later instead of 60. A larger
                                // excess gives faster follow-ups.
                                queue.InactiveTime -= queue.LoadBalanceTimeout / ((int)(Math.Log(connsNeedingToClose)/Math.Log(2.0)));
                                
                                // Closes half the excess, rounded up and capped at the idle count.
                                // For example, an excess of 5 with 4 idle streams closes
                                // min(3,4)=3.
                                for (int i = 0; i < connsToClose; i++)
                                {
                                    VStream strm = queue.Dequeue();
                                    LogUtilities.LogInfo(VDriver.Instance.Log, "Closing pooled connection due to inactivity. Host=" + strm.parent.Server
                                        + " Port=" + strm.parent.Port + " User=" + strm.parent.User 
                                        + " SSL=" + strm.parent.UseSSL
                                        + " SessionLabel=" + strm.parent.SessionLabel
                                        + " StreamID=" + strm.StreamID);
                                    // A failure while closing one stream is logged so the
                                    // remaining streams in the loop are still closed.
                                    try
                                    {
                                        strm.ProtocolStream.TerminateConnection();
                                        strm.Close();
                                    }
                                    catch (Exception x)
                                    {
                                        LogUtilities.LogWarning(VDriver.Instance.Log, x.Message);
                                    }
                                }
                            }
                            else
                            {
                                queue.InactiveTime++;
                            }
                        }
                        else 
                        {
                            queue.InactiveTime = 0;
                        }
                    }
                    else {
                        queue.InactiveTime = 0;
                    }
                }
            }
        }
        
        #region VConnectionPool Methods

        public VStream RequestStream(VConnection conn, out bool newStream) {
            VStream stream = null;
            if (conn.Pooling) {
                stream = RequestPooledStream(conn, out newStream);
            }
            else {
                stream = new VStream(conn);
                newStream = true;
            }
            return stream;
        }

        private VStream RequestPooledStream(VConnection conn, out bool newStream) {
            VStream stream = null;
            // LoginTimeout is in seconds. The wait loop below counts in milliseconds.
            int ctimeout = conn.LoginTimeout * 1000;
            // The lock is held only for each attempt and not during Sleep, so other threads can
            // release streams while this one waits.
            lock (this) {
                stream = GetPooledStream(conn, out newStream);
            }
            // Polls about once a second until a stream is available or the login timeout is used
            // up. With a LoginTimeout of 0 there is a single attempt.
            while (null == stream && ctimeout > 0) {
                int timeout = ctimeout > 1000 ? 1000 : ctimeout;
                Thread.Sleep(timeout);
                ctimeout -= timeout;
                lock (this) {
                    stream = GetPooledStream(conn, out newStream);
                }
            }
            if (null == stream) {
                throw new ClientException(ErrorCode.DIAG_CONN_TIMEOUT_EXPIRED,
                    string.Format(Properties.Resources.ERROR_CONNECTION_TIMED_OUT, conn.LoginTimeout), 100080);
            }

            return stream;
        }

        /// <summary>
        /// Caller must hold the pool lock. Returns an idle pooled stream, a new pooled stream if
        /// under MaxPoolSize, or otherwise a non-pooled stream. It only returns null if VStream
        /// construction does.
        /// </summary>
        private VStream GetPooledStream(VConnection conn, out bool newStream) {
            VStream stream = null;
            StreamQueue queue = null;
            newStream = false;
            string key;
            MakePoolKey(conn, out key);
            if (!PooledStreams.TryGetValue(key, out queue)) {
                queue = new StreamQueue();
                PooledStreams[key] = queue;
            }

            // The latest connection's settings overwrite the pool's. Connections sharing a key but
            // with different settings change each other's trimming behaviour.
            queue.MinPoolSize = conn.MinPoolSize;
            queue.LoadBalanceTimeout = conn.LoadBalanceTimeout;

            // If this is a new queue, UseCount will be 0. If the connection is then recycled
            // and Min Pool Size is set to a non-zero amount, it is possible for the connection
            // String to add enough connections from MinPoolSize to reach the MaxPoolSize for the
            // connection string. On well connecton, the UseCount for that queue would then
            // become -1...causing an overflow issue when the connection is called upon to determine
            // if it is alive
            if (queue.UseCount < 0) queue.UseCount = 0;
            // Ensure that we do not exceed Max when MinPoolSize was set
            EnforceCurrentMax(queue, conn);
            if (queue.Count > 0) {
                stream = queue.Dequeue();

                // Make sure the connection is still alive
                if (stream.ProtocolStream.SocketIsOpen(ExceptionFlag.SuppressExceptions)) {
                    newStream = stream.NewStream;
                    conn.AreLongStringsEnabled = stream.AreLongStringsEnabled;
                    queue.UseCount++;
                    LogUtilities.LogInfo(conn.Log, string.Format("Using pooled connection (StreamID={0}); pool's UseCount is now {1}", stream.StreamID, queue.UseCount ));
                }
                else {
                    LogUtilities.LogInfo(conn.Log, string.Format("Pooled connection (StreamID={0}) is not alive; trying others", stream.StreamID ));
                    // A dead stream is dropped without a close and without changing UseCount.
                    // Recursing tries the next idle stream, or creates a new one once the queue is
                    // empty.
                    stream = GetPooledStream(conn, out newStream);
                }
            }
            else if (queue.Count + queue.UseCount < conn.MaxPoolSize) {
                // Only streams created with this flag are returned to the pool by ReleaseStream.
                // Overflow streams below are closed on release instead.
                stream = new VStream(conn, true);
                newStream = true;
                queue.UseCount++;
                LogUtilities.LogInfo(conn.Log, string.Format("New connection (StreamID={0}) added to pool; pool's UseCount is now {1}", stream.StreamID, queue.UseCount ));
            }
            else {
                String warning = "MaxPoolSize (" + conn.MaxPoolSize + ") exceeded; creating a non-pooled connection";
                LogUtilities.LogWarning(conn.Log, warning);
                // The warning is posted through the connection's work queue rather than directly.
                // Pooled streams are handed out under the pool lock.
                conn.LRSWorkQueue.Enqueue(delegate
                {
                    conn.WarningListener.PostWarning("01000", 100200, warning);
                });
                stream = new VStream(conn);
                newStream = true;
            }
            return stream;
        }

        /// <summary>
        /// Pooled streams go back to their queue. Others are closed, and the connection is marked
        /// not alive unless the stream is a cancel stream.
        /// </summary>
        public void ReleaseStream(VConnection conn, VStream vStream) {
            if (conn.Pooling && vStream.PooledStream) { 
                ReleasePooledStream(conn, vStream);
            }
            else {
                // Ensure that our state becomes not-alive. This will cause the connection to create a new stream if needed
                if (!vStream.ProtocolStream.IsCancelStream) 
                    conn.IsAlive = false;

                vStream.Close();
            }

            return;
        }

        private void ReleasePooledStream(VConnection conn, VStream vStream) {
            string key;
            MakePoolKey(conn, out key);
            lock (this) {
                StreamQueue queue = null;
                // The pool was cleared while this stream was out. The stream is torn down instead
                // of recreating the queue, and errors are ignored because the stream is being
                // discarded.
                if (!PooledStreams.TryGetValue(key, out queue)) {
                    try
                    {
                        vStream.ProtocolStream.TerminateConnection();
                        vStream.Close();
                    }
                    catch (Exception) {}
                    return;
                }

                queue.UseCount--;

                // A stream is only requeued if the pool stays within MaxPoolSize and both the
                // connection and the socket are still usable. Otherwise it is closed.
                if ((queue.Count + queue.UseCount <= conn.MaxPoolSize) && conn.IsAlive && conn.ProtocolStream.IsInitialized && vStream.ProtocolStream.SocketIsOpen(ExceptionFlag.SuppressExceptions)) {
                    queue.Enqueue(vStream);
                }
                else {
                    vStream.Close();
                }
            }
        }

        public void ClearPool(VConnection conn) {
            if (!conn.Pooling) {
                return;
            }
            String key;
            MakePoolKey(conn, out key);
            lock (this) {
                StreamQueue queue = null;
                if (!PooledStreams.TryGetValue(key, out queue)) {
                    return;
                }
                DrainAndDestroy(key, queue);
            }
        }

        internal void ClearPool(String key) {
                        lock (this) {
                StreamQueue queue = null;
                if (!PooledStreams.TryGetValue(key, out queue)) {
                    return;
                }
                DrainAndDestroy(key, queue);
            }
        }

        /// <summary>
        /// Takes no lock, and the keys are copied first because DrainAndDestroy removes entries
        /// from the dictionary while the loop runs.
        /// </summary>
        internal void ClearAllPools() {
            var keys = new String[PooledStreams.Count];
            PooledStreams.Keys.CopyTo(keys, 0);
            foreach (var key in keys) {
                StreamQueue queue;
                PooledStreams.TryGetValue(key, out queue);
                DrainAndDestroy(key, queue);
            }
        }

        private void DrainAndDestroy(String key, StreamQueue queue) {
            if (queue == null)
            {
                return;
            }
            while (queue.Count > 0) {
                VStream stream = queue.Dequeue();
                // The termination message is sent only on a live socket. Close runs in every case.
                if (stream.Connection.IsAlive && stream.ProtocolStream.SocketIsOpen(ExceptionFlag.SuppressExceptions)) {
                    stream.ProtocolStream.TerminateConnection();
                }
                stream.Close();
            }
            PooledStreams.Remove(key);
        }

        /// <summary>
        /// The fields are joined with a separator and lower-cased, so host or user names that differ
        /// only by case share a pool. The password is added as it is: a stream logged in with one
        /// password is never handed to a connection that gives another.
        /// </summary>
        internal static void MakePoolKey(VConnection conn, out String key) {
            String poolkeystring = conn.Server;
            poolkeystring += "\0" + conn.Port;
            poolkeystring += "\0" + conn.User;
            poolkeystring += "\0" + conn.UseSSL.ToString();
            key = poolkeystring.ToLower() + "\0" + conn.Password;
        }

        /// <summary>
        /// Trims idle streams until idle plus in-use fits within MaxPoolSize, which can be smaller
        /// than when the streams were pooled. A stream whose socket is already closed is dequeued
        /// without Close.
        /// </summary>
        private void EnforceCurrentMax(StreamQueue queue, VConnection conn) {
            while (queue.Count > 0 && queue.Count + queue.UseCount > conn.MaxPoolSize) {
                VStream stream = queue.Dequeue();

                try {
                    if (stream.ProtocolStream.SocketIsOpen(ExceptionFlag.SuppressExceptions)) {
                        stream.ProtocolStream.TerminateConnection();
                        stream.Close();
                    }
                }
                catch (Exception ex) {
                    throw new DSIException(ErrorCode.DIAG_COMM_LINK_FAILURE,
                        string.Format(Properties.Resources.ERROR_NETWORK_GENERAL, ex.Message), 100400);
                }

            }
            return;
        }

        #endregion
    }

    #endregion

}
