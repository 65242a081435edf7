/*
 * Writes client copy-data messages in one of two modes, chosen by which constructor was used. One
 * mode streams raw bytes from an OwnedStream. The other encodes one row of parameter values as a
 * null bitmap followed by length-prefixed values, with an optional header. In row mode every
 * parameter is serialized before writing, so the exact message length is known before the first
 * byte goes out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.Util;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Copy Data sent from frontend server to backend.
  /// </summary>
  internal class CopyDataRequestMessage : RequestMessage {

    /// <summary>
    /// Written as is at the start of the header when m_addHeader is set, and its length is counted
    /// in the message length.
    /// </summary>
    private static readonly byte[] COPY_HEADER_SIGNATURE = new byte[] { (byte)'N', (byte)'A', (byte)'T', (byte)'I', (byte)'V', (byte)'E', 0x0A, (byte)0xFF, 0x0D, 0x0A, 0x00 };
    
    private bool m_addHeader;
    private IList<ParameterInputValue> m_paramData;
    private Dictionary<int, List<object>> m_pushedParamData;
    private OwnedStream m_streamData;
    private int m_numParams;
    private bool m_isEmptyBatch;

    /// <summary>
    /// Constructs a new CopyDataRequestMessage.
    /// </summary>
    public CopyDataRequestMessage(bool addHeader, int numParams, IList<ParameterInputValue> paramData, Dictionary<int, List<object>> pushedParamData) {
      m_addHeader = addHeader;
      m_numParams = numParams;
      m_paramData = paramData;
      m_pushedParamData = pushedParamData;
      // An empty batch has neither plain nor pushed data, so only the length word is sent, plus
      // the header if one is requested.
      m_isEmptyBatch = m_paramData == null && m_pushedParamData == null;
    }

    /// <summary>
    /// Used in the case of COPY FROM STDIN.  Sends the data in the form of a stream.
    /// </summary>
    /// <param name="stream"></param>
    public CopyDataRequestMessage(OwnedStream stream) {
      m_streamData = stream;
      m_addHeader = false;
      m_numParams = 0;
      m_pushedParamData = null;
      m_isEmptyBatch = false;
      m_paramData = null;
    }

    /// <inheritdoc/>
    public override void send(VStream vStream) {
      if (m_streamData != null) {
        SendStreamData(vStream);
      } else {
        SendParamData(vStream);
      }
    }

    private void SendStreamData(VStream vStream) {
      System.IO.Stream stream = m_streamData.Stream;

      try {

        // Each buffer-full goes out as its own message, because the length must come before the
        // data. With an 8192-byte buffer, a 10000-byte stream becomes two messages of 8192 and
        // 1808 bytes.
        byte[] transferBuffer = vStream.CopyBuffer;    // Have to use a buffer since the CopyData message needs to know the size of the message before it starts

        int readLength = 0;
        bool moreBytes = true;
        while (moreBytes) {
          readLength = stream.Read(transferBuffer, 0, transferBuffer.Length);
          moreBytes = readLength > 0;

          if (moreBytes) {
            vStream.SendChar(100);
            vStream.SendInteger4(readLength + 4);
            vStream.Send(transferBuffer, 0, readLength);
          }
        }
      } finally {
        // Runs even when a read or a send throws, and closes the stream only when this message
        // owns it.
        if (m_streamData.Own) {
          stream.Close();
        }
      }
    }

    private void SendParamData(VStream vStream) {
      int paramLength = 0;
      // One bit per parameter, rounded up to whole bytes, so 10 parameters need 2 bytes.
      byte[] nonNull = new byte[m_numParams / 8 + (m_numParams % 8 > 0 ? 1 : 0)];
      List<List<DataChunk>> serializedParams = new List<List<DataChunk>>(m_isEmptyBatch ? 0 : m_paramData.Count);
      List<int> paramLengths = new List<int>(m_isEmptyBatch ? 0 : m_paramData.Count);

      for (int i = 0; !m_isEmptyBatch && i < m_numParams; i++) {
        ParameterInputValue param = this.m_paramData[i];
        if (!param.IsPushed && param.Data == null) {
          // Bits fill from the most significant end. Parameter 0 sets 0x80 and parameter 1 sets
          // 0x40. Parameter 7 sets 0x01, since its index is 0 and there is no shift. Parameter 8
          // sets 0x80 of the next byte. A set bit marks a parameter that is not pushed and has
          // null Data; it gets a null placeholder and adds no length.
          int nullByteIndex = (i + 1) % 8;
          byte nullByte = 1;
          if (nullByteIndex > 0) {
            nullByte <<= (8 - nullByteIndex);
          }
          nonNull[i / 8] |= nullByte;
          serializedParams.Add(null);
          paramLengths.Add(0);
        } else {
          List<object> pushedData = param.IsPushed ? m_pushedParamData[i] : null;
          SqlType type = param.Metadata.TypeMetadata.Type;

          int size;
          List<DataChunk> chunks = TypeUtils.Serialize(param, type, pushedData, param.Metadata.TypeMetadata.Precision, out size);
          serializedParams.Add(chunks);
          paramLengths.Add(size);

          // Each value adds its 4-byte length prefix plus its size. paramLengths[i] lines up with
          // i because exactly one entry is added per index.
          paramLength += 4 + paramLengths[i];
        }
      }

      // Example without a header: two parameters, one of 4 bytes and one null, give paramLength 8
      // and a total of 4+8+4+1 = 17.
      int messageLength = 4;
      if (!m_isEmptyBatch) {
        messageLength += paramLength;
        messageLength += 4;
        messageLength += nonNull.Length;
      }

      if (m_addHeader) {
        messageLength += COPY_HEADER_SIGNATURE.Length;
        messageLength += 4; /* header extension length */
        messageLength += 2; /* format code */
        messageLength += 1; /* unused header field */
        messageLength += 2; /* number of columns */
        /* each column's min and max data width set to - -1 indicates unknown */
        messageLength += 4 * m_numParams;
      }

      vStream.SendChar(100);
      vStream.SendInteger4(messageLength);

      if (m_addHeader) {
        vStream.Send(COPY_HEADER_SIGNATURE);
        // The extension length counts the format code (2), the unused byte (1) and the column
        // count (2), plus 4 bytes per column.
        vStream.Send(GetIntBytes(5 + 4 * m_numParams, 4));
        vStream.Send(GetIntBytes(1, 2));
        vStream.Send(GetIntBytes(0, 1));
        vStream.Send(GetIntBytes(m_numParams, 2));
        for (short i = 0; i < m_numParams; i++) {
          vStream.Send(GetIntBytes(-1, 4));
        }
      }

      if(!m_isEmptyBatch) {
        vStream.Send(GetIntBytes(paramLength, 4));
        vStream.Send(nonNull);
        // Null parameters write nothing here; only the bitmap records them.
        for (int i = 0; i < serializedParams.Count; i++) {
          List<DataChunk> chunks = serializedParams[i];
          if (chunks != null) {
            vStream.Send(GetIntBytes(paramLengths[i], 4));
            foreach (var chunk in chunks) {
              if (chunk.Data != null)
                vStream.Send(chunk.Data, 0, chunk.Len);
            }
          }
        }
      }
    }

    /// <summary>
    /// Emits the low length bytes of value, least significant first. GetIntBytes(258, 2) gives
    /// {0x02, 0x01}, and GetIntBytes(-1, 4) gives four 0xFF bytes.
    /// </summary>
    private byte[] GetIntBytes(int value, int length) {
      byte[] retVal = new byte[length];
      int offset = 0;
      for (int i = 0; i < length; i++) {
        retVal[i] = (byte)(value >> offset);
        offset += 8;
      }
      return retVal;
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.ClientCopyData; }
    }
  }
}
