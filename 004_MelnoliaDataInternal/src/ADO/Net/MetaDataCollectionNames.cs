/*
 * Holds the collection names as compile-time constants, so callers pass or compare them without
 * retyping the literals; each value is the same text as its member name.
 */
namespace Melnolia.Data.Internal.ADO.Net
{
    /// <summary>
    /// Contains the string names of the data source's supported MetaDataCollections for GetSchema calls.
    /// </summary>
    public static class MetaDataCollectionNames
    {
        /// <summary>
        /// Because these are const, their values are copied into calling assemblies when those are
        /// compiled, so changing one requires rebuilding the callers.
        /// </summary>
        public const string CatalogsOnly = @"CatalogsOnly";
        public const string ColumnPrivileges = @"ColumnPrivileges";
        public const string Columns = @"Columns";
        public const string ForeignKeys = @"ForeignKeys";
        public const string PrimaryKeys = @"PrimaryKeys";
        public const string Procedures = @"Procedures";
        public const string ProcedureColumns = @"ProcedureColumns";
        public const string SchemasOnly = @"SchemasOnly";
        public const string SpecialColumns = @"SpecialColumns";
        public const string Statistics = @"Statistics";
        public const string TablePrivileges = @"TablePrivileges";
        public const string Tables = @"Tables";
        public const string TableTypesOnly = @"TableTypesOnly";
        public const string ExtraDataSourceInformation = @"ExtraDataSourceInformation";
    }
}
