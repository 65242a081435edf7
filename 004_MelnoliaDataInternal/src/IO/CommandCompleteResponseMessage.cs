using System;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Indicates the successful conclusion of a SQL command.
  /// </summary>
  internal class CommandCompleteResponseMessage : ResponseMessage {
    private string m_tag;

    /// <summary>
    /// Constructs a new CommandCompleteResponseMessage.
    /// </summary>
    /// <param name="vStream"></param>
    public CommandCompleteResponseMessage(VStream vStream) : base(vStream) { }

    /// <summary>
    /// Builds this message.
    /// </summary>
    internal override void buildMessage(int remainingLength) {
      // The tag is a single string read from the stream; the remaining length is not checked
      // against it.
      m_tag = m_vStream.ReceiveString();
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.CommandComplete;  }
    }

    /// <summary>
    /// The tag.
    /// </summary>
    public string Tag {
      get { return m_tag;  }
    }
  }
}
