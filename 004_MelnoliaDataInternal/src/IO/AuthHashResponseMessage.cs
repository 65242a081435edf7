using System;
using System.IO;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Sent by a Melnolia Server in response to a user authentication request.
  /// </summary>
  internal class AuthHashResponseMessage : ResponseMessage {
    private byte[] m_salt;
    private bool m_useMD5;
    private int m_userSaltLen;
    private byte[] m_userSalt;
    /// <summary>
    /// Constructs a new AuthHashResponseMessage.
    /// </summary>
    /// <param name="vStream"></param>
    public AuthHashResponseMessage(VStream vStream, bool md5) : base(vStream) {
      // The salt is always 4 bytes and the user salt 16, so both buffers are allocated once here
      // and filled in place by buildMessage.
      m_salt = new byte[4];
      m_userSalt = new byte[16];
      m_useMD5 = md5;
    }

    /// <summary>
    /// Builds this AuthHashResponseMessage.
    /// </summary>
    internal override void buildMessage(int remainingLength) {
      this.m_vStream.Receive(m_salt, 0, 4);
      // The user salt block is optional: a body of exactly 4 bytes carries only the salt and
      // leaves UserSalt all zero.
      if (remainingLength > 4) {
        m_userSaltLen = this.m_vStream.ReceiveIntegerR(4);
        // Any size other than 16 is rejected before reading, so a bad length can never overrun the
        // fixed 16-byte buffer.
        if (m_userSaltLen != 16) {
          throw new System.IO.IOException("Protocol Error. Received wrong user salt size.");
        }
        this.m_vStream.Receive(m_userSalt, 0, m_userSaltLen);
      }
    }

    public bool UseMD5 {
      get { return m_useMD5; }
    }

    public byte[] Salt {
      get { return m_salt; }
    }

    public byte[] UserSalt {
      get { return m_userSalt;  }
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.AuthHash; }
    }
  }
}
