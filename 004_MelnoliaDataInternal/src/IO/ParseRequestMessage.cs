/*
 * Writes the Parse request that prepares a named statement. The body holds the statement name and
 * the query text as NUL-terminated strings, then a count of parameter type OIDs and the OIDs
 * themselves.
 */
using System;
using Melnolia.Data.Internal.Util;

namespace Melnolia.Data.Internal.IO
{
	class ParseRequestMessage : RequestMessage
    {
        /// <summary>
        /// ParseComplete is the only reply listed as expected for this request.
        /// </summary>
        public static MessageType[] LEGAL_RESPONSE = new MessageType[]{MessageType.ParseComplete};
        private int[] m_parameterTypes;
        private string m_query;
        private string m_name;

        public ParseRequestMessage(string name, string query, int[] parameterTypes)
        {
            m_name = name;
            m_parameterTypes = parameterTypes;
            // The query is sent NUL-terminated, so an embedded NUL would cut it short; each one is
            // replaced with the text \000.
            m_query = query.Replace("\0", "\\000");
        }
        
        public override void send(VStream vStream)
        {
            byte[] m_nameBytes = ProtocolUtils.EncodeUTF8(m_name);
            byte[] m_queryBytes = ProtocolUtils.EncodeUTF8(m_query);
            // For an unnamed statement "SELECT 1" with no parameter types this is
            // 4+0+1+8+1+2+0=16; the type byte is not counted.
            int messageLength = sizeof(int) + m_nameBytes.Length + 1 + m_queryBytes.Length 
                + 1 + sizeof(short) + m_parameterTypes.Length * sizeof(int);

            vStream.SendChar((int)'P');
            vStream.SendInteger4(messageLength);
            vStream.Send(m_nameBytes);
            vStream.SendChar(0);
            vStream.Send(m_queryBytes);
            vStream.SendChar(0);
            // The count goes out as a 16-bit integer followed by one 4-byte OID per parameter.
            vStream.SendInteger2(m_parameterTypes.Length);
            foreach (int type in m_parameterTypes)
            {
                vStream.SendInteger4(type);
            }
        }

        public override MessageType Type
        {
            get { return MessageType.Parse; }
        }
    }
}
