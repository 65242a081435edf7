using System.Data.Common;

namespace Melnolia.Data.Internal.ADO.Net
{
    /// <summary>
    /// Base of the driver's <see cref="DbProviderFactory"/>: a provider overrides the Create
    /// methods with its concrete command, builder, connection, connection string builder, adapter
    /// and parameter classes.
    /// </summary>
    public abstract class SFactory : DbProviderFactory
    {
    }
}
