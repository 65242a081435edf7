/*
 * An execution context with empty input and output parameter lists that carries the copy stream
 * for one execution.
 */
using System.Collections.Generic;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.Util;

namespace Melnolia.Data.Internal.DataEngine
{
  internal class VCopyStreamExecutionContext : ExecutionContext
  {
    public VCopyStreamExecutionContext(OwnedStream copyStream) : base(new List<ParameterInputValue>(), new List<ParameterOutputValue>())
    {
      Stream = copyStream;
    }

    public OwnedStream Stream { get; private set; }
  }
}
