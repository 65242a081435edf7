using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>Encapsulates a collection of <see cref="ExecutionContext"/> instances.</summary>
    [ComVisible(false)]
    public class ExecutionContexts : IEnumerable
    {
        /// <summary>Private member providing access to the underlying contexts.</summary>
        private readonly IList<ExecutionContext> m_Contexts = new List<ExecutionContext>();

        /// <summary>Constructs a new instance of ExecutionContexts.</summary>
        /// <param name="metadata">The parameter metadata to use when populating the contexts.</param>
        /// <param name="inputData">The input source to use when populating the context.</param>
        public ExecutionContexts(IList<ParameterMetadata> metadata, IEnumerable<IList<ParameterInputValue>> inputData)
        {
            Metadata = metadata;
            // Metadata has to be set before CreateContexts runs because that method reads it for
            // every row.
            CreateContexts(inputData);
        }

        /// <summary>Gets the count of contexts created by this instance.</summary>
        public int Count
        {
            get { return m_Contexts.Count; }
        }

        /// <summary>Provides the parameter metadata for the parameters defined by each context.</summary>
        public IList<ParameterMetadata> Metadata
        {
            get;
            private set;
        }

        /// <summary>Accesses the list of created contexts by zero-based offset.</summary>
        /// <param name="index">Zero-based offset.</param>
        /// <returns>The execution content in the given position.</returns>
        public ExecutionContext this[int index]
        {
            get { return m_Contexts[index]; }
        }

        /// <summary>Returns an enumerator that iterates through the collection.</summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_Contexts.GetEnumerator();
        }

        /// <summary>
        /// Creates an execution context based upon the input values in the input data.
        /// </summary>
        /// <param name="inputData">The input data to use when creating contexts.</param>
        private void CreateContexts(IEnumerable<IList<ParameterInputValue>> inputData)
        {
            // Each input row becomes one context, so an empty input leaves the collection empty.
            foreach (var inputValues in inputData)
            {
                IList<ParameterOutputValue> parameterOutputValues = new List<ParameterOutputValue>();
                // Output slots are rebuilt for each row so that rows never share output objects.
                foreach (var parameterMetadata in Metadata)
                {
                    // Input-only parameters get no output slot; the output list holds only the
                    // slotted parameters, in metadata order.
                    if (parameterMetadata.Direction == ParameterDirection.ReturnValue ||
                        parameterMetadata.Direction == ParameterDirection.InputOutput ||
                        parameterMetadata.Direction == ParameterDirection.Output)
                    {
                        parameterOutputValues.Add(new ParameterOutputValue(parameterMetadata));
                    }
                }

                m_Contexts.Add(new ExecutionContext(inputValues, parameterOutputValues));
            }
        }
    }
}
