using System;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Request to end current batch
  /// </summary>
  internal class EndOfBatchRequestMessage : RequestMessage {
    /// <summary>
    /// Returns all legal responses to this message.
    /// </summary>
    public static MessageType[] LEGAL_RESPONSES = { MessageType.ServerEndOfBatch, MessageType.WriteFile };

    /// <summary>
    /// Sends this message.
    /// </summary>
    /// <exception cref="System.IO.IOException">The underlying OutputStream has thrown an exception.</exception>
    public override void send(VStream vStream) {
      // This message has a type byte and a length of 4, and no body.
      vStream.SendChar(106);
      vStream.SendInteger4(4);
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.ClientEndOfBatch; }
    }
  }
}
