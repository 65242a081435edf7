/*
 * Holds a response whose body is a four-byte salt, read from the stream by buildMessage and
 * exposed through Salt.
 */
using System;

namespace Melnolia.Data.Internal.IO
{
    internal class AuthMD5ResponseMessage : ResponseMessage
    {
        private byte[] m_salt;

        public AuthMD5ResponseMessage(VStream vStream)
            : base(vStream)
        {
            m_salt = new byte[4];
        }

        internal override void buildMessage(int remainingLength)
        {
            // Reads a fixed four bytes whatever remainingLength is; until this runs, Salt returns
            // the zero-filled array.
            m_vStream.Receive(m_salt, 0, 4);
        }

        public byte[] Salt
        {
            get { return m_salt; }
        }

        public override MessageType Type
        {
            get { return MessageType.AuthMD5; }
        }
    }
}
