/*
 * Writes the load-balance request, which has no type byte: a length followed by two 16-bit values.
 */
using System;

namespace Melnolia.Data.Internal.IO
{
	class LoadBalanceRequestMessage : RequestMessage
    {
        public LoadBalanceRequestMessage() { }
        
        public override void send(VStream vStream)
        {
            // The length counts itself plus both 16-bit values: 4+2+2=8.
            vStream.SendInteger4(2 * sizeof(Int16) + sizeof(int));
            vStream.SendInteger2(1235);
            vStream.SendInteger2(0);
        }

        public override MessageType Type
        {
            get { return MessageType.LoadBalanceRequest; }
        }
    }
}
