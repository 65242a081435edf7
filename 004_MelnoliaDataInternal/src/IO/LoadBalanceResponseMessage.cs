using Melnolia.Data.Internal.Util;
using System;

namespace Melnolia.Data.Internal.IO
{
	/// <summary>
    /// This is the message returned from the server that tells the client that this connection
    /// should be rejected and the client should attempt to connect to a different node.
    /// </summary>
    class LoadBalanceResponseMessage : ResponseMessage
    {
        string m_host;
        

        public LoadBalanceResponseMessage(VStream vStream) : base(vStream) { }

        /// <summary>
        /// Port comes before the host string on the wire, so these reads must keep this order.
        /// </summary>
        internal override void buildMessage(int remainingLength)
        {
            Port = m_vStream.ReceiveIntegerR(4);
            m_host = m_vStream.ReceiveString();
        }

        public override MessageType Type
        {
            get { return MessageType.LoadBalanceResponse; }
        }

        public int Port { get; private set; }
        public string Host { get { return m_host; } }
    }
}
