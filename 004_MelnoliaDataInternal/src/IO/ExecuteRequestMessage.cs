/*
 * Builds and writes the Execute request that asks the server to run a named portal. It holds the
 * portal name and a row limit, then writes the type byte, a length, the name as a NUL-terminated
 * string and the limit.
 */
using System;
using Melnolia.Data.Internal.Util;

namespace Melnolia.Data.Internal.IO
{
	class ExecuteRequestMessage : RequestMessage
    {
        private string m_portalName;
        private int m_maxRows;

        public ExecuteRequestMessage(string portalName, int maxRows)
        {
            m_portalName = portalName;
            m_maxRows = maxRows;
        }

        public override void send(VStream vStream)
        {
            byte[] m_portalNameBytes = ProtocolUtils.EncodeUTF8(m_portalName);
            // The length counts itself, the name bytes, the NUL and the row limit, but not the
            // type byte; portal "p1" gives 4+2+1+4=11.
            int messageLength = sizeof(int) + m_portalNameBytes.Length + 1 + sizeof(int);

            // We only want to send the char flag for this message type.
            vStream.SendChar((int)'E');
            vStream.SendInteger4(messageLength);
            vStream.Send(m_portalNameBytes);
            vStream.SendChar(0);
            vStream.SendInteger4(m_maxRows);
        }

        public override MessageType Type
        {
            get { return MessageType.Execute; }
        }
    }
}
