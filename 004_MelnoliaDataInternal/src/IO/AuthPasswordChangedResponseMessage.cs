using System;
using System.IO;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Sent by a Melnolia Server in response to a Request message for "change password".
  /// </summary>
  internal class AuthPasswordChangedResponseMessage : ResponseMessage {
    /// <summary>
    /// Constructs a new AuthPasswordChangedResponseMessage.
    /// </summary>
    /// <param name="vStream"></param>
    public AuthPasswordChangedResponseMessage(VStream vStream) : base(vStream) { }

    /// <summary>
    /// Builds this AuthPasswordChangedResponseMessage.
    /// </summary>
    internal override void buildMessage(int remainingLength) {
      // This reply has no body; a nonzero remaining length means framing is lost, so it throws
      // instead of skipping.
      if(remainingLength != 0) {
        throw new System.IO.IOException("Protocol Error. Received more data than expected.");
      }
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.AuthPasswordChanged; }
    }
  }
}
