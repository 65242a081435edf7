using System;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Sent by a Melnolia Server in response to a user authentication request.
  /// </summary>
  internal class AuthPasswordExpiredResponseMessage : ResponseMessage {
    /// <summary>
    /// Constructs a new AuthPasswordExpiredResponseMessage.
    /// </summary>
    /// <param name="vStream"></param>
    public AuthPasswordExpiredResponseMessage(VStream vStream)
      : base(vStream) {
    }

    internal override void buildMessage(int remainingLength) {
      // The body is a run of 4-byte integers; a trailing remainder of 1 to 3 bytes is not read,
      // for example 10 bytes gives 2 values.
      int seconds = remainingLength / 4;
      int[] seconds_left = new int[seconds];

      for (int i = 0; i < seconds; i++) {
        seconds_left[i] = this.m_vStream.ReceiveIntegerR(4);
      }
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.AuthPasswordExpired; }
    }
  }
}
