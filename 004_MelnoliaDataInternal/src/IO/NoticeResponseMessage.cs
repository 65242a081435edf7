/*
 * Reads a server notice into a ServerErrorData, using the logger's level as captured when the
 * message was built. The body is a series of fields, each a code byte followed by a string, and it
 * ends with a zero byte. The fields are rebuilt into one raw string before parsing.
 */
using Melnolia.Data.Internal.Util;
using System.Security.Cryptography;
using Melnolia.Data.Internal.DotNetDSI;
using System;

namespace Melnolia.Data.Internal.IO
{
	class NoticeResponseMessage : ResponseMessage
    {
        string m_noticeRaw;
        ServerErrorData m_notice;
        LogLevel m_logLevel;

        /// <summary>
        /// Only the log level is kept, and it is read once here.
        /// </summary>
        public NoticeResponseMessage(VStream vStream, ILogger log) : base(vStream) 
        {
            m_logLevel = log.Level;
        }

        internal override void buildMessage(int remainingLength)
        {
            int readByte = m_vStream.ReceiveChar();
            m_noticeRaw = "";
            while (readByte != 0)
            {
                // Each field is written back as its code, its value and a NUL; fields 'S' "NOTICE"
                // and 'M' "hi" give "SNOTICE\0Mhi\0\0" once the final zero has been appended.
                m_noticeRaw += (char)readByte + m_vStream.ReceiveString() + "\0";
                readByte = m_vStream.ReceiveChar();
            }

            // The final zero byte is appended too, so the raw string ends with an empty terminator
            // field.
            m_noticeRaw += (char)readByte;

            m_notice = new ServerErrorData(m_noticeRaw, m_logLevel);
        }

        public ServerErrorData Notice
        {
            get { return m_notice; }
        }

        public override MessageType Type
        {
            get { return MessageType.Notice; }
        }
    }
}
