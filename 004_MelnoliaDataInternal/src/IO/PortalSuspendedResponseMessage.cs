/*
 * Handles the PortalSuspended reply, which has no body; a nonzero remaining length is treated as a
 * protocol error.
 */
using Melnolia.Data.Internal.Util;
using System;

namespace Melnolia.Data.Internal.IO
{
	class PortalSuspendedResponseMessage : ResponseMessage
    {
        public PortalSuspendedResponseMessage(VStream vStream) : base(vStream)
        { }

        internal override void buildMessage(int remainingLength)
        {
            // Throws IOException when extra bytes follow, rather than leaving them unread in the
            // stream.
            if (remainingLength != 0)
            {
                throw new System.IO.IOException("Protocol Error. Received more data than expected.");
            }
        }

        public override MessageType Type
        {
            get { return MessageType.PortalSuspended; }
        }
    }
}
