using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Properties;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Sent by the backend during a COPY FROM LOCAL: either data for a local rejections or
  /// exceptions file, or, with an empty file name, the numbers of the rows rejected so far.
  /// </summary>
  internal class WriteFileResponseMessage : ResponseMessage {

    private ILogger m_log;
    private string m_fileName;
    private List<long> m_rejectedRows;

    /// <summary>
    /// Constructs a new WriteFileResponseMessage.
    /// </summary>
    public WriteFileResponseMessage(VStream vStream, ILogger log) : base(vStream) {
      m_log = log;
      m_rejectedRows = new List<long>();
    }

    /// <summary>
    /// Builds this message. The body is a zero-terminated file name followed by the payload:
    /// 8-byte row numbers when the name is empty, otherwise bytes appended to that file.
    /// </summary>
    /// <exception cref="System.IO.IOException">The underlying InputStream has thrown an exception.</exception>
    internal override void buildMessage(int remainingLength) {
      m_fileName = m_vStream.ReceiveString();
      int payloadLength = remainingLength - Encoding.UTF8.GetByteCount(m_fileName) - 1;
      if (payloadLength < 0) {
        throw new System.IO.IOException("Protocol Error. Received less data than expected.");
      }

      if (m_fileName.Length == 0) {
        // Rejected row numbers, 8 bytes each; a trailing partial number is a framing error.
        if (payloadLength % 8 != 0) {
          throw new System.IO.IOException("Protocol Error. Invalid rejected row list.");
        }
        for (int i = 0; i < payloadLength / 8; i++) {
          m_rejectedRows.Add(m_vStream.ReceiveLong());
        }
        return;
      }

      // The data is read in full first, so the stream stays aligned even if writing fails.
      byte[] data = new byte[payloadLength];
      m_vStream.Receive(data, 0, payloadLength);
      try {
        using (FileStream file = new FileStream(m_fileName, FileMode.Append, FileAccess.Write)) {
          file.Write(data, 0, data.Length);
        }
        LogUtilities.LogInfo(m_log, "Wrote " + payloadLength + " bytes to " + m_fileName);
      } catch (Exception e) {
        if (!(e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)) {
          throw;
        }
        LogUtilities.LogError(m_log, e);
        WriteError = ExceptionBuilder.CreateException(e, String.Format(Resources.ERROR_WRITING_COPY_FILE, m_fileName));
      }
    }

    /// <summary>
    /// The 1-based numbers of the rejected rows; empty when the message carried file data.
    /// </summary>
    public IList<long> RejectedRows {
      get { return m_rejectedRows; }
    }

    /// <summary>
    /// The failure to write the local file, or null; reported by the executor once the copy is
    /// back in step with the server.
    /// </summary>
    public DSIException WriteError { get; private set; }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.WriteFile; }
    }

    /// <inheritdoc/>
    public override object[] DebugInfo {
      get { return new object[] { Type, "File: " + m_fileName, "Rejected rows: " + m_rejectedRows.Count }; }
    }
  }
}
