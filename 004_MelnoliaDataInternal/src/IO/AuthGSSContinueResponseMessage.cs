using System;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Sent by a Melnolia Server in response to a user authentication request.
  /// </summary>
  internal class AuthGSSContinueResponseMessage : ResponseMessage {
    /// <summary>
    /// Constructs a new AuthGSSContinueResponseMessage.
    /// </summary>
    /// <param name="vStream"></param>
    public AuthGSSContinueResponseMessage(VStream vStream) : base(vStream) { }

    /// <summary>
    /// Builds this message.
    /// </summary>
    internal override void buildMessage(int remainingLength) {
      // The whole remaining body is the server's GSS token, so its length is exactly what is left
      // of the message; a length of zero yields an empty buffer.
      GssBuffer = new byte[remainingLength];
      this.m_vStream.Receive(GssBuffer, 0, remainingLength);
    }

    /// <summary>
    /// Raw continuation token as received; it is exposed without being parsed or copied.
    /// </summary>
    internal byte[] GssBuffer { get; private set; }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.AuthGSSContinue; }
    }
  }
}
