using System;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Indicates the successful conclusion of a SQL command.
  /// </summary>
  internal class CommandDescriptionResponseMessage : ResponseMessage {

    private string m_tag;
    private bool m_hasCopyRewrite;
    private string m_copyRewrite;

    /// <summary>
    /// Constructs a new CommandDescriptionResponseMessage.
    /// </summary>
    /// <param name="vStream"></param>
    public CommandDescriptionResponseMessage(VStream vStream) : base(vStream) { }

    /// <summary>
    /// Builds this message.
    /// </summary>
    internal override void buildMessage(int remainingLength) {
      m_tag = m_vStream.ReceiveString();
      // Only the value 1 sets the flag; every other value clears it. The rewrite string is read in
      // either case, so the stream stays aligned.
      m_hasCopyRewrite = (m_vStream.ReceiveIntegerR(2) == 1) ? true : false;
      m_copyRewrite = m_vStream.ReceiveString();
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.CommandDescription;  }
    }

    /// <summary>
    /// The tag.
    /// </summary>
    public string Tag {
      get { return m_tag;  }
    }

    public bool HasCopyRewrite {
      get { return m_hasCopyRewrite;  }
    }

    public string CopyRewrite {
      get { return m_copyRewrite;  }
    }
  }
}
