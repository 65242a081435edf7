using System;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// End of current batch reached
  /// </summary>
  internal class EndOfBatchResponseMessage : ResponseMessage {
    /// <summary>
    /// Constructs a new EndOfBatchResponseMessage.
    /// </summary>
    /// <param name="vStream"></param>
    public EndOfBatchResponseMessage(VStream vStream) : base(vStream) { }

    /// <summary>
    /// Builds this message.
    /// </summary>
    /// <exception cref="System.IO.IOException">Expected no message body.</exception>
    internal override void buildMessage(int remainingLength) {
      //Nothing to build.
      if(remainingLength != 0) {
        // This reply has no body; any extra data means the framing is out of step with the server.
        throw new System.IO.IOException("Protocol Error. Received more data than expected.");
      }
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.ServerEndOfBatch; }
    }
  }
}
