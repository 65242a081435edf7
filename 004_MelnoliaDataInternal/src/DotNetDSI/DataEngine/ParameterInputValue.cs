/*
 * Holds one parameter's input: either supplied data with its metadata, or, through the second
 * constructor, no data plus flags marking a default or pushed value. All values are fixed at
 * construction.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    [ComVisible(false)]
    public class ParameterInputValue
    {
        public ParameterInputValue(Object data, ParameterMetadata metadata)
        {
            Data = data;
            Metadata = metadata;
            IsDefaultValue = false;
            IsPushed = false;
        }

        /// <summary>
        /// Data is null in this form, so a null Data alone doesn't separate a supplied null from a
        /// default.
        /// </summary>
        public ParameterInputValue(ParameterMetadata metadata, Boolean isDefault, Boolean isPushed)
        {
            Data = null;
            Metadata = metadata;
            IsDefaultValue = isDefault;
            IsPushed = isPushed;
        }

        [DefaultValue(null)]
        public Object Data { get; private set; }

        [DefaultValue(false)]
        public Boolean IsDefaultValue { get; private set; }

        [DefaultValue(false)]
        public Boolean IsPushed { get; private set; }

        public ParameterMetadata Metadata { get; private set; }
    }
}
