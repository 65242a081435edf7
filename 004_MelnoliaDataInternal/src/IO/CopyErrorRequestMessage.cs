using Melnolia.Data.Internal.Util;
using System;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Sent by a frontend to indicate failure of a copy process.
  /// </summary>
  internal class CopyErrorRequestMessage : RequestMessage {

    private Exception m_error;

    /// <summary>
    /// Constructs a new CopyErrorRequestMessage.
    /// </summary>
    /// <param name="ex"></param>
    public CopyErrorRequestMessage(Exception ex) {
      m_error = ex;
    }

    /// <summary>
    /// Sends this message.
    /// </summary>
    /// <exception cref="System.IO.IOException">The underlying OutputStream has thrown an exception.</exception>
    public override void send(VStream vStream) {
      // The file and function names come from the exception's TargetSite, with fixed names used
      // when either one is null.
      string file = m_error.TargetSite.Module.Name;
      if (file == null)
        file = "VQueryExecutor.cs";
      string func = m_error.TargetSite.Name;
      if (func == null)
        func = "CheckFiles(String, bool)";
      
      byte[] fileUTF8 = ProtocolUtils.EncodeUTF8(file);
      byte[] funcUTF8 = ProtocolUtils.EncodeUTF8(func);
      int lineno = 42;

      byte[] messageUTF8 = ProtocolUtils.EncodeUTF8(m_error.Message);
      // The length counts 4 for the length field, 4 for the line number, and 3 terminator bytes
      // for the three strings.
      int length = 4 + 4 + fileUTF8.Length + messageUTF8.Length + funcUTF8.Length + 3;

      vStream.SendChar(101);
      vStream.SendInteger4(length);

      vStream.Send(fileUTF8);
      vStream.SendChar(0);
      vStream.SendInteger4(lineno);
      vStream.Send(funcUTF8);
      vStream.SendChar(0);
      vStream.Send(messageUTF8);
      vStream.SendChar(0);
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.CopyError; }
    }
  }
}
