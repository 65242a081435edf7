using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.Data.SqlTypes;
using Melnolia.Data.Internal.ADO.Net;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.DotNetDSI;
using System.Collections;
using Melnolia.Data.Internal.Core;

namespace Melnolia.Data.MelnoliaClient {
/// <summary>
/// A capability-constrained <see cref="DbDataReader"/> suitable for accessing
/// data from a <see cref="MelnoliaCommand"/> executed on a server.
/// </summary>
public sealed class MelnoliaDataReader : SDataReader {

    // Constructors
    internal MelnoliaDataReader(ICollection<IResult> results, CommandBehavior behavior,
                               MelnoliaConnection connection)
        : base(results, behavior, connection) { }
}
}
