using System;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Sent by the backend in response to a Bind message.
  /// </summary>
  internal class BindCompleteResponseMessage : ResponseMessage {

    /// <summary>
    /// Constructs a new BindCompleteResponseMessage.
    /// </summary>
    /// <param name="vStream"></param>
    public BindCompleteResponseMessage(VStream vStream) : base(vStream) { }

    /// <summary>
    /// Builds this message.
    /// </summary>
    /// <param name="remainingLength"></param>
    /// <exception cref="System.IO.IOException">Expected no body.</exception>
    internal override void buildMessage(int remainingLength) {
      // This reply has no body; any extra data means the framing is out of step with the server.
      if(remainingLength != 0) {
        throw new System.IO.IOException("Protocol Error. Received more data than expected.");
      }
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.BindComplete; }
    }
  }
}
