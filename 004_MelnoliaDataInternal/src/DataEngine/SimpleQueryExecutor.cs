/*
 * Runs one SQL text directly on a connection and returns its first result set, using a shared
 * parameterless execution context built once in the static constructor.
 */
using System;
using System.Collections.Generic;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.Core;
using System.Linq;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Properties;

namespace Melnolia.Data.Internal.DataEngine
{
  // Executes a simple query and returns a single result set.
  internal class SimpleQueryExecutor
  {
    public SimpleQueryExecutor(VConnection conn)
    {
      m_connection = conn;
    }

    public VResultSet Execute(string sql)
    {
      var statement = (VStatement)m_connection.CreateStatement();
      statement.ResultBufferSize = Int64.MaxValue;
      VDataEngine de = new VDataEngine(statement, true);
      de.SetDirectExecute();

      var executor = de.Prepare(sql);
      executor.Execute(FAKE_CONTEXTS, m_connection.WarningListener);
      var results = executor.Results;
      foreach (var rs in results.Cast<VResultSet>())
      {
        // Every result set is read to its end before the count check; only the first is returned,
        // and the others are dropped.
        rs.TryFinishReadingResult();
      }
      if (results.Count == 0)
      {
        // An empty result list is raised as a failed internal query whose message names the SQL
        // text.
        throw ExceptionBuilder.CreateException(string.Format(Resources.ERROR_INTERNAL_QUERY_FAILED, sql));
      }
      return (VResultSet)executor.Results[0];
    }

    private VConnection m_connection;

    static SimpleQueryExecutor()
    {
      var parameterMetadatas = new List<ParameterMetadata>();
      var parameterValueOptions = new List<ParameterInputValue>();
      var bindings = new List<IList<ParameterInputValue>>(1);
      bindings.Add(parameterValueOptions);
      // One binding set with no values and no parameter metadata, which means a single execution
      // with zero parameters; static field initializers run before this body, so the null
      // initializer below does not undo it.
      FAKE_CONTEXTS = new ExecutionContexts(parameterMetadatas, bindings);
    }

    private static ExecutionContexts FAKE_CONTEXTS = null;
  }
}
