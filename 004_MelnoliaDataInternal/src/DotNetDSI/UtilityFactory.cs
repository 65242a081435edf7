/*
 * Creates the data converter, type metadata factory and type utilities through virtual methods, so
 * a derived factory can return its own subclasses; each call returns a new instance.
 */
using System.Runtime.InteropServices;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;

namespace Melnolia.Data.Internal.DotNetDSI
{
    [ComVisible(false)]
    public class UtilityFactory
    {
        public virtual DataConverter CreateDataConverter()
        {
            return new DataConverter();
        }

        public virtual TypeMetadataFactory CreateTypeMetadataFactory()
        {
            return new TypeMetadataFactory();
        }

        public virtual TypeUtilities CreateTypeUtilities()
        {
            return new TypeUtilities();
        }
    }
}
