using System;
using Melnolia.Data.Internal.Util;

namespace Melnolia.Data.Internal.IO
{
    /// <summary>
    /// This is an internal class and should not be used by applications.
    /// </summary>
    abstract partial class Message
    {
        /// <summary>
        /// For received messages this is set through the internal setter before buildMessage reads
        /// the body.
        /// </summary>
        protected int m_length;

        /// <summary>
        /// Get the Message Type
        /// </summary>
        public abstract MessageType Type { get; }

        /// <summary>
        /// Gets the message length.
        /// </summary>
        public Int32 Length
        {
            get { return m_length; }
            internal set { m_length = value; }
        }

        /// <summary>
        /// Unimplemented.  Always returns null.
        /// </summary>
        /// <returns>null.</returns>
        public System.Type GetType()
        {
            return null;
        }


        /// <summary>
        /// Gets the information emitted when the message is logged.
        /// </summary>
        /// <value>The debug info.</value>
        public virtual object[] DebugInfo
        {
            get
            {
                // Subclasses override this to log more than the type.
                return new object[] { Type };
            }
        }
    }
}
