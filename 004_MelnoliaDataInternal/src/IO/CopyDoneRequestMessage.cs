using System;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Sent by a frontend to indicate the end of a copy process.
  /// </summary>
  internal class CopyDoneRequestMessage : RequestMessage {

    /// <summary>
    /// Sends this message.
    /// </summary>
    /// <exception cref="System.IO.IOException">The underlying OutputStream has thrown an exception.</exception>
    public override void send(VStream vStream) {
      // This message has a type byte and a length of 4, and no body.
      vStream.SendChar(99);
      vStream.SendInteger4(4);
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.ClientCopyDone; }
    }
  }
}
