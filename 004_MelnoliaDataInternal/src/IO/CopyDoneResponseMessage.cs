using System;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Indicates the successful completion of a copy process.
  /// </summary>
  internal class CopyDoneResponseMessage : ResponseMessage {

    /// <summary>
    /// Constructs a new CopyDoneResponseMessage.
    /// </summary>
    /// <param name="vStream"></param>
    public CopyDoneResponseMessage(VStream vStream) : base(vStream) { }

    /// <summary>
    /// Builds this message.
    /// </summary>
    /// <exception cref="System.IO.IOException">Expected no message body.</exception>
    internal override void buildMessage(int remainingLength) {
      // This reply has no body; any extra data means the framing is out of step with the server.
      if(remainingLength != 0) {
        throw new System.IO.IOException("Protocol Error. Received more data than expected.");
      }
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.ServerCopyDone;  }
    }
  }
}
