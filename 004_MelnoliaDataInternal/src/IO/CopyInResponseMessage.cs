using System;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Response to begin to receive a stream of data from the frontend.
  /// </summary>
  internal class CopyInResponseMessage : ResponseMessage {

    private byte m_format;
    private bool m_isText;
    private short m_columnCount;
    private short[] m_rowFormats;

    /// <summary>
    /// Constructs a new CopyInResponseMessage.
    /// </summary>
    /// <param name="vStream"></param>
    public CopyInResponseMessage(VStream vStream) : base(vStream) { }

    /// <summary>
    /// Builds this message.
    /// </summary>
    /// <exception cref="System.IO.IOException">The underlying InputStream has thrown an exception.</exception>
    internal override void buildMessage(int remainingLength) {
      // The column count is read as a signed 16-bit value; a negative count makes the array
      // allocation throw.
      m_format = (byte)m_vStream.ReceiveIntegerR(1);
      m_columnCount = (short)m_vStream.ReceiveIntegerR(2);
      m_rowFormats = new short[m_columnCount];
      // The copy counts as text only if every column format is 0, and a single nonzero format
      // makes it binary.
      m_isText = true;

      for (int i = 0; i < m_columnCount; i++) {
        m_rowFormats[i] = (short)m_vStream.ReceiveIntegerR(2);
        if(m_isText && m_rowFormats[i] != 0) {
          m_isText = false;
        }
      }
    }
    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.CopyIn; }
    }

    public short getRowFormat(int row) {
      return m_rowFormats[row];
    }
  }
}
