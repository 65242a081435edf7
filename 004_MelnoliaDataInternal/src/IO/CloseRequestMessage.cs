using System;
using System.IO;
using Melnolia.Data.Internal.Util;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Terminates execution of a statement or portal.
  /// </summary>
  internal class CloseRequestMessage : RequestMessage {

    private string m_name;
    private bool m_isPortal;

    /// <summary>
    /// Constructs a new CLoseRequestMessage.
    /// </summary>
    /// <param name="isPortal"></param>
    /// <param name="name"></param>
    public CloseRequestMessage(string name, bool isPortal) {
      m_name = name;
      m_isPortal = isPortal;
    }

    /// <summary>
    /// Sends this message.
    /// </summary>
    /// <exception cref="System.IO.IOException">The underlying OutputStream has thrown an exception.</exception>
    public override void send(VStream vStream) {
      byte[] nameUTF8 = ProtocolUtils.EncodeUTF8(m_name);
      vStream.SendChar(67);
      // The length counts 4 for the length field, 1 for the 'P'/'S' byte, the name, and 1 for its
      // terminator; an empty name gives 6.
      vStream.SendInteger4(4 + 1 + nameUTF8.Length + 1);
      // 'P' closes a portal and 'S' closes a prepared statement.
      vStream.SendChar((byte)(m_isPortal ? 80 : 83));
      vStream.Send(nameUTF8);
      vStream.SendChar(0);
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.Close; }
    }
  }
}
