using System;
using System.IO;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Sent by a Melnolia Server in response to a user authentication request.
  /// </summary>
  internal class AuthPasswordResponseMessage : ResponseMessage {
    /// <summary>
    /// Constructs a new AuthPasswordResponseMessage.
    /// </summary>
    /// <param name="vStream"></param>
    public AuthPasswordResponseMessage(VStream vStream) : base(vStream) { }

    /// <summary>
    /// Builds this AuthPasswordResponseMessage.
    /// </summary>
    internal override void buildMessage(int remainingLength) {
      // This reply has no body; a nonzero remaining length means the framing is lost.
      if(remainingLength != 0) {
        throw new System.IO.IOException("Protocol Error. Received more data than expected.");
      }
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.AuthPassword; }
    }
  }
}
