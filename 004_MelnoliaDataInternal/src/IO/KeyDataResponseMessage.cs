/*
 * Reads the server's key data reply: two 4-byte integers, a process id followed by a key, exposed
 * as properties.
 */
using System;
using Melnolia.Data.Internal.Util;

namespace Melnolia.Data.Internal.IO
{
	class KeyDataResponseMessage : ResponseMessage
    {
        private int m_procId;
        private int m_key;

        public KeyDataResponseMessage(VStream vStream) : base(vStream) { }

        /// <summary>
        /// The two reads must stay in this order; remainingLength is not checked.
        /// </summary>
        internal override void buildMessage(int remainingLength)
        {
            m_procId = m_vStream.ReceiveIntegerR(4);
            m_key = m_vStream.ReceiveIntegerR(4);
        }

        public override MessageType Type
        {
            get { return MessageType.KeyData; }
        }

        public int ServerProcessId { get { return m_procId; } }

        public int Key { get { return m_key; } }
    }
}
