using System;
using System.IO;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.Util;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Indicates that an error occurred for a query.
  /// </summary>
  internal class ErrorResponseMessage : ResponseMessage {

    private ServerErrorData m_errorData;
    private LogLevel m_logLevel;

    /// <summary>
    /// Constructs a new ErrorResponseMessage.
    /// </summary>
    public ErrorResponseMessage(VStream vStream, ILogger log) : base(vStream) {
      // The log level is captured when the message is constructed and then passed to
      // ServerErrorData.
      m_logLevel = log.Level;
    }

    /// <summary>
    /// Builds this message.
    /// </summary>
    /// <exception cref="System.IO.IOException">The underlying InputStream has thrown an exception.</exception>
    internal override void buildMessage(int remainingLength) {
      // The whole body is read as one string using the remaining length; splitting it into fields
      // is left to ServerErrorData.
      string message = m_vStream.ReceiveString(remainingLength);
      m_errorData = new ServerErrorData(message, m_logLevel);
    }

    ///<summary>
    /// Server Error Data.
    /// </summary>
    public ServerErrorData ErrorData {
      get { return m_errorData; }
    }

    /// <inheritdoc/>
    public override MessageType Type {
      get { return MessageType.Error;  }
    }

  }
}
