using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// Specifies the metadata ID of a metadata result query.
    /// </summary>
    [ComVisible(false)]
    public enum MetadataSourceID
    {
        /// <summary>
        /// Returns table and metadata on each grouping that corresponds to the specified data.
        /// </summary>
        Tables = 0,
        /// <summary>
        /// Returns catalog names of the database.
        /// </summary>
        CatalogOnly = 1,
        /// <summary>
        /// Returns schema names.
        /// </summary>
        SchemaOnly = 2,
        /// <summary>
        /// Returns table types.
        /// </summary>
        TableTypeOnly = 3,
        /// <summary>
        /// Returns privileges associated with the table's columns.
        /// </summary>
        TablePrivileges = 4,
        /// <summary>
        /// Returns metadata on the columns of the specified tables.
        /// </summary>
        Columns = 5,
        /// <summary>
        /// Returns column privileges for a single column.
        /// </summary>
        ColumnPrivileges = 6,
        /// <summary>
        /// Returns metadata that defines the logical relationships between two tables.
        /// </summary>
        ForeignKeys = 7,
        /// <summary>
        /// Returns metadata on a table's primary key.
        /// </summary>
        PrimaryKeys = 8,
        /// <summary>
        /// Returns information about the optimal set of columns that uniquely identifies a row in the specified table,
        /// or the columns that are automatically updated when any value in the row is updated by a transaction.
        /// </summary>
        SpecialColumns = 9,
        /// <summary>
        /// Returns statistics on a table.
        /// </summary>
        Statistics = 10,
        /// <summary>
        /// Returns procedure metadata.
        /// </summary>
        Procedures = 11,
        /// <summary>
        /// Returns column metadata on the specified procedure.
        /// </summary>
        ProcedureColumns = 12,
        /// <summary>
        /// Returns metadata on the data types specified by the driver.
        /// </summary>
        TypeInfo = 13,
        /// <summary>
        /// Returns catalogs and schemas.
        /// </summary>
        CatalogSchemaOnly = 14
    }
}
