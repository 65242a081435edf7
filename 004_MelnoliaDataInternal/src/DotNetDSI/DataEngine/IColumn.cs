using System;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// Represents a column in a result set.
    /// </summary>
    [ComVisible(false)]
    public interface IColumn : IDisposable
    {
        /// <summary>
        /// The name of the table's catalog associated with this column.
        /// </summary>
        /// <remarks>
        /// If a catalog name doesn't apply to the column, it returns null.
        /// </remarks>
        string Catalog { get; }
        /// <summary>
        /// True when the column is filled in automatically with unique values.
        /// </summary>
        bool IsAutoUnique { get; }
        bool IsCaseSensitive { get; }
        /// <summary>
        /// Nullability has three states, so Unknown has to be handled apart from Nullable and
        /// NoNulls.
        /// </summary>
        Nullability IsNullable { get; }
        Searchable IsSearchable { get; }
        /// <summary>
        /// Whether the column may appear in an ORDER BY.
        /// </summary>
        bool IsSortable { get; }
        /// <summary>
        /// Indicates whether the column type is able to be updated.
        /// </summary>
        Updatable IsUpdatable { get; }
        /// <summary>
        /// Label is the display title and may differ from Name, which is the column's real name.
        /// </summary>
        string Label { get; }
        string Name { get; }
        /// <summary>
        /// The column's associated schema name.
        /// </summary>
        /// <remarks>
        /// If a schema name doesn't apply to the column, it returns null.
        /// </remarks>
        string Schema { get; }
        /// <summary>
        /// The size of the column.
        /// </summary>
        long Size { get; }
        /// <summary>
        /// The name of the column's associated table.
        /// </summary>
        /// <remarks>
        /// If the column has no associated table, it returns null.
        /// </remarks>
        string TableName { get; }
        /// <summary>
        /// The data type of the column.
        /// </summary>
        TypeMetadata TypeMetadata { get; }
        /// <summary>
        /// Coercibility and sequence together decide which collation applies when this column is
        /// compared with another character value.
        /// </summary>
        CollatingCoercibility CollatingCoercibility { get; }
        DSICollatingSequence CollatingSequence { get; }
    }
}
