/*
 * Declares a disposable prepared query that exposes its parameter metadata and results, runs with
 * execution contexts and a warning listener, and accepts pushed parameter data per parameter set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    [ComVisible(false)]
    public interface IQueryExecutor : IDisposable
    {
        IList<ParameterMetadata> ParameterMetadata { get; }
        /// <summary>
        /// Each entry is an IResult; check its ResultType before treating it as an IResultSet with
        /// rows.
        /// </summary>
        IList<IResult> Results { get; }

        void CancelExecute();
        void ClearPushedParamData();
        void ClearCancel();
        void Execute(ExecutionContexts contexts, IWarningListener warningListener);
        void FinalizePushedParamData();
        void PushParamData(int parameterSet, ParameterInputValue value);
    }
}
