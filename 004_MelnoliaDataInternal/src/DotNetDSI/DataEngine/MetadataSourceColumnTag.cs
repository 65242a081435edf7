/*
 * Numbers the columns that can appear in a metadata result. IFilter.Column names its target with
 * one of these tags, and IMetadataSource.GetMetadata reads a column of the current row by tag. The
 * values fall into three groups: 0–66 are columns of catalog functions that return tables, 67–73
 * are tags whose field values are all 0 or NULL, and 74 is a Melnolia extension. Unlike most enums
 * here, this one keeps the default int underlying type.
 */
using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// Specifies the metadata ID of columns in a metadata result.
    /// </summary>
    [ComVisible(false)]
    public enum MetadataSourceColumnTag
    {
        // a. For catalog functions that return tables (catalog, schema, and table names).
        CATALOG_NAME            = 0,
        SCHEMA_NAME             = 1,
        TABLE_NAME              = 2,
        TABLE_TYPE              = 3,
        REMARKS                 = 4,
        PROCEDURE_NAME          = 5,
        NUM_INPUT_PARAMS        = 6,
        NUM_OUTPUT_PARAMS       = 7,
        NUM_RESULT_SETS         = 8,
        PROCEDURE_TYPE          = 9,
        COLUMN_NAME             =10,
        GRANTOR                 =11,
        GRANTEE                 =12,
        PRIVILEGE               =13,
        ISGRANTABLE             =14,
        DATA_TYPE               =15,
        DATA_TYPE_NAME          =16,
        COLUMN_SIZE             =17,
        BUFFER_LENGTH           =18,
        DECIMAL_DIGITS          =19,
        NUM_PREC_RADIX          =20,
        /// <summary>
        /// NULLABLE (21), IS_NULLABLE (27) and NULLABLE_TAG (68) are three separate tags, so using
        /// one in place of another reads a different column.
        /// </summary>
        NULLABLE                =21,
        COLUMN_DEF              =22,
        SQL_DATA_TYPE           =23,
        SQL_DATETIME_SUB        =24,
        CHAR_OCTET_LENGTH       =25,
        ORDINAL_POSITION        =26,
        IS_NULLABLE             =27,
        PROCEDURE_COLUMN_TYPE   =28,
        PRIMARY_KEY_CATALOG_NAME=29,
        PRIMARY_KEY_SCHEMA_NAME =30,
        PRIMARY_KEY_TABLE_NAME  =31,
        PRIMARY_KEY_COLUMN_NAME =32,
        PRIMARY_KEY_NAME        =33,
        FOREIGN_KEY_CATALOG_NAME=34,
        FOREIGN_KEY_SCHEMA_NAME =35,
        FOREIGN_KEY_TABLE_NAME  =36,
        FOREIGN_KEY_COLUMN_NAME =37,
        KEY_SEQ                 =38,
        FOREIGN_KEY_UPDATE_RULE =39,
        FOREIGN_KEY_DELETE_RULE =40,
        FOREIGN_KEY_NAME        =41,
        DEFERRABILITY           =42,
        NON_UNIQUE_INDEX        =43,
        INDEX_QUALIFIER         =44,
        INDEX_NAME              =45,
        INDEX_TYPE              =46,
        INDEX_SORT_SEQUENCE     =47,
        INDEX_CARDINALITY       =48,
        INDEX_PAGES             =49,
        INDEX_FILTER_CONDITION  =50,
        /// <summary>
        /// The numbering skips 51 and 52, so tag values are not contiguous. An array indexed by tag
        /// value needs 75 slots, because the highest tag is 74, and slots 51 and 52 stay unused.
        /// </summary>
        LITERAL_PREFIX          =53,
        LITERAL_SUFFIX          =54,
        CREATE_PARAM            =55,
        CASE_SENSITIVE          =56,
        SEARCHABLE              =57,
        UNSIGNED_ATTRIBUTE      =58,
        FIXED_PREC_SCALE        =59,
        AUTO_UNIQUE             =60,
        LOCAL_TYPE_NAME         =61,
        MINIMUM_SCALE           =62,
        MAXIMUM_SCALE           =63,
        INTERVAL_PRECISION      =64,
        SCOPE                   =65,
        PSEUDO                  =66,

        // b. For catalog functions that do not return tables (all field values are 0 or NULL).
        IDENTIFIER_TYPE_TAG     =67,
        NULLABLE_TAG            =68,
        UNIQUE_TAG              =69,
        RESERVED_TAG            =70,
        IS_RESULT_SET           =71,
        USER_DATA_TYPE          =72,
        /// <summary>
        /// SPECIFIC_NAME ends the non-table group; only the Melnolia-extended IS_AUTOINCREMENT (74)
        /// comes after it.
        /// </summary>
        SPECIFIC_NAME           =73,

        // c. Melnolia extended
        IS_AUTOINCREMENT        =74
    };
}
