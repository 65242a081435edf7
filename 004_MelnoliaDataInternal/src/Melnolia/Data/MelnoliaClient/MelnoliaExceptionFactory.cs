using System;
using Melnolia.Data.Internal.ADO.Net;
using System.Runtime.Serialization;
using Melnolia.Data.Internal.DotNetDSI;

namespace Melnolia.Data.MelnoliaClient {
// ADO.NET Exception Factory
internal class MelnoliaExceptionFactory : SExceptionFactory {

    /// <summary>
    /// Create a MelnoliaException
    /// </summary>
    /// <param name="e"><see cref="DSIException"/> to replace</param>
    /// <returns>The new <see cref="MelnoliaException"/></returns>
    public override SException CreateException(DSIException e) {
        // Used by the shared ADO.NET layer so that errors surface as MelnoliaException.
        return new MelnoliaException(e);
    }

    /// <summary>
    /// Create a MelnoliaException for deserialization
    /// </summary>
    /// <param name="info">The place to retrieve serialized data.</param>
    /// <param name="context">The source of the serialized stream.</param>
    public override SException CreateException(SerializationInfo info, StreamingContext context) {
        // Deserialization path, which rebuilds the exception from the serialized data.
        return new MelnoliaException(info, context);
    }
}
}
