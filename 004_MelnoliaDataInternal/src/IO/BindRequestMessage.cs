/*
 * Serializes a Bind request that attaches parameter values to a prepared statement and names the
 * resulting portal. The constructor only stores its arguments. send works in two passes: it first
 * serializes every parameter through TypeUtils and adds up the exact length, then it writes the
 * header, format codes, OIDs, values and result format in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.Util;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Initiates execution of a prepared statement.
  /// </summary>
  internal class BindRequestMessage : RequestMessage {

    /// <summary>
    /// Entry i of m_inputs pairs with m_pushedData[i] when that input is pushed, so both must use
    /// the same indexing.
    /// </summary>
    private IList<ParameterInputValue> m_inputs;
    private Dictionary<int, List<object>> m_pushedData;
    private string m_statementName;
    private string m_portalName;
    private bool m_isBinaryTransfer;

    /// <summary>
    /// Constructs a new BindRequestMessage.
    /// </summary>
    public BindRequestMessage(IList<ParameterInputValue> inputs, Dictionary<int, List<object>> pushedData, string statementName, string portalName, bool isBinaryTransfer) {
      m_inputs = inputs;
      m_pushedData = pushedData;
      m_statementName = statementName;
      m_portalName = portalName;
      m_isBinaryTransfer = isBinaryTransfer;
    }

    /// <summary>
    /// Sends this message.
    /// </summary>
    /// <exception cref="System.IO.IOException">The underlying OutputStream has thrown an exception.</exception>
    public override void send(VStream vStream) {
      byte[] portal = ProtocolUtils.EncodeUTF8(m_portalName);
      byte[] statement = ProtocolUtils.EncodeUTF8(m_statementName);

      int noptParams = m_inputs.Count;

      // Covers the length word, both null-terminated names, the format-code count, one 2-byte code
      // per parameter and the OID count. Example: statement "s1", empty portal and one 4-byte
      // value give 4+3+1+2+2+2 = 14, then +8+4 = 26, then +2 in text mode = 28.
      long length = 4 /* message length */ +
         statement.Length + 1 +
         portal.Length + 1 +
         2 /* parameter format */ +
         2 * noptParams +
         2 /* parameter value */;

      List<List<DataChunk>> serializedValues = new List<List<DataChunk>>(noptParams);
      List<int> valueLengths = new List<int>(noptParams);
      int[] oids = new int[noptParams];

      for (int i = 0; i < noptParams; i++) {
        ParameterInputValue input = m_inputs[i];
        // Non-pushed inputs pass null, so Serialize works from the input itself.
        List<object> values = input.IsPushed ? m_pushedData[i] : null;
        SqlType type = input.Metadata.TypeMetadata.Type;
        type = input.Metadata.TypeMetadata.Type;
        oids[i] = TypeUtils.GetOIDFromSQLType(type);

        int size;
        List<DataChunk> value = TypeUtils.Serialize(input, type, values, input.Metadata.TypeMetadata.Precision, out size);
        serializedValues.Add(value);
        valueLengths.Add(size);

        // The 8 bytes are the 4-byte OID and the 4-byte value length. A value with no chunks is
        // sent as -1 with no data, so its size is not counted.
        length += 8 /* oid and length */ +
                  (value.Count == 0 ? 0 : size);
      }

      // Binary results need a count plus one format code (4 bytes); text needs only a zero count
      // (2 bytes).
      length += m_isBinaryTransfer ? 4 : 2;

      // Checked before any byte is written.
      if (length > Int32.MaxValue/2) {
        throw ExceptionBuilder.CreateException(String.Format(Properties.Resources.ERROR_BIND_TOO_LONG, length));
      }

      vStream.SendChar(66);
      vStream.SendInteger4((int)length);
      vStream.Send(portal);
      vStream.SendChar(0);   /* portal name terminator */
      vStream.Send(statement);
      vStream.SendChar(0);   /* statement name terminator */

      vStream.SendInteger2(noptParams);
      for (int i = 0; i < noptParams; i++) {
        vStream.SendInteger2(0);
      }

      vStream.SendInteger2(noptParams);
      for (int i = 0; i < noptParams; i++) {
        vStream.SendInteger4(oids[i]);
      }

      for (int i = 0; i < noptParams; i++) {
        List<DataChunk> value = serializedValues[i];
        if (value.Count == 0) {
          // Chunks with null Data are skipped, so valueLengths[i] must equal the bytes of the
          // non-null chunks.
          vStream.SendInteger4(-1);
        } else {
          vStream.SendInteger4(valueLengths[i]);
          foreach (var valueChunk in value) {
            if (valueChunk.Data != null)
              vStream.Send(valueChunk.Data, 0, valueChunk.Len);
          }
        }
      }

      if(m_isBinaryTransfer) {
        //One output format code follows.
        vStream.SendInteger2(1);
        //Result is transfered in binary.
        vStream.SendInteger2(1);
      } else {
        //No output format codes follow.
        vStream.SendInteger2(0);
      }
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.Bind; }
    }
  }
}
