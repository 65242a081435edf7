/*
 * Reads an asynchronous notification: a 4-byte process id, then a condition name and its info
 * string, returned by getters.
 */
using System;
using Melnolia.Data.Internal.Util;

namespace Melnolia.Data.Internal.IO
{
	class NotificationResponseMessage : ResponseMessage
    {
        private int m_pid;
        private string m_condition;
        private string m_info;

        public NotificationResponseMessage(VStream vStream) : base(vStream) { }

        /// <summary>
        /// The three reads follow the wire order: pid, condition, info.
        /// </summary>
        internal override void buildMessage(int remainingLength)
        {
            m_pid = m_vStream.ReceiveIntegerR(4);
            m_condition = m_vStream.ReceiveString();
            m_info = m_vStream.ReceiveString();
        }

        public override MessageType Type
        {
            get { return MessageType.Notification; }
        }

        public int getPID() { return m_pid; }
        public string getConditionName() { return m_condition; }
        public string getConditionInfo() { return m_info; }
    }
}
