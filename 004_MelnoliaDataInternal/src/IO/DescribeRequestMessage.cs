using System;
using System.IO;
using Melnolia.Data.Internal.Util;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Requests table information.
  /// </summary>
  internal class DescribeRequestMessage : RequestMessage {

    private string m_name;
    private bool m_isPortal;

    /// <summary>
    /// Returns all legal responses to stage one (the Describe message is the one that
    /// forces Bind to expose the types of the parameters of the query).
    /// </summary>
    public static MessageType[] LEGAL_RESPONSE_STEP1 = { MessageType.ParameterDescription };

    /// <summary>
    /// Returns all legal responses to stage two (the Describe message is not the one
    /// that should advance to stage two).
    /// </summary>
    public static MessageType[] LEGAL_RESPONSES_STEP2 = { MessageType.RowDescription, MessageType.NoData };

    /// <summary>
    /// Constructs a new DescribeRequestMessage.
    /// </summary>
    public DescribeRequestMessage(bool isPortal, string name) {
      m_isPortal = isPortal;
      m_name = name;
    }

    /// <summary>
    /// Sends this message.
    /// </summary>
    /// <exception cref="System.IO.IOException">The underlying OutputStream has thrown an exception.</exception>
    public override void send(VStream vStream) {
      vStream.SendChar(68);
      byte[] nameUTF8 = ProtocolUtils.EncodeUTF8(m_name);
      // The length counts 4 for the length field, 1 for the 'P'/'S' byte, the name, and 1 for its
      // terminator.
      int messageLength = 4 + 1 + nameUTF8.Length + 1;
      vStream.SendInteger4(messageLength);
      // 'P' describes a portal and 'S' describes a prepared statement.
      vStream.SendChar((byte)(m_isPortal ? 80 : 83));
      vStream.Send(nameUTF8);
      vStream.SendChar(0);
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.Describe; }
    }
  }
}
