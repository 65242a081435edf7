using System;
using System.IO;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Sent by a Melnolia Server in response to a user authentication request.
  /// </summary>
  internal class AuthOkResponseMessage : ResponseMessage {
    /// <summary>
    /// Constructs a new AuthOkResponseMessage.
    /// </summary>
    /// <param name="vStream"></param>
    public AuthOkResponseMessage(VStream vStream) : base(vStream) { }

    /// <summary>
    /// Builds this AuthOkResponseMessage.
    /// </summary>
    internal override void buildMessage(int remainingLength) {
      // An OK reply has no body; extra bytes mean the framing is out of step with the server.
      if(remainingLength != 0) {
        throw new System.IO.IOException("Protocol Error. Received more data than expected.");
      }
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.AuthOk; }
    }
  }
}
