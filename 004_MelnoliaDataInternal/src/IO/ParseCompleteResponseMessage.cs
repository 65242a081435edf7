/*
 * Handles the ParseComplete reply, which carries no body; any leftover length fails the read.
 */
using Melnolia.Data.Internal.Util;
using System;

namespace Melnolia.Data.Internal.IO
{
	class ParseCompleteResponseMessage : ResponseMessage
    {
        public ParseCompleteResponseMessage(VStream vStream) : base(vStream) { }

        internal override void buildMessage(int remainingLength)
        {
            // A nonzero remainder throws IOException instead of leaving stray body bytes unread.
            if (remainingLength != 0)
            {
                throw new System.IO.IOException("Protocol Error. Received more data than expected.");
            }
        }

        public override MessageType Type
        {
            get { return MessageType.ParseComplete; }
        }
    }
}
