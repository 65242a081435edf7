namespace Melnolia.Data.Internal.IO
{
    //
    // The type of messages that can be exchanged between a client and the backend.
    // The protocol string associated with each uses its first lower-case character.
    public enum MessageType
    {
        //
        // Server messages.
        //
        AuthCrypt = 0x00,
        /// <summary>
        /// Values 0x00 to 0x23 are server messages, 0x24 to 0x34 are client requests and 0x35 up
        /// are client-side errors. A new value must go into its own group.
        /// </summary>
        AuthGSS = 0x01,
        AuthGSSContinue = 0x02,
        AuthK5 = 0x03,
        AuthHash = 0x04,
        AuthOk = 0x05,
        AuthPassword = 0x06,
        AuthPasswordChanged = 0x07,
        AuthPasswordExpired = 0x08,
        AuthPasswordGrace = 0x09,
        AuthSCM = 0x0a,

        /// <summary>
        /// These values are internal indexes, not protocol bytes; the protocol character is taken
        /// from the name.
        /// </summary>
        BindComplete = 0x0b,
        CloseComplete = 0x0c,
        CommandComplete = 0x0d,
        CommandDescription = 0x0e,
        CopyIn = 0x0f,
        DataRow = 0x10,
        EmptyQuery = 0x11,
        EndOfBatch = 0x12,

        Error = 0x13,
        KeyData = 0x14,
        NoData = 0x15,

        Notice = 0x16,
        Notification = 0x17,
        ParameterDescription = 0x18,
        ParameterStatus = 0x19,

        ParseComplete = 0x1a,
        PortalSuspended = 0x1b,
        ReadyForQuery = 0x1c,
        RowDescription = 0x1d,

        ServerEndOfBatch = 0x1e,
        ServerCopyData = 0x1f,
        ServerCopyDone = 0x20,

        VerifyFiles = 0x21,
        WriteFile = 0x22,

        LoadBalanceResponse = 0x23,

        //
        // Client requests.
        //
        Bind = 0x24,
        CancelRequest = 0x25,
        Close = 0x26,
        /// <summary>
        /// ClientEndOfBatch and ServerEndOfBatch are kept apart because each side sends its own end
        /// marker.
        /// </summary>
        ClientEndOfBatch = 0x27,
        ClientCopyData = 0x28,
        ClientCopyDone = 0x29,
        CopyFail = 0x2a,
        Describe = 0x2b,
        Execute = 0x2c,
        Flush = 0x2d,
        Parse = 0x2e,


        Password = 0x2f,


        SimpleQuery = 0x30,
        SSLRequest = 0x31,
        Startup = 0x32,
        Sync = 0x33,
        Terminate = 0x34,

        //
        // In-band errors raised by the client while serializing requests.
        //
        CopyError = 0x35,
        LoadFile = 0x36,

        /// <summary>
        /// Sent by the client; its reply is LoadBalanceResponse, 0x23.
        /// </summary>
        LoadBalanceRequest = 0x37,

        //
        // Server message: MD5 password authentication request.
        //
        AuthMD5 = 0x38
    }

}
