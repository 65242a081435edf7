/*
 * Reads a ParameterStatus reply, a name string followed by a value string, and exposes both as
 * properties.
 */
using System;
using Melnolia.Data.Internal.Util;

namespace Melnolia.Data.Internal.IO
{
	class ParameterStatusResponseMessage : ResponseMessage
    {
        private string m_name;
        private string m_value;

        public ParameterStatusResponseMessage(VStream vStream) : base(vStream) { }

        /// <summary>
        /// The name is read before the value, matching the order on the wire.
        /// </summary>
        internal override void buildMessage(int remainingLength)
        {
            m_name = m_vStream.ReceiveString();
            m_value = m_vStream.ReceiveString();
        }

        public string ParameterName
        {
            get { return m_name; }
        }

        public string ParameterValue
        {
            get { return m_value; }
        }

        public override MessageType Type
        {
            get { return MessageType.ParameterStatus; }
        }
    }
}
