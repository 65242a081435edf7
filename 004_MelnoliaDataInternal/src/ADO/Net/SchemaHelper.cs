/*
 * Builds ADO.NET DataTables that describe result-set columns and database metadata for a
 * connection. GetResultSchema turns a list of DSI result columns into the 18-column table a data
 * reader reports. When key info is requested, it also queries primary keys and statistics for each
 * column to fill IsKey and IsUnique. The three GetSchema overloads form a chain: the name-only
 * overload picks a default restriction array of the right length and calls the three-argument
 * overload, which dispatches to one private getter per collection. Most getters check the
 * restriction count, lay out the expected columns and hand the restrictions to FillMetadata.
 * FillMetadata opens a statement, asks the data engine for a metadata result and copies its rows
 * into the table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace Melnolia.Data.Internal.ADO.Net
{
    /// <summary>
    /// This static class contains logic for fetching schema information and populating a DataTable
    /// with that data
    /// </summary>
    internal static class SchemaHelper
    {
        /// <summary>
        /// Builds the table returned by a data reader's GetSchemaTable, one row per result column,
        /// with 0-based ordinals. The 18 columns added below must stay in the same order as the row
        /// array indexes filled in the loop, because rows are added positionally.
        /// </summary>
        internal static DataTable GetResultSchema(Internal.DotNetDSI.IConnection connection,
            IList<Internal.DotNetDSI.DataEngine.IColumn> columns, bool includeKeyInfo)
        {
            // Entry is logged with all three arguments before any table is built, so the log
            // records the request even if building the table throws later.
            SLog.LogFunctionEntrance(connection, columns, includeKeyInfo);

            DataTable schemaTable = new DataTable("SchemaTable");

            // Rows are added to this table by position, so this column order defines each slot: 0
            // name, 1 ordinal, 2 size, 3 precision, 4 scale, 5 type, 6 provider type, 7 long, 8
            // nullable, 9 read-only, 10 row version, 11 unique, 12 key, 13 auto-increment, and 14
            // to 17 base schema, catalog, table and column.
            schemaTable.Columns.Add(SchemaTableColumn.ColumnName, typeof(string));
            schemaTable.Columns.Add(SchemaTableColumn.ColumnOrdinal, typeof(int));
            schemaTable.Columns.Add(SchemaTableColumn.ColumnSize, typeof(int));
            schemaTable.Columns.Add(SchemaTableColumn.NumericPrecision, typeof(short));
            schemaTable.Columns.Add(SchemaTableColumn.NumericScale, typeof(short));
            // DataType holds a System.Type object, while ProviderType in the next column holds the
            // numeric type ordinal chosen in the loop.
            schemaTable.Columns.Add(SchemaTableColumn.DataType, typeof(System.Type));
            schemaTable.Columns.Add(SchemaTableColumn.ProviderType, typeof(int));
            schemaTable.Columns.Add(SchemaTableColumn.IsLong, typeof(bool));
            schemaTable.Columns.Add(SchemaTableColumn.AllowDBNull, typeof(bool));
            schemaTable.Columns.Add(SchemaTableOptionalColumn.IsReadOnly, typeof(bool));
            schemaTable.Columns.Add(SchemaTableOptionalColumn.IsRowVersion, typeof(bool));
            schemaTable.Columns.Add(SchemaTableColumn.IsUnique, typeof(bool));
            schemaTable.Columns.Add(SchemaTableColumn.IsKey, typeof(bool));
            schemaTable.Columns.Add(SchemaTableOptionalColumn.IsAutoIncrement, typeof(bool));
            schemaTable.Columns.Add(SchemaTableColumn.BaseSchemaName, typeof(string));
            schemaTable.Columns.Add(SchemaTableOptionalColumn.BaseCatalogName, typeof(string));
            schemaTable.Columns.Add(SchemaTableColumn.BaseTableName, typeof(string));
            schemaTable.Columns.Add(SchemaTableColumn.BaseColumnName, typeof(string));

            // Ordinals start at 0, matching the 0-based column indexes used by readers and by
            // GetData.
            int ordinal = 0;

            // One row is added per input column, in input order; an empty list yields a table with
            // the 18 columns and no rows.
            foreach (Internal.DotNetDSI.DataEngine.IColumn column in columns)
            {
                // When the table name is null or empty, the primary-key and statistics queries are
                // skipped and BaseColumnName is left null, so IsUnique stays false and IsKey keeps
                // its default.
                bool isTableSet = !string.IsNullOrEmpty(column.TableName);
                // Eighteen slots, one per column added above. Changing the column list means
                // changing this size and every index below together.
                object[] row = new object[18];

                row[0] = column.Label;
                row[1] = ordinal;

                // Character and binary types report the column's declared size. Every other type
                // reports the fixed byte size that TypeUtilities gives for its SQL type, so two
                // columns of the same non-character type always get the same ColumnSize.
                if (column.TypeMetadata.IsCharacterOrBinaryType)
                    row[2] = column.Size;
                else
                    row[2] = Internal.DotNetDSI.DataEngine.TypeUtilities.Instance.GetSizeInBytes(
                        (short)column.TypeMetadata.Type);

                Internal.DotNetDSI.DataEngine.TypeMetadata typeMetadata = column.TypeMetadata;

                row[3] = typeMetadata.Precision;
                row[4] = typeMetadata.Scale;

                // A nonzero UserDataType takes precedence over the base SQL type. For example,
                // UserDataType 0 with base type 4 gives ordinal 4, while UserDataType 7 with the
                // same base type gives 7. The same ordinal feeds both DataType and ProviderType,
                // so the two always agree.
                int dataTypeOrdinal = (typeMetadata.UserDataType != 0) ? typeMetadata.UserDataType
                    : (short)typeMetadata.Type;

                // The ordinal and the signedness flag together select the System.Type through
                // TypeUtilities.
                row[5] = Internal.DotNetDSI.DataEngine.TypeUtilities.Instance.GetFrameworkType(dataTypeOrdinal,
                    typeMetadata.IsSigned);
                row[6] = dataTypeOrdinal;
                // IsLong tests the base Type, not the user ordinal, and is true only for the three
                // long character and binary SQL types.
                row[7] = typeMetadata.Type == Internal.DotNetDSI.DataEngine.SqlType.LongVarChar ||
                         typeMetadata.Type == Internal.DotNetDSI.DataEngine.SqlType.WLongVarChar ||
                         typeMetadata.Type == Internal.DotNetDSI.DataEngine.SqlType.LongVarBinary;
                // Only an explicit Nullable gives true; an unknown nullability is reported as not
                // allowing DBNull.
                row[8] = column.IsNullable == Internal.DotNetDSI.DataEngine.Nullability.Nullable;

                // Any updatability other than Write counts as read-only, including an unknown one.
                bool isReadOnly = column.IsUpdatable != Internal.DotNetDSI.DataEngine.Updatable.Write;
                row[9] = isReadOnly;

                // IsRowVersion needs both conditions, so an auto-unique column that is writable is
                // not reported as a row version.
                row[10] = isReadOnly && column.IsAutoUnique;
                // IsUnique starts false and is replaced only when key info is requested and the
                // column has a table name.
                row[11] = false;

                // Without key info, IsKey is DBNull, meaning not determined, rather than false.
                // With key info it starts false, and the primary-key scan below may set it.
                if (includeKeyInfo)
                    row[12] = false;
                else
                    row[12] = System.DBNull.Value;

                if (includeKeyInfo)
                {
                    if (isTableSet)
                    {
                        bool hasKey = false;
                        // The primary keys of the column's table are fetched once per result
                        // column, each time in a new statement, so a result with many columns from
                        // one table repeats the same query. The three values follow the catalog,
                        // schema, table order that GetPrimaryKeys checks for.
                        DataTable keyInfoTable = GetPrimaryKeys(connection,
                            new string[] { column.Catalog, column.Schema, column.TableName });
                        // first records that the previous key row matched this column with KEY_SEQ
                        // 1. The next row then decides whether that key has further parts.
                        bool first = false;

                        foreach (DataRow keyColumn in keyInfoTable.Rows)
                        {
                            if (first)
                            {
                                first = false;
                                // hasKey becomes true when the row after the matching KEY_SEQ 1
                                // row starts again at 1. Example for column ID: rows (ID,1),(X,1)
                                // give hasKey true and the loop stops; rows (ID,1),(CODE,2) give
                                // false because the key continues past ID, and the scan goes on.
                                hasKey = 1 == (short) keyColumn["KEY_SEQ"];
                            }

                            // Once a single-column key has been found, the scan stops; IsKey was
                            // already set when the name matched.
                            if (hasKey)
                                break;

                            // Names are compared ordinally, ignoring case, so a key column listed
                            // as ID matches a result column named id.
                            if (keyColumn["COLUMN_NAME"].ToString().Equals(column.Name,
                                System.StringComparison.OrdinalIgnoreCase))
                            {
                                // IsKey is set for every matching key row, whatever its KEY_SEQ,
                                // so a column that is only part of a composite key is still
                                // reported as a key.
                                row[12] = true;

                                // Only a match in the first key position arms the check that the
                                // following row performs.
                                if (1 == (short) keyColumn["KEY_SEQ"])
                                    first = true;
                            }
                        }

                        // If the matching KEY_SEQ 1 row was the last row, no following row extends
                        // the key, so the column counts as a key by itself.
                        if (first)
                            hasKey = true;

                        // Without a single-column primary key, uniqueness comes from the table's
                        // statistics instead. The two "0" strings are needed because GetStatistics
                        // requires both of its numeric restrictions to parse as Int16.
                        if (!hasKey)
                        {
                            DataTable uniqueInfo = GetStatistics(connection,
                                new string[] { column.Catalog, column.Schema, column.TableName, "0", "0" });

                            // Only the first statistics row that names this column is used; the
                            // loop breaks after it whether or not that row shows uniqueness.
                            foreach (DataRow keyColumn in uniqueInfo.Rows)
                            {
                                if (keyColumn["COLUMN_NAME"].ToString().Equals(column.Name,
                                    System.StringComparison.OrdinalIgnoreCase))
                                {
                                    object unique = keyColumn["NON_UNIQUE"];
                                    // A null NON_UNIQUE value ends the search with hasKey left
                                    // false.
                                    if (unique == null)
                                        break;
                                    // NON_UNIQUE equal to 0 marks the column unique; any other
                                    // short leaves it not unique.
                                    hasKey = 0 == (short) unique;
                                    break;
                                }
                            }
                        }

                        // hasKey now reports uniqueness, taken from either the single-column
                        // primary key or the statistics row. IsKey was filled separately during
                        // the key scan.
                        row[11] = hasKey;
                    }
                }

                // IsAutoIncrement mirrors IsAutoUnique directly and ignores updatability, whereas
                // IsRowVersion above also requires read-only.
                row[13] = column.IsAutoUnique;
                // Base schema, catalog and table are copied from the column even when empty; only
                // BaseColumnName depends on the table name being set.
                row[14] = column.Schema;
                row[15] = column.Catalog;
                row[16] = column.TableName;

                // BaseColumnName uses the column's Name, while ColumnName in slot 0 uses its
                // Label, so an aliased column shows the alias first and the underlying name here.
                if (isTableSet)
                    row[17] = column.Name;
                else
                    row[17] = null;

                // Values are matched to columns by position, which is why the slot order must
                // follow the column-add order above.
                schemaTable.Rows.Add(row);
                // The ordinal advances once per row added, so it always equals the column's index
                // in the input list.
                ordinal++;
            }

            return schemaTable;
        }

        #region GetSchema

        /// <summary>
        /// Returns schema information for the data source of this SConnection. The information is
        /// filled into a DataTable. The DataTable contains all schemas visible to the user in the
        /// metadata. See the section on SchemaInfo for information contained in custom schemas.
        /// </summary>
        /// <returns>
        /// An available <see cref="T:System.Data.DataTable" /> that contains the schema
        /// information for the data source.
        /// </returns>
        internal static DataTable GetSchema(SConnection connection)
        {
            SLog.LogFunctionEntrance(connection);

            // A null connection is rejected before the table is built or the custom schemas are
            // read.
            Internal.DotNetDSI.Utilities.NullCheck("connection", connection);
            // Lists every collection name GetSchema accepts, with the number of restriction values
            // each one expects and the number of identifier parts of its objects.
            DataTable metaDataCollectionsTable = new DataTable(DbMetaDataCollectionNames.MetaDataCollections);

            metaDataCollectionsTable.Columns.Add(DbMetaDataColumnNames.CollectionName, typeof(string));
            metaDataCollectionsTable.Columns.Add(DbMetaDataColumnNames.NumberOfRestrictions, typeof(int));
            metaDataCollectionsTable.Columns.Add(DbMetaDataColumnNames.NumberOfIdentifierParts, typeof(int));

            // The five standard collections take no restriction values.
            metaDataCollectionsTable.Rows.Add(DbMetaDataCollectionNames.MetaDataCollections, 0, 0);
            metaDataCollectionsTable.Rows.Add(DbMetaDataCollectionNames.DataSourceInformation, 0, 0);
            metaDataCollectionsTable.Rows.Add(DbMetaDataCollectionNames.ReservedWords, 0, 0);
            metaDataCollectionsTable.Rows.Add(DbMetaDataCollectionNames.Restrictions, 0, 0);
            metaDataCollectionsTable.Rows.Add(DbMetaDataCollectionNames.DataTypes, 0, 0);
            // Each restriction count here must equal the count that the matching getter enforces
            // through CheckNumberRestrictions and the number of rows GetRestrictions lists for
            // that name. For example, Tables is listed with 4, and GetTables rejects any array
            // whose length is not 4.
            metaDataCollectionsTable.Rows.Add(CATALOGS_ONLY, 1, 1);
            metaDataCollectionsTable.Rows.Add(COLUMN_PRIVILEGES, 4, 4);
            metaDataCollectionsTable.Rows.Add(COLUMNS, 4, 4);
            metaDataCollectionsTable.Rows.Add(EXTRA_DATASOURCE_INFORMATION, 0, 0);
            // ForeignKeys takes six restrictions: three name parts for the primary-key table and
            // three for the foreign-key table.
            metaDataCollectionsTable.Rows.Add(FOREIGN_KEYS, 6, 4);
            metaDataCollectionsTable.Rows.Add(PRIMARY_KEYS, 3, 4);
            metaDataCollectionsTable.Rows.Add(PROCEDURES, 3, 3);
            metaDataCollectionsTable.Rows.Add(PROCEDURE_COLUMNS, 4, 4);
            metaDataCollectionsTable.Rows.Add(SCHEMAS_ONLY, 1, 2);
            // SpecialColumns takes 6 values and Statistics takes 5. Some of these positions must
            // parse as Int16 in their getters.
            metaDataCollectionsTable.Rows.Add(SPECIAL_COLUMNS, 6, 4);
            metaDataCollectionsTable.Rows.Add(STATISTICS, 5, 4);
            metaDataCollectionsTable.Rows.Add(TABLE_PRIVILEGES, 3, 4);
            metaDataCollectionsTable.Rows.Add(TABLES, 4, 3);
            metaDataCollectionsTable.Rows.Add(TABLE_TYPES_ONLY, 1, 1);

            // Custom collections follow the built-in ones. Their restriction count is the length
            // of their declared restriction list, the same length GetCustomSchema checks against.
            foreach (var info in connection.DoGetCustomSchemas())
            {
                metaDataCollectionsTable.Rows.Add(info.m_Name, info.m_Restrictions.Count, info.m_NumIdentifierParts);
            }

            return metaDataCollectionsTable;
        }

        /// <summary>
        /// Returns schema information for the data source of the SConnection using the specified
        /// SchemaType as defined by the ADO.NET specification. The information is
        /// filled into a DataTable.
        /// </summary>
        /// <param name="connection">The SConnection for which to retrieve the schema</param>
        /// <param name="collectionName">The identifier for the data source collection to
        /// return.</param>
        /// <returns>
        /// An available <see cref="T:System.Data.DataTable" /> that contains the schema
        /// information for the data source
        /// </returns>
        internal static DataTable GetSchema(SConnection connection, string collectionName)
        {
            // This overload supplies a default restriction array of the right length for each
            // collection and passes it to the three-argument overload, so callers need not know
            // the counts.
            SLog.LogFunctionEntrance(connection, collectionName);
            // A null or empty name is rejected before any lookup.
            if (string.IsNullOrEmpty(collectionName))
            {
                throw new System.ArgumentOutOfRangeException(Properties.Resources.INVALID_SCHEMA_TYPE);
            }

            if (DbMetaDataCollectionNames.MetaDataCollections == collectionName)
            {
                // MetaDataCollections is answered directly by the single-argument overload, with
                // no restriction array.
                return GetSchema(connection);
            }
            else if (DbMetaDataCollectionNames.DataSourceInformation == collectionName ||
                     DbMetaDataCollectionNames.DataTypes == collectionName ||
                     DbMetaDataCollectionNames.ReservedWords == collectionName ||
                     DbMetaDataCollectionNames.Restrictions == collectionName ||
                     EXTRA_DATASOURCE_INFORMATION == collectionName)
            {
                // These collections require exactly zero restriction values, so an empty array is
                // passed.
                return GetSchema(connection, collectionName, new string[0]);
            }

            // ReSharper disable once SwitchStatementMissingSomeCases
            switch (collectionName)
            {
                case CATALOGS_ONLY:
                case SCHEMAS_ONLY:
                case TABLE_TYPES_ONLY:
                    // A one-element array holds a single null, which satisfies the count check for
                    // these one-restriction collections.
                    return GetSchema(connection, collectionName, new string[1]);

                case PRIMARY_KEYS:
                case PROCEDURES:
                case TABLE_PRIVILEGES:
                    // Three null restrictions, matching the three-value check in each of these
                    // getters.
                    return GetSchema(connection, collectionName, new string[3]);

                case COLUMNS:
                case COLUMN_PRIVILEGES:
                case PROCEDURE_COLUMNS:
                case TABLES:
                    // Four null restrictions, matching the four-value check in each of these
                    // getters.
                    return GetSchema(connection, collectionName, new string[4]);

                case STATISTICS:
                    // Statistics cannot take nulls in its last two positions, because
                    // GetStatistics requires them to parse as Int16. The string "0" is therefore
                    // supplied for both, while catalog, schema and table stay null.
                    return GetSchema(connection, collectionName, new string[] {null, null, null, "0", "0"});

                case SPECIAL_COLUMNS:
                    // SpecialColumns requires positions 0, 4 and 5 to parse as Int16, so those
                    // positions get numeric strings here; the three name positions stay null.
                    return GetSchema(connection, collectionName, new string[] {"1", null, null, null, "2", "1"});

                case FOREIGN_KEYS:
                    // Six null restrictions; ForeignKeys has no numeric restrictions to validate.
                    return GetSchema(connection, collectionName, new string[6]);

                default:
                    // Custom collections are searched only after every built-in name has failed to
                    // match, so a custom collection that reuses a built-in name is never reached.
                    // Matching uses string.Equals and is case-sensitive.
                    foreach (var info in connection.DoGetCustomSchemas())
                    {
                        if (info.m_Name.Equals(collectionName))
                        {
                            // The array length follows the custom collection's declared
                            // restriction count, which GetCustomSchema checks again.
                            return GetSchema(connection, collectionName, new string[info.m_Restrictions.Count]);
                        }
                    }
                    break;
            }

            // Reached when no built-in or custom collection matches; the unsupported name is
            // appended to the resource text.
            throw new System.ArgumentOutOfRangeException(Properties.Resources.UNSUPPORTED_SCHEMA_TYPE + collectionName);
        }

        /// <summary>
        /// Returns schema information for the data source of the SConnection using the specified
        /// SchemaType, with a specified set of restrictions.
        /// </summary>
        /// <param name="connection">The SConnection for which to retrieve the schema</param>
        /// <param name="collectionName">The identifier for the data source collection to
        /// return.</param>
        /// <param name="restrictionValues">An array of values for filtering information</param>
        /// <returns>
        /// An available <see cref="T:System.Data.DataTable" /> that contains the schema
        /// information for the data source
        /// </returns>
        internal static DataTable GetSchema(SConnection connection, string collectionName,
            string[] restrictionValues)
        {
            SLog.LogFunctionEntrance(connection, collectionName, restrictionValues);
            if (string.IsNullOrEmpty(collectionName))
            {
                throw new System.ArgumentOutOfRangeException(Properties.Resources.INVALID_SCHEMA_TYPE);
            }

            if (DbMetaDataCollectionNames.MetaDataCollections == collectionName)
            {
                // MetaDataCollections accepts only an empty restriction array; any longer array
                // throws before the list is built.
                CheckNumberRestrictions(0, restrictionValues);
                return GetSchema(connection);
            }
            else if (DbMetaDataCollectionNames.DataSourceInformation == collectionName)
            {
                // The DSI getters receive the inner DSIConnection. GetRestrictions below gets the
                // SConnection itself, because it also reads the connection's custom schemas.
                return GetDataSourceInformation(connection.DSIConnection, restrictionValues);
            }
            else if (DbMetaDataCollectionNames.DataTypes == collectionName)
            {
                return GetDataTypes(connection.DSIConnection, restrictionValues);
            }
            else if (DbMetaDataCollectionNames.ReservedWords == collectionName)
            {
                return GetReservedWords(connection.DSIConnection, restrictionValues);
            }
            else if (DbMetaDataCollectionNames.Restrictions == collectionName)
            {
                return GetRestrictions(connection, restrictionValues);
            }

            // ReSharper disable once SwitchStatementMissingSomeCases
            switch (collectionName)
            {
                // Each case hands the caller's array unchanged to a getter that checks its length.
                // Nothing is padded or trimmed here, so passing 3 values for Tables ends in an
                // ArgumentException.
                case CATALOGS_ONLY:
                    return GetCatalogsOnly(connection.DSIConnection, restrictionValues);

                case EXTRA_DATASOURCE_INFORMATION:
                    return GetExtraDataSourceInformation(connection.DSIConnection, restrictionValues);

                case SCHEMAS_ONLY:
                    return GetSchemasOnly(connection.DSIConnection, restrictionValues);

                case TABLE_TYPES_ONLY:
                    return GetTableTypesOnly(connection.DSIConnection, restrictionValues);

                case PRIMARY_KEYS:
                    return GetPrimaryKeys(connection.DSIConnection, restrictionValues);

                case PROCEDURES:
                    return GetProcedures(connection.DSIConnection, restrictionValues);

                case TABLE_PRIVILEGES:
                    return GetTablePrivileges(connection.DSIConnection, restrictionValues);

                case COLUMNS:
                    return GetColumns(connection.DSIConnection, restrictionValues);

                case COLUMN_PRIVILEGES:
                    return GetColumnPrivileges(connection.DSIConnection, restrictionValues);

                case PROCEDURE_COLUMNS:
                    return GetProcedureColumns(connection.DSIConnection, restrictionValues);

                case STATISTICS:
                    return GetStatistics(connection.DSIConnection, restrictionValues);

                case TABLES:
                    return GetTables(connection.DSIConnection, restrictionValues);

                case FOREIGN_KEYS:
                    return GetForeignKeys(connection.DSIConnection, restrictionValues);

                case SPECIAL_COLUMNS:
                    return GetSpecialColumns(connection.DSIConnection, restrictionValues);
                default:
                    // Same lookup as in the two-argument overload: exact, case-sensitive name
                    // match, tried only after every built-in name.
                    foreach (var info in connection.DoGetCustomSchemas())
                    {
                        if (info.m_Name.Equals(collectionName))
                        {
                            // The matching SchemaInfo is passed along, because it carries the
                            // restriction count to check and the name the engine uses for the
                            // query.
                            return GetCustomSchema(connection.DSIConnection, info, restrictionValues);
                        }
                    }
                    break;
            }

            // The name is appended to the unsupported-collection message, as in the two-argument
            // overload.
            throw new System.ArgumentOutOfRangeException(Properties.Resources.UNSUPPORTED_SCHEMA_TYPE + collectionName);
        }

        #region SQLAPI_SCHEMA_FUNCTIONS

        /// <summary>
        /// Returns a single TABLE_CAT column with one row per catalog; the one restriction value is
        /// passed to the engine unchanged.
        /// </summary>
        private static DataTable GetCatalogsOnly(Internal.DotNetDSI.IConnection connection,
            string[] restrictionValues)
        {
            SLog.LogFunctionEntrance(connection, restrictionValues);
            // Exactly one restriction value is required, even when that value is null.
            CheckNumberRestrictions(1, restrictionValues);

            DataTable catalogsOnlyTable = new DataTable(CATALOGS_ONLY);

            catalogsOnlyTable.Columns.Add("TABLE_CAT", typeof(string));

            // The strings are copied into a list of objects because the engine filter is an object
            // list; SpecialColumns and Statistics put Int16 values into the same kind of list.
            var filter = new List<object>(restrictionValues.Length);
            foreach (var restriction in restrictionValues)
                filter.Add(restriction);

            // CatalogOnly is one of the three sources that FillMetadata copies as a single result
            // column, here column 0.
            FillMetadata(connection, catalogsOnlyTable, Internal.DotNetDSI.DataEngine.MetadataSourceID.CatalogOnly,
                filter);

            return catalogsOnlyTable;
        }

        /// <summary>
        /// Returns one row per column matching up to four restrictions, in the order catalog,
        /// schema, table and column name.
        /// </summary>
        private static DataTable GetColumns(Internal.DotNetDSI.IConnection connection, string[] restrictionValues)
        {
            SLog.LogFunctionEntrance(connection, restrictionValues);
            CheckNumberRestrictions(4, restrictionValues);

            DataTable columnsTable = new DataTable(COLUMNS);

            // The 18 predefined columns must line up with the result's columns, because
            // FillDataTableWithAllColumns stores values by position and only appends result
            // columns beyond this count.
            columnsTable.Columns.Add("TABLE_CAT", typeof(string));
            columnsTable.Columns.Add("TABLE_SCHEM", typeof(string));
            columnsTable.Columns.Add("TABLE_NAME", typeof(string));
            columnsTable.Columns.Add("COLUMN_NAME", typeof(string));
            columnsTable.Columns.Add("DATA_TYPE", typeof(System.Int16));
            columnsTable.Columns.Add("TYPE_NAME", typeof(string));
            columnsTable.Columns.Add("COLUMN_SIZE", typeof(System.Int32));
            columnsTable.Columns.Add("BUFFER_LENGTH", typeof(System.Int32));
            columnsTable.Columns.Add("DECIMAL_DIGITS", typeof(System.Int16));
            columnsTable.Columns.Add("NUM_PREC_RADIX", typeof(System.Int16));
            columnsTable.Columns.Add("NULLABLE", typeof(System.Int16));
            columnsTable.Columns.Add("REMARKS", typeof(string));
            columnsTable.Columns.Add("COLUMN_DEF", typeof(string));
            columnsTable.Columns.Add("SQL_DATA_TYPE", typeof(System.Int16));
            columnsTable.Columns.Add("SQL_DATETIME_SUB", typeof(System.Int16));
            columnsTable.Columns.Add("CHAR_OCTET_LENGTH", typeof(System.Int32));
            columnsTable.Columns.Add("ORDINAL_POSITION", typeof(System.Int32));
            columnsTable.Columns.Add("IS_NULLABLE", typeof(string));


            var filter = new List<object>(restrictionValues.Length);
            foreach (var restriction in restrictionValues)
                filter.Add(restriction);

            FillMetadata(connection, columnsTable, Internal.DotNetDSI.DataEngine.MetadataSourceID.Columns, filter);

            return columnsTable;
        }

        /// <summary>
        /// Returns privilege rows per column, restricted by catalog, schema, table and column, in
        /// that order.
        /// </summary>
        private static DataTable GetColumnPrivileges(Internal.DotNetDSI.IConnection connection,
            string[] restrictionValues)
        {
            SLog.LogFunctionEntrance(connection, restrictionValues);
            CheckNumberRestrictions(4, restrictionValues);

            DataTable columnPrivilegesTable = new DataTable(COLUMN_PRIVILEGES);

            columnPrivilegesTable.Columns.Add("TABLE_CAT", typeof(string));
            columnPrivilegesTable.Columns.Add("TABLE_SCHEM", typeof(string));
            columnPrivilegesTable.Columns.Add("TABLE_NAME", typeof(string));
            columnPrivilegesTable.Columns.Add("COLUMN_NAME", typeof(string));
            columnPrivilegesTable.Columns.Add("GRANTOR", typeof(string));
            columnPrivilegesTable.Columns.Add("GRANTEE", typeof(string));
            columnPrivilegesTable.Columns.Add("PRIVILEGE", typeof(string));
            columnPrivilegesTable.Columns.Add("IS_GRANTABLE", typeof(string));

            var filter = new List<object>(restrictionValues.Length);
            foreach (var restriction in restrictionValues)
                filter.Add(restriction);

            FillMetadata(connection, columnPrivilegesTable, Internal.DotNetDSI.DataEngine.MetadataSourceID.ColumnPrivileges,
                filter);

            return columnPrivilegesTable;
        }

        /// <summary>
        /// Fetches a connection-defined collection. Unlike the built-in getters, its columns are
        /// not predefined: they are built from the result that the data engine returns for the
        /// collection name.
        /// </summary>
        private static DataTable GetCustomSchema(Internal.DotNetDSI.IConnection connection, SchemaInfo info, string[] restrictionValues)
        {
            SLog.LogFunctionEntrance(connection, info, restrictionValues);
            // The expected count is the collection's declared restriction count, matching the
            // count GetSchema(connection) lists for it.
            CheckNumberRestrictions(info.m_Restrictions.Count, restrictionValues);

            var filter = new List<object>(restrictionValues.Length);
            foreach (var restriction in restrictionValues)
                filter.Add(restriction);

            // The statement is disposed when the block ends. Its warning listener and a new cursor
            // name are set before the result is created, the same setup FillMetadata uses.
            using (var statement = connection.CreateStatement())
            {
                statement.WarningListener = connection.WarningListener;
                statement.NotifyCursorNameChange(SCommand.GetNewCursorName());

                // The collection name, not a MetadataSourceID, selects the query in the engine.
                var metadataResult = GetCustomDataResultSet(statement, info.m_Name, filter);

                DataTable customTable = new DataTable(info.m_Name);

                // Setup result columns
                foreach (var column in metadataResult.SelectColumns)
                {
                    // Same rule as in GetResultSchema: a nonzero UserDataType wins over the base
                    // SQL type.
                    int dataTypeOrdinal = (column.TypeMetadata.UserDataType == 0) ? (short)column.TypeMetadata.Type :
                            column.TypeMetadata.UserDataType;

                    var frameworkType = Internal.DotNetDSI.DataEngine.TypeUtilities.Instance.GetFrameworkType(dataTypeOrdinal, column.TypeMetadata.IsSigned);

                    // Columns take the result's column names; two result columns with the same
                    // name would make DataTable reject the second.
                    customTable.Columns.Add(column.Name, frameworkType);
                }

                // Fill in with values
                FillDataTableWithAllColumns(customTable, metadataResult);

                // The cursor is closed and the result disposed before the using block disposes the
                // statement.
                metadataResult.CloseCursor();
                metadataResult.Dispose();

                return customTable;
            }
        }

        /// <summary>
        /// Builds a single-row table from connection properties plus a few fixed patterns, without
        /// running a statement.
        /// </summary>
        private static DataTable GetDataSourceInformation(Internal.DotNetDSI.IConnection connection,
            string[] restrictionValues)
        {
            SLog.LogFunctionEntrance(connection, restrictionValues);
            // This collection takes no restrictions, so any non-empty array throws here.
            CheckNumberRestrictions(0, restrictionValues);

            DataTable dataSourceTable = new DataTable(DbMetaDataCollectionNames.DataSourceInformation);

            dataSourceTable.Columns.Add(DbMetaDataColumnNames.CompositeIdentifierSeparatorPattern, typeof(string));
            dataSourceTable.Columns.Add(DbMetaDataColumnNames.DataSourceProductName, typeof(string));
            dataSourceTable.Columns.Add(DbMetaDataColumnNames.DataSourceProductVersion, typeof(string));
            dataSourceTable.Columns.Add(DbMetaDataColumnNames.DataSourceProductVersionNormalized, typeof(string));
            dataSourceTable.Columns.Add(DbMetaDataColumnNames.GroupByBehavior, typeof(GroupByBehavior));
            dataSourceTable.Columns.Add(DbMetaDataColumnNames.IdentifierPattern, typeof(string));
            dataSourceTable.Columns.Add(DbMetaDataColumnNames.IdentifierCase, typeof(IdentifierCase));
            dataSourceTable.Columns.Add(DbMetaDataColumnNames.OrderByColumnsInSelect, typeof(bool));
            dataSourceTable.Columns.Add(DbMetaDataColumnNames.ParameterMarkerFormat, typeof(string));
            dataSourceTable.Columns.Add(DbMetaDataColumnNames.ParameterMarkerPattern, typeof(string));
            dataSourceTable.Columns.Add(DbMetaDataColumnNames.ParameterNameMaxLength, typeof(int));
            dataSourceTable.Columns.Add(DbMetaDataColumnNames.ParameterNamePattern, typeof(string));
            dataSourceTable.Columns.Add(DbMetaDataColumnNames.QuotedIdentifierPattern, typeof(string));
            dataSourceTable.Columns.Add(DbMetaDataColumnNames.QuotedIdentifierCase, typeof(IdentifierCase));
            dataSourceTable.Columns.Add(DbMetaDataColumnNames.StatementSeparatorPattern, typeof(string));
            dataSourceTable.Columns.Add(DbMetaDataColumnNames.StringLiteralPattern, typeof(string));
            dataSourceTable.Columns.Add(DbMetaDataColumnNames.SupportedJoinOperators, typeof(SupportedJoinOperators));

            // Seventeen slots, one per column added above, filled by position.
            object[] row = new object[17];

            row[0] = connection.GetProperty(Internal.DotNetDSI.ConnectionPropertyKey.DSI_CONN_CATALOG_NAME_SEPARATOR);
            // The separator is escaped for use in a regular expression, so a separator "." becomes
            // "\." and matches only a literal dot. A null property value stays null.
            if (row[0] != null) row[0] = Regex.Escape(row[0].ToString());

            row[1] = connection.GetProperty(Internal.DotNetDSI.ConnectionPropertyKey.DSI_CONN_DBMS_NAME);
            row[2] = connection.GetProperty(Internal.DotNetDSI.ConnectionPropertyKey.DSI_CONN_DBMS_VER);
            // The normalized version repeats the raw version string unchanged.
            row[3] = row[2];

            // The property value is unboxed straight to ushort, so it must be boxed as exactly
            // that type; any other boxed type throws InvalidCastException.
            ushort groupByClause = (ushort)connection.GetProperty(Internal.DotNetDSI.ConnectionPropertyKey.DSI_CONN_GROUP_BY);
            // Values 0 through 3 each map to one GroupByBehavior; any other value becomes Unknown.
            switch (groupByClause)
            {
                case 0:
                    row[4] = GroupByBehavior.NotSupported;
                    break;
                case 1:
                    row[4] = GroupByBehavior.ExactMatch;
                    break;
                case 2:
                    row[4] = GroupByBehavior.MustContainAll;
                    break;
                case 3:
                    row[4] = GroupByBehavior.Unrelated;
                    break;
                default:
                    row[4] = GroupByBehavior.Unknown;
                    break;
            }

            // The identifier pattern is a fixed string, not read from the connection.
            row[5] = "(^\\[\\p{Lo}\\p{Lu}\\p{Ll}_][\\p{Lo}\\p{Lu}\\p{Ll}\\p{Nd}_]*$)|" +
                "(^\\\"[^\\\"\\0]|\\\"\\\"+\\\"$)";

            // A value of 3 maps to Sensitive and 1, 2 or 4 map to Insensitive; every other value
            // gives Unknown. The quoted-identifier case below uses the same mapping.
            ushort identifierCase = (ushort)connection.GetProperty(Internal.DotNetDSI.ConnectionPropertyKey.DSI_CONN_IDENTIFIER_CASE);
            switch (identifierCase)
            {
                case 3:
                    row[6] = IdentifierCase.Sensitive;
                    break;

                case 1:
                case 2:
                case 4:
                    row[6] = IdentifierCase.Insensitive;
                    break;

                default:
                    row[6] = IdentifierCase.Unknown;
                    break;
            }

            // True only when the property is exactly the string "Y"; null or any other text gives
            // false.
            row[7] = "Y" == (string)connection.GetProperty(Internal.DotNetDSI.ConnectionPropertyKey.DSI_CONN_ORDER_BY_COLUMNS_IN_SELECT);

            row[8] = (string)connection.GetProperty(Internal.DotNetDSI.ConnectionPropertyKey.DSI_CONN_PARAM_MARKER_FORMAT);
            row[9] = (string)connection.GetProperty(Internal.DotNetDSI.ConnectionPropertyKey.DSI_CONN_PARAM_MARKER_PATTERN);
            // Unboxed straight to int, so the property must be boxed as int.
            row[10] = (int)connection.GetProperty(Internal.DotNetDSI.ConnectionPropertyKey.DSI_CONN_PARAM_NAME_MAX_LENGTH);
            row[11] = (string)connection.GetProperty(Internal.DotNetDSI.ConnectionPropertyKey.DSI_CONN_PARAM_NAME_PATTERN);
            // The quoted identifier pattern is fixed: a run of characters that are either not a
            // double quote or a doubled double quote.
            row[12] = "(([^\"]|\"\")*)";

            ushort quotedCase = (ushort)connection.GetProperty(Internal.DotNetDSI.ConnectionPropertyKey.DSI_CONN_QUOTED_IDENTIFIER_CASE);
            switch (quotedCase)
            {
                case 3:
                    row[13] = IdentifierCase.Sensitive;
                    break;

                case 1:
                case 2:
                case 4:
                    row[13] = IdentifierCase.Insensitive;
                    break;

                default:
                    row[13] = IdentifierCase.Unknown;
                    break;
            }
            // The statement separator and string literal pattern are fixed. The literal pattern
            // matches text in single quotes where an inner quote is doubled, such as 'it''s'.
            row[14] = ";";
            row[15] = "'(([^']|'')*)'";

            // Join support starts as None and gains one flag for each mask fully present in the
            // property.
            row[16] = SupportedJoinOperators.None;

            // The property is unboxed to uint. With joinOperators 72, which is 8 plus 64, the
            // result is FullOuter | LeftOuter, while Inner and RightOuter stay off.
            uint joinOperators = (uint)connection.GetProperty(Internal.DotNetDSI.ConnectionPropertyKey.DSI_CONN_SQL92_RELATIONAL_JOIN_OPERATORS);
            if ((DSI_OJ_FULL & joinOperators) == DSI_OJ_FULL)
            {
                row[16] = (SupportedJoinOperators)row[16] | SupportedJoinOperators.FullOuter;
            }

            if ((DSI_OJ_INNER & joinOperators) == DSI_OJ_INNER)
            {
                row[16] = (SupportedJoinOperators)row[16] | SupportedJoinOperators.Inner;
            }

            if ((DSI_OJ_LEFT & joinOperators) == DSI_OJ_LEFT)
            {
                row[16] = (SupportedJoinOperators)row[16] | SupportedJoinOperators.LeftOuter;
            }

            if ((DSI_OJ_RIGHT & joinOperators) == DSI_OJ_RIGHT)
            {
                row[16] = (SupportedJoinOperators)row[16] | SupportedJoinOperators.RightOuter;
            }

            // A single row is added, so the table always holds exactly one row.
            dataSourceTable.Rows.Add(row);

            return dataSourceTable;
        }

        /// <summary>
        /// Returns one row per data type the engine reports. The layout uses the standard
        /// DbMetaDataColumnNames plus an extra SQLType column.
        /// </summary>
        private static DataTable GetDataTypes(Internal.DotNetDSI.IConnection connection, string[] restrictionValues)
        {
            SLog.LogFunctionEntrance(connection, restrictionValues);
            // This collection takes no restrictions; the engine filter is built internally
            // instead.
            CheckNumberRestrictions(0, restrictionValues);

            DataTable dataTypesTable = new DataTable(DbMetaDataCollectionNames.DataTypes);

            dataTypesTable.Columns.Add(DbMetaDataColumnNames.TypeName, typeof(string));
            dataTypesTable.Columns.Add(DbMetaDataColumnNames.ProviderDbType, typeof(int));
            dataTypesTable.Columns.Add(DbMetaDataColumnNames.ColumnSize, typeof(long));
            dataTypesTable.Columns.Add(DbMetaDataColumnNames.CreateFormat, typeof(string));
            dataTypesTable.Columns.Add(DbMetaDataColumnNames.CreateParameters, typeof(string));
            dataTypesTable.Columns.Add(DbMetaDataColumnNames.DataType, typeof(string));
            dataTypesTable.Columns.Add(DbMetaDataColumnNames.IsAutoIncrementable, typeof(bool));
            dataTypesTable.Columns.Add(DbMetaDataColumnNames.IsBestMatch, typeof(bool));
            dataTypesTable.Columns.Add(DbMetaDataColumnNames.IsCaseSensitive, typeof(bool));
            dataTypesTable.Columns.Add(DbMetaDataColumnNames.IsFixedLength, typeof(bool));
            dataTypesTable.Columns.Add(DbMetaDataColumnNames.IsFixedPrecisionScale, typeof(bool));
            dataTypesTable.Columns.Add(DbMetaDataColumnNames.IsLong, typeof(bool));
            dataTypesTable.Columns.Add(DbMetaDataColumnNames.IsNullable, typeof(bool));
            dataTypesTable.Columns.Add(DbMetaDataColumnNames.IsSearchable, typeof(bool));
            dataTypesTable.Columns.Add(DbMetaDataColumnNames.IsSearchableWithLike, typeof(bool));
            dataTypesTable.Columns.Add(DbMetaDataColumnNames.IsUnsigned, typeof(bool));
            dataTypesTable.Columns.Add(DbMetaDataColumnNames.MaximumScale, typeof(short));
            dataTypesTable.Columns.Add(DbMetaDataColumnNames.MinimumScale, typeof(short));
            dataTypesTable.Columns.Add(DbMetaDataColumnNames.IsConcurrencyType, typeof(bool));
            dataTypesTable.Columns.Add(DbMetaDataColumnNames.IsLiteralSupported, typeof(bool));
            dataTypesTable.Columns.Add(DbMetaDataColumnNames.LiteralPrefix, typeof(string));
            dataTypesTable.Columns.Add(DbMetaDataColumnNames.LiteralSuffix, typeof(string));
            // The extra SQLType column sits at index 22, after the 22 standard columns.
            dataTypesTable.Columns.Add("SQLType", typeof(System.Int16));

            // The only TypeInfo filter is the boxed Int16 SQL_ALL_TYPES.
            var filter = new List<object>();
            filter.Add(SQL_ALL_TYPES);

            using (var statement = connection.CreateStatement())
            {
                statement.WarningListener = connection.WarningListener;
                statement.NotifyCursorNameChange(SCommand.GetNewCursorName());

                var metadataResult = GetDataResultSet(statement,
                    Internal.DotNetDSI.DataEngine.MetadataSourceID.TypeInfo, filter);

                // One array is reused for every type. Each pass reassigns all slots 0 through 22,
                // so no value from the previous type carries into the next row.
                object[] row = new object[dataTypesTable.Columns.Count];

                // Move returns false after the last row; a result with no rows leaves the table
                // with columns only.
                while (metadataResult.Move(Internal.DotNetDSI.DataEngine.MoveDirection.Next, 1))
                {
                    object nullableInt = null;

                    object columnDE_TYPE;
                    // Result column 1 holds the base type, read later as a boxed short.
                    metadataResult.GetData(1, offset: 0, length: -1, value: out columnDE_TYPE);

                    object columnTypeOV;
                    try
                    {
                        // Column 19 is optional. Any exception while reading it is treated as a
                        // value of 0, which makes the code fall back to the base type.
                        metadataResult.GetData(19, offset: 0, length: -1, value: out columnTypeOV);
                    }
                    catch
                    {
                        columnTypeOV = (ushort)0;
                    }

                    // A nonzero column 19 value, boxed as ushort, wins over the base type.
                    // Example: column 19 of 0 with base type 5 gives 5; column 19 of 900 gives 900
                    // whatever the base type.
                    int dataTypeOrdinal = (columnTypeOV != null && (ushort)columnTypeOV != 0) ? (Int32)((ushort)columnTypeOV) : (short)columnDE_TYPE;

                    // Type name
                    metadataResult.GetData(0, offset: 0, length: -1, value: out row[0]);

                    // Data Type Ordinal
                    row[1] = dataTypeOrdinal;

                    // Column Size
                    metadataResult.GetData(2, offset: 0, length: -1, value: out row[2]);

                    // Create format (More Info)
                    row[3] = null;

                    // Create params (More Info)
                    metadataResult.GetData(5, offset: 0, length: -1, value: out row[4]);

                    // Unsigned
                    bool isUnsigned = false;
                    // Column 9 decides signedness. A null leaves IsUnsigned as DBNull and
                    // isUnsigned false, so the framework type is then looked up as signed.
                    metadataResult.GetData(9, offset: 0, length: -1, value: out nullableInt);
                    if (nullableInt == null)
                    {
                        row[15] = System.DBNull.Value;
                    }
                    else
                    {
                        isUnsigned = 1 == (short)nullableInt;
                        row[15] = isUnsigned;
                    }

                    // Data type
                    row[5] = Internal.DotNetDSI.DataEngine.TypeUtilities.Instance.GetFrameworkType(dataTypeOrdinal, !isUnsigned);

                    // Auto increment
                    metadataResult.GetData(11, offset: 0, length: -1, value: out nullableInt);
                    // A null auto-increment value is reported as false rather than DBNull.
                    if (nullableInt == null)
                    {
                        row[6] = false;
                    }
                    else
                    {
                        row[6] = 1 == (short)nullableInt;
                    }

                    // Is best match
                    row[7] = Internal.DotNetDSI.DataEngine.TypeUtilities.Instance.IsBestMatch((int)row[1]);

                    // Case sensitive
                    Internal.DotNetDSI.DataEngine.Searchable searchable;
                    // IsBestMatch was taken just before from the ordinal in slot 1. Column 7 gives
                    // case sensitivity: a short of 1 means true and any other value means false.
                    metadataResult.GetData(7, offset: 0, length: -1, value: out nullableInt);
                    row[8] = 1 == (short)nullableInt;

                    // Fixed width
                    row[9] = dataTypeOrdinal != (int)Internal.DotNetDSI.DataEngine.SqlType.VarChar &&
                             dataTypeOrdinal != (int)Internal.DotNetDSI.DataEngine.SqlType.LongVarChar &&
                             dataTypeOrdinal != (int)Internal.DotNetDSI.DataEngine.SqlType.WVarChar &&
                             dataTypeOrdinal != (int)Internal.DotNetDSI.DataEngine.SqlType.WLongVarChar &&
                             dataTypeOrdinal != (int)Internal.DotNetDSI.DataEngine.SqlType.VarBinary &&
                             dataTypeOrdinal != (int)Internal.DotNetDSI.DataEngine.SqlType.LongVarBinary;

                    // Fixed precision scale
                    metadataResult.GetData(10, offset: 0, length: -1, value: out nullableInt);
                    // The fixed-width flag above is true for every type except the six
                    // variable-length character and binary types. Column 10 then gives fixed
                    // precision and scale, with 1 meaning true.
                    row[10] = 1 == (short)nullableInt;

                    // Is long
                    row[11] = dataTypeOrdinal == (int)Internal.DotNetDSI.DataEngine.SqlType.LongVarChar ||
                              dataTypeOrdinal == (int)Internal.DotNetDSI.DataEngine.SqlType.WLongVarChar ||
                              dataTypeOrdinal == (int)Internal.DotNetDSI.DataEngine.SqlType.LongVarBinary;

                    // Nullable
                    Internal.DotNetDSI.DataEngine.Nullability nullable;
                    metadataResult.GetData(6, offset: 0, length: -1, value: out nullableInt);
                    // Column 6 is cast to Nullability. Unknown becomes DBNull; otherwise only
                    // Nullable gives true.
                    nullable = (Internal.DotNetDSI.DataEngine.Nullability)(short)nullableInt;
                    if (Internal.DotNetDSI.DataEngine.Nullability.Unknown == nullable)
                    {
                        row[12] = System.DBNull.Value;
                    }
                    else
                    {
                        row[12] = Internal.DotNetDSI.DataEngine.Nullability.Nullable == nullable;
                    }

                    // Searchable
                    metadataResult.GetData(8, offset: 0, length: -1, value: out nullableInt);
                    // Searchable maps to two flags: basic comparisons need PredicateBasic or
                    // Searchable, and LIKE needs PredicateChar or Searchable. So PredicateChar
                    // alone gives false then true, while Searchable gives true for both.
                    searchable = (Internal.DotNetDSI.DataEngine.Searchable)(short)nullableInt;
                    row[13] = Internal.DotNetDSI.DataEngine.Searchable.PredicateBasic == searchable ||
                              Internal.DotNetDSI.DataEngine.Searchable.Searchable == searchable;
                    row[14] = Internal.DotNetDSI.DataEngine.Searchable.PredicateChar == searchable ||
                              Internal.DotNetDSI.DataEngine.Searchable.Searchable == searchable;

                    // Maximum scale
                    metadataResult.GetData(14, offset: 0, length: -1, value: out row[16]);

                    // Minimum scale
                    metadataResult.GetData(13, offset: 0, length: -1, value: out row[17]);

                    // Concurrency type and literal support
                    row[18] = System.DBNull.Value;
                    // Maximum and minimum scale came from result columns 14 and 13, in that order.
                    // Concurrency type is always DBNull, and literal support is always reported as
                    // true.
                    row[19] = true;

                    // Literal prefix/suffix
                    metadataResult.GetData(3, offset: 0, length: -1, value: out row[20]);
                    // Literal prefix and suffix come from result columns 3 and 4. SQLType then
                    // stores the chosen ordinal narrowed to short.
                    metadataResult.GetData(4, offset: 0, length: -1, value: out row[21]);

                    // SQLType
                    row[22] = (short)dataTypeOrdinal;

                    // Each Rows.Add builds a new row from the array's current values, and the next
                    // pass overwrites the array.
                    dataTypesTable.Rows.Add(row);
                }

                // The cursor is closed and the result disposed inside the using block, before the
                // statement is disposed.
                metadataResult.CloseCursor();
                metadataResult.Dispose();
            }

            return dataTypesTable;
        }

        /// <summary>
        /// Builds a single-row table of quoting and qualification facts from connection properties,
        /// without running a statement.
        /// </summary>
        private static DataTable GetExtraDataSourceInformation(Internal.DotNetDSI.IConnection connection,
            string[] restrictionValues)
        {
            SLog.LogFunctionEntrance(connection, restrictionValues);
            CheckNumberRestrictions(0, restrictionValues);

            DataTable dataSourceTable = new DataTable("ExtraDataSourceInformation");

            dataSourceTable.Columns.Add("IdentifierCloseQuote", typeof(string));
            dataSourceTable.Columns.Add("IdentifierOpenQuote", typeof(string));
            dataSourceTable.Columns.Add("CatalogSeparator", typeof(string));
            dataSourceTable.Columns.Add("SchemaSeparator", typeof(string));
            dataSourceTable.Columns.Add("CatalogSupported", typeof(bool));
            dataSourceTable.Columns.Add("CatalogSupportedInDml", typeof(bool));
            dataSourceTable.Columns.Add("SchemaSupported", typeof(bool));
            dataSourceTable.Columns.Add("SchemaSupportedInDml", typeof(bool));

            object[] row = new object[8];

            row[0] = connection.GetProperty(Internal.DotNetDSI.ConnectionPropertyKey.DSI_CONN_IDENTIFIER_QUOTE_CHAR);
            // Opening and closing identifier quotes are both reported as the same character, taken
            // from one property.
            row[1] = row[0];

            row[2] =
                connection.GetProperty(Internal.DotNetDSI.ConnectionPropertyKey.DSI_CONN_CATALOG_NAME_SEPARATOR);
            // The catalog and schema separators are likewise both the catalog name separator.
            row[3] = row[2];

            uint resultGetInfo = (uint)connection.GetProperty(Internal.DotNetDSI.ConnectionPropertyKey.DSI_CONN_CATALOG_USAGE);

            // A catalog counts as supported when any usage bit is set, and as usable in DML only
            // when the SQL_CU_DML_STATEMENTS bit is set. Usage 2 gives true then false, usage 3
            // gives true for both, and 0 gives false for both.
            row[4] = (0 != resultGetInfo);
            row[5] = (0 != (SQL_CU_DML_STATEMENTS & resultGetInfo));

            resultGetInfo = (uint)connection.GetProperty(Internal.DotNetDSI.ConnectionPropertyKey.DSI_CONN_SCHEMA_USAGE);

            // Schema usage follows the same rule with SQL_SU_DML_STATEMENTS; the same uint
            // variable is reused for this second property.
            row[6] = (0 != resultGetInfo);
            row[7] = (0 != (SQL_SU_DML_STATEMENTS & resultGetInfo));

            dataSourceTable.Rows.Add(row);

            return dataSourceTable;
        }

        /// <summary>
        /// Rows describe key column pairs between a primary-key table and a foreign-key table. The
        /// six restrictions are three name parts for each table, primary-key table first.
        /// </summary>
        private static DataTable GetForeignKeys(Internal.DotNetDSI.IConnection connection, string[] restrictionValues)
        {
            SLog.LogFunctionEntrance(connection, restrictionValues);
            CheckNumberRestrictions(6, restrictionValues);

            DataTable importedKeysTable = new DataTable(FOREIGN_KEYS);

            importedKeysTable.Columns.Add("PKTABLE_CAT", typeof(string));
            importedKeysTable.Columns.Add("PKTABLE_SCHEM", typeof(string));
            importedKeysTable.Columns.Add("PKTABLE_NAME", typeof(string));
            importedKeysTable.Columns.Add("PKCOLUMN_NAME", typeof(string));
            importedKeysTable.Columns.Add("FKTABLE_CAT", typeof(string));
            importedKeysTable.Columns.Add("FKTABLE_SCHEM", typeof(string));
            importedKeysTable.Columns.Add("FKTABLE_NAME", typeof(string));
            importedKeysTable.Columns.Add("FKCOLUMN_NAME", typeof(string));
            importedKeysTable.Columns.Add("KEY_SEQ", typeof(System.Int16));
            importedKeysTable.Columns.Add("UPDATE_RULE", typeof(System.Int16));
            importedKeysTable.Columns.Add("DELETE_RULE", typeof(System.Int16));
            importedKeysTable.Columns.Add("FK_NAME", typeof(string));
            importedKeysTable.Columns.Add("PK_NAME", typeof(string));
            // The 14 predefined columns are matched to the result's columns by position.
            importedKeysTable.Columns.Add("DEFERRABILITY", typeof(System.Int16));

            var filter = new List<object>(restrictionValues.Length);
            foreach (var restriction in restrictionValues)
                filter.Add(restriction);

            FillMetadata(connection, importedKeysTable, Internal.DotNetDSI.DataEngine.MetadataSourceID.ForeignKeys,
                filter);

            return importedKeysTable;
        }

        /// <summary>
        /// Also called from GetResultSchema with a result column's catalog, schema and table.
        /// There, COLUMN_NAME and KEY_SEQ are read by name, and KEY_SEQ is unboxed as a short.
        /// </summary>
        private static DataTable GetPrimaryKeys(Internal.DotNetDSI.IConnection connection,
            string[] restrictionValues)
        {
            SLog.LogFunctionEntrance(connection, restrictionValues);
            CheckNumberRestrictions(3, restrictionValues);

            DataTable primaryKeysTable = new DataTable(PRIMARY_KEYS);

            primaryKeysTable.Columns.Add("TABLE_CAT", typeof(string));
            primaryKeysTable.Columns.Add("TABLE_SCHEM", typeof(string));
            primaryKeysTable.Columns.Add("TABLE_NAME", typeof(string));
            primaryKeysTable.Columns.Add("COLUMN_NAME", typeof(string));
            primaryKeysTable.Columns.Add("KEY_SEQ", typeof(System.Int16));
            primaryKeysTable.Columns.Add("PK_NAME", typeof(string));

            var filter = new List<object>(restrictionValues.Length);
            foreach (var restriction in restrictionValues)
                filter.Add(restriction);

            FillMetadata(connection, primaryKeysTable, Internal.DotNetDSI.DataEngine.MetadataSourceID.PrimaryKeys,
                filter);

            return primaryKeysTable;
        }

        /// <summary>
        /// Returns procedures restricted by catalog, schema and procedure name, in that order.
        /// </summary>
        private static DataTable GetProcedures(Internal.DotNetDSI.IConnection connection,
            string[] restrictionValues)
        {
            SLog.LogFunctionEntrance(connection, restrictionValues);
            CheckNumberRestrictions(3, restrictionValues);

            DataTable proceduresTable = new DataTable(PROCEDURES);

            proceduresTable.Columns.Add("PROCEDURE_CAT", typeof(string));
            proceduresTable.Columns.Add("PROCEDURE_SCHEM", typeof(string));
            proceduresTable.Columns.Add("PROCEDURE_NAME", typeof(string));
            proceduresTable.Columns.Add("NUM_INPUT_PARAMS", typeof(Int32));
            proceduresTable.Columns.Add("NUM_OUTPUT_PARAMS", typeof(Int32));
            proceduresTable.Columns.Add("NUM_RESULT_SETS", typeof(Int32));
            proceduresTable.Columns.Add("REMARKS", typeof(string));
            proceduresTable.Columns.Add("PROCEDURE_TYPE", typeof(System.Int16));

            var filter = new List<object>(restrictionValues.Length);
            foreach (var restriction in restrictionValues)
                filter.Add(restriction);

            FillMetadata(connection, proceduresTable, Internal.DotNetDSI.DataEngine.MetadataSourceID.Procedures, filter);

            return proceduresTable;
        }

        /// <summary>
        /// Returns parameter and result-column rows for procedures, restricted by catalog, schema,
        /// procedure and column name.
        /// </summary>
        private static DataTable GetProcedureColumns(Internal.DotNetDSI.IConnection connection,
            string[] restrictionValues)
        {
            SLog.LogFunctionEntrance(connection, restrictionValues);
            CheckNumberRestrictions(4, restrictionValues);

            DataTable procedureColumnsTable = new DataTable(PROCEDURE_COLUMNS);

            procedureColumnsTable.Columns.Add("PROCEDURE_CAT", typeof(string));
            procedureColumnsTable.Columns.Add("PROCEDURE_SCHEM", typeof(string));
            procedureColumnsTable.Columns.Add("PROCEDURE_NAME", typeof(string));
            procedureColumnsTable.Columns.Add("COLUMN_NAME", typeof(string));
            procedureColumnsTable.Columns.Add("COLUMN_TYPE", typeof(System.Int16));
            procedureColumnsTable.Columns.Add("DATA_TYPE", typeof(System.Int16));
            procedureColumnsTable.Columns.Add("TYPE_NAME", typeof(string));
            procedureColumnsTable.Columns.Add("COLUMN_SIZE", typeof(System.Int32));
            procedureColumnsTable.Columns.Add("BUFFER_LENGTH", typeof(System.Int32));
            procedureColumnsTable.Columns.Add("DECIMAL_DIGITS", typeof(System.Int16));
            procedureColumnsTable.Columns.Add("NUM_PREC_RADIX", typeof(System.Int16));
            procedureColumnsTable.Columns.Add("NULLABLE", typeof(System.Int16));
            procedureColumnsTable.Columns.Add("REMARKS", typeof(string));
            procedureColumnsTable.Columns.Add("COLUMN_DEF", typeof(string));
            procedureColumnsTable.Columns.Add("SQL_DATA_TYPE", typeof(System.Int16));
            procedureColumnsTable.Columns.Add("SQL_DATETIME_SUB", typeof(System.Int16));
            procedureColumnsTable.Columns.Add("CHAR_OCTET_LENGTH", typeof(System.Int32));
            procedureColumnsTable.Columns.Add("ORDINAL_POSITION", typeof(System.Int32));
            procedureColumnsTable.Columns.Add("IS_NULLABLE", typeof(string));

            var filter = new List<object>(restrictionValues.Length);
            foreach (var restriction in restrictionValues)
                filter.Add(restriction);

            FillMetadata(connection, procedureColumnsTable, Internal.DotNetDSI.DataEngine.MetadataSourceID.ProcedureColumns,
                filter);

            return procedureColumnsTable;
        }

        /// <summary>
        /// Returns a fixed word list. The connection is only logged; no property or statement is
        /// used, so every connection gets the same rows.
        /// </summary>
        private static DataTable GetReservedWords(Internal.DotNetDSI.IConnection connection,
            string[] restrictionValues)
        {
            SLog.LogFunctionEntrance(connection, restrictionValues);
            CheckNumberRestrictions(0, restrictionValues);

            // The table has one column, and each Rows.Add call below adds one word as one row.
            DataTable reservedWordsTable = new DataTable(DbMetaDataCollectionNames.ReservedWords);

            reservedWordsTable.Columns.Add(DbMetaDataColumnNames.ReservedWord, typeof(string));

            // This list was taken from the ODBC Programmers Reference
            // Appendix C; ODBC CORE Reserved Words
            reservedWordsTable.Rows.Add("ABSOLUTE");
            reservedWordsTable.Rows.Add("ACTION");
            reservedWordsTable.Rows.Add("ADA");
            reservedWordsTable.Rows.Add("ADD");
            reservedWordsTable.Rows.Add("ALL");
            reservedWordsTable.Rows.Add("ALLOCATE");
            reservedWordsTable.Rows.Add("ALTER");
            reservedWordsTable.Rows.Add("AND");
            reservedWordsTable.Rows.Add("ANY");
            reservedWordsTable.Rows.Add("ARE");
            reservedWordsTable.Rows.Add("AS");
            reservedWordsTable.Rows.Add("ASC");
            reservedWordsTable.Rows.Add("ASSERTION");
            reservedWordsTable.Rows.Add("AT");
            reservedWordsTable.Rows.Add("AUTHORIZATION");
            reservedWordsTable.Rows.Add("AVG");
            reservedWordsTable.Rows.Add("BEGIN");
            reservedWordsTable.Rows.Add("BETWEEN");
            reservedWordsTable.Rows.Add("BIT");
            reservedWordsTable.Rows.Add("BIT_LENGTH");
            reservedWordsTable.Rows.Add("BOTH");
            reservedWordsTable.Rows.Add("BY");
            reservedWordsTable.Rows.Add("CASCADE");
            reservedWordsTable.Rows.Add("CASCADED");
            reservedWordsTable.Rows.Add("CASE");
            reservedWordsTable.Rows.Add("CAST");
            reservedWordsTable.Rows.Add("CATALOG");
            reservedWordsTable.Rows.Add("CHAR");
            reservedWordsTable.Rows.Add("CHAR_LENGTH");
            reservedWordsTable.Rows.Add("CHARACTER");
            reservedWordsTable.Rows.Add("CHARACTER_LENGTH");
            reservedWordsTable.Rows.Add("CHECK");
            reservedWordsTable.Rows.Add("CLOSE");
            reservedWordsTable.Rows.Add("COALESCE");
            reservedWordsTable.Rows.Add("COLLATE");
            reservedWordsTable.Rows.Add("COLLATION");
            reservedWordsTable.Rows.Add("COLUMN");
            reservedWordsTable.Rows.Add("COMMIT");
            reservedWordsTable.Rows.Add("CONNECT");
            reservedWordsTable.Rows.Add("CONNECTION");
            reservedWordsTable.Rows.Add("CONSTRAINT");
            reservedWordsTable.Rows.Add("CONSTRAINTS");
            reservedWordsTable.Rows.Add("CONTINUE");
            reservedWordsTable.Rows.Add("CONVERT");
            reservedWordsTable.Rows.Add("CORRESPONDING");
            reservedWordsTable.Rows.Add("COUNT");
            reservedWordsTable.Rows.Add("CREATE");
            reservedWordsTable.Rows.Add("CROSS");
            reservedWordsTable.Rows.Add("CURRENT");
            reservedWordsTable.Rows.Add("CURRENT_DATE");
            reservedWordsTable.Rows.Add("CURRENT_TIME");
            reservedWordsTable.Rows.Add("CURRENT_TIMESTAMP");
            reservedWordsTable.Rows.Add("CURRENT_USER");
            reservedWordsTable.Rows.Add("CURSOR");
            reservedWordsTable.Rows.Add("DATE");
            reservedWordsTable.Rows.Add("DAY");
            reservedWordsTable.Rows.Add("DEALLOCATE");
            reservedWordsTable.Rows.Add("DEC");
            reservedWordsTable.Rows.Add("DECIMAL");
            reservedWordsTable.Rows.Add("DECLARE");
            reservedWordsTable.Rows.Add("DEFAULT");
            reservedWordsTable.Rows.Add("DEFERRABLE");
            reservedWordsTable.Rows.Add("DEFERRED");
            reservedWordsTable.Rows.Add("DELETE");
            reservedWordsTable.Rows.Add("DESC");
            reservedWordsTable.Rows.Add("DESCRIBE");
            reservedWordsTable.Rows.Add("DESCRIPTOR");
            reservedWordsTable.Rows.Add("DIAGNOSTICS");
            reservedWordsTable.Rows.Add("DISCONNECT");
            reservedWordsTable.Rows.Add("DISTINCT");
            reservedWordsTable.Rows.Add("DOMAIN");
            reservedWordsTable.Rows.Add("DOUBLE");
            reservedWordsTable.Rows.Add("DROP");
            reservedWordsTable.Rows.Add("ELSE");
            reservedWordsTable.Rows.Add("END");
            reservedWordsTable.Rows.Add("END-EXEC");
            reservedWordsTable.Rows.Add("ESCAPE");
            reservedWordsTable.Rows.Add("EXCEPT");
            reservedWordsTable.Rows.Add("EXCEPTION");
            reservedWordsTable.Rows.Add("EXEC");
            reservedWordsTable.Rows.Add("EXECUTE");
            reservedWordsTable.Rows.Add("EXISTS");
            reservedWordsTable.Rows.Add("EXTERNAL");
            reservedWordsTable.Rows.Add("EXTRACT");
            reservedWordsTable.Rows.Add("FALSE");
            reservedWordsTable.Rows.Add("FETCH");
            reservedWordsTable.Rows.Add("FIRST");
            reservedWordsTable.Rows.Add("FLOAT");
            reservedWordsTable.Rows.Add("FOR");
            reservedWordsTable.Rows.Add("FOREIGN");
            reservedWordsTable.Rows.Add("FORTRAN");
            reservedWordsTable.Rows.Add("FOUND");
            reservedWordsTable.Rows.Add("FROM");
            reservedWordsTable.Rows.Add("FULL");
            reservedWordsTable.Rows.Add("GET");
            reservedWordsTable.Rows.Add("GLOBAL");
            reservedWordsTable.Rows.Add("GO");
            reservedWordsTable.Rows.Add("GOTO");
            reservedWordsTable.Rows.Add("GRANT");
            reservedWordsTable.Rows.Add("GROUP");
            reservedWordsTable.Rows.Add("HAVING");
            reservedWordsTable.Rows.Add("HOUR");
            reservedWordsTable.Rows.Add("IDENTITY");
            reservedWordsTable.Rows.Add("IMMEDIATE");
            reservedWordsTable.Rows.Add("IN");
            reservedWordsTable.Rows.Add("INCLUDE");
            reservedWordsTable.Rows.Add("INDEX");
            reservedWordsTable.Rows.Add("INDICATOR");
            reservedWordsTable.Rows.Add("INITIALLY");
            reservedWordsTable.Rows.Add("INNER");
            reservedWordsTable.Rows.Add("INPUT");
            reservedWordsTable.Rows.Add("INSENSITIVE");
            reservedWordsTable.Rows.Add("INSERT");
            reservedWordsTable.Rows.Add("INT");
            reservedWordsTable.Rows.Add("INTEGER");
            reservedWordsTable.Rows.Add("INTERSECT");
            reservedWordsTable.Rows.Add("INTERVAL");
            reservedWordsTable.Rows.Add("INTO");
            reservedWordsTable.Rows.Add("IS");
            reservedWordsTable.Rows.Add("ISOLATION");
            reservedWordsTable.Rows.Add("JOIN");
            reservedWordsTable.Rows.Add("KEY");
            reservedWordsTable.Rows.Add("LANGUAGE");
            reservedWordsTable.Rows.Add("LAST");
            reservedWordsTable.Rows.Add("LEADING");
            reservedWordsTable.Rows.Add("LEFT");
            reservedWordsTable.Rows.Add("LEVEL");
            reservedWordsTable.Rows.Add("LIKE");
            reservedWordsTable.Rows.Add("LOCAL");
            reservedWordsTable.Rows.Add("LOWER");
            reservedWordsTable.Rows.Add("MATCH");
            reservedWordsTable.Rows.Add("MAX");
            reservedWordsTable.Rows.Add("MIN");
            reservedWordsTable.Rows.Add("MINUTE");
            reservedWordsTable.Rows.Add("MODULE");
            reservedWordsTable.Rows.Add("MONTH");
            reservedWordsTable.Rows.Add("NAMES");
            reservedWordsTable.Rows.Add("NATIONAL");
            reservedWordsTable.Rows.Add("NATURAL");
            reservedWordsTable.Rows.Add("NCHAR");
            reservedWordsTable.Rows.Add("NEXT");
            reservedWordsTable.Rows.Add("NO");
            reservedWordsTable.Rows.Add("NONE");
            reservedWordsTable.Rows.Add("NOT");
            reservedWordsTable.Rows.Add("NULL");
            reservedWordsTable.Rows.Add("NULLIF");
            reservedWordsTable.Rows.Add("NUMERIC");
            reservedWordsTable.Rows.Add("OCTET_LENGTH");
            reservedWordsTable.Rows.Add("OF");
            reservedWordsTable.Rows.Add("ON");
            reservedWordsTable.Rows.Add("ONLY");
            reservedWordsTable.Rows.Add("OPEN");
            reservedWordsTable.Rows.Add("OPTION");
            reservedWordsTable.Rows.Add("OR");
            reservedWordsTable.Rows.Add("ORDER");
            reservedWordsTable.Rows.Add("OUTER");
            reservedWordsTable.Rows.Add("OUTPUT");
            reservedWordsTable.Rows.Add("OVERLAPS");
            reservedWordsTable.Rows.Add("PAD");
            reservedWordsTable.Rows.Add("PARTIAL");
            reservedWordsTable.Rows.Add("PASCAL");
            reservedWordsTable.Rows.Add("POSITION");
            reservedWordsTable.Rows.Add("PRECISION");
            reservedWordsTable.Rows.Add("PREPARE");
            reservedWordsTable.Rows.Add("PRESERVE");
            reservedWordsTable.Rows.Add("PRIMARY");
            reservedWordsTable.Rows.Add("PRIOR");
            reservedWordsTable.Rows.Add("PRIVILEGES");
            reservedWordsTable.Rows.Add("PROCEDURE");
            reservedWordsTable.Rows.Add("PUBLIC");
            reservedWordsTable.Rows.Add("READ");
            reservedWordsTable.Rows.Add("REAL");
            reservedWordsTable.Rows.Add("REFERENCES");
            reservedWordsTable.Rows.Add("RELATIVE");
            reservedWordsTable.Rows.Add("RESTRICT");
            reservedWordsTable.Rows.Add("REVOKE");
            reservedWordsTable.Rows.Add("RIGHT");
            reservedWordsTable.Rows.Add("ROLLBACK");
            reservedWordsTable.Rows.Add("ROWS");
            reservedWordsTable.Rows.Add("SCHEMA");
            reservedWordsTable.Rows.Add("SCROLL");
            reservedWordsTable.Rows.Add("SECOND");
            reservedWordsTable.Rows.Add("SECTION");
            reservedWordsTable.Rows.Add("SELECT");
            reservedWordsTable.Rows.Add("SESSION");
            reservedWordsTable.Rows.Add("SESSION_USER");
            reservedWordsTable.Rows.Add("SET");
            reservedWordsTable.Rows.Add("SIZE");
            reservedWordsTable.Rows.Add("SMALLINT");
            reservedWordsTable.Rows.Add("SOME");
            reservedWordsTable.Rows.Add("SPACE");
            reservedWordsTable.Rows.Add("SQL");
            reservedWordsTable.Rows.Add("SQLCA");
            reservedWordsTable.Rows.Add("SQLCODE");
            reservedWordsTable.Rows.Add("SQLERROR");
            reservedWordsTable.Rows.Add("SQLSTATE");
            reservedWordsTable.Rows.Add("SQLWARNING");
            reservedWordsTable.Rows.Add("SUBSTRING");
            reservedWordsTable.Rows.Add("SUM");
            reservedWordsTable.Rows.Add("SYSTEM_USER");
            reservedWordsTable.Rows.Add("TABLE");
            reservedWordsTable.Rows.Add("TEMPORARY");
            reservedWordsTable.Rows.Add("THEN");
            reservedWordsTable.Rows.Add("TIME");
            reservedWordsTable.Rows.Add("TIMESTAMP");
            reservedWordsTable.Rows.Add("TIMEZONE_HOUR");
            reservedWordsTable.Rows.Add("TIMEZONE_MINUTE");
            reservedWordsTable.Rows.Add("TO");
            reservedWordsTable.Rows.Add("TRAILING");
            reservedWordsTable.Rows.Add("TRANSACTION");
            reservedWordsTable.Rows.Add("TRANSLATE");
            reservedWordsTable.Rows.Add("TRANSLATION");
            reservedWordsTable.Rows.Add("TRIM");
            reservedWordsTable.Rows.Add("TRUE");
            reservedWordsTable.Rows.Add("UNION");
            reservedWordsTable.Rows.Add("UNIQUE");
            reservedWordsTable.Rows.Add("UNKNOWN");
            reservedWordsTable.Rows.Add("UPDATE");
            reservedWordsTable.Rows.Add("UPPER");
            reservedWordsTable.Rows.Add("USAGE");
            reservedWordsTable.Rows.Add("USER");
            reservedWordsTable.Rows.Add("USING");
            reservedWordsTable.Rows.Add("VALUE");
            reservedWordsTable.Rows.Add("VALUES");
            reservedWordsTable.Rows.Add("VARCHAR");
            reservedWordsTable.Rows.Add("VARYING");
            reservedWordsTable.Rows.Add("VIEW");
            reservedWordsTable.Rows.Add("WHEN");
            reservedWordsTable.Rows.Add("WHENEVER");
            reservedWordsTable.Rows.Add("WHERE");
            reservedWordsTable.Rows.Add("WITH");
            reservedWordsTable.Rows.Add("WORK");
            reservedWordsTable.Rows.Add("WRITE");
            reservedWordsTable.Rows.Add("YEAR");
            reservedWordsTable.Rows.Add("ZONE");

            return reservedWordsTable;
        }
        /// <summary>
        /// Lists each restriction as collection, restriction name, default column and 1-based
        /// number. The number gives the position in the restriction array, so number 1 is index 0.
        /// </summary>
        private static DataTable GetRestrictions(SConnection connection, string[] restrictionValues)
        {
            SLog.LogFunctionEntrance(connection, restrictionValues);
            CheckNumberRestrictions(0, restrictionValues);

            DataTable restrictionsTable = new DataTable(DbMetaDataCollectionNames.Restrictions);

            restrictionsTable.Columns.Add(DbMetaDataColumnNames.CollectionName, typeof(string));
            restrictionsTable.Columns.Add("RestrictionName", typeof(string));
            restrictionsTable.Columns.Add("RestrictionDefault", typeof(string));
            restrictionsTable.Columns.Add("RestrictionNumber", typeof(int));

            // These built-in rows must stay consistent with the counts in GetSchema(connection)
            // and with the indexes each getter reads.
            restrictionsTable.Rows.Add(CATALOGS_ONLY, "Catalog", "TABLE_CAT", 1);

            restrictionsTable.Rows.Add(COLUMNS, "Catalog", "TABLE_CAT", 1);
            restrictionsTable.Rows.Add(COLUMNS, "Schema", "TABLE_SCHEM", 2);
            restrictionsTable.Rows.Add(COLUMNS, "Table", "TABLE_NAME", 3);
            restrictionsTable.Rows.Add(COLUMNS, "Column", "COLUMN_NAME", 4);

            restrictionsTable.Rows.Add(COLUMN_PRIVILEGES, "Catalog", "TABLE_CAT", 1);
            restrictionsTable.Rows.Add(COLUMN_PRIVILEGES, "Schema", "TABLE_SCHEM", 2);
            restrictionsTable.Rows.Add(COLUMN_PRIVILEGES, "Table", "TABLE_NAME", 3);
            restrictionsTable.Rows.Add(COLUMN_PRIVILEGES, "Column", "COLUMN_NAME", 4);

            restrictionsTable.Rows.Add(FOREIGN_KEYS, "PrimaryKeyCatalog", "PKTABLE_CAT", 1);
            restrictionsTable.Rows.Add(FOREIGN_KEYS, "PrimaryKeySchema", "PKTABLE_SCHEM", 2);
            restrictionsTable.Rows.Add(FOREIGN_KEYS, "PrimaryKeyTable", "PKTABLE_NAME", 3);
            restrictionsTable.Rows.Add(FOREIGN_KEYS, "ForeignKeyCatalog", "FKTABLE_CAT", 4);
            restrictionsTable.Rows.Add(FOREIGN_KEYS, "ForeignKeySchema", "FKTABLE_SCHEM", 5);
            restrictionsTable.Rows.Add(FOREIGN_KEYS, "ForeignKeyTable", "FKTABLE_NAME", 6);

            restrictionsTable.Rows.Add(PRIMARY_KEYS, "Catalog", "TABLE_CAT", 1);
            restrictionsTable.Rows.Add(PRIMARY_KEYS, "Schema", "TABLE_SCHEM", 2);
            restrictionsTable.Rows.Add(PRIMARY_KEYS, "Table", "TABLE_NAME", 3);

            restrictionsTable.Rows.Add(PROCEDURES, "Catalog", "PROCEDURE_CAT", 1);
            restrictionsTable.Rows.Add(PROCEDURES, "Schema", "PROCEDURE_SCHEM", 2);
            restrictionsTable.Rows.Add(PROCEDURES, "Procedure", "PROCEDURE_NAME", 3);

            restrictionsTable.Rows.Add(PROCEDURE_COLUMNS, "Catalog", "PROCEDURE_CAT", 1);
            restrictionsTable.Rows.Add(PROCEDURE_COLUMNS, "Schema", "PROCEDURE_SCHEM", 2);
            restrictionsTable.Rows.Add(PROCEDURE_COLUMNS, "Procedure", "PROCEDURE_NAME", 3);
            restrictionsTable.Rows.Add(PROCEDURE_COLUMNS, "Column", "COLUMN_NAME", 4);

            restrictionsTable.Rows.Add(SCHEMAS_ONLY, "Schema", "TABLE_SCHEM", 1);

            // Identifier, Scope and Nullability are numbers 1, 5 and 6, which GetSpecialColumns
            // reads at indexes 0, 4 and 5 and parses as Int16.
            restrictionsTable.Rows.Add(SPECIAL_COLUMNS, "Identifier", "IDENTIFIER_TYPE", 1);
            restrictionsTable.Rows.Add(SPECIAL_COLUMNS, "Catalog", "TABLE_CAT", 2);
            restrictionsTable.Rows.Add(SPECIAL_COLUMNS, "Schema", "TABLE_SCHEM", 3);
            restrictionsTable.Rows.Add(SPECIAL_COLUMNS, "Table", "TABLE_NAME", 4);
            restrictionsTable.Rows.Add(SPECIAL_COLUMNS, "Scope", "SCOPE", 5);
            restrictionsTable.Rows.Add(SPECIAL_COLUMNS, "Nullability", "NULLABLE", 6);

            // Statistics restrictions 4 and 5 are the two that GetStatistics parses as Int16, at
            // indexes 3 and 4.
            restrictionsTable.Rows.Add(STATISTICS, "Catalog", "TABLE_CAT", 1);
            restrictionsTable.Rows.Add(STATISTICS, "Schema", "TABLE_SCHEM", 2);
            restrictionsTable.Rows.Add(STATISTICS, "Table", "TABLE_NAME", 3);
            restrictionsTable.Rows.Add(STATISTICS, "Unique", "NON_UNIQUE", 4);
            restrictionsTable.Rows.Add(STATISTICS, "Reserved", "NON_UNIQUE",5);

            restrictionsTable.Rows.Add(TABLES, "Catalog", "TABLE_CAT", 1);
            restrictionsTable.Rows.Add(TABLES, "Schema", "TABLE_SCHEM", 2);
            restrictionsTable.Rows.Add(TABLES, "Table", "TABLE_NAME", 3);
            restrictionsTable.Rows.Add(TABLES, "TableType", "TABLE_TYPE", 4);

            restrictionsTable.Rows.Add(TABLE_PRIVILEGES, "Catalog", "TABLE_CAT", 1);
            restrictionsTable.Rows.Add(TABLE_PRIVILEGES, "Schema", "TABLE_SCHEM", 2);
            restrictionsTable.Rows.Add(TABLE_PRIVILEGES, "Table", "TABLE_NAME", 3);

            restrictionsTable.Rows.Add(TABLE_TYPES_ONLY, "TableType", "TABLE_TYPE", 1);

            // Each custom collection numbers its own restrictions from 1, in the order of its
            // declared list.
            foreach (var info in connection.DoGetCustomSchemas())
            {
                int number = 1;
                foreach (var restriction in info.m_Restrictions)
                {
                    restrictionsTable.Rows.Add(info.m_Name, restriction.m_Name, restriction.m_Default, number++);
                }
            }

            return restrictionsTable;
        }

        /// <summary>
        /// Returns a single TABLE_SCHEM column with one row per schema; the one restriction value
        /// is passed through as the filter.
        /// </summary>
        private static DataTable GetSchemasOnly(Internal.DotNetDSI.IConnection connection,
            string[] restrictionValues)
        {
            SLog.LogFunctionEntrance(connection, restrictionValues);
            CheckNumberRestrictions(1, restrictionValues);

            DataTable schemaTable = new DataTable(SCHEMAS_ONLY);

            schemaTable.Columns.Add("TABLE_SCHEM", typeof(string));

            var filter = new List<object>(restrictionValues.Length);
            foreach (var restriction in restrictionValues)
                filter.Add(restriction);

            // FillMetadata copies only result column 1 for SchemaOnly.
            FillMetadata(connection, schemaTable, Internal.DotNetDSI.DataEngine.MetadataSourceID.SchemaOnly, filter);

            return schemaTable;
        }

        private static DataTable GetSpecialColumns(Internal.DotNetDSI.IConnection connection,
            string[] restrictionValues)
        {
            SLog.LogFunctionEntrance(connection, restrictionValues);
            CheckNumberRestrictions(6, restrictionValues);

            // The table name is the literal "SpecialColumns", the same text as the SPECIAL_COLUMNS
            // constant.
            DataTable specialColumnsTable = new DataTable("SpecialColumns");

            specialColumnsTable.Columns.Add("SCOPE", typeof(System.Int16));
            specialColumnsTable.Columns.Add("COLUMN_NAME", typeof(string));
            specialColumnsTable.Columns.Add("DATA_TYPE", typeof(System.Int16));
            specialColumnsTable.Columns.Add("TYPE_NAME", typeof(string));
            specialColumnsTable.Columns.Add("COLUMN_SIZE", typeof(System.Int32));
            specialColumnsTable.Columns.Add("BUFFER_LENGTH", typeof(System.Int32));
            specialColumnsTable.Columns.Add("DECIMAL_DIGITS", typeof(System.Int16));
            specialColumnsTable.Columns.Add("PSEUDO_COLUMN", typeof(System.Int16));

            // The numeric restrictions are validated before the filter is built, so the Parse
            // calls below cannot fail. A null or non-numeric value stops the call with an
            // ArgumentException naming the restriction.
            CheckShortRestriction(restrictionValues[0], "Identifier");
            CheckShortRestriction(restrictionValues[4], "Scope");
            CheckShortRestriction(restrictionValues[5], "Nullability");

            var filter = new List<object>(restrictionValues.Length);
            // The filter mixes types: Int16 values at positions 0, 4 and 5, and the raw strings,
            // possibly null, at positions 1 to 3. For example, {"1", null, null, "T", "2", "1"}
            // becomes 1, null, null, "T", 2, 1.
            filter.Add(System.Int16.Parse(restrictionValues[0]));
            filter.Add(restrictionValues[1]);
            filter.Add(restrictionValues[2]);
            filter.Add(restrictionValues[3]);
            filter.Add(System.Int16.Parse(restrictionValues[4]));
            filter.Add(System.Int16.Parse(restrictionValues[5]));

            FillMetadata(connection, specialColumnsTable,
                Internal.DotNetDSI.DataEngine.MetadataSourceID.SpecialColumns, filter);

            return specialColumnsTable;
        }

        /// <summary>
        /// Also called from GetResultSchema as a fallback uniqueness check; there NON_UNIQUE and
        /// COLUMN_NAME are read by name, and NON_UNIQUE is unboxed as a short.
        /// </summary>
        private static DataTable GetStatistics(Internal.DotNetDSI.IConnection connection,
            string[] restrictionValues)
        {
            SLog.LogFunctionEntrance(connection, restrictionValues);
            CheckNumberRestrictions(5, restrictionValues);

            DataTable statisticsTable = new DataTable(STATISTICS);

            statisticsTable.Columns.Add("TABLE_CAT", typeof(string));
            statisticsTable.Columns.Add("TABLE_SCHEM", typeof(string));
            statisticsTable.Columns.Add("TABLE_NAME", typeof(string));
            statisticsTable.Columns.Add("NON_UNIQUE", typeof(System.Int16));
            statisticsTable.Columns.Add("INDEX_QUALIFIER", typeof(string));
            statisticsTable.Columns.Add("INDEX_NAME", typeof(string));
            statisticsTable.Columns.Add("TYPE", typeof(System.Int16));
            statisticsTable.Columns.Add("ORDINAL_POSITION", typeof(System.Int16));
            statisticsTable.Columns.Add("COLUMN_NAME", typeof(string));
            // ASC_OR_DESC is typed as a single char.
            statisticsTable.Columns.Add("ASC_OR_DESC", typeof(char));
            statisticsTable.Columns.Add("CARDINALITY", typeof(System.Int32));
            statisticsTable.Columns.Add("PAGES", typeof(System.Int32));
            statisticsTable.Columns.Add("FILTER_CONDITION", typeof(string));

            // Positions 3 and 4 must be present and parse as Int16; positions 0 to 2 are passed as
            // strings and may be null.
            CheckShortRestriction(restrictionValues[3], "Unique");
            CheckShortRestriction(restrictionValues[4], "Reserved");

            var filter = new List<object>(restrictionValues.Length);
            filter.Add(restrictionValues[0]);
            filter.Add(restrictionValues[1]);
            filter.Add(restrictionValues[2]);
            // The two numeric restrictions reach the engine as Int16 values, so "0" is passed as
            // the short 0.
            filter.Add(System.Int16.Parse(restrictionValues[3]));
            filter.Add(System.Int16.Parse(restrictionValues[4]));

            FillMetadata(connection, statisticsTable, Internal.DotNetDSI.DataEngine.MetadataSourceID.Statistics, filter);

            return statisticsTable;
        }

        /// <summary>
        /// Returns tables restricted by catalog, schema, table name and table type. TABLE_CAT,
        /// TABLE_SCHEM and TABLE_TYPE sit at indexes 0, 1 and 3, the positions FillMetadata reads
        /// for the single-value sources.
        /// </summary>
        private static DataTable GetTables(Internal.DotNetDSI.IConnection connection, string[] restrictionValues)
        {
            SLog.LogFunctionEntrance(connection, restrictionValues);
            CheckNumberRestrictions(4, restrictionValues);

            DataTable tablesTable = new DataTable(TABLES);

            tablesTable.Columns.Add("TABLE_CAT", typeof(string));
            tablesTable.Columns.Add("TABLE_SCHEM", typeof(string));
            tablesTable.Columns.Add("TABLE_NAME", typeof(string));
            tablesTable.Columns.Add("TABLE_TYPE", typeof(string));
            tablesTable.Columns.Add("REMARKS", typeof(string));

            var filter = new List<object>(restrictionValues.Length);
            foreach (var restriction in restrictionValues)
                filter.Add(restriction);

            FillMetadata(connection, tablesTable, Internal.DotNetDSI.DataEngine.MetadataSourceID.Tables, filter);

            return tablesTable;
        }

        /// <summary>
        /// Returns privilege rows per table, restricted by catalog, schema and table name.
        /// </summary>
        private static DataTable GetTablePrivileges(Internal.DotNetDSI.IConnection connection,
            string[] restrictionValues)
        {
            SLog.LogFunctionEntrance(connection, restrictionValues);
            CheckNumberRestrictions(3, restrictionValues);

            DataTable tablePrivilegesTable = new DataTable(TABLE_PRIVILEGES);

            tablePrivilegesTable.Columns.Add("TABLE_CAT", typeof(string));
            tablePrivilegesTable.Columns.Add("TABLE_SCHEM", typeof(string));
            tablePrivilegesTable.Columns.Add("TABLE_NAME", typeof(string));
            tablePrivilegesTable.Columns.Add("GRANTOR", typeof(string));
            tablePrivilegesTable.Columns.Add("GRANTEE", typeof(string));
            tablePrivilegesTable.Columns.Add("PRIVILEGE", typeof(string));
            tablePrivilegesTable.Columns.Add("IS_GRANTABLE", typeof(string));

            var filter = new List<object>(restrictionValues.Length);
            foreach (var restriction in restrictionValues)
                filter.Add(restriction);

            FillMetadata(connection, tablePrivilegesTable, Internal.DotNetDSI.DataEngine.MetadataSourceID.TablePrivileges,
                filter);

            return tablePrivilegesTable;
        }

        /// <summary>
        /// Returns a single TABLE_TYPE column; FillMetadata copies result column 3 for this source.
        /// </summary>
        private static DataTable GetTableTypesOnly(Internal.DotNetDSI.IConnection connection,
            string[] restrictionValues)
        {
            SLog.LogFunctionEntrance(connection, restrictionValues);
            CheckNumberRestrictions(1, restrictionValues);

            DataTable tableTypesTable = new DataTable(TABLE_TYPES_ONLY);

            tableTypesTable.Columns.Add("TABLE_TYPE", typeof(string));

            var filter = new List<object>(restrictionValues.Length);
            foreach (var restriction in restrictionValues)
                filter.Add(restriction);

            FillMetadata(connection, tableTypesTable, Internal.DotNetDSI.DataEngine.MetadataSourceID.TableTypeOnly,
                filter);

            return tableTypesTable;
        }

        /// <summary>
        /// This is the shared path of the built-in list getters. It creates a statement, sets its
        /// warning listener and cursor name, and gets a metadata result for sourceID with the given
        /// filters. It then copies the rows into the prepared table and closes and disposes the
        /// result.
        /// </summary>
        private static void FillMetadata(Internal.DotNetDSI.IConnection connection, DataTable dataTable, Internal.DotNetDSI.DataEngine.MetadataSourceID sourceID, IList<object> filters)
        {
            using (var statement = connection.CreateStatement())
            {
                statement.WarningListener = connection.WarningListener;
                // Each call takes a new cursor name from SCommand before the result is created.
                statement.NotifyCursorNameChange(SCommand.GetNewCursorName());

                var metadataResult = GetDataResultSet(statement, sourceID, filters);

                // Fill in with the values
                switch (sourceID)
                {
                    // The three single-value sources copy just one result column: 0 for catalogs,
                    // 1 for schemas and 3 for table types. Every other source copies all columns
                    // into the prepared layout.
                    case Internal.DotNetDSI.DataEngine.MetadataSourceID.CatalogOnly:
                        FillDataTableWithSingleColumn(dataTable, metadataResult, 0);
                        break;
                    case Internal.DotNetDSI.DataEngine.MetadataSourceID.SchemaOnly:
                        FillDataTableWithSingleColumn(dataTable, metadataResult, 1);
                        break;
                    case Internal.DotNetDSI.DataEngine.MetadataSourceID.TableTypeOnly:
                        FillDataTableWithSingleColumn(dataTable, metadataResult, 3);
                        break;
                    default:
                        FillDataTableWithAllColumns(dataTable, metadataResult);
                        break;
                }

                metadataResult.CloseCursor();
                metadataResult.Dispose();
            }
        }

        /// <summary>
        /// Works like GetDataResultSet, but asks the engine for a custom metadata result by
        /// collection name.
        /// </summary>
        private static Internal.DotNetDSI.DataEngine.IResultSet GetCustomDataResultSet(Internal.DotNetDSI.IStatement statement,
            string sourceID, IList<object> filters)
        {
            using (var engine = statement.CreateDataEngine())
            {
                // Both properties are read with as string, so a missing or non-string value
                // reaches the engine as null.
                string idQuoter = statement.Connection.GetProperty(
                    Internal.DotNetDSI.ConnectionPropertyKey.DSI_CONN_IDENTIFIER_QUOTE_CHAR) as string;
                string searchEscape = statement.Connection.GetProperty(Internal.DotNetDSI.ConnectionPropertyKey.DSI_CONN_SEARCH_PATTERN_ESCAPE) as string;
                // The engine is disposed when this method returns, and the caller goes on to read
                // the returned result. The last argument is the constant false in both result
                // builders.
                return engine.MakeNewCustomMetadataResult(sourceID, filters, searchEscape, idQuoter,
                    false);
            }
        }

        /// <summary>
        /// Reads the identifier quote and the search-pattern escape from the statement's connection
        /// and passes them with the filters to the engine.
        /// </summary>
        private static Internal.DotNetDSI.DataEngine.IResultSet GetDataResultSet(Internal.DotNetDSI.IStatement statement,
            Internal.DotNetDSI.DataEngine.MetadataSourceID sourceID, IList<object> filters)
        {
            // The engine lives only for the duration of this call, as in GetCustomDataResultSet.
            using (var engine = statement.CreateDataEngine())
            {
                string idQuoter = statement.Connection.GetProperty(
                    Internal.DotNetDSI.ConnectionPropertyKey.DSI_CONN_IDENTIFIER_QUOTE_CHAR) as string;
                string searchEscape = statement.Connection.GetProperty(Internal.DotNetDSI.ConnectionPropertyKey.DSI_CONN_SEARCH_PATTERN_ESCAPE) as string;
                return engine.MakeNewMetadataResult(sourceID, filters, searchEscape, idQuoter,
                    false);
            }
        }

        /// <summary>
        /// Adds one row per result row, holding only the value at columnNumber. The prepared tables
        /// for these sources each have a single column, which receives that value.
        /// </summary>
        private static void FillDataTableWithSingleColumn(DataTable dataTable,
            Internal.DotNetDSI.DataEngine.IResultSet metadataResult, int columnNumber)
        {
            // An empty result adds no rows.
            while (metadataResult.Move(Internal.DotNetDSI.DataEngine.MoveDirection.Next, 1))
            {
                object val;
                metadataResult.GetData(columnNumber, offset: 0, length: -1, value: out val);
                dataTable.Rows.Add(val);
            }
        }

        /// <summary>
        /// Predefined columns are kept and matched by position, and only result columns beyond
        /// their count are appended, typed from the result's metadata. Example: a prepared table of
        /// 5 columns and a result of 7 gets the result's columns 5 and 6 added under their result
        /// names.
        /// </summary>
        private static void FillDataTableWithAllColumns(DataTable dataTable,
            Internal.DotNetDSI.DataEngine.IResultSet metadataResult)
        {
            // Setup result columns
            if (dataTable.Columns.Count < metadataResult.SelectColumns.Count)
            {
                for (int i = dataTable.Columns.Count; i < metadataResult.SelectColumns.Count; i++)
                {
                    var column = metadataResult.SelectColumns[i];

                    Internal.DotNetDSI.DataEngine.TypeMetadata columnType = column.TypeMetadata;
                    // Same ordinal rule as elsewhere in this class: a nonzero UserDataType wins
                    // over the base SQL type.
                    int dataTypeOrdinal = (columnType.UserDataType != 0) ? columnType.UserDataType
                        : (short) columnType.Type;
                    System.Type frameworkType =
                        Internal.DotNetDSI.DataEngine.TypeUtilities.Instance.GetFrameworkType(dataTypeOrdinal,
                            columnType.IsSigned);

                    dataTable.Columns.Add(column.Name, frameworkType);
                }
            }

            // Fill in with values
            object[] metadataRow = new object[metadataResult.SelectColumns.Count];
            // The value array is sized to the result's column count and reused; each pass
            // overwrites every slot before Rows.Add.
            while (metadataResult.Move(Internal.DotNetDSI.DataEngine.MoveDirection.Next, 1))
            {
                for (int i = 0; i < metadataRow.Length; i++)
                {
                    // Values are read in column order from 0, so slot i always holds result column
                    // i.
                    metadataResult.GetData(i, offset: 0, length: -1, value: out metadataRow[i]);
                }
                dataTable.Rows.Add(metadataRow);
            }
        }

        /// <summary>
        /// Both the null check and the length check throw before any table is built. The message
        /// carries the count actually received, so passing 3 values where 4 are expected gives the
        /// resource text followed by 3.
        /// </summary>
        private static void CheckNumberRestrictions(int numberOfRestrictions,
            ICollection<string> restrictionValues)
        {
            Internal.DotNetDSI.Utilities.NullCheck("restrictionValues", restrictionValues);
            if (numberOfRestrictions != restrictionValues.Count)
            {
                throw new System.ArgumentException(
                    Properties.Resources.INVALID_NUM_RESTRICTIONS + restrictionValues.Count);
            }
        }

        /// <summary>
        /// Null is rejected with the missing-restriction message. Any text that Int16.Parse
        /// refuses, such as "x", or "40000", which is above the Int16 range, gets the invalid-type
        /// message followed by the value.
        /// </summary>
        private static void CheckShortRestriction(string restriction, string restrictionName)
        {
            if (restriction == null)
            {
                string errorString = string.Format(Properties.Resources.MISSING_RESTRICTION,
                    restrictionName);
                throw new System.ArgumentException(errorString);
            }

            try
            {
                // The parsed value is discarded; callers parse the string again once this check
                // passes.
                System.Int16.Parse(restriction);
            }
            catch
            {
                string errorString = string.Format(Properties.Resources.INVALID_RESTRICTION_TYPE,
                    restrictionName);
                throw new System.ArgumentException(errorString + restriction);
            }
        }

        #endregion // SQLAPI_SCHEMA_FUNCTIONS

        #endregion // GetSchema

        #region Private Members

        /// <summary>
        /// Collection names that every GetSchema overload compares case-sensitively; most getters
        /// also use them as table names.
        /// </summary>
        private const string CATALOGS_ONLY = "CatalogsOnly";
        private const string COLUMN_PRIVILEGES = "ColumnPrivileges";
        private const string COLUMNS = "Columns";
        private const string EXTRA_DATASOURCE_INFORMATION = "ExtraDataSourceInformation";
        private const string FOREIGN_KEYS = "ForeignKeys";
        private const string PRIMARY_KEYS = "PrimaryKeys";
        private const string PROCEDURES = "Procedures";
        private const string PROCEDURE_COLUMNS = "ProcedureColumns";
        private const string SCHEMAS_ONLY = "SchemasOnly";
        private const string SPECIAL_COLUMNS = "SpecialColumns";
        private const string STATISTICS = "Statistics";
        private const string TABLE_PRIVILEGES = "TablePrivileges";
        private const string TABLES = "Tables";
        private const string TABLE_TYPES_ONLY = "TableTypesOnly";

        /// <summary>
        /// Bit masks tested against the relational join operators property in
        /// GetDataSourceInformation; each mask maps to one SupportedJoinOperators flag.
        /// </summary>
        private const uint DSI_OJ_FULL = 8u;
        private const uint DSI_OJ_INNER = 16u;
        private const uint DSI_OJ_LEFT = 64u;
        private const uint DSI_OJ_RIGHT = 256u;

        /// <summary>
        /// Both DML masks are bit 1; one is applied to the catalog usage property and the other to
        /// the schema usage property.
        /// </summary>
        private const uint SQL_CU_DML_STATEMENTS = 1u;
        private const uint SQL_SU_DML_STATEMENTS = 1u;

        /// <summary>
        /// Boxed once as Int16, so the TypeInfo filter carries a short, the same type the other
        /// numeric filters use.
        /// </summary>
        private static readonly object SQL_ALL_TYPES = (Int16)0;

        #endregion //Private Members
    }
}
