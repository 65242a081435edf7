using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using Melnolia.Data.MelnoliaClient;
using Melnolia.Data.Internal.Util;
using Melnolia.Data.Internal.Core;
using Melnolia.Data.Internal.DataEngine;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.IO
{
    #region Request Messages

    /// <summary>
    /// Wraps one SQL string sent as a single 'Q' message; the text may hold several statements.
    /// </summary>
    internal class SimpleQueryRequestMessage : RequestMessage
    {
        public SimpleQueryRequestMessage(string sql)
            : base()
        {
            this.m_sql = sql;
        }

        public string getSQL()
        {
            return m_sql;
        }

        override public void send(VStream vStream)
        {
            // Embedded NUL characters are rewritten as the escape text \000 because the message
            // body is NUL-terminated and a raw NUL would end the query early.
            byte[] sqlBytes = ProtocolUtils.EncodeUTF8(m_sql.Replace("\0", "\\000"));
            int length = sqlBytes.Length;
            vStream.SendChar('Q');
            // The length field counts itself (4 bytes) and the trailing NUL (1 byte) but not the
            // type byte; a 20-byte query gives 25.
            vStream.SendInteger4(5 + length);
            vStream.Send(sqlBytes);
            vStream.SendChar('\0');
        }

        public override MessageType Type
        {
            get
            {
                return MessageType.SimpleQuery;
            }
        }

        private string m_sql;
    }

    /// <summary>
    /// The startup message has no leading type byte, so its first field is the length.
    /// </summary>
    internal class StartupRequestMessage : RequestMessage
    {
        public StartupRequestMessage(string[][] connectionParams)
            : base()
        {
            this.m_params = connectionParams;
        }

        override public void send(VStream vStream)
        {
            // Starts at 8 for the length field (4) plus the major and minor version fields (2
            // each).
            int bodyLength = 8;
            byte[][] encodedParams = new byte[m_params.Length * 2][];

            for (int i = 0; i < m_params.Length; i++)
            {
                encodedParams[i * 2] = Encoding.UTF8.GetBytes(m_params[i][0]);
                // Every parameter except protocol_version is sent as UTF-8 text; that one is
                // replaced by the connection's effective version in binary form, and the value in
                // the array is ignored.
                if (!m_params[i][0].Equals("protocol_version"))
                {
                    encodedParams[i * 2 + 1] = Encoding.UTF8.GetBytes(m_params[i][1]);
                }
                else
                {
                    // the protocol version is sent as a big-endian binary value
                    byte[] version = BitConverter.GetBytes(vStream.Connection.EffectiveProtocolVersion);
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(version);
                    }
                    encodedParams[i * 2 + 1] = version;
                }
                // Each pair adds name bytes + NUL + value bytes + NUL; "user"/"bob" adds 5 + 4 =
                // 9.
                bodyLength += encodedParams[i * 2].Length + 1 + encodedParams[i * 2 + 1].Length + 1;
            }
            // Accounts for the final NUL that ends the parameter list.
            bodyLength++;

            // The header version comes from FixedProtocolVersion, which can differ from the
            // EffectiveProtocolVersion sent in the protocol_version parameter.
            int protoVer = vStream.Connection.FixedProtocolVersion;

            vStream.SendInteger4(bodyLength); // holds the bodyLength + 4 bytes holding the total length
            vStream.SendInteger2(ProtocolUtils.protocolMajorVersion(protoVer));
            vStream.SendInteger2(ProtocolUtils.protocolMinorVersion(protoVer));
            for (int i = 0; i < encodedParams.Length; i++)
            {
                vStream.Send(encodedParams[i]);
                vStream.SendChar('\0');
            }
            // This extra NUL ends the list; bodyLength counts it.
            vStream.SendChar('\0');
        }

        public override MessageType Type
        {
            get
            {
                return MessageType.Startup;
            }
        }

        private string[][] m_params;
    }

    /// <summary>
    /// Asks the server to close the session; the body is empty, so the length is just the 4-byte
    /// length field.
    /// </summary>
    internal class TerminateRequestMessage : RequestMessage
    {
        public TerminateRequestMessage() : base() { }

        public override void send(VStream vStream)
        {
            vStream.SendChar('X');
            vStream.SendInteger4(4);
        }

        public override MessageType Type
        {
            get
            {
                return MessageType.Terminate;
            }
        }
    }

    /// <summary>
    /// Ends an extended-query sequence; the server replies with ReadyForQuery.
    /// </summary>
    internal class SyncRequestMessage : RequestMessage
    {
        public SyncRequestMessage() : base() { }

        override public void send(VStream vStream)
        {
            vStream.SendChar('S');
            vStream.SendInteger4(4);
        }

        public override MessageType Type
        {
            get
            {
                return MessageType.Sync;
            }
        }
    }

    /// <summary>
    /// Sends the names and sizes of local files so the server can check them before a load.
    /// </summary>
    internal class VerifiedFilesRequestMessage : RequestMessage
    {
        public VerifiedFilesRequestMessage(IList<FileInfo> files) : base()
        {
            this.m_files = files;
        }

        override public void send(VStream vStream)
        {
            byte[][] fileNames = new byte[m_files.Count][];
            // 6 covers the length field (4) and file count (2); each file adds 9 for its NUL
            // terminator (1) and 8-byte size, plus its name bytes.
            int length = 6 + 9 * m_files.Count;
            for (int i = 0; i < m_files.Count; i++)
            {
                fileNames[i] = ProtocolUtils.EncodeUTF8(m_files[i].FullName);
                length += fileNames[i].Length;
            }

            vStream.SendChar('F');
            vStream.SendInteger4(length);
            // The count is cast to ushort, so the list must hold fewer than 65536 files or the
            // count field wraps.
            vStream.SendInteger2((ushort)m_files.Count);

            for (int i = 0; i < m_files.Count; i++)
            {
                vStream.Send(fileNames[i]);
                vStream.SendChar('\0');
                vStream.SendInteger8(m_files[i].Length);
            }
        }

        public override MessageType Type
        {
            get
            {
                return MessageType.VerifyFiles;
            }
        }

        private IList<FileInfo> m_files;
    }

    /// <summary>
    /// The length is 8 and no type byte is sent; the two 16-bit values form the code that marks
    /// this as an SSL request rather than a startup message.
    /// </summary>
    internal class SSLRequestMessage : RequestMessage
    {
        public SSLRequestMessage() : base() { }

        public override void send(VStream vStream)
        {
            vStream.SendInteger4(8);
            vStream.SendInteger2(1234);
            vStream.SendInteger2(5679);
        }

        public override MessageType Type
        {
            get { return MessageType.SSLRequest; }
        }
    }

    #endregion /** Request Messages */


    #region Response Messages

    /// <summary>
    /// "Ready For Query" message notifying of end of execution. Connections
    /// must not be reused until after receiving a ReadyForQueryResponseMessage.
    /// </summary>
    internal class ReadyForQueryResponseMessage : ResponseMessage
    {
        public ReadyForQueryResponseMessage(VStream vStream) : base(vStream) { }

        internal override void buildMessage(int remainingLength)
        {
            // The body must be exactly the one transaction-state byte; any other length means the
            // reader is out of step with the stream.
            if (remainingLength != 1)
            {
                throw new IOException("Protocol Error. Expected 1 byte left in message, but actual length is " + remainingLength);
            }
            TxnState = (char)m_vStream.ReceiveChar();
        }

        public override MessageType Type
        {
            get
            {
                return MessageType.ReadyForQuery;
            }
        }

        public char TxnState { get; private set; }
    }

    /// <summary>
    /// Contains descriptions of columns in a row fetch response.
    /// </summary>
    internal class RowDescriptionResponseMessage : DescriptionResponseMessage
    {
        public RowDescriptionResponseMessage(VStream vStream, VConnection conn) : base(vStream)
        {
            this.m_conn = conn;
        }

        /// <summary>
        /// Reads the column count, then the type pool, then one fixed-order record per column;
        /// every field must be read even when unused, or the stream loses its place.
        /// </summary>
        internal override void buildMessage(int remainingLength)
        {
            m_numColumns = m_vStream.ReceiveIntegerR(2);
            if (m_numColumns > 0)
            {
                ReadTypePool();
                m_rowDescription = new List<IColumn>(m_numColumns);
                for (int i = 0; i < m_numColumns; i++)
                {
                    // Get Column Name
                    string colName = m_vStream.ReceiveString();
                    // Schema and table names are present on the wire only when this value is
                    // non-zero; otherwise both stay empty strings.
                    long info = m_vStream.ReceiveLong();
                    string schemaName = "";
                    string tableName = "";
                    if (info != 0)
                    {
                        schemaName = m_vStream.ReceiveString();
                        tableName = m_vStream.ReceiveString();
                    }
                    m_vStream.ReceiveIntegerR(2);
                    // Get type information
                    MelnoliaDBTypeDesc type = ReadNextTypeInfo();
                    // Get Type Length
                    m_vStream.ReceiveIntegerR(2);
                    // Get Type Precision
                    int typePrec = m_vStream.ReceiveIntegerR(2);
                    // Get Type Scale
                    int typeScale = m_vStream.ReceiveIntegerR(2);
                    // Get Type Modifier
                    int typeMod = m_vStream.ReceiveIntegerR(4);
                    // Get Format Code
                    int formatCode = m_vStream.ReceiveIntegerR(2);
                    // A binary-format NUMERIC with modifier -1 has no precision or scale to
                    // decode, so it is rejected before any row is read.
                    if (type.getBaseTypeOid() == MelnoliaTypes.NUMERIC && formatCode == 1 && typeMod == -1)
                    {
                        throw new System.NotSupportedException("Numeric types may not be accessed in binary transfer mode with this version of the server. Please upgrade to version 11.1 or greater, or turn off binary transfer mode.");
                    }
                    // A column whose description cannot be built passes its error to the caller, so
                    // RowDescription never holds fewer entries than m_numColumns.
                    m_rowDescription.Add(new Melnolia.Data.Internal.DataEngine.ColumnDescription(colName, schemaName, tableName, m_conn.Database,
                            type.getBaseTypeOid(), typePrec, typeScale, typeMod, formatCode, type.getTypeName(typeMod)));
                }                
            }
        }

        /// <summary>
        /// Returns an Object array containing the Type and RowDescription information wrapped in a string 
        /// for debug logging purposes
        /// </summary>
        /// <returns>An Object array containing the Type and RowDescription information wrapped in a string 
        /// </returns>
        public object[] GetDebugInfo()    
        {
            object[] result = new object[2];
               
            StringBuilder description = new StringBuilder();
            
            // m_rowDescription is null when the column count was zero, so this throws in that
            // case.
            foreach (Melnolia.Data.Internal.DataEngine.ColumnDescription col in this.m_rowDescription)
            {
                description.Append("\n\t" + col.ToDebugString());
            }
            result[0] = this.Type;
            result[1] = description.ToString();
            return result;
        }
        
        public override MessageType Type
        {
            get
            {
                return MessageType.RowDescription;
            }
        }

        public IList<IColumn> RowDescription
        {
            get
            {
                return m_rowDescription;
            }
        }

        private IList<IColumn> m_rowDescription;
        private int m_numColumns;
        private VConnection m_conn;
    }

    internal class VerifyFilesResponseMessage : ResponseMessage
    {
        public VerifyFilesResponseMessage(VStream vStream) : base(vStream) { }

        internal override void buildMessage(int remainingLength)
        {
            // The reply lists the input file names, then the rejections file name and the
            // exceptions file name, in that order.
            int numFiles = m_vStream.ReceiveIntegerR(2);
            m_inputFiles = new string[numFiles];
            for (int i = 0; i < numFiles; i++)
            {
                m_inputFiles[i] = m_vStream.ReceiveString();
            }
            m_rejectionsFile = m_vStream.ReceiveString();
            m_exceptionsFile = m_vStream.ReceiveString();
        }

        public string[] InputFileNames { get { return m_inputFiles; } }

        public string RejectionsFileName { get { return m_rejectionsFile; } }

        public string ExceptionsFileName { get { return m_exceptionsFile; } }

        public override MessageType Type
        {
            get
            {
                return MessageType.VerifyFiles;
            }
        }

        private string[] m_inputFiles;
        private string m_rejectionsFile;
        private string m_exceptionsFile;
    }

    #endregion /** Response Messages */

    /// <summary>
    /// Runs the client side of a Kerberos exchange through SSPI; Dispose must be called to release
    /// the credentials handle once EstablishTGT has succeeded.
    /// </summary>
    internal class SspiAuthenticator : IDisposable
    {
        private ProtocolStream ProtocolStream;
        private Timestamp ExpireTime;
        private _SecHandle Creds;
        private bool CredsAllocated;
        private string Spn;

        /// <summary>
        /// Releases the memory that the security package allocates for an output buffer described in the SecBufferDesc structure.
        /// </summary>
        [DllImport("Secur32.dll", EntryPoint = "FreeContextBuffer", SetLastError = true)]
        private static extern int FreeSspiManagedSecBuffer(IntPtr secBufferPtr);

        /// <summary>
        /// Releases a credentials handle. The handle is no longer valid after this call.
        /// </summary>
        [DllImport("Secur32.dll", SetLastError = true)]
        static extern int FreeCredentialsHandle(ref _SecHandle creds);

        /// <summary>
        /// Frees a security context. The function gives token a chance to clean up any resources it might be using before releasing the security context.
        /// Call the FreeContextBuffer function to free the memory allocated for each buffer.
        /// </summary>
        [DllImport("Secur32.dll", SetLastError = true)]
        private static extern int DeleteSecurityContext(ref _SecHandle context);

        /// <summary>
        /// Acquires a handle to preexisting credentials of a security principal. The preexisting credentials are available only if the credentials have been 
        /// explicitly configured in the operating system. Credentials cannot be acquired from a smart card or by interacting with the user.
        /// </summary>
        [DllImport("Secur32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int AcquireCredentialsHandle(string principalName, string sspiPackageName, uint credentialUsageMask,
            IntPtr loginId, IntPtr extraSspiPkgData, IntPtr notUsed1, IntPtr notUsed2, ref _SecHandle credentials, out Timestamp expireTime);

        /// <summary>
        /// Initiates the client side, outbound security context from a credential handle. The function is used to build a security context between the 
        /// client application and a remote peer. Upon successful completion, the function returns an output token that is passed to the remote peer, which in turn 
        /// passes the token to its local security package calling the AcceptSecurityContext function.
        /// </summary>
        [DllImport("Secur32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int InitializeSecurityContext(ref _SecHandle credentials, ref _SecHandle context, string servicePrincipalName, uint contextRequestFlags,
            uint notUsed1, uint byteOrdering, ref SecBufferDesc inputBuffersDesc, uint notUsed2, ref _SecHandle newContext, ref SecBufferDesc outputBuffersDesc,
            out uint grantedRequestFlags, out Timestamp expireTime);

        /// <summary>
        /// Initiates the client side, outbound security context from a credential handle. The function is used to build a security context between the 
        /// client application and a remote peer. Upon successful completion, the function returns an output token that is passed to the remote peer, which in turn 
        /// passes the token to its local security package via a call to the AcceptSecurityContext function. This overload is used for the first call, before a context exists.
        /// </summary>
        [DllImport("Secur32.dll", EntryPoint = "InitializeSecurityContext", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int InitializeSecurityContextFirstTime(ref _SecHandle credentials, IntPtr nullContext, string servicePrincipalName,
            uint contextRequestFlags, uint notUsed1, uint byteOrdering, IntPtr nullInputBuffersDesc, uint notUsed2, out _SecHandle newContext,
            out SecBufferDesc outputBuffersDesc, out uint grantedRequestFlags, out Timestamp expireTime);


        private struct SecBuffer
        {
            public uint Size;
            public uint Type;
            public IntPtr Address;
        }

        private struct SecBufferDesc
        {
            public uint Version;
            public uint NumBuffers;
            public IntPtr FirstBufferAddress;
        }

        private struct Timestamp
        {
            public uint Lower;
            public int Upper;
        }

        /// <summary>
        /// Represent the state of a security context between an initiator and an acceptor if an SSPI or SASL security service is used.
        /// </summary>
        internal struct _SecHandle
        {
            public IntPtr Lower;
            public IntPtr Upper;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SspiAuthenticator(ProtocolStream p)
        {
            this.ProtocolStream = p;
            Creds = new _SecHandle();
            ExpireTime = new Timestamp();
            // The service principal name takes the form service/host, built from the connection
            // settings.
            Spn = ProtocolStream.Connection.KerberosServiceName + "/" + ProtocolStream.Connection.KerberosHostName;
            CredsAllocated = false;
        }

        /// <summary>
        /// Establishes the client side of the connection with Kerberos.
        /// </summary>
        public void EstablishTGT()
        {
            // 2 asks for outbound credentials for the current logged-on user, since the principal
            // is empty.
            int errorCode = AcquireCredentialsHandle(string.Empty, "kerberos", 2,
                IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref Creds, out ExpireTime);
            if (errorCode != 0)
                throw new Win32Exception();
            CredsAllocated = true;
        }

        /// <summary>
        /// Get the service ticket from the KDC (Key Distribution Center) for the database.
        /// </summary>
        public void EstablishServiceTicket()
        {
            // Mutual authentication and delegation are requested, and SSPI allocates the output
            // token, which must later be released with FreeContextBuffer rather than FreeHGlobal.
            uint requestFlags = 0x100 /*ISC_REQ_ALLOCATE_MEMORY*/ | 2 /* ISC_REQ_MUTUAL_AUTH */ | 1 /*ISC_REQ_DELEGATE*/;

            int errorCode = 0;
            SecBuffer initialInputBuffer = new SecBuffer();
            SecBufferDesc initialInputBuffersDesc = new SecBufferDesc();
            InitializeSecBuffer(new byte[0], ref initialInputBuffer, ref initialInputBuffersDesc);
            _SecHandle newContext;
            uint grantedRequestFlags;
            Timestamp expireTime;

            // the first call to InitializeSecurityContext
            errorCode = InitializeSecurityContextFirstTime(ref Creds,
                IntPtr.Zero, Spn, requestFlags, 0, 0, IntPtr.Zero, 0, out newContext,
                out initialInputBuffersDesc, out grantedRequestFlags, out expireTime);

            try
            {
                // ISC_REQ_ALLOCATE_MEMORY causes the function to allocate a new output buffer for the generated message
                while (errorCode == 0x90312 /* SEC_I_CONTINUE_NEEDED */)
                {
                    // The token is copied into managed memory and its SSPI buffer freed before
                    // sending, so no native buffer outlives this round even if the send throws.
                    initialInputBuffer = (SecBuffer)Marshal.PtrToStructure(initialInputBuffersDesc.FirstBufferAddress, initialInputBuffer.GetType());
                    byte[] t = new byte[initialInputBuffer.Size];
                    Marshal.Copy(initialInputBuffer.Address, t, 0, t.Length);
                    FreeOutputSecBuffer(ref initialInputBuffer, ref initialInputBuffersDesc); // cleanup the buffers allocated for the output of the previous call

                    ProtocolStream.SendMessage(new PasswordRequestMessage(t));
                    AuthGSSContinueResponseMessage response = (AuthGSSContinueResponseMessage)ProtocolStream.ReadExpectedMessage(MessageType.AuthGSSContinue);

                    t = response.GssBuffer;
                    SecBuffer nextInputBuffer = new SecBuffer();
                    SecBufferDesc nextInputBuffersDesc = new SecBufferDesc();
                    InitializeSecBuffer(t, ref nextInputBuffer, ref nextInputBuffersDesc);

                    // Output buffers are allocated by ISC_REQ_ALLOCATE_MEMORY
                    InitializeSecBuffer(new byte[0], ref initialInputBuffer, ref initialInputBuffersDesc);

                    errorCode = InitializeSecurityContext(ref Creds, ref newContext, Spn, grantedRequestFlags, 0, 0,
                        ref nextInputBuffersDesc, 0, ref newContext, ref initialInputBuffersDesc, out grantedRequestFlags, out expireTime);

                    // Free buffer allocated by InitSecBuffer - will be reallocated at start of loop if required
                    FreeInputSecBuffer(ref nextInputBuffer, ref nextInputBuffersDesc);
                }

                // Only a zero status counts as success; anything else after the loop throws.
                if (errorCode != 0)
                    throw new Win32Exception();
            }
            finally
            {
                FreeOutputSecBuffer(ref initialInputBuffer, ref initialInputBuffersDesc);
                // The context is deleted once the ticket exchange is done; only the credentials
                // handle is kept.
                DeleteSecurityContext(ref newContext);
            }
        }

        /// <summary>
        /// Using the byte[] retrieved from the server, intialize a SecBuffer and SecBufferDesc for InitializeSecurityContext
        /// </summary>
        private static void InitializeSecBuffer(byte[] tokenData, ref SecBuffer buffer, ref SecBufferDesc bufferDesc)
        {
            // A zero-length token leaves the address null, and the free routines rely on Size
            // being 0 to skip it.
            buffer.Type = 2;  // security token is set to SECBUFFER_TOKEN
            buffer.Size = (uint)tokenData.Length;
            if (tokenData.Length != 0)
            {
                // allocate "unmanaged" memory
                IntPtr ptrToBuffer = Marshal.AllocHGlobal(tokenData.Length);
                // as the name suggests, Copy copies the data from the managed byte[] to the unmanaged memory pointer we just allocated
                Marshal.Copy(tokenData, 0, ptrToBuffer, tokenData.Length);
                buffer.Address = ptrToBuffer;
            }
            else
            {
                buffer.Address = IntPtr.Zero;
            }

            // allocate an unmanaged security buffer descriptor since we are using unmanaged code
            bufferDesc.NumBuffers = 1; // always 1 for kerberos
            bufferDesc.Version = 0; // always 0 for kerberos

            // The descriptor points at a copy of the buffer struct in unmanaged memory, so
            // changing the managed struct afterwards does not affect what SSPI sees.
            IntPtr ptrSecBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(buffer)); // allocating the appropriate amount of memory for the security buffer
            Marshal.StructureToPtr(buffer, ptrSecBuffer, false); // converting the structure to a pointer
            bufferDesc.FirstBufferAddress = ptrSecBuffer; // pointer to AuthGSS token
        }

        /// <summary>
        /// Frees the buffers allocated for the input (token) by InitializeSecBuffer.
        /// </summary>
        private void FreeInputSecBuffer(ref SecBuffer buffer, ref SecBufferDesc bufferDesc)
        {
            // a size of 0 indicates sending no token - check if buffer.Size > 0
            if (buffer.Size > 0)
            {
                Marshal.FreeHGlobal(buffer.Address);
                buffer.Address = IntPtr.Zero;
            }
            if (bufferDesc.NumBuffers > 0)
            {
                Marshal.FreeHGlobal(bufferDesc.FirstBufferAddress);
                bufferDesc.FirstBufferAddress = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Frees the buffers allocated for the output (token) by InitializeSecurityContext.
        /// </summary>
        private void FreeOutputSecBuffer(ref SecBuffer buffer, ref SecBufferDesc bufferDesc)
        {
            // NumBuffers is reset to 0 after freeing, so a second call on the same descriptor does
            // nothing.
            if (bufferDesc.NumBuffers > 0)
            {
                // reallocated by ISC on every loop iteration
                if (buffer.Size > 0)
                {
                    FreeSspiManagedSecBuffer(buffer.Address);
                    buffer.Address = IntPtr.Zero;
                    buffer.Size = 0;
                }

                Marshal.FreeHGlobal(bufferDesc.FirstBufferAddress);
                bufferDesc.FirstBufferAddress = IntPtr.Zero;
                bufferDesc.NumBuffers = 0;
            }
        }

        /// <summary>
        /// Releases or frees the occupied memory of a class. Implements IDisposable.
        /// </summary>
        public void Dispose()
        {
            // The flag stops the handle from being freed twice or freed when it was never
            // acquired.
            if (CredsAllocated)
                FreeCredentialsHandle(ref Creds);
            CredsAllocated = false;
        }
    }
}
