/*
 * Carries the input and output parameter value lists for one execution, along with a settable
 * success flag; the lists are fixed at construction, and only this assembly or derived types can
 * construct it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    [ComVisible(false)]
    public class ExecutionContext
    {
        #region Constructors

        protected internal ExecutionContext(IList<ParameterInputValue> inputs, IList<ParameterOutputValue> outputs)
        {
            Inputs = inputs;
            Outputs = outputs;
        }

        #endregion Constructors

        #region Properties

        [DefaultValue(false)]
        public Boolean Succeeded { get; set; }

        public IList<ParameterInputValue> Inputs { get; private set; }

        public IList<ParameterOutputValue> Outputs { get; private set; }

        #endregion Properties
    }
}
