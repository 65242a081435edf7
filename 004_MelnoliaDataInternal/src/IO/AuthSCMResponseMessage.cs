using System;
using System.IO;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Sent by a Melnolia Server in response to a user authentication request.
  /// </summary>
  internal class AuthSCMResponseMessage : ResponseMessage {
    /// <summary>
    /// Constructs a new AuthSCMResponseMessage.
    /// </summary>
    /// <param name="vStream"></param>
    public AuthSCMResponseMessage(VStream vStream) : base(vStream) { }

    /// <summary>
    /// Builds this AuthSCMResponseMessage.
    /// </summary>
    internal override void buildMessage(int remainingLength) {
      // This reply has no body; any extra data means the framing is out of step with the server.
      if(remainingLength != 0) {
        throw new System.IO.IOException("Protocol Error. Received more data than expected.");
      }
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.AuthSCM; }
    }
  }
}
