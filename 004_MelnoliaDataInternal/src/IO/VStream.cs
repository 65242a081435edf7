using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using Melnolia.Data.Internal.Core;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.MelnoliaClient;

namespace Melnolia.Data.Internal.IO
{
    /// <summary>
    /// The network transport of one server session: a TCP socket, optionally wrapped in TLS, with
    /// buffered big-endian reads and writes. Messages are written into the output buffer and only
    /// go out on flush.
    /// </summary>
    internal class VStream
    {
        #region Constants

        /// <summary>
        /// Size of the input and output buffers.
        /// </summary>
        private const int BUFFER_SIZE = 8192;

        /// <summary>
        /// Size of the buffer a COPY stream is read through, one CopyData message per fill.
        /// </summary>
        private const int COPY_BUFFER_SIZE = 65536;

        #endregion

        #region Fields

        /// <summary>
        /// Last stream id handed out; ids count up from 1 across the process.
        /// </summary>
        private static int s_lastStreamID;

        /// <summary>
        /// The connected socket.
        /// </summary>
        private Socket m_socket;

        /// <summary>
        /// The stream over the socket: a NetworkStream, or an SslStream once SSL is set up.
        /// </summary>
        private Stream m_stream;

        /// <summary>
        /// Host name actually connected to (the server or a backup node), checked by TLS.
        /// </summary>
        private string m_host;

        private byte[] m_inBuffer;
        private int m_inPos;
        private int m_inLength;

        private byte[] m_outBuffer;
        private int m_outLength;

        private byte[] m_copyBuffer;

        /// <summary>
        /// Receive timeout in milliseconds; 0 waits without limit.
        /// </summary>
        private int m_receiveTimeout;

        private ProtocolStream m_protocolStream;

        private bool m_isClosed;

        /// <summary>
        /// The connection currently using this stream.
        /// </summary>
        internal VConnection parent;

        #endregion

        #region Constructors

        /// <summary>
        /// Opens a stream that does not belong to the pool.
        /// </summary>
        public VStream(VConnection conn) : this(conn, false)
        {
        }

        /// <summary>
        /// Connects to the connection's server, or to its backup nodes in the listed order when
        /// the server does not answer.
        /// </summary>
        /// <param name="conn">The connection that opens the stream.</param>
        /// <param name="pooled">Whether the stream goes back to the pool when released.</param>
        public VStream(VConnection conn, bool pooled)
        {
            parent = conn;
            PooledStream = pooled;
            NewStream = true;
            StreamID = Interlocked.Increment(ref s_lastStreamID);
            m_inBuffer = new byte[BUFFER_SIZE];
            m_outBuffer = new byte[BUFFER_SIZE];
            Connect(conn);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The connection currently using this stream.
        /// </summary>
        public VConnection Connection
        {
            get { return parent; }
        }

        /// <summary>
        /// The protocol layer over this stream. Setting it also makes its connection the parent, so
        /// a pooled stream follows the connection that took it.
        /// </summary>
        public ProtocolStream ProtocolStream
        {
            get
            {
                return m_protocolStream;
            }
            set
            {
                m_protocolStream = value;
                if (value != null)
                {
                    parent = value.Connection;
                }
            }
        }

        /// <summary>
        /// The connected socket.
        /// </summary>
        public Socket Socket
        {
            get { return m_socket; }
        }

        /// <summary>
        /// Receive timeout in milliseconds (the statement's command timeout); 0 waits without
        /// limit.
        /// </summary>
        public int SocketReceiveTimeout
        {
            get
            {
                return m_receiveTimeout;
            }
            set
            {
                m_receiveTimeout = value;
                if (!m_isClosed)
                {
                    m_socket.ReceiveTimeout = value > 0 ? value : 0;
                }
            }
        }

        /// <summary>
        /// Key the server gave for cancelling statements of this session.
        /// </summary>
        public int CancelKey { get; set; }

        /// <summary>
        /// Server process id of this session.
        /// </summary>
        public int ServerProcId { get; set; }

        /// <summary>
        /// True until the session on this stream has been started and authenticated.
        /// </summary>
        public bool NewStream { get; set; }

        /// <summary>
        /// Whether the stream goes back to the pool when released.
        /// </summary>
        public bool PooledStream { get; private set; }

        /// <summary>
        /// Process-wide id of this stream, for the log.
        /// </summary>
        public int StreamID { get; private set; }

        /// <summary>
        /// Whether the server session reported long string types.
        /// </summary>
        public bool AreLongStringsEnabled { get; set; }

        /// <summary>
        /// Buffer for reading COPY input, allocated on first use and reused.
        /// </summary>
        public byte[] CopyBuffer
        {
            get { return m_copyBuffer ?? (m_copyBuffer = new byte[COPY_BUFFER_SIZE]); }
        }

        #endregion

        #region Connect

        /// <summary>
        /// Tries the server and then each backup node; the first that accepts is kept. When none
        /// does, the last failure is thrown.
        /// </summary>
        private void Connect(VConnection conn)
        {
            List<KeyValuePair<string, int>> nodes = new List<KeyValuePair<string, int>>();
            nodes.Add(new KeyValuePair<string, int>(conn.Server, conn.Port));
            if (conn.BackupNodes != null)
            {
                foreach (string node in conn.BackupNodes)
                {
                    if (!string.IsNullOrWhiteSpace(node))
                    {
                        nodes.Add(ParseNode(node.Trim(), conn.Port));
                    }
                }
            }

            Exception lastError = null;
            for (int i = 0; i < nodes.Count; i++)
            {
                string host = nodes[i].Key;
                int port = nodes[i].Value;
                try
                {
                    m_socket = OpenSocket(host, port, conn.LoginTimeout, conn.PreferredAddressFamily);
                    m_host = host;
                    m_stream = new NetworkStream(m_socket, false);
                    if (i > 0)
                    {
                        LogUtilities.LogInfo(conn.Log, "Connected to backup node " + host + ":" + port);
                    }
                    return;
                }
                catch (SocketException ex)
                {
                    LogUtilities.LogWarning(conn.Log, "Could not connect to " + host + ":" + port + ": " + ex.Message);
                    lastError = ex;
                }
            }
            throw lastError;
        }

        /// <summary>
        /// Splits a backup node of the form host, host:port or [ipv6]:port.
        /// </summary>
        private static KeyValuePair<string, int> ParseNode(string node, int defaultPort)
        {
            string host = node;
            string port = null;
            if (node.StartsWith("["))
            {
                int end = node.IndexOf(']');
                host = node.Substring(1, end - 1);
                if (end + 1 < node.Length && node[end + 1] == ':')
                {
                    port = node.Substring(end + 2);
                }
            }
            else if (node.IndexOf(':') >= 0 && node.IndexOf(':') == node.LastIndexOf(':'))
            {
                host = node.Substring(0, node.IndexOf(':'));
                port = node.Substring(node.IndexOf(':') + 1);
            }
            return new KeyValuePair<string, int>(host, port == null ? defaultPort : int.Parse(port));
        }

        /// <summary>
        /// Resolves the host and connects to its addresses, the preferred family first. Each
        /// attempt waits at most timeoutSeconds (0 waits without limit).
        /// </summary>
        private static Socket OpenSocket(string host, int port, int timeoutSeconds, AddressFamilyPreference preference)
        {
            IEnumerable<IPAddress> addresses = Dns.GetHostAddresses(host);
            if (preference != AddressFamilyPreference.None)
            {
                AddressFamily preferred = preference == AddressFamilyPreference.Ipv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;
                addresses = addresses.OrderBy(a => a.AddressFamily == preferred ? 0 : 1);
            }

            SocketException lastError = new SocketException((int)SocketError.HostNotFound);
            foreach (IPAddress address in addresses)
            {
                Socket socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    if (timeoutSeconds > 0 && timeoutSeconds < int.MaxValue / 1000)
                    {
                        IAsyncResult result = socket.BeginConnect(address, port, null, null);
                        if (!result.AsyncWaitHandle.WaitOne(timeoutSeconds * 1000))
                        {
                            throw new SocketException((int)SocketError.TimedOut);
                        }
                        socket.EndConnect(result);
                    }
                    else
                    {
                        socket.Connect(address, port);
                    }
                    socket.NoDelay = true;
                    return socket;
                }
                catch (SocketException ex)
                {
                    socket.Close();
                    lastError = ex;
                }
            }
            throw lastError;
        }

        /// <summary>
        /// Wraps the connection in TLS after the server accepted the SSL request. The server
        /// certificate is checked, and a client certificate chosen, by the connection.
        /// </summary>
        public void SetSSLStream(VConnection conn)
        {
            SslStream sslStream = new SslStream(m_stream, false, conn.ValidateServerCertificate, conn.SelectLocalCertificate);
            sslStream.AuthenticateAsClient(m_host, null, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
            m_stream = sslStream;
        }

        #endregion

        #region Send

        /// <summary>
        /// Buffers one byte.
        /// </summary>
        public void SendChar(int value)
        {
            if (m_outLength == m_outBuffer.Length)
            {
                FlushBuffer();
            }
            m_outBuffer[m_outLength++] = (byte)value;
        }

        /// <summary>
        /// Buffers the low 16 bits, most significant byte first.
        /// </summary>
        public void SendInteger2(int value)
        {
            SendChar(value >> 8);
            SendChar(value);
        }

        /// <summary>
        /// Buffers a 32-bit integer, most significant byte first.
        /// </summary>
        public void SendInteger4(int value)
        {
            SendChar(value >> 24);
            SendChar(value >> 16);
            SendChar(value >> 8);
            SendChar(value);
        }

        /// <summary>
        /// Buffers a 64-bit integer, most significant byte first.
        /// </summary>
        public void SendInteger8(long value)
        {
            SendInteger4((int)(value >> 32));
            SendInteger4((int)value);
        }

        /// <summary>
        /// Buffers all of buffer.
        /// </summary>
        public void Send(byte[] buffer)
        {
            Send(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Buffers length bytes of buffer from offset; a block larger than the buffer is written
        /// straight through after what is buffered.
        /// </summary>
        public void Send(byte[] buffer, int offset, int length)
        {
            if (m_outLength + length > m_outBuffer.Length)
            {
                FlushBuffer();
            }
            if (length >= m_outBuffer.Length)
            {
                EnsureOpen();
                m_stream.Write(buffer, offset, length);
            }
            else
            {
                Buffer.BlockCopy(buffer, offset, m_outBuffer, m_outLength, length);
                m_outLength += length;
            }
        }

        /// <summary>
        /// Sends everything buffered to the server.
        /// </summary>
        public void flush()
        {
            FlushBuffer();
            m_stream.Flush();
        }

        private void FlushBuffer()
        {
            EnsureOpen();
            if (m_outLength > 0)
            {
                int length = m_outLength;
                m_outLength = 0;
                m_stream.Write(m_outBuffer, 0, length);
            }
        }

        #endregion

        #region Receive

        /// <summary>
        /// Reads one byte (0-255).
        /// </summary>
        /// <exception cref="IOException">The connection failed or the server closed it.</exception>
        public int ReceiveChar()
        {
            if (m_inPos == m_inLength)
            {
                FillBuffer();
            }
            return m_inBuffer[m_inPos++];
        }

        /// <summary>
        /// Reads a signed integer of size bytes (1, 2 or 4), most significant byte first.
        /// </summary>
        public int ReceiveIntegerR(int size)
        {
            int value = 0;
            for (int i = 0; i < size; i++)
            {
                value = (value << 8) | ReceiveChar();
            }
            // Shorter values are sign-extended, so a 2-byte -1 reads as -1.
            int shift = 32 - 8 * size;
            return shift > 0 ? (value << shift) >> shift : value;
        }

        /// <summary>
        /// Reads a 64-bit integer, most significant byte first.
        /// </summary>
        public long ReceiveLong()
        {
            long high = (uint)ReceiveIntegerR(4);
            long low = (uint)ReceiveIntegerR(4);
            return (high << 32) | low;
        }

        /// <summary>
        /// Reads exactly length bytes into buffer at offset.
        /// </summary>
        public void Receive(byte[] buffer, int offset, int length)
        {
            while (length > 0)
            {
                if (m_inPos == m_inLength)
                {
                    // A large block skips the buffer.
                    if (length >= m_inBuffer.Length)
                    {
                        int read = ReadStream(buffer, offset, length);
                        offset += read;
                        length -= read;
                        continue;
                    }
                    FillBuffer();
                }
                int count = Math.Min(length, m_inLength - m_inPos);
                Buffer.BlockCopy(m_inBuffer, m_inPos, buffer, offset, count);
                m_inPos += count;
                offset += count;
                length -= count;
            }
        }

        /// <summary>
        /// Reads a zero-terminated UTF-8 string; the terminator is consumed and not returned.
        /// </summary>
        public string ReceiveString()
        {
            MemoryStream bytes = null;
            while (true)
            {
                if (m_inPos == m_inLength)
                {
                    FillBuffer();
                }
                int end = Array.IndexOf(m_inBuffer, (byte)0, m_inPos, m_inLength - m_inPos);
                if (end >= 0)
                {
                    string result;
                    if (bytes == null)
                    {
                        result = Encoding.UTF8.GetString(m_inBuffer, m_inPos, end - m_inPos);
                    }
                    else
                    {
                        bytes.Write(m_inBuffer, m_inPos, end - m_inPos);
                        result = Encoding.UTF8.GetString(bytes.GetBuffer(), 0, (int)bytes.Length);
                    }
                    m_inPos = end + 1;
                    return result;
                }
                bytes = bytes ?? new MemoryStream();
                bytes.Write(m_inBuffer, m_inPos, m_inLength - m_inPos);
                m_inPos = m_inLength;
            }
        }

        /// <summary>
        /// Reads exactly length bytes as UTF-8 text, zero bytes included.
        /// </summary>
        public string ReceiveString(int length)
        {
            byte[] bytes = new byte[length];
            Receive(bytes, 0, length);
            return Encoding.UTF8.GetString(bytes);
        }

        private void FillBuffer()
        {
            m_inLength = ReadStream(m_inBuffer, 0, m_inBuffer.Length);
            m_inPos = 0;
        }

        /// <summary>
        /// Reads at least one byte from the network. A receive timeout comes out as an IOException
        /// whose inner exception is a SocketException with SocketError.TimedOut.
        /// </summary>
        private int ReadStream(byte[] buffer, int offset, int length)
        {
            EnsureOpen();
            int read;
            try
            {
                read = m_stream.Read(buffer, offset, length);
            }
            catch (IOException ex) when (m_receiveTimeout > 0 && ex.InnerException is SocketException
                && ((SocketException)ex.InnerException).SocketErrorCode == SocketError.WouldBlock)
            {
                // Mono reports an expired receive timeout as WouldBlock.
                throw new IOException(ex.Message, new SocketException((int)SocketError.TimedOut));
            }
            if (read <= 0)
            {
                throw new EndOfStreamException("The server closed the connection.");
            }
            return read;
        }

        #endregion

        #region Close

        /// <summary>
        /// Closes the TLS stream, if any, and the socket. Later reads and writes throw
        /// IOException.
        /// </summary>
        public void Close()
        {
            if (m_isClosed)
            {
                return;
            }
            m_isClosed = true;
            try
            {
                m_stream.Close();
            }
            catch (IOException)
            {
                // The peer may already be gone; the socket is closed below either way.
            }
            finally
            {
                m_socket.Close();
            }
        }

        private void EnsureOpen()
        {
            if (m_isClosed)
            {
                throw new IOException("The connection is closed.");
            }
        }

        #endregion
    }
}
