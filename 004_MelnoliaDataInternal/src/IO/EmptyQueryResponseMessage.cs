using System;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// An empty response was received.
  /// </summary>
  internal class EmptyQueryResponseMessage : ResponseMessage {
    /// <summary>
    /// Constructs a new EmptyQueryResponseMessage.
    /// </summary>
    /// <param name="vStream"></param>
    public EmptyQueryResponseMessage(VStream vStream) : base(vStream) { }

    /// <summary>
    /// Builds this message.
    /// </summary>
    internal override void buildMessage(int remainingLength) {
      //Nothing to build.
      if(remainingLength != 0) {
        // This reply has no body; any extra data means the framing is out of step with the server.
        throw new System.IO.IOException("Protocol Error. Received more data than expected.");
      }
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.EmptyQuery; }
    }
  }
}
