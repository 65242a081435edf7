using System;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Sent by a Melnolia Server in response to a user authentication request.
  /// </summary>
  internal class AuthGSSResponseMessage : ResponseMessage {
    /// <summary>
    /// Constructs a new AuthGSSResponseMessage.
    /// </summary>
    /// <param name="vStream"></param>
    public AuthGSSResponseMessage(VStream vStream) : base(vStream) { }

    /// <summary>
    /// Builds this message.
    /// </summary>
    internal override void buildMessage(int remainingLength) {}

    /// <inheritdoc/>
    public override MessageType Type {
      // Carries no body, and buildMessage does not check remainingLength, so any trailing bytes
      // stay unread here.
      get { return MessageType.AuthGSS; }
    }
  }
}
