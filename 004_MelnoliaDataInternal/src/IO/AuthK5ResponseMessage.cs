using System;
using System.IO;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Sent by a Melnolia Server in response to a user authentication request.
  /// </summary>
  internal class AuthK5ResponseMessage : ResponseMessage {
    /// <summary>
    /// Constructs a new AuthK5ResponseMessage.
    /// </summary>
    /// <param name="vStream"></param>
    protected AuthK5ResponseMessage(VStream vStream) : base(vStream) { }
    

    /// <summary>
    /// Builds this AuthK5ResponseMessage.
    /// </summary>
    internal override void buildMessage(int remainingLength) {
      // This reply has no body; any extra byte means the message framing is out of step with the
      // server, so it fails instead of skipping the bytes.
      if(remainingLength != 0) {
        throw new System.IO.IOException("Protocol Error. Received more data than expected.");
      }
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.AuthK5; }
    }
  }
}
