/*
 * Splits protocol messages into requests and responses: a request writes itself to a VStream in
 * send, and a response keeps the VStream it was built with and reads its body in buildMessage.
 */
using System;

namespace Melnolia.Data.Internal.IO
{
    internal abstract partial class Message
    {
        public Message()
        {
        }

        public virtual bool IsValid
        {
            get { return true; }
        }
    }

    internal abstract class RequestMessage : Message
    {
        protected RequestMessage()
            : base()
        {
        }

        public abstract void send(VStream vStream);
    }

    internal abstract class ResponseMessage : Message
    {
        internal ResponseMessage(VStream vStream)
        {
            this.m_vStream = vStream;
        }

        /// <summary>
        /// remainingLength is the number of body bytes left to read, which a subclass may check
        /// before it reads from m_vStream.
        /// </summary>
        internal abstract void buildMessage(int remainingLength);

        protected VStream m_vStream;
    }
}
