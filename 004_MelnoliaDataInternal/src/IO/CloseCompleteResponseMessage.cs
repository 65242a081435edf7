using System;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Response that a Close message has completed successfully.
  /// </summary>
  internal class CloseCompleteResponseMessage : ResponseMessage {

    /// <summary>
    /// Constructs a new CloseCompleteResponseMessage.
    /// </summary>
    /// <param name="vStream"></param>
    public CloseCompleteResponseMessage(VStream vStream) : base(vStream) { }

    /// <summary>
    /// Builds this CloseCompleteResponseMessage.
    /// </summary>
    /// <exception cref="System.IO.IOException">The specified length contains more information that expected.</exception>
    internal override void buildMessage(int remainingLength) {
      if(remainingLength != 0) {
        throw new System.IO.IOException("Protocol Error. Received more data than expected.");
      }
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.CloseComplete; }
    }
  }
}
