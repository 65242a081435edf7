/*
 * Writes the Flush request, a single 'H' type byte followed by a length that covers only itself.
 */
using System;

namespace Melnolia.Data.Internal.IO
{
	class FlushRequestMessage : RequestMessage
    {
        public FlushRequestMessage() { }

        public override void send(VStream vStream)
        {
            vStream.SendChar((int)'H');
            // The body is empty, so the length is 4.
            vStream.SendInteger4(sizeof(int)); // our length is just the length bytes.
        }

        public override MessageType Type
        {
            get { return MessageType.Flush; }
        }
    }
}
