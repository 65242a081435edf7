/*
 * Collects copy-stream execution contexts, one for each AddContext call. The base receives empty
 * metadata and binding lists, so the indexer, Count and enumeration all read the local list
 * instead. Rejects is only stored here.
 */
using System.Collections.Generic;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.Util;
using System.Collections;
using System.Linq;

namespace Melnolia.Data.Internal.DataEngine
{
  internal class VCopyStreamExecutionContexts : ExecutionContexts, IEnumerable
  {
    #region Constructors

    public VCopyStreamExecutionContexts(IList<ParameterMetadata> metadata) : base(new List<ParameterMetadata>(), new List<IList<ParameterInputValue>>())
    {
      m_copyContexts = new List<VCopyStreamExecutionContext>(1);
    }

    #endregion

    #region Properties

    public VCopyStreamExecutionContext this[int index]
    {
      get { return m_copyContexts[index]; }
    }

    #endregion

    #region Methods

    public void AddContext(OwnedStream stream)
    {
      m_copyContexts.Add(new VCopyStreamExecutionContext(stream));
    }

    #endregion

    public int Count
    {
      get
      {
        return m_copyContexts.Count;
      }
    }

    public IEnumerator GetEnumerator()
    {
      return m_copyContexts.AsEnumerable().GetEnumerator();
    }

    public long[] Rejects { get; set; }

    private readonly IList<VCopyStreamExecutionContext> m_copyContexts;
  }
}
