/*
 * Handles the NoData reply, which has no body; any bytes left over in its length make it fail.
 */
using Melnolia.Data.Internal.Util;
using Melnolia.Data.Internal.IO;
using System;

namespace Melnolia.Data.Internal.IO
{
	class NoDataResponseMessage : ResponseMessage
    {
        public NoDataResponseMessage(VStream vStream) : base(vStream) { }

        internal override void buildMessage(int remainingLength)
        {
            // A nonzero remainder throws IOException rather than leaving unread body bytes in the
            // stream.
            if (remainingLength != 0)
            {
                throw new System.IO.IOException("Protocol Error. Received more data than expected.");
            }
        }

        public override MessageType Type
        {
            get { return MessageType.NoData; }
        }
    }
}
