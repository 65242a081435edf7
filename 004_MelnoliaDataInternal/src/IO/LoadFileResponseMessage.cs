/*
 * Reads a server reply carrying a single string taken as a file name, and adds that name to the
 * message's logged debug info.
 */
using System;
using Melnolia.Data.Internal.Util;

namespace Melnolia.Data.Internal.IO
{
	class LoadFileResponseMessage : ResponseMessage
    {
        public LoadFileResponseMessage(VStream vStream) : base(vStream) { }

        internal override void buildMessage(int remainingLength)
        {
            FileName = m_vStream.ReceiveString();
        }

        public string FileName
        {
            get; 
            private set;
        }


        public override MessageType Type
        {
            get { return MessageType.LoadFile; }
        }

        /// <summary>
        /// Extends the base debug info with the file name, for example "File: data.csv".
        /// </summary>
        public override object[] DebugInfo
        {
            get
            {
                return new object[]{Type, "File: " + FileName};
            }
        }
    }
}
