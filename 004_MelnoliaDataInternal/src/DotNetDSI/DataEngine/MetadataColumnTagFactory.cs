using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// The factory class to support all ResultSets returned via IStatement::Describe* calls
    /// </summary>
    [ComVisible(false)]
    public static class MetadataColumnTagFactory
    {
        /// <summary>
        /// Return all the columns for the given metadata source ID.
        /// </summary>
        /// <param name="sourceID"></param>
        /// <returns>The list of metadata columns supported for the given source ID</returns>
        public static IList<MetadataSourceColumnTag> GetSourceTags(MetadataSourceID sourceID)
        {
            // Each list is built fresh on every call, so callers may change the returned list
            // without affecting later calls.
            IList<MetadataSourceColumnTag> columnList;
            // The order of tags in each list fixes the result-set column order, so entries should
            // not be reordered.
            switch(sourceID)
            {
                case MetadataSourceID.CatalogOnly:
                    columnList = GetCatalogOnlyTags();
                    break;
                case MetadataSourceID.ColumnPrivileges:
                    columnList = GetColumnPrivilegesTags();
                    break;
                case MetadataSourceID.Columns:
                    columnList = GetColumnsTags();
                    break;
                case MetadataSourceID.ForeignKeys:
                    columnList = GetForeignKeysTags();
                    break;
                case MetadataSourceID.PrimaryKeys:
                    columnList = GetPrimaryKeysTags();
                    break;
                case MetadataSourceID.ProcedureColumns:
                    columnList = GetProcedureColumnsTags();
                    break;
                case MetadataSourceID.Procedures:
                    columnList = GetProceduresTags();
                    break;
                case MetadataSourceID.SchemaOnly:
                    columnList = GetSchemaOnlyTags();
                    break;
                case MetadataSourceID.SpecialColumns:
                    columnList = GetSpecialColumnsTags();
                    break;
                case MetadataSourceID.Statistics:
                    columnList = GetStatisticsTags();
                    break;
                case MetadataSourceID.TablePrivileges:
                    columnList = GetTablePrivilegesTags();
                    break;
                case MetadataSourceID.Tables:
                    columnList = GetTablesTags();
                    break;
                case MetadataSourceID.TableTypeOnly:
                    columnList = GetTableTypeOnlyTags();
                    break;
                case MetadataSourceID.TypeInfo:
                    columnList = GetTypeInfoTags();
                    break;
                default:
                    // A MetadataSourceID with no case here throws, so a new source ID must be
                    // added to this switch.
                    throw new ArgumentOutOfRangeException();
            }
            return columnList;
        }

        /// <summary>
        /// Returns the Tags for the Catalog meta data.
        /// </summary>
        /// <returns>The list of metadata columns supported for catalog</returns>
        private static IList<MetadataSourceColumnTag> GetCatalogOnlyTags()
        {
            List<MetadataSourceColumnTag> columnList = new List<MetadataSourceColumnTag>();

            // A single-column list for catalog enumeration.
            columnList.Add(MetadataSourceColumnTag.CATALOG_NAME);

            return columnList;
        }

        /// <summary>
        /// Returns the Tags for the Column Privileges meta data.
        /// </summary>
        /// <returns>The list of metadata columns supported for column privileges</returns>
        private static IList<MetadataSourceColumnTag> GetColumnPrivilegesTags()
        {
            List<MetadataSourceColumnTag> columnList = new List<MetadataSourceColumnTag>();

            // Same as the table privileges list plus COLUMN_NAME after TABLE_NAME.
            columnList.Add(MetadataSourceColumnTag.CATALOG_NAME);
            columnList.Add(MetadataSourceColumnTag.SCHEMA_NAME);
            columnList.Add(MetadataSourceColumnTag.TABLE_NAME);
            columnList.Add(MetadataSourceColumnTag.COLUMN_NAME);
            columnList.Add(MetadataSourceColumnTag.GRANTOR);
            columnList.Add(MetadataSourceColumnTag.GRANTEE);
            columnList.Add(MetadataSourceColumnTag.PRIVILEGE);
            columnList.Add(MetadataSourceColumnTag.ISGRANTABLE);

            return columnList;
        }

        /// <summary>
        /// Returns the Tags for the Columns meta data.
        /// </summary>
        /// <returns>The list of metadata columns supported for columns</returns>
        private static IList<MetadataSourceColumnTag> GetColumnsTags()
        {
            List<MetadataSourceColumnTag> columnList = new List<MetadataSourceColumnTag>();

            // The procedure columns list repeats this layout with PROCEDURE_NAME in place of
            // TABLE_NAME, so the two lists should be kept in step.
            columnList.Add(MetadataSourceColumnTag.CATALOG_NAME);
            columnList.Add(MetadataSourceColumnTag.SCHEMA_NAME);
            columnList.Add(MetadataSourceColumnTag.TABLE_NAME);
            columnList.Add(MetadataSourceColumnTag.COLUMN_NAME);
            columnList.Add(MetadataSourceColumnTag.DATA_TYPE);
            columnList.Add(MetadataSourceColumnTag.DATA_TYPE_NAME);
            columnList.Add(MetadataSourceColumnTag.COLUMN_SIZE);
            columnList.Add(MetadataSourceColumnTag.BUFFER_LENGTH);
            columnList.Add(MetadataSourceColumnTag.DECIMAL_DIGITS);
            columnList.Add(MetadataSourceColumnTag.NUM_PREC_RADIX);
            columnList.Add(MetadataSourceColumnTag.NULLABLE);
            columnList.Add(MetadataSourceColumnTag.REMARKS);
            columnList.Add(MetadataSourceColumnTag.COLUMN_DEF);
            columnList.Add(MetadataSourceColumnTag.SQL_DATA_TYPE);
            columnList.Add(MetadataSourceColumnTag.SQL_DATETIME_SUB);
            columnList.Add(MetadataSourceColumnTag.CHAR_OCTET_LENGTH);
            columnList.Add(MetadataSourceColumnTag.ORDINAL_POSITION);
            columnList.Add(MetadataSourceColumnTag.IS_NULLABLE);

            return columnList;
        }

        /// <summary>
        /// Returns the Tags for the Foreign Keys meta data.
        /// </summary>
        /// <returns>The list of metadata columns supported for foreign keys</returns>
        private static IList<MetadataSourceColumnTag> GetForeignKeysTags()
        {
            List<MetadataSourceColumnTag> columnList = new List<MetadataSourceColumnTag>();

            // The primary-key side comes first, then the foreign-key side, then the rules, names
            // and deferrability.
            columnList.Add(MetadataSourceColumnTag.PRIMARY_KEY_CATALOG_NAME);
            columnList.Add(MetadataSourceColumnTag.PRIMARY_KEY_SCHEMA_NAME);
            columnList.Add(MetadataSourceColumnTag.PRIMARY_KEY_TABLE_NAME);
            columnList.Add(MetadataSourceColumnTag.PRIMARY_KEY_COLUMN_NAME);
            columnList.Add(MetadataSourceColumnTag.FOREIGN_KEY_CATALOG_NAME);
            columnList.Add(MetadataSourceColumnTag.FOREIGN_KEY_SCHEMA_NAME);
            columnList.Add(MetadataSourceColumnTag.FOREIGN_KEY_TABLE_NAME);
            columnList.Add(MetadataSourceColumnTag.FOREIGN_KEY_COLUMN_NAME);
            columnList.Add(MetadataSourceColumnTag.KEY_SEQ);
            columnList.Add(MetadataSourceColumnTag.FOREIGN_KEY_UPDATE_RULE);
            columnList.Add(MetadataSourceColumnTag.FOREIGN_KEY_DELETE_RULE);
            columnList.Add(MetadataSourceColumnTag.FOREIGN_KEY_NAME);
            columnList.Add(MetadataSourceColumnTag.PRIMARY_KEY_NAME);
            columnList.Add(MetadataSourceColumnTag.DEFERRABILITY);

            return columnList;
        }

        /// <summary>
        /// Returns the Tags for the Primary Keys meta data.
        /// </summary>
        /// <returns>The list of metadata columns supported for primary keys</returns>
        private static IList<MetadataSourceColumnTag> GetPrimaryKeysTags()
        {
            List<MetadataSourceColumnTag> columnList = new List<MetadataSourceColumnTag>();

            // A subset of the foreign-key list, with the key sequence before the key name.
            columnList.Add(MetadataSourceColumnTag.PRIMARY_KEY_CATALOG_NAME);
            columnList.Add(MetadataSourceColumnTag.PRIMARY_KEY_SCHEMA_NAME);
            columnList.Add(MetadataSourceColumnTag.PRIMARY_KEY_TABLE_NAME);
            columnList.Add(MetadataSourceColumnTag.PRIMARY_KEY_COLUMN_NAME);
            columnList.Add(MetadataSourceColumnTag.KEY_SEQ);
            columnList.Add(MetadataSourceColumnTag.PRIMARY_KEY_NAME);

            return columnList;
        }

        /// <summary>
        /// Returns the Tags for the Procedure Columns meta data.
        /// </summary>
        /// <returns>The list of metadata columns supported for procedure columns</returns>
        private static IList<MetadataSourceColumnTag> GetProcedureColumnsTags()
        {
            List<MetadataSourceColumnTag> columnList = new List<MetadataSourceColumnTag>();

            // Matches the columns list except for PROCEDURE_NAME and the PROCEDURE_COLUMN_TYPE
            // after COLUMN_NAME, as in the procedure columns result set.
            columnList.Add(MetadataSourceColumnTag.CATALOG_NAME);
            columnList.Add(MetadataSourceColumnTag.SCHEMA_NAME);
            columnList.Add(MetadataSourceColumnTag.PROCEDURE_NAME);
            columnList.Add(MetadataSourceColumnTag.COLUMN_NAME);
            columnList.Add(MetadataSourceColumnTag.PROCEDURE_COLUMN_TYPE);
            columnList.Add(MetadataSourceColumnTag.DATA_TYPE);
            columnList.Add(MetadataSourceColumnTag.DATA_TYPE_NAME);
            columnList.Add(MetadataSourceColumnTag.COLUMN_SIZE);
            columnList.Add(MetadataSourceColumnTag.BUFFER_LENGTH);
            columnList.Add(MetadataSourceColumnTag.DECIMAL_DIGITS);
            columnList.Add(MetadataSourceColumnTag.NUM_PREC_RADIX);
            columnList.Add(MetadataSourceColumnTag.NULLABLE);
            columnList.Add(MetadataSourceColumnTag.REMARKS);
            columnList.Add(MetadataSourceColumnTag.COLUMN_DEF);
            columnList.Add(MetadataSourceColumnTag.SQL_DATA_TYPE);
            columnList.Add(MetadataSourceColumnTag.SQL_DATETIME_SUB);
            columnList.Add(MetadataSourceColumnTag.CHAR_OCTET_LENGTH);
            columnList.Add(MetadataSourceColumnTag.ORDINAL_POSITION);
            columnList.Add(MetadataSourceColumnTag.IS_NULLABLE);

            return columnList;
        }

        /// <summary>
        /// Returns the Tags for the Procedures meta data.
        /// </summary>
        /// <returns>The list of metadata columns supported for procedures</returns>
        private static IList<MetadataSourceColumnTag> GetProceduresTags()
        {
            List<MetadataSourceColumnTag> columnList = new List<MetadataSourceColumnTag>();

            // Parameter and result-set counts come before REMARKS, and PROCEDURE_TYPE is last.
            columnList.Add(MetadataSourceColumnTag.CATALOG_NAME);
            columnList.Add(MetadataSourceColumnTag.SCHEMA_NAME);
            columnList.Add(MetadataSourceColumnTag.PROCEDURE_NAME);
            columnList.Add(MetadataSourceColumnTag.NUM_INPUT_PARAMS);
            columnList.Add(MetadataSourceColumnTag.NUM_OUTPUT_PARAMS);
            columnList.Add(MetadataSourceColumnTag.NUM_RESULT_SETS);
            columnList.Add(MetadataSourceColumnTag.REMARKS);
            columnList.Add(MetadataSourceColumnTag.PROCEDURE_TYPE);

            return columnList;
        }

        /// <summary>
        /// Returns the Tags for the Schema Only meta data.
        /// </summary>
        /// <returns>The list of metadata columns supported for schema only</returns>
        private static IList<MetadataSourceColumnTag> GetSchemaOnlyTags()
        {
            List<MetadataSourceColumnTag> columnList = new List<MetadataSourceColumnTag>();

            // A single-column list for schema enumeration.
            columnList.Add(MetadataSourceColumnTag.SCHEMA_NAME);

            return columnList;
        }

        /// <summary>
        /// Returns the Tags for the Special Columns meta data.
        /// </summary>
        /// <returns>The list of metadata columns supported for special columns</returns>
        private static IList<MetadataSourceColumnTag> GetSpecialColumnsTags()
        {
            List<MetadataSourceColumnTag> columnList = new List<MetadataSourceColumnTag>();

            // There are no catalog, schema or table columns; the list starts with SCOPE and ends
            // with PSEUDO.
            columnList.Add(MetadataSourceColumnTag.SCOPE);
            columnList.Add(MetadataSourceColumnTag.COLUMN_NAME);
            columnList.Add(MetadataSourceColumnTag.DATA_TYPE);
            columnList.Add(MetadataSourceColumnTag.DATA_TYPE_NAME);
            columnList.Add(MetadataSourceColumnTag.COLUMN_SIZE);
            columnList.Add(MetadataSourceColumnTag.BUFFER_LENGTH);
            columnList.Add(MetadataSourceColumnTag.DECIMAL_DIGITS);
            columnList.Add(MetadataSourceColumnTag.PSEUDO);

            return columnList;
        }

        /// <summary>
        /// Returns the Tags for the Statistics meta data.
        /// </summary>
        /// <returns>The list of metadata columns supported for statistics</returns>
        private static IList<MetadataSourceColumnTag> GetStatisticsTags()
        {
            List<MetadataSourceColumnTag> columnList = new List<MetadataSourceColumnTag>();

            // ORDINAL_POSITION comes before COLUMN_NAME here, unlike the columns list.
            columnList.Add(MetadataSourceColumnTag.CATALOG_NAME);
            columnList.Add(MetadataSourceColumnTag.SCHEMA_NAME);
            columnList.Add(MetadataSourceColumnTag.TABLE_NAME);
            columnList.Add(MetadataSourceColumnTag.NON_UNIQUE_INDEX);
            columnList.Add(MetadataSourceColumnTag.INDEX_QUALIFIER);
            columnList.Add(MetadataSourceColumnTag.INDEX_NAME);
            columnList.Add(MetadataSourceColumnTag.INDEX_TYPE);
            columnList.Add(MetadataSourceColumnTag.ORDINAL_POSITION);
            columnList.Add(MetadataSourceColumnTag.COLUMN_NAME);
            columnList.Add(MetadataSourceColumnTag.INDEX_SORT_SEQUENCE);
            columnList.Add(MetadataSourceColumnTag.INDEX_CARDINALITY);
            columnList.Add(MetadataSourceColumnTag.INDEX_PAGES);
            columnList.Add(MetadataSourceColumnTag.INDEX_FILTER_CONDITION);

            return columnList;
        }

        /// <summary>
        /// Returns the Tags for the Table Privileges meta data.
        /// </summary>
        /// <returns>The list of metadata columns supported for table privileges</returns>
        private static IList<MetadataSourceColumnTag> GetTablePrivilegesTags()
        {
            List<MetadataSourceColumnTag> columnList = new List<MetadataSourceColumnTag>();

            // Same as the column privileges list without COLUMN_NAME.
            columnList.Add(MetadataSourceColumnTag.CATALOG_NAME);
            columnList.Add(MetadataSourceColumnTag.SCHEMA_NAME);
            columnList.Add(MetadataSourceColumnTag.TABLE_NAME);
            columnList.Add(MetadataSourceColumnTag.GRANTOR);
            columnList.Add(MetadataSourceColumnTag.GRANTEE);
            columnList.Add(MetadataSourceColumnTag.PRIVILEGE);
            columnList.Add(MetadataSourceColumnTag.ISGRANTABLE);

            return columnList;
        }

        /// <summary>
        /// Returns the Tags for the Tables meta data.
        /// </summary>
        /// <returns>The list of metadata columns supported for tables</returns>
        private static IList<MetadataSourceColumnTag> GetTablesTags()
        {
            List<MetadataSourceColumnTag> columnList = new List<MetadataSourceColumnTag>();

            // Five columns, ending with TABLE_TYPE and REMARKS.
            columnList.Add(MetadataSourceColumnTag.CATALOG_NAME);
            columnList.Add(MetadataSourceColumnTag.SCHEMA_NAME);
            columnList.Add(MetadataSourceColumnTag.TABLE_NAME);
            columnList.Add(MetadataSourceColumnTag.TABLE_TYPE);
            columnList.Add(MetadataSourceColumnTag.REMARKS);

            return columnList;
        }

        /// <summary>
        /// Returns the Tags for the Table Type Only meta data.
        /// </summary>
        /// <returns>The list of metadata columns supported for table type only</returns>
        private static IList<MetadataSourceColumnTag> GetTableTypeOnlyTags()
        {
            List<MetadataSourceColumnTag> columnList = new List<MetadataSourceColumnTag>();

            // A single-column list for table type enumeration.
            columnList.Add(MetadataSourceColumnTag.TABLE_TYPE);

            return columnList;
        }

        /// <summary>
        /// Returns the Tags for the TypeInfo meta data.
        /// </summary>
        /// <returns>The list of metadata columns supported for TypeInfo</returns>
        private static IList<MetadataSourceColumnTag> GetTypeInfoTags()
        {
            List<MetadataSourceColumnTag> columnList = new List<MetadataSourceColumnTag>();

            // The type name comes before the numeric type, the reverse of the columns list.
            columnList.Add(MetadataSourceColumnTag.DATA_TYPE_NAME);
            columnList.Add(MetadataSourceColumnTag.DATA_TYPE);
            columnList.Add(MetadataSourceColumnTag.COLUMN_SIZE);
            columnList.Add(MetadataSourceColumnTag.LITERAL_PREFIX);
            columnList.Add(MetadataSourceColumnTag.LITERAL_SUFFIX);
            columnList.Add(MetadataSourceColumnTag.CREATE_PARAM);
            columnList.Add(MetadataSourceColumnTag.NULLABLE);
            columnList.Add(MetadataSourceColumnTag.CASE_SENSITIVE);
            columnList.Add(MetadataSourceColumnTag.SEARCHABLE);
            columnList.Add(MetadataSourceColumnTag.UNSIGNED_ATTRIBUTE);
            columnList.Add(MetadataSourceColumnTag.FIXED_PREC_SCALE);
            columnList.Add(MetadataSourceColumnTag.AUTO_UNIQUE);
            columnList.Add(MetadataSourceColumnTag.LOCAL_TYPE_NAME);
            columnList.Add(MetadataSourceColumnTag.MINIMUM_SCALE);
            columnList.Add(MetadataSourceColumnTag.MAXIMUM_SCALE);
            columnList.Add(MetadataSourceColumnTag.SQL_DATA_TYPE);
            columnList.Add(MetadataSourceColumnTag.SQL_DATETIME_SUB);
            columnList.Add(MetadataSourceColumnTag.NUM_PREC_RADIX);
            columnList.Add(MetadataSourceColumnTag.INTERVAL_PRECISION);

            return columnList;
        }
    }
}
