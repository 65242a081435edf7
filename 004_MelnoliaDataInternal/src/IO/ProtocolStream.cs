/*
 * Wraps one client-to-server stream and speaks the server's message protocol over it. It gets a
 * stream from the pool or opens a new one, can follow a load-balance redirect and switch to SSL,
 * sends the startup parameters, runs the authentication exchange, and then exchanges typed request
 * and response messages. InitSession must run on a new stream before normal traffic. SendMessage
 * only buffers and marks output as pending, and ReadMessage flushes that output before it reads,
 * so several requests can go out before one read. ReadMessage first serves messages that were put
 * back, and it handles notice and parameter-status messages itself before returning the next
 * message. Close, CleanUp and CleanUpFailedConnection release the stream to the pool or send a
 * terminate message, depending on whether pooling is on.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Linq;
using Melnolia.Data.Internal.Util;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Internal.Core;
using Melnolia.Data.MelnoliaClient;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.IO;
using System.Collections.Generic;
using System.Security.Principal;
using System.Security;
using System.Net.Sockets;
using Melnolia.Data.Properties;

namespace Melnolia.Data.Internal.IO
{
    /// <summary>
    /// Holds a single VStream together with the per-stream protocol state: a flag for pending
    /// output, a queue of put-back responses, and the last response read. The stream field is null
    /// until GetVStream has run.
    /// </summary>
    internal class ProtocolStream
    {
        #region Constants
        //SYSTEM_INFO native OS wProcessorArchitecture 
        private const int PROCESSOR_ARCHITECTURE_AMD64 = 9;
        /// <summary>
        /// GetOSVersion maps these three wProcessorArchitecture values to "IA64", "x64" and "x86".
        /// Any other value leaves the architecture as "unknown".
        /// </summary>
        private const int PROCESSOR_ARCHITECTURE_IA64 = 6;
        private const int PROCESSOR_ARCHITECTURE_INTEL = 0;
        //Auth Request
        private const int AUTH_REQ_OK = 0;
        /// <summary>
        /// Subtype codes come from the integer that follows the length in an 'R' message.
        /// ReadMessage switches on them to choose the authentication message class.
        /// </summary>
        private const int AUTH_REQ_KRB4 = 1;
        private const int AUTH_REQ_KRB5 = 2;
        private const int AUTH_REQ_PASSWORD = 3;
        private const int AUTH_REQ_MD5 = 5;
        private const int AUTH_REQ_SCM = 6;
        private const int AUTH_REQ_GSS = 7;
        private const int AUTH_REQ_GSS_CONTINUE = 8;
        private const int AUTH_REQ_CHANGE_PASSWORD = 9;
        private const int AUTH_REQ_PASSWORD_CHANGED = 10;
        private const int AUTH_REQ_PASSWORD_GRACE = 11;
        /// <summary>
        /// AUTH_REQ_HASH is a flag bit that is OR-ed with a method code. For example, HASH_MD5 is
        /// 0x00010000 | 5 = 0x00010005, and ReadMessage handles it the same way as plain MD5.
        /// </summary>
        private const int AUTH_REQ_HASH = 0x00010000;
        private const int AUTH_REQ_HASH_MD5 = AUTH_REQ_HASH | AUTH_REQ_MD5;
        /// <summary>
        /// HASH_SHA512 evaluates to 0x00010200. ReadMessage handles it and bare AUTH_REQ_HASH in
        /// one case, creating a hash message with the flag false.
        /// </summary>
        private const int AUTH_REQ_HASH_SHA512 = AUTH_REQ_HASH | 0x200;
        #endregion

        /// <summary>
        /// The Windows native calls below are made only from GetOSVersion and GetOSProductType, and
        /// only after GetOSVersion has checked that the platform is a Windows family. On success
        /// NetWkstaGetInfo allocates the out buffer, and the caller must release it with
        /// NetApiBufferFree.
        /// </summary>
        [DllImport("Netapi32.dll")]
        private static extern int NetWkstaGetInfo(string servername, int level, out IntPtr bugptr);

        /// <summary>
        /// Releases the buffer from NetWkstaGetInfo. GetOSVersion calls it after copying the
        /// structure out, and only when the call returned 0.
        /// </summary>
        [DllImport("Netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr bugptr);

        /// <summary>
        /// Fills SYSTEM_INFO with the machine's native processor architecture. Only
        /// wProcessorArchitecture is read.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);

        /// <summary>
        /// The native call needs dwOSVersionInfoSize set to the structure size before the call,
        /// which GetOSProductType does.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

        /// <summary>
        /// Managed mirror of the native version structure, passed by reference. Field order and
        /// field sizes must match the native layout, or wProductType is read from the wrong offset.
        /// </summary>
        private struct OSVERSIONINFOEX
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            /// <summary>
            /// Fixed inline buffer of 128 characters. The size constant keeps the offsets of the
            /// fields after it correct.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)]
            public string szCSDVersion;
            public short wServicePackMajor;
            public short wServicePackMinor;
            public short wSuiteMask;
            /// <summary>
            /// GetOSVersion compares this value with 1 and 3 to tell the two names that share
            /// version 6.1 apart.
            /// </summary>
            public byte wProductType;
            public byte wReserved;
        }

        /// <summary>
        /// Managed mirror of the native system-info structure, filled by GetNativeSystemInfo. The
        /// IntPtr fields follow the process pointer width, which keeps the layout in step with the
        /// native one in both 32-bit and 64-bit processes.
        /// </summary>
        private struct SYSTEM_INFO
        {
            public short wProcessorArchitecture;
            public short wReserved;
            public int dwPageSize;
            public IntPtr lpMinimumApplicationAddress;
            public IntPtr lpMaximumApplicationAddress;
            public IntPtr dwActiveProcessorMask;
            public int dwNumberOfProcessors;
            public int dwProcessorType;
            public int dwAllocationGranularity;
            public short wProcessorLevel;
            public short wProcessorRevision;
        }

        /// <summary>
        /// The Unicode charset makes the two string fields marshal from wide-character pointers
        /// when Marshal.PtrToStructure copies the native buffer. GetOSVersion uses only ver_major
        /// and ver_minor.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WkstaInfo100
        {
            public int platform_id;
            public string computer_name;
            public string lan_group;
            public int ver_major;
            public int ver_minor;
        }

        #region Fields

        /// <summary>
        /// Log object used for handling logs with different verbosity levels.
        /// </summary>
        private ILogger m_log;

        /// <summary>
        /// Stores all the messages from the server to the client.
        /// </summary>
        private Queue<ResponseMessage> m_incomingQueue;

        /// <summary>
        /// Connection object connecting client and server.
        /// </summary>
        internal VConnection Connection { get; private set; }

        /// <summary>
        /// Stored VStream, a low level protocol abstraction used to make network code platform
        /// independent
        /// </summary>
        private VStream m_vStream;

        /// <summary>
        /// Set if stream is closed else false
        /// </summary>
        private bool m_isClosed;

        /// <summary>
        /// Set if a message was sent but not yet flushed
        /// </summary>
        private bool m_hasOutgoingMessage;

        /// <summary>
        /// Set to mark initialization complete
        /// </summary>
        private bool m_initComplete;

        /// <summary>
        /// Set if new VStream was opened and thus new Melnolia connection is required
        /// Or if existing connection was cached, but connection was newly opened
        /// </summary>
        private bool m_newStream;

        /// <summary>
        /// The setter writes both the local flag and the VStream's copy so they stay in step. The
        /// getter reads only the local field. GetVStream sets the backing field directly through
        /// the pool's out parameter, which bypasses this setter.
        /// </summary>
        internal bool NewStream
        {
            set
            {
                m_vStream.NewStream = m_newStream = value;
            }
            get
            {
                return m_newStream;
            }
        }

        /// <summary>
        /// Determines if the stream is only for cancel action.
        /// </summary>
        internal bool IsCancelStream { get; set; }

        /// <summary>
        /// Makes GetVStream choose between asking the pool and building a fresh VStream.
        /// CancelCurrentStatement passes false, so its helper stream is always a separate new
        /// connection.
        /// </summary>
        private bool m_usePool;

        /// <summary>
        /// The last response message read
        /// </summary>
        private ResponseMessage curResponse = null;

        /// <summary>
        /// Unique identifier used to cancel running statement
        /// </summary>
        internal int CancelKey
        {
            // Forwards to the VStream, so it needs a stream to exist. ReadStartupMessages sets it
            // from the KeyData message, and CancelCurrentStatement sends it.
            get
            {
                return m_vStream.CancelKey;
            }
            set
            {
                m_vStream.CancelKey = value;
            }
        }


        /// <summary>
        /// Identifier of this connection
        /// </summary>
        internal int ServerProcId
        {
            // Forwards to the VStream. ReadStartupMessages fills it from KeyData, and
            // CancelCurrentStatement sends it together with CancelKey.
            get
            {
                return m_vStream.ServerProcId;
            }
            set
            {
                m_vStream.ServerProcId = value;
            }
        }

        /// <summary>
        /// True once open checking has been enabled
        /// </summary>
        public bool IsInitialized
        {
            // Becomes true only through EnableOpenChecking. EnsureOpen checks liveness only from
            // then on.
            get
            {
                return m_initComplete;
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor for ProtocolStream
        /// </summary>
        /// <param name="connection">
        /// Connection of the caller
        /// </param>
        /// <param name="usePool">
        /// Whether to request the stream from the connection pool
        /// </param>
        public ProtocolStream(VConnection connection, Boolean usePool)
        {
            // The connection supplies the logger, the settings and the pool key, and many later
            // calls read it back.
            Connection = connection;
            m_log = connection.Log;
            // Queue of responses put back through PutBack. It starts empty.
            m_incomingQueue = new Queue<ResponseMessage>();
            IsCancelStream = false;
            m_usePool = usePool;

            // With load balancing on, the stream is not opened here, because it would go to the
            // original host. LoadBalance opens it inside InitSession after the redirect. Until
            // then m_vStream is null, and members that forward to it (NewStream, CancelKey,
            // ServerProcId, SendMessage) must not be used.
            if (!Connection.ConnectionLoadBalance)
            {
                GetVStream();
            }
        }
        #endregion

        #region Initialization

        /// <summary>
        /// Runs the handshake only when needed. The block is entered when pooling is off, when
        /// NewStream is set, or when load balancing is on. Startup, authentication and the startup
        /// messages run only if NewStream is true. A reused pooled stream with NewStream false and
        /// no load balancing skips the whole block, because its session already exists.
        /// </summary>
        public void InitSession(Dictionary<string,object> settings)
        {
            if (!Connection.Pooling || NewStream || Connection.ConnectionLoadBalance)
            {
                // LoadBalance replaces m_vStream and, on the pooled path, m_newStream. This
                // happens before the NewStream check below, so the handshake runs on the
                // redirected stream.
                if (Connection.ConnectionLoadBalance)
                {
                    // Open a simple stream for load balance request
                    LoadBalance();
                }
                if (NewStream)
                {
                    // SSL is negotiated before Startup, so the startup parameters, including the
                    // user name, already travel over the encrypted stream.
                    if(Connection.UseSSL)
                    {
                        EnableSSL();
                        LogUtilities.LogInfo(m_log, "SSL connection established");
                    }
                    // The order matters because each step reads what the previous one provoked.
                    // Startup sends the parameters. Authenticate loops until AuthOk.
                    // ReadStartupMessages collects the cancel data until ReadyForQuery.
                    Startup(settings);
                    Authenticate();
                    ReadStartupMessages();
                }

                // Clearing the flag also clears the VStream's copy through the setter, so a later
                // InitSession on this stream does not repeat the handshake.
                NewStream = false;
            }
        }
        #endregion

        #region LoadBalance
        /// <summary>
        /// Send LoadBalanceRequest to server and switch to target host if LoadBalanceResponse is returned.
        /// </summary>
        private void LoadBalance()
        {
            // A temporary non-pooled stream to the currently configured host, used only for the
            // redirect request. It is closed after the real stream is obtained, and also before
            // the failures handled below are thrown.
            var clientToServerStream = new VStream(Connection, false);
            var loadBalanceRequest = new LoadBalanceRequestMessage();
            loadBalanceRequest.send(clientToServerStream);
            clientToServerStream.flush();

            // The server answers with one byte. 'Y' means a redirect message follows. Any other
            // byte means staying on the current host, and only that byte is consumed.
            var loadBalanceResponseType = clientToServerStream.ReceiveChar();

            if (loadBalanceResponseType == 'Y')
            {
                // Read message length
                var messageLength = clientToServerStream.ReceiveIntegerR(4);
                // Read message body
                var loadBalanceResponse = new LoadBalanceResponseMessage(clientToServerStream);
                loadBalanceResponse.buildMessage(messageLength - 4);

                // Update connection info to the load balance target
                Connection.Server = loadBalanceResponse.Host;
                Connection.Port = loadBalanceResponse.Port;

                // Reopen Melnolia stream
                GetVStream();

                // If GetVStream left no stream, the probe stream is closed and the error names the
                // redirect target.
                if (m_vStream != null)
                {
                    LogUtilities.LogInfo(m_log, "Load balance connection to " + Connection.Server + ":" + Connection.Port + " established");
                }
                else
                {
                    clientToServerStream.Close();
                    throw ExceptionBuilder.CreateException(string.Format(Resources.ERROR_LOAD_BALANCE_CONNECTION_FAILED, loadBalanceResponse.Host, loadBalanceResponse.Port));
                }
            }
            else
            {
                // Reopen Melnolia stream
                try
                {
                    // With no redirect the main stream opens to the original host. The probe
                    // stream is closed before the error is rethrown, so its socket is not left
                    // open.
                    GetVStream();
                }
                catch (Exception)
                {
                    clientToServerStream.Close();
                    throw;
                }
            }
            clientToServerStream.Close();
        }

        /// <summary>
        /// Get or create a Melnolia connection and store it to m_vStream.
        /// </summary>
        private void GetVStream()
        {
            // The pooled path may hand back an existing stream and reports through m_newStream
            // whether it was freshly opened. The other path always builds a new VStream, because
            // m_usePool is false there.
            try
            {
                if (m_usePool)
                {
                    m_vStream = VConnectionPool.ConnectionPoolMgr.RequestStream(Connection, out m_newStream);
                }
                else
                    m_vStream = new VStream(Connection, m_usePool);
                
                if (m_vStream != null)
                {
                    // Back-reference so the VStream can reach this protocol layer.
                    m_vStream.ProtocolStream = this;
                }
            }
            catch (Exception ex)
            {
                // Any failure marks the stream closed, which makes Close and TerminateConnection
                // return early. It is rethrown as a communication-link DSIException that carries
                // the original message.
                m_isClosed = true;
                throw new DSIException(ErrorCode.DIAG_COMM_LINK_FAILURE, string.Format(Resources.ERROR_NETWORK_GENERAL, ex.Message), 100400);
            }
        }

        #endregion

        /// <summary>
        /// Send an SSLRequest message to server to determine whether to go through an encrypted connection.
        /// </summary>
        public void EnableSSL()
        {
            // The request is flushed at once, because the reply byte must be read before anything
            // else is sent.
            try
            {
                SendMessage(new SSLRequestMessage());
                m_vStream.flush();

                // The server answers with one byte. Only 'S' wraps the stream in SSL. 'E', 'N' or
                // any other byte throws, so a connection that asked for SSL does not go on
                // unencrypted.
                switch (m_vStream.ReceiveChar())
                {
                    case 'E':
                        /* Server failure begin SSL */
                    case 'N':
                        /* Server is not supporting SSL */
                        throw ExceptionBuilder.CreateException(Resources.ERROR_SSL_STARTUP_FAILED);
                    case 'S':
                        /* Establish SSL connection */
                        this.m_vStream.SetSSLStream(Connection);
                        break;
                    default:
                        /* Failure to get response of SSL */
                        throw ExceptionBuilder.CreateException(Resources.ERROR_SSL_STARTUP_FAILED);
                }
            }
            catch (System.IO.IOException ex)
            {
                // A network error during the exchange becomes the general network exception, with
                // the IOException kept as inner exception.
                throw ExceptionBuilder.CreateException(string.Format(Resources.ERROR_NETWORK_GENERAL, ex.ToString()), ex);
            }
        }

        #region Receive/Send Messages

        /// <summary>
        /// Send a frontend message to into the melnolia server pipe.
        /// </summary>
        public void SendMessage(RequestMessage m)
        {
            // EnsureOpen rejects only after EnableOpenChecking and only if the connection is no
            // longer alive. Handshake messages sent before that are not checked.
            EnsureOpen();
            try
            {
                m.send(m_vStream);
                // The message may still sit in the buffer when this returns. The flag makes the
                // next ReadMessage or Flush push it to the server.
                m_hasOutgoingMessage = true;
                // Copy-data messages are left out of the debug log. Every other request is logged
                // with its DebugInfo fields joined by commas.
                if (m_log.IsEnabled && m.Type != MessageType.ClientCopyData)
                {
                    string[] dbginfo = (from obj in m.DebugInfo select obj.ToString()).ToArray();
                    LogUtilities.LogDebug(m_log, "FE => " + string.Join(", ", dbginfo));
                }
            }
            catch (IOException e)
            {
                // Connection issue, not possible to recover
                throw ExceptionBuilder.CreateException(string.Format(Resources.ERROR_NETWORK_GENERAL, e.ToString()), e);
            }
        }
       
        /// <summary>
        /// Put a message back into the incoming queue
        /// </summary>
        public void PutBack(ResponseMessage m)
        {
            // Enqueue keeps FIFO order. ReadMessage returns put-back messages in the order they
            // were put back, before it reads anything new from the socket.
            m_incomingQueue.Enqueue(m);
        }

        /// <summary>
        /// Return true if there are more cached messages in incoming queue
        /// </summary>
        public bool HasQueuedMessage()
        {
            // True while put-back messages are waiting. In that case the next ReadMessage does not
            // touch the socket.
            return m_incomingQueue.Count > 0;
        }

        /// <summary>
        /// Read message from server to FE.
        /// </summary>
        public ResponseMessage ReadMessage()
        {
            // Reads one message. It flushes pending output, serves the put-back queue, reads the
            // type byte and length, builds the typed message, and consumes notices and
            // parameter-status messages before returning.
            try
            {
                // Flush any pending data to be sent
                if (m_hasOutgoingMessage)
                {
                    // Pending requests are flushed before blocking on a read. Without this the
                    // server could still be waiting for a buffered request while the client waits
                    // for its reply.
                    m_vStream.flush();
                    m_hasOutgoingMessage = false;
                }

                // Process next incoming message
                if (m_incomingQueue.Count > 0)
                {
                    // A queued message becomes curResponse, so if it is a DataRow it is finished
                    // on the next call, just like one read from the socket.
                    curResponse = m_incomingQueue.Dequeue();
                    return curResponse;
                }

                // Finish reading the previous data row.
                if (curResponse != null && curResponse.Type == MessageType.DataRow)
                {
                    ((DataRowResponseMessage)curResponse).FinishReadRow();
                }

                // Read from the data stream
                if (m_vStream.SocketReceiveTimeout != Connection.SocketTimeout)
                {
                    m_vStream.SocketReceiveTimeout = Connection.SocketTimeout;
                }
                char type;
                try
                {
                    type = (char)m_vStream.ReceiveChar();
                }
                catch (IOException ex)
                {
                    // On a socket-level error the timeout is set to 0 on both the connection and
                    // the stream, and it stays 0 for later reads. If the error was a timeout and
                    // the connection is alive, the running statement is cancelled and the read
                    // waits for the server's next message. Any other case is rethrown. For
                    // example, with SocketTimeout 30 and a statement running 40 seconds, the read
                    // fails at 30, a cancel goes out on a separate connection, and the read then
                    // blocks until the server answers.
                    if (ex.InnerException != null && ex.InnerException is SocketException)
                    {
                        Connection.SocketTimeout = 0;
                        m_vStream.SocketReceiveTimeout = 0;

                        if (((SocketException)(ex.InnerException)).SocketErrorCode == SocketError.TimedOut && Connection.IsAlive)
                        {
                            CancelCurrentStatement();
                            // Set the socket blocking to true before reading again to avoid incomplete buffered data
                            m_vStream.Socket.Blocking = true;
                            type = (char)m_vStream.ReceiveChar();
                        }
                        else
                        {
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }

                // The length counts its own 4 bytes, which is why buildMessage below is given
                // length - 4.
                int length = m_vStream.ReceiveIntegerR(4);
                // Cleared so that if the switch throws, the next call does not try to finish a
                // stale DataRow.
                curResponse = null;
                // Each case only constructs the message object around the stream. The body is
                // parsed afterwards by buildMessage.
                switch (type)
                {
                    case '1':
                        curResponse = new ParseCompleteResponseMessage(m_vStream);
                        break;

                    case '2':
                        curResponse = new BindCompleteResponseMessage(m_vStream);
                        break;

                    case '3':
                        curResponse = new CloseCompleteResponseMessage(m_vStream);
                        break;

                    case 'A':
                        curResponse = new NotificationResponseMessage(m_vStream);
                        break;

                    case 'c':
                        curResponse = new CopyDoneResponseMessage(m_vStream);
                        break;

                    case 'C':
                        curResponse = new CommandCompleteResponseMessage(m_vStream);
                        break;

                    case 'm':
                        curResponse = new CommandDescriptionResponseMessage(m_vStream);
                        break;

                    case 'D':
                        curResponse = new DataRowResponseMessage(m_vStream);
                        break;

                    case 'E':
                        curResponse = new ErrorResponseMessage(m_vStream, Connection.Log);
                        break;

                    case 'F':
                        curResponse = new VerifyFilesResponseMessage(m_vStream);
                        break;

                    case 'H':
                        curResponse = new LoadFileResponseMessage(m_vStream);
                        break;

                    case 'G':	/* PqMsg_CopyInResponse */
                        curResponse = new CopyInResponseMessage(m_vStream);
                        break;

                    case 'I':
                        curResponse = new EmptyQueryResponseMessage(m_vStream);
                        break;

                    case 'J':
                        curResponse = new EndOfBatchResponseMessage(m_vStream);
                        break;

                    case 'K':
                        curResponse = new KeyDataResponseMessage(m_vStream);
                        break;

                    case 'N':
                        curResponse = new NoticeResponseMessage(m_vStream, Connection.Log);
                        break;

                    case 'n':
                        curResponse = new NoDataResponseMessage(m_vStream);
                        break;

                    case 'O':
                        curResponse = new WriteFileResponseMessage(m_vStream, Connection.Log);
                        break;

                    case 'R':	/* Authentication Request */
                        // Reading the subtype consumes 4 more body bytes, so length is reduced by
                        // 4 to keep buildMessage(length - 4) equal to what remains. For example,
                        // an 'R' with length 12 becomes 8, and buildMessage reads the last 4
                        // bytes. Length is restored by +4 after parsing.
                        int ssubtype = m_vStream.ReceiveIntegerR(4);
                        length -= 4;		/* this length includes itself, unlike MessageReader's version */
                        switch (ssubtype)
                        {
                            case AUTH_REQ_OK:
                                curResponse = new AuthOkResponseMessage(m_vStream);
                                break;

                            // Server has requested kerberos authentication, we no longer support it.
                            case AUTH_REQ_KRB4:
                            // Kerberos v4 and v5 requests raise an IOException, which the outer
                            // catch turns into the general network exception.
                            case AUTH_REQ_KRB5:
                                throw new System.IO.IOException("Protocol error.  Kerberos not supported.");

                            case AUTH_REQ_PASSWORD:
                                curResponse = new AuthPasswordResponseMessage(m_vStream);
                                break;

                            // Plain MD5 and HASH|MD5 both create the hash message with the flag
                            // true. HASH and HASH_SHA512 below create it with the flag false.
                            // Authenticate branches on UseMD5 when it builds the answer.
                            case AUTH_REQ_MD5:
                            case AUTH_REQ_HASH_MD5:
                                curResponse = new AuthHashResponseMessage(m_vStream, true);
                                break;

                            case AUTH_REQ_HASH:
                            case AUTH_REQ_HASH_SHA512:
                                curResponse = new AuthHashResponseMessage(m_vStream, false);
                                break;

                            case AUTH_REQ_GSS:
                                curResponse = new AuthGSSResponseMessage(m_vStream);
                                break;

                            case AUTH_REQ_GSS_CONTINUE:
                                curResponse = new AuthGSSContinueResponseMessage(m_vStream);
                                break;

                            case AUTH_REQ_SCM:
                                curResponse = new AuthSCMResponseMessage(m_vStream);
                                break;

                            case AUTH_REQ_CHANGE_PASSWORD:
                                curResponse = new AuthPasswordExpiredResponseMessage(m_vStream);
                                break;

                            case AUTH_REQ_PASSWORD_CHANGED:
                                curResponse = new AuthPasswordChangedResponseMessage(m_vStream);
                                break;

                            case AUTH_REQ_PASSWORD_GRACE:
                                curResponse = new AuthPasswordGraceResponseMessage(m_vStream);
                                break;
                            // An unknown subtype is logged and raised as a general protocol error.
                            default:
                                LogUtilities.LogError(m_log, "Unsupported auth message subtype: " + (char)ssubtype);
                                throw ExceptionBuilder.CreateException(ErrorCode.DIAG_GENERAL_ERROR,
                                        string.Format(Resources.PROTOCOL_ERROR_UNEXPECTED_TYPE, ((char)type).ToString()));
                        }
                        break;

                    case 's':
                        curResponse = new PortalSuspendedResponseMessage(m_vStream);
                        break;

                    case 'S':
                        curResponse = new ParameterStatusResponseMessage(m_vStream);
                        break;

                    case 't':
                        curResponse = new ParameterDescriptionResponseMessage(m_vStream);
                        break;

                    case 'T':
                        curResponse = new RowDescriptionResponseMessage(m_vStream, Connection);
                        break;

                    case 'Z':
                        curResponse = new ReadyForQueryResponseMessage(m_vStream);
                        break;

                    // An unknown type byte is logged and raised as a general error.
                    default:
                        LogUtilities.LogError(m_log, "Unexpected message type: " + (char)type);
                        throw ExceptionBuilder.CreateException(ErrorCode.DIAG_GENERAL_ERROR,
                            string.Format(Resources.PROTOCOL_ERROR_UNEXPECTED_TYPE, ((char)type).ToString()));
                }

                // The body is parsed with the payload size. Length records the length field as
                // received; for 'R' the 4 subtype bytes subtracted earlier are added back.
                curResponse.buildMessage(length - 4);
                curResponse.Length = length;
                // +4 for auth_message_type
                if (type == 'R')
                    curResponse.Length += 4;

                // Data rows are left out of debug logging. Every other response is logged with its
                // DebugInfo fields.
                if (m_log.IsEnabled && type != 'D')
                {
                    string[] dbginfo = (from obj in curResponse.DebugInfo select obj.ToString()).ToArray();
                    LogUtilities.LogDebug(m_log, "BE <= " + string.Join(", ", dbginfo));
                }
                // Notices and parameter-status messages are handled here and replaced by a
                // recursive read of the next message, so callers never get them from this method.
                // A run of three such messages recurses three times before a different type is
                // returned.
                switch (curResponse.Type)
                {
                    case MessageType.Notice:
                        HandleNotice((NoticeResponseMessage)curResponse);
                        curResponse = ReadMessage();
                        break;
                    case MessageType.ParameterStatus:
                        HandleParameterStatus((ParameterStatusResponseMessage)curResponse);
                        curResponse = ReadMessage();
                        break;
                    default:
                        break;
                }
                return curResponse;
            }
            catch (System.IO.IOException e)
            {
                // An IOException anywhere above, including the Kerberos case, is reported as the
                // general network exception with its text.
                throw ExceptionBuilder.CreateException(string.Format(Resources.ERROR_NETWORK_GENERAL, e.ToString()));
            }
        }

        /// <summary>
        /// Check if socket is open by sending a SyncRequestMessage and reading until ReadyForQuery.
        /// If the operation is successful the socket is open and true is returned, otherwise
        /// false is returned or the DSIException is rethrown, depending on the flag.
        /// </summary>
        public bool SocketIsOpen(ExceptionFlag exceptionFlag)
        {
            try
            {
                // Sync makes the server reply, and every message before ReadyForQuery is read and
                // discarded.
                SendMessage(new SyncRequestMessage());
                ResponseMessage response = ReadMessage();
                while (response.Type != MessageType.ReadyForQuery)
                {
                    response = ReadMessage();
                }
            }
            catch (DSIException e)
            {
                // Only a DSIException is handled. With SuppressExceptions it is logged and gives
                // false; otherwise it is rethrown. Other exception types pass through whatever the
                // flag.
                if (exceptionFlag == ExceptionFlag.SuppressExceptions)
                {
                    LogUtilities.LogInfo(m_log, "Exception on connection health check: " + e.Message);
                    return false;
                }
                throw;
            }
            return true;
        }

        /// <summary>
        /// Close socket connection
        /// </summary>
        public void TerminateConnection()
        {
            // Does nothing once the stream is marked closed. Otherwise it sends Terminate and
            // flushes at once, because no reply follows that would make ReadMessage flush it. The
            // stream is not marked closed here.
            if (m_isClosed)
                return;
            SendMessage(new TerminateRequestMessage());
            Flush();
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Maps a startup parameter name to its value, taken from settings or a default. Without a
        /// read-only key the value is "false". Without an isolation key it is ReadCommitted, giving
        /// "read_committed". Without an autocommit key it is "on". Unknown names give an empty
        /// string.
        /// </summary>
        private string GetSetting(Dictionary<string,object> settings, string name)
        {
            string settingValue = "";
            switch (name)
            {
                case "read_only":
                    if (settings.ContainsKey(MelnoliaConnectionStringBuilder.KEY_READONLY))
                    {
                        settingValue = settings[MelnoliaConnectionStringBuilder.KEY_READONLY].ToString();
                        // bool.Parse accepts case variants such as "True" and throws
                        // FormatException on other text. The result is sent as lowercase "true" or
                        // "false".
                        settingValue = bool.Parse(settingValue) ? "true" : "false";
                    }
                    else
                        settingValue = "false";
                    break;
                case "isolation_level":
                    IsolationLevel isolationLevel;
                    // The string is converted by TypeUtils. A level outside the four mapped below
                    // is sent as an empty string.
                    if (settings.ContainsKey(MelnoliaConnectionStringBuilder.KEY_ISOLATION_LEVEL))
                        isolationLevel = TypeUtils.GetIsolationLevelFromString(settings[MelnoliaConnectionStringBuilder.KEY_ISOLATION_LEVEL].ToString());
                    else
                        isolationLevel = IsolationLevel.ReadCommitted;
                    switch (isolationLevel)
                    {
                        case IsolationLevel.ReadCommitted:
                            settingValue = "read_committed";
                            break;
                        case IsolationLevel.Serializable:
                            settingValue = "serializable";
                            break;
                        case IsolationLevel.ReadUncommitted:
                            settingValue = "read_uncommitted";
                            break;
                        case IsolationLevel.RepeatableRead:
                            settingValue = "repeatable_read";
                            break;
                        default:
                            settingValue = "";
                            break;
                    }
                    break;
                case "autocommit":
                    // Parsed the same way as read_only, with true as the default. It is sent as
                    // "on" or "off".
                    bool isAutocommit = settings.ContainsKey(MelnoliaConnectionStringBuilder.KEY_AUTOCOMMIT) ? 
                        bool.Parse(settings[MelnoliaConnectionStringBuilder.KEY_AUTOCOMMIT].ToString()) : true;
                    settingValue = isAutocommit? "on": "off";
                    break;
                case "client_locale":
                    // A given locale is passed through unchanged. Otherwise the default shown is
                    // sent.
                    settingValue = settings.ContainsKey(MelnoliaConnectionStringBuilder.KEY_LOCALE) ? 
                        settings[MelnoliaConnectionStringBuilder.KEY_LOCALE].ToString() : "en_US@collation=binary";
                    break;
                // search_path and mars are fixed and ignore the settings.
                case "search_path":
                    settingValue = "";
                    break;
                case "mars":
                    settingValue = "off";
                    break;
                default:
                    settingValue = "";
                    break;
            }
            return settingValue;
        }

        /// <summary>
        /// Send Startup message to the backend.
        /// </summary>
        private void Startup(Dictionary<string,object> settings)
        {
            LogUtilities.LogFunctionEntrance(m_log);

            //Get version according to AssemblyInfo
            Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            string driverVersion = String.Format("{0:D2}.{1:D2}.{2:D2}{3:D2}", ver.Major, ver.Minor, ver.Build, ver.Revision);

            string username = Connection.User;
            if (Connection.IntegratedSecurity)
            {
                // For the kerberos authentication, user field is the Windows AD username
                username = WindowsIdentity.GetCurrent().Name;
                // Strip the prefix
                username = username.Split('\\').Last<String>();

            }
            LogUtilities.LogInfo(m_log, "Logging in with username " + username);

            // Versions are compared as integers from protocolStrToInt. Below 3.5 the list without
            // protocol_version is sent. The other list is identical except that it adds
            // protocol_version at the end.
            int fixedProtocolVersion = Connection.FixedProtocolVersion;
            if (fixedProtocolVersion < ProtocolUtils.protocolStrToInt("3.5"))
            {
                SendMessage(new StartupRequestMessage(PreBackwardCompatibilityParams(username, driverVersion, settings)));
            }
            else
            {
                SendMessage(new StartupRequestMessage(BackwardCompatibilityParams(username, driverVersion, settings)));
            }
        }

        /// <summary>
        /// For ProtocolVersion less than 3.5, we want to avoid send protocol_version for backward compatibility.
        /// </summary>
        private string[][] PreBackwardCompatibilityParams(string user, string version, Dictionary<string, object> settings)
        {
            // Name/value pairs in a fixed order. GetOSVersion and GetOSUserName are evaluated
            // again for each startup.
            return new string[][] 
            {
                new string[] { "user", user },
                new string[] { "database", Connection.Database },
                new string[] { "client_encoding", "UNICODE" },
                new string[] { "DateStyle", "ISO" },
                new string[] { "binary_data_protocol", Connection.IsBinaryTransfer ? "1" : "0" },
                new string[] { "client_pid", Connection.ProcessId.ToString() },
                new string[] { "client_label", Connection.SessionLabel },
                new string[] { "client_type", "ADO.NET Driver" },
                new string[] { "client_version", version },
                new string[] { "client_os", GetOSVersion() },
                new string[] { "client_os_user_name", GetOSUserName() },
                new string[] { "read_only", GetSetting(settings, "read_only") },
                new string[] { "isolation_level", GetSetting(settings, "isolation_level") },
                new string[] { "mars", GetSetting(settings, "mars") },
                new string[] { "autocommit", GetSetting(settings, "autocommit") },
                new string[] { "client_locale", GetSetting(settings, "client_locale") },
                new string[] { "search_path", GetSetting(settings, "search_path") },
            };
        }

        /// <summary>
        /// Same pairs as PreBackwardCompatibilityParams plus protocol_version set to the current
        /// protocol version. If a protocol_version ParameterStatus comes back,
        /// HandleParameterStatus stores it as EffectiveProtocolVersion.
        /// </summary>
        private string[][] BackwardCompatibilityParams(string user, string version, Dictionary<string, object> settings)
        {
            return new string[][] 
            {
                new string[] { "user", user },
                new string[] { "database", Connection.Database },
                new string[] { "client_encoding", "UNICODE" },
                new string[] { "DateStyle", "ISO" },
                new string[] { "binary_data_protocol", Connection.IsBinaryTransfer ? "1" : "0" },
                new string[] { "client_pid", Connection.ProcessId.ToString() },
                new string[] { "client_label", Connection.SessionLabel },
                new string[] { "client_type", "ADO.NET Driver" },
                new string[] { "client_version", version },
                new string[] { "client_os", GetOSVersion() },
                new string[] { "client_os_user_name", GetOSUserName() },
                new string[] { "read_only", GetSetting(settings, "read_only") },
                new string[] { "isolation_level", GetSetting(settings, "isolation_level") },
                new string[] { "mars", GetSetting(settings, "mars") },
                new string[] { "autocommit", GetSetting(settings, "autocommit") },
                new string[] { "client_locale", GetSetting(settings, "client_locale") },
                new string[] { "search_path", GetSetting(settings, "search_path") },
                new string[] { "protocol_version", ProtocolUtils.CURRENT_PROTOCOL_VERSION },
            };
        }

        /// <summary>
        /// Receive a message of AuthenticationRequest or ErrorResponse
        /// Continue authentication if response is AuthenticationRequest
        /// Throw exception if response is ErrorResponse.
        /// </summary>
        private void Authenticate()
        {
            // Loops over server messages until AuthOk, answering each request. Answers are only
            // buffered by SendMessage and are flushed by the ReadMessage at the top of the next
            // pass. Notices and parameter statuses never reach this switch.
            LogUtilities.LogFunctionEntrance(m_log);
            ResponseMessage m = null;
            bool authenticationCompleted = false;

            while (!authenticationCompleted)
            {
                m = ReadMessage();
                switch (m.Type)
                {
                    // These mechanisms are rejected with an invalid-authorization ClientException
                    // that names the type.
                    case MessageType.AuthCrypt:
                    case MessageType.AuthK5:
                    case MessageType.AuthSCM:
                        LogUtilities.LogError(m_log, "Server has requested an unsupported authentication mechanism: " + m.Type);
                        String msgAlg = string.Format(Resources.ERROR_AUTH_FAILED_BAD_ALGO, m.Type);
                        throw new ClientException(ErrorCode.DIAG_INVALID_AUTH_SPEC, msgAlg, 100068);

                    // With the MD5 flag the answer combines the connection's user name, the
                    // password and the salt. Otherwise it uses the user salt carried in the
                    // server's message in place of the user name.
                    case MessageType.AuthHash:
                        LogUtilities.LogInfo(m_log, "Server has requested HASH password authentication");
                        byte[] salt = ((AuthHashResponseMessage)m).Salt;
                        if (((AuthHashResponseMessage)m).UseMD5)
                        {
                            SendMessage(new PasswordRequestMessage(Connection.User, Connection.Password, salt));
                        }
                        else
                        {
                            SendMessage(new PasswordRequestMessage(((AuthHashResponseMessage)m).UserSalt, Connection.Password, salt));
                        }
                        break;

                    case MessageType.AuthGSS:
                        LogUtilities.LogInfo(m_log, "Server has requested GSS authentication");
                        // The SSPI authenticator receives this stream and is disposed by the using
                        // block. Failures in the ticket-granting step and in the service-ticket
                        // step raise separate errors.
                        using (SspiAuthenticator authenticator = new SspiAuthenticator(this))
                        {
                            try
                            {
                                authenticator.EstablishTGT();
                            }
                            catch (Win32Exception ex)
                            {
                                LogUtilities.LogError(m_log, ex);
                                string msg = string.Format(Resources.ERROR_AUTH_FAILED_GSS_TGT, ex.Message);
                                throw new ClientException(ErrorCode.DIAG_INVALID_AUTH_SPEC, msg, 100071, ex);
                            }

                            try
                            {
                                authenticator.EstablishServiceTicket();
                            }
                            catch (Win32Exception ex)
                            {
                                LogUtilities.LogError(m_log, ex);
                                string msgSSPI = string.Format(Resources.ERROR_AUTH_FAILED_GSS_SERVICE_TICKET, ex.Message);
                                throw new ClientException(ErrorCode.DIAG_INVALID_AUTH_SPEC, msgSSPI, 100070, ex);
                            }
                        }
                        break;

                    case MessageType.AuthPassword:
                        LogUtilities.LogInfo(m_log, "Server has requested password authentication");
                        // Plain password request, answered with the password alone.
                        SendMessage(new PasswordRequestMessage(Connection.Password));
                        break;

                    case MessageType.AuthPasswordExpired:
                        // The stream is released through Close before throwing, so an expired
                        // password does not keep it held.
                        string msgExpired = string.Format(Melnolia.Data.Properties.Resources.ERROR_AUTH_FAILED_PW_EXPIRED, 
                                                            100067);
                        Close();
                        throw new ClientException(ErrorCode.DIAG_INVALID_AUTH_SPEC, msgExpired, 100067);

                    // Grace period: a warning is logged and posted, and the loop goes on to the
                    // next message.
                    case MessageType.AuthPasswordGrace:
                        LogUtilities.LogWarning(m_log, "Password for user " + Connection.User + " will expire soon.");
                        Connection.WarningListener.PostWarning(WarningCode.GENERAL_WARNING, 0,
                            string.Format(Melnolia.Data.Properties.Resources.WARNING_PW_EXPIRING, Connection.User));
                        break;

                    case MessageType.AuthOk:
                        LogUtilities.LogInfo(m_log, "Authentication successful!");
                        authenticationCompleted = true;
                        break;

                    // A server error ends the handshake with the exception built from its error
                    // data.
                    case MessageType.Error:
                        throw ((ErrorResponseMessage)m).ErrorData.buildException();

                    // Any other message type at this point is a protocol error.
                    default:
                        throw MakeProtocolConfusionException(m.Type);
                }
            }
        }

        /// <summary>
        /// Reads messages sent back from server and exit if ReadyForQueryResponseMessage received.
        /// Throw exception if ErrorResponseMesssage received. 
        /// </summary>
        private void ReadStartupMessages()
        {
            // Runs after AuthOk. It stores the cancel key and the server process id from KeyData
            // and returns at ReadyForQuery. An error, or any other type, throws.
            LogUtilities.LogFunctionEntrance(m_log, "readStartupMessages");
            ResponseMessage m;
            while (true)
            {
                m = ReadMessage();
                switch (m.Type)
                {
                    case MessageType.Error:
                        throw ((ErrorResponseMessage)m).ErrorData.buildException();
                    case MessageType.KeyData:
                        KeyDataResponseMessage response = (KeyDataResponseMessage)m;
                        CancelKey = response.Key;
                        ServerProcId = response.ServerProcessId;
                        break;
                    case MessageType.ReadyForQuery:
                        LogUtilities.LogInfo(m_log, "Initialization complete.");
                        // exit the loop
                        return;
                    default:
                        throw MakeProtocolConfusionException(m.Type);
                }
            }
        }

        /// <summary>
        /// Cancel current statement using the cancel key. It only succeed if the thread is executing statement.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void CancelCurrentStatement()
        {
            // Synchronized locks on this instance, so concurrent cancels on one stream run one at
            // a time. ReadMessage also calls it after a receive timeout.
            LogUtilities.LogFunctionEntrance(m_log);

            //Send cancel request through new stream on the same session
            ProtocolStream tempStream = new ProtocolStream(Connection, false);
            // The cancel goes over a second, non-pooled ProtocolStream on the same Connection. It
            // carries the id and key from startup, is flushed, and is released without reading any
            // reply.
            tempStream.IsCancelStream = true;
            tempStream.SendMessage(new CancelRequestMessage(ServerProcId, CancelKey));
            tempStream.Flush();
            tempStream.Close();
        }

        #endregion

        #region Helper Methods
        /// <summary>
        /// Applies server-reported session parameters to the Connection. Names not handled here are
        /// only logged.
        /// </summary>
        private void HandleParameterStatus(ParameterStatusResponseMessage response)
        {
            string param_name = response.ParameterName;
            string param_value = response.ParameterValue;

            LogUtilities.LogInfo(m_log, "Session parameter " + param_name + " set to " + param_value);

            if (param_name.Equals("standard_conforming_strings"))
            {
                // Only the exact value "on" enables standard-conforming strings; any other value
                // disables them.
                Connection.UseStandardConformingStrings = param_value.Equals("on");
            }
            else if (param_name.Equals("server_version"))
            {
                try
                {
                    // Drops the first character, splits on dots, cuts the third part at its first
                    // '-', and parses the first three parts. For example, "v9.2.1-0" becomes
                    // "09.02.0001". Values that do not give three numbers throw inside the try and
                    // leave ServerVersion unchanged.
                    string[] parsedVersion = param_value.Substring(1).Split(new string[] { "." },  StringSplitOptions.RemoveEmptyEntries);
                    int[] version = new int[parsedVersion.Length];
                    if (parsedVersion.Length >= 3)
                        parsedVersion[2] = parsedVersion[2].Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    for(int i = 0; i < Math.Min(3, parsedVersion.Length); i++)
                        version[i] = int.Parse(parsedVersion[i]);
                    Connection.ServerVersion = string.Format("{0:00}.{1:00}.{2:0000}", version[0], version[1], version[2]);
                }
                catch (Exception) { }
            }
            else if (param_name.Equals("long_string_types"))
            {
                // The connection and the stream get the same long-string flag, so reading and type
                // handling agree.
                Connection.AreLongStringsEnabled = m_vStream.AreLongStringsEnabled = param_value.Equals("on");
            }
            else if (param_name.Equals("auto_commit"))
            {
                // update tracked autocommit setting if autocommit is changed on the server 
                try
                {
                    // The tracked autocommit property (uint 1 or 0) is rewritten only when it
                    // differs from the server's value. A DSIException from reading or writing the
                    // property is ignored.
                    bool bAuto = param_value.Equals("on");
                    bool bAutoCommit = Connection.GetProperty(ConnectionPropertyKey.DSI_CONN_AUTOCOMMIT).Equals((uint)1);
                    if ((bAuto && !bAutoCommit) || (!bAuto && bAutoCommit))
                    {
                        Connection.SetPropertySDKOnly(ConnectionPropertyKey.DSI_CONN_AUTOCOMMIT, (uint)(bAuto ? 1 : 0));
                    }
                }
                catch (DSIException) { }
            }
            else if (param_name.Equals("client_label"))
            {
                // The label reported by the server overwrites the connection's SessionLabel.
                Connection.SessionLabel = param_value;
            }
            else if (param_name.Equals("protocol_version"))
            {
                // The server's protocol version string is stored as an integer.
                Connection.EffectiveProtocolVersion = ProtocolUtils.protocolStrToInt(param_value);
            }
        }
        #endregion

        #region OS Helpers
        private string GetOSVersion()
        {
            // Builds the client_os value. On Windows it is a name, then the version and service
            // pack when the name is recognized, then the architecture; elsewhere it is the
            // runtime's version string and architecture. For example, NT 10.0 is not matched
            // below, so the NetWkstaGetInfo fallback gives "Windows 10" and the result is "Windows
            // 10 x64".
            OperatingSystem os = System.Environment.OSVersion;
            String stuff = "Unknown";
            // kernel32 and Netapi32 exist only on Windows; elsewhere the runtime's values are sent.
            if (os.Platform != PlatformID.Win32NT && os.Platform != PlatformID.Win32Windows)
                return os.VersionString + " " + RuntimeInformation.OSArchitecture;

            switch (os.Platform)
            {
                case PlatformID.Win32Windows:
                    // Windows 9x versions are told apart by minor version only. Other minors leave
                    // "Unknown".
                    switch (os.Version.Minor)
                    {
                        case 0:
                            stuff = "Windows 95";
                            break;
                        case 10:
                            stuff = "Windows 98";
                            break;
                        case 90:
                            stuff = "Windows ME";
                            break;
                    }
                    break;

                case PlatformID.Win32NT:
                    switch (os.Version.Major)
                    {
                        case 3:
                            stuff = "Windows NT 3.51";
                            break;
                        case 4:
                            stuff = "Windows NT 4";
                            break;
                        case 5:
                            switch (os.Version.Minor)
                            {
                                case 0:
                                    stuff = "Windows 2000";
                                    break;
                                case 1:
                                    stuff = "Windows XP";
                                    break;
                                case 2:
                                    stuff = "Windows Server 2003";
                                    break;
                            }
                            break;
                        case 6:
                            switch (os.Version.Minor)
                            {
                                case 0:
                                    stuff = "Windows Vista";
                                    break;
                                case 1:
                                    // NT 6.1 covers both a workstation and a server release, so
                                    // the native product type decides. Any other type is reported
                                    // as a number.
                                    byte wProductType = GetOSProductType();
                                    if (wProductType == 1)
                                        stuff = "Windows 7";
                                    else if (wProductType == 3)
                                        stuff = "Windows Server 2008 R2";
                                    else
                                        stuff = "Windows " + os.Version.Major + "." + os.Version.Minor + " product type " + wProductType;
                                    break;
                            }
                            break;
                    }
                    break;
            }

            String architecture = "unknown";
            SYSTEM_INFO si = new SYSTEM_INFO();
            GetNativeSystemInfo(ref si);
            switch (si.wProcessorArchitecture)
            {
                case PROCESSOR_ARCHITECTURE_IA64:
                    architecture = "IA64"; // Itanium Processor Family (IPF)
                    break;
                case PROCESSOR_ARCHITECTURE_AMD64:
                    architecture = "x64"; // x64 (AMD or Intel)
                    break;
                case PROCESSOR_ARCHITECTURE_INTEL:
                    architecture = "x86"; // Intel x86
                    break;
            }

            // Only names recognized above get the runtime version and any service pack appended.
            // Fallback names get neither.
            if (stuff != "Unknown")
            {
                stuff = stuff + " " + os.Version.ToString();
                if (os.ServicePack.ToString().Length > 0)
                    stuff = stuff + " " + os.ServicePack.ToString();
            }
            else
            {
                IntPtr buffer;
                // Level 100 returns the workstation version numbers. 6.2 and 6.3 get their names;
                // other 6.x minors keep "Unknown". Other majors give "Windows <major>" or "Windows
                // <major>.<minor>", and a failing call gives plain "Windows".
                if (0 == NetWkstaGetInfo(null, 100, out buffer))
                {
                    WkstaInfo100 basicInfo = (WkstaInfo100)Marshal.PtrToStructure(buffer, typeof(WkstaInfo100));
                    if (basicInfo.ver_major == 6)
                    {
                        if (basicInfo.ver_minor == 2)
                            stuff = "Windows 8";
                        else if (basicInfo.ver_minor == 3)
                            stuff = "Windows 8.1";
                    }
                    else
                    {
                        if (basicInfo.ver_minor == 0)
                            stuff = "Windows " + basicInfo.ver_major;
                        else
                            stuff = "Windows " + basicInfo.ver_major + "." + basicInfo.ver_minor;
                    }

                    // The buffer is freed only on the success path, where the call allocated it.
                    NetApiBufferFree(buffer);
                }
                else
                {
                    stuff = "Windows";
                }
            }

            // The architecture is appended in every Windows case, including the fallback names.
            stuff = stuff + " " + architecture;
            return stuff;
        }
        private string GetOSUserName()
        {
            String userName = "";
            try
            {
                // The Windows account name without its domain. A SecurityException gives an empty
                // name; other exceptions propagate.
                userName = WindowsIdentity.GetCurrent().Name.Split('\\').Last<String>();
            }
            catch(SecurityException)
            {
                LogUtilities.LogWarning(m_log, "Doesn't have permission to get windows username.");
                userName = "";
            }
            // Capped at 128 characters, so a 130-character name is sent as its first 128.
            if (userName.Length > 128)
            {
                LogUtilities.LogWarning(m_log, "Truncate client_os_user_name since length exceeds limit.");
                userName = userName.Substring(0, 128);
            }
            return userName;
        }

        private byte GetOSProductType()
        {
            OSVERSIONINFOEX ver = new OSVERSIONINFOEX();
            // The size field must be set before the call so the native side knows which structure
            // version it is filling.
            ver.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX));
            GetVersionEx(ref ver);
            return ver.wProductType;
        }
        #endregion

        #region Protocol Fun
        /// <summary>
        /// read a message trying to receive exactly one from <code>expected</code>.
        /// If it doesn't match, we consider it to be protocol error.
        /// This corresponds to the PGE_PROTOCOL_CONFUSION of the old driver.
        /// </summary>
        public ResponseMessage ReadExpectedMessage(MessageType expected)
        {
            // Single-type form; it wraps the type in an array for the general overload.
            return ReadExpectedMessage(new MessageType[] { expected });
        }

        /// <summary>
        /// like readExpectedMessage except that this accepts multiple
        /// received type.
        /// </summary>
        /// <param name="expected"></param>
        /// <returns></returns>
        public ResponseMessage ReadExpectedMessage(MessageType[] expected)
        {
            // Reads one message through ReadMessage, so put-back messages count and notices are
            // skipped. A match with any expected type is returned. Otherwise a server error
            // becomes its exception, and anything else is a protocol error. An empty array turns
            // every non-error message into that protocol error.
            ResponseMessage msg = this.ReadMessage();
            MessageType msgType = msg.Type;
            foreach (MessageType type in expected)
            {
                if (msgType.Equals(type))
                    return msg;
            }

            // if the incoming message is error message, then we parse the error message and
            // throw the exception.
            if (msgType == MessageType.Error)
            {
                throw ((ErrorResponseMessage)msg).ErrorData.buildException();
            }

            throw MakeProtocolConfusionException(msgType);
        }

        /// <summary>
        /// Utility function to create protocol confusion error exception.
        /// </summary>
        internal DSIException MakeProtocolConfusionException(MessageType type)
        {
            // The message type is formatted into the unexpected-type text and wrapped in a
            // general-error ClientException.
            String msg = string.Format(Resources.PROTOCOL_ERROR_UNEXPECTED_TYPE, type);
            return new ClientException(ErrorCode.DIAG_GENERAL_ERROR, msg, 100023);
        }
        #endregion

        #region LRS
        /// <summary>
        /// Logs server notices and queues posting them to the warning listener.
        /// </summary>
        /// <param name="notice"></param>
        private void HandleNotice(NoticeResponseMessage notice)
        {
            // The notice is logged at once, but posting it to the warning listener is deferred to
            // the connection's LRS work queue. CleanUp runs that queue when pooling is on. The
            // lambda captures noticeData.
            ServerErrorData noticeData = notice.Notice;
            LogUtilities.LogWarning(m_log, noticeData.toString());

            Connection.LRSWorkQueue.Enqueue(() =>
                {
                    Connection.WarningListener.PostWarning(noticeData.getSQLState(), noticeData.getErrorCode(), noticeData.getMessage());
                });
        }
        #endregion

        #region Cleanup
        /// <summary>
        /// Release the stream of this connection.
        /// Ignore the error if any.
        /// </summary>
        public void Close()
        {
            // Returns early once closed. The stream goes back through the pool manager. An
            // IOException is logged and swallowed; other exceptions propagate.
            if (m_isClosed)
                return;
            try
            {
                VConnectionPool.ConnectionPoolMgr.ReleaseStream(Connection, m_vStream);
            }
            catch (IOException ex)
            {
                LogUtilities.LogError(m_log, ex);
            }
            finally
            {
                // Only without pooling is the stream marked closed, so with pooling later Close
                // calls are not short-circuited.
                if (!Connection.Pooling)
                    m_isClosed = true;
            }
        }

        /// <summary>
        /// Flush the connection if any.
        /// </summary>
        public void Flush()
        {
            // Pushes buffered output and clears the pending flag, so the next ReadMessage does not
            // flush again. An IOException is logged and rethrown as the general network exception.
            try
            {
                m_vStream.flush();
                m_hasOutgoingMessage = false;
            }
            catch (IOException ex)
            {
                LogUtilities.LogError(m_log, ex);
                throw ExceptionBuilder.CreateException(string.Format(Resources.ERROR_NETWORK_GENERAL, ex.ToString()));
            }
        }

        /// <summary>
        /// Ensure stream is open, otherwise throws...
        /// </summary>
        public void EnsureOpen()
        {
            // Before EnableOpenChecking nothing is checked. After it, a dead connection raises
            // connection-does-not-exist.
            if (m_initComplete && !Connection.IsAlive)
            {
                throw ExceptionBuilder.CreateException(ErrorCode.DIAG_CONN_DOES_NOT_EXIST, Resources.ERROR_CONNECTION_CLOSED);
            }
        }

        /// <summary>
        /// Enable disconnect checking, so once we have initialized the stream with a valid connection
        /// any further calls to the stream are now checked to be valid (aka that the stream is not closed)
        /// </summary>
        public void EnableOpenChecking()
        {
            // Turns on the check in EnsureOpen and makes IsInitialized true.
            m_initComplete = true;
        }

        /// <summary>
        /// With pooling the stream is released through Close. Without pooling nothing is done.
        /// </summary>
        public void CleanUpFailedConnection() 
        {
            if (Connection.Pooling)
            {
                Close();
                return;
            }
            return;
        }

        /// <summary>
        /// With pooling the connection stays open and the deferred notice postings run. Without
        /// pooling Terminate is sent, which does nothing if the stream is already marked closed.
        /// </summary>
        public void CleanUp() 
        {
            if (Connection.Pooling)
            {
                Connection.ExecuteLRSWorkQueue();
            }
            else
            {
                TerminateConnection();
            }
        }
        #endregion
    }
}
