/*
 * Immutable record of a related bundle detected by the engine, stored by product code in
 * ContextData, whose upgrade and downgrade checks read its RelationType and RelatedOperation.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace GardeLix.Model
{
    public class Bundle
    {
        public Bundle(string productCode, Version version, RelationType rtype, RelatedOperation roperation)
        {
            ProductCode = productCode;
            Version = version;
            RelationType = rtype;
            RelatedOperation = roperation;
        }

        public Version Version
        {
            get;
            private set;
        }

        public string ProductCode
        {
            get;
            private set;
        }

        public RelationType RelationType
        {
            get;
            private set;
        }

        public RelatedOperation RelatedOperation
        {
            get;
            private set;
        }
    }
}
