using System;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// WARNING: This does not really use the same protocol, and should not
  /// be send over the normal connection stream.
  /// Represents a request to cancel statement execution.
  /// </summary>
  internal class CancelRequestMessage : RequestMessage {
 
    private int m_backendProcessID;
    private int m_cancelKey;

    /// <summary>
    /// Constructs a new CancelRequestMessage.
    /// </summary>
    /// <param name="backendProcessID"></param>
    /// <param name="cancelKey"></param>
    public CancelRequestMessage(int backendProcessID, int cancelKey) {
      m_backendProcessID = backendProcessID;
      m_cancelKey = cancelKey;
    }

    /// <summary>
    /// Sends this message.
    /// </summary>
    public override void send(VStream vStream) {
      // The 16-byte packet has no leading type byte: a length of 16, then two 16-bit codes, then
      // the backend process ID and the cancel key.
      vStream.SendInteger4(16);
      vStream.SendInteger2(1234);
      vStream.SendInteger2(5678);
      vStream.SendInteger4(m_backendProcessID);
      vStream.SendInteger4(m_cancelKey);
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.CancelRequest; }
    }
  }
}
