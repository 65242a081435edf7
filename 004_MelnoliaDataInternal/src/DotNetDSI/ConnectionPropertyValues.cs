using System;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI
{
    /// <summary>
    /// Aggregate functions supported in SELECT. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum AggregateFunctions : uint
    {
        AF_AVG      = 0x1,
        AF_COUNT    = 0x2,
        AF_MAX      = 0x4,
        AF_MIN      = 0x8,
        AF_SUM      = 0x10,
        AF_DISTINCT = 0x20,
        AF_ALL      = 0x40,
    }

    /// <summary>
    /// Clauses of ALTER TABLE that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum AlterTable : uint
    {
        AT_ADD_CONSTRAINT                 = 0x8,
        AT_ADD_COLUMN_SINGLE              = 0x20,
        AT_ADD_COLUMN_DEFAULT             = 0x40,
        AT_SET_COLUMN_DEFAULT             = 0x100,
        AT_DROP_COLUMN_DEFAULT            = 0x200,
        AT_ADD_TABLE_CONSTRAINT           = 0x1000,
        AT_DROP_TABLE_CONSTRAINT_CASCADE  = 0x2000,
        AT_DROP_TABLE_CONSTRAINT_RESTRICT = 0x4000,
        AT_CONSTRAINT_NAME_DEFINITION     = 0x8000,
    }

    /// <summary>
    /// How row counts of a batch are made available. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum BatchCountPermissions : uint
    {
        BP_ROW_COUNT_EXPLICIT = 0x2,
    }

    /// <summary>
    /// Which statements may be executed in a batch. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum BatchSupportAttribute : uint
    {
        BP_SELECTEXECUTE = 0x1,
        BP_EXECUTE       = 0x2,
    }

    /// <summary>
    /// Where the catalog name stands in a qualified name. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [ComVisible(false)]
    public enum CatalogLocation : uint
    {
        CL_START = 0x1,
    }

    /// <summary>
    /// Statements in which catalog or schema names may be used. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum UsagePermissions : uint
    {
        U_DATA_MANIPULATION = 0x1,
        U_TABLE_DEF         = 0x4,
        U_PRIVILEDGE_DEF    = 0x10,
    }

    /// <summary>
    /// Result of concatenating NULL with a non-NULL value. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [ComVisible(false)]
    public enum ConcatNullBehavior : uint
    {
        CB_NULL     = 0x0,
    }

    /// <summary>
    /// Conversion functions, and the CVT_ target types of the conversion masks. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum ConvertFunction : uint
    {
        FN_CVT_CAST       = 0x2,
        CVT_LONGVARCHAR   = 0x200,
        CVT_LONGVARBINARY = 0x40000,
    }

    /// <summary>
    /// Support for table correlation names. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [ComVisible(false)]
    public enum CorrelationName : uint
    {
        CN_ANY       = 0x2,
    }

    /// <summary>
    /// Clauses of CREATE SCHEMA that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum CreateSchema : uint
    {
        CS_CREATE_SCHEMA = 0x1,
        CS_AUTHORIZATION = 0x2,
    }

    /// <summary>
    /// Clauses of CREATE TABLE that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum CreateTable : uint
    {
        CT_CREATE_TABLE    = 0x1,
        CT_COMMIT_DELETE   = 0x4,
        CT_LOCAL_TEMPORARY = 0x10,
        CT_COLUMN_DEFAULT  = 0x400,
    }

    /// <summary>
    /// Clauses of CREATE VIEW that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum CreateView : uint
    {
        CV_CREATE_VIEW = 0x1,
    }

    /// <summary>
    /// What a commit does to open cursors. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [ComVisible(false)]
    public enum CursorCommitBehavior : uint
    {
        CB_CLOSE    = 0x1,
    }

    /// <summary>
    /// What a rollback does to open cursors. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [ComVisible(false)]
    public enum CursorRollbackBehavior : uint
    {
        CRB_CLOSE    = 0x1,
    }

    /// <summary>
    /// Attributes of the forward-only cursor. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum CursorAttributes : uint
    {
        CA_NEXT = 0x1,
    }

    /// <summary>
    /// Datetime and interval literals that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum DatetimeLiteralSupport : uint
    {
        DL_SQL92_DATE                = 0x1,
        DL_SQL92_TIME                = 0x2,
        DL_SQL92_TIMESTAMP           = 0x4,
        DL_INTERVAL_YEAR             = 0x8,
        DL_INTERVAL_MONTH            = 0x10,
        DL_INTERVAL_DAY              = 0x20,
        DL_INTERVAL_HOUR             = 0x40,
        DL_INTERVAL_MINUTE           = 0x80,
        DL_INTERVAL_SECOND           = 0x100,
        DL_INTERVAL_YEAR_TO_MONTH    = 0x200,
        DL_INTERVAL_DAY_TO_HOUR      = 0x400,
        DL_INTERVAL_DAY_TO_MINUTE    = 0x800,
        DL_INTERVAL_DAY_TO_SECOND    = 0x1000,
        DL_INTERVAL_HOUR_TO_MINUTE   = 0x2000,
        DL_INTERVAL_HOUR_TO_SECOND   = 0x4000,
        DL_INTERVAL_MINUTE_TO_SECOND = 0x8000,
    }

    /// <summary>
    /// Transaction isolation levels. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum TransactionIsolationLevel : uint
    {
        TXN_READ_UNCOMMITTED = 0x1,
        TXN_READ_COMMITTED   = 0x2,
        TXN_REPEATABLE_READ  = 0x4,
        TXN_SERIALIZABLE     = 0x8,
    }

    /// <summary>
    /// Values of the transaction isolation connection property. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [ComVisible(false)]
    public enum ConnectionPropertyValueTransactionIsolation : uint
    {
        DSI_TXN_READ_UNCOMMITTED = 0x1,
        DSI_TXN_READ_COMMITTED   = 0x2,
        DSI_TXN_REPEATABLE_READ  = 0x4,
        DSI_TXN_SERIALIZABLE     = 0x8,
    }

    /// <summary>
    /// Clauses of DROP SCHEMA that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum DropSchema : uint
    {
        DS_DROP_SCHEMA   = 0x1,
        DS_DROP_RESTRICT = 0x2,
        DS_DROP_CASCADE  = 0x4,
    }

    /// <summary>
    /// Clauses of DROP TABLE that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum DropTable : uint
    {
        DT_DROP_TABLE    = 0x1,
        DT_DROP_RESTRICT = 0x2,
        DT_DROP_CASCADE  = 0x4,
    }

    /// <summary>
    /// Clauses of DROP VIEW that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum DropView : uint
    {
        DV_DROP_VIEW = 0x1,
    }

    /// <summary>
    /// Relation between the GROUP BY columns and the select list. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [ComVisible(false)]
    public enum GroupByName : uint
    {
        GB_GROUP_BY_CONTAINS_SELECT = 0x2,
    }

    /// <summary>
    /// Case handling of identifiers. Values 1 to 4 are read back by the schema helper (3 is case-sensitive). The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [ComVisible(false)]
    public enum IdentifierCase : uint
    {
        IC_MIXED     = 0x4,
    }

    /// <summary>
    /// Forms of INSERT that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum InsertStatement : uint
    {
        IS_INSERT_VALUES    = 0x1,
        IS_INSERT_SELECT    = 0x2,
        IS_INSERT_SELECTREF = 0x4,
    }

    /// <summary>
    /// Whether columns may be declared NOT NULL. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [ComVisible(false)]
    public enum NonNullableColumns : uint
    {
        NNC_NON_NULL = 0x1,
    }

    /// <summary>
    /// Where NULLs sort. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [ComVisible(false)]
    public enum NullCollation : uint
    {
        NC_LOW   = 0x1,
    }

    /// <summary>
    /// Scalar numeric functions that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum NumericFunctions : uint
    {
        CO_NF_ABS      = 0x1,
        CO_NF_ACOS     = 0x2,
        CO_NF_ASIN     = 0x4,
        CO_NF_ATAN     = 0x8,
        CO_NF_ATAN2    = 0x10,
        CO_NF_CEILING  = 0x20,
        CO_NF_COS      = 0x40,
        CO_NF_COT      = 0x80,
        CO_NF_EXP      = 0x100,
        CO_NF_FLOOR    = 0x200,
        CO_NF_LOG      = 0x400,
        CO_NF_MOD      = 0x800,
        CO_NF_SIGN     = 0x1000,
        CO_NF_SIN      = 0x2000,
        CO_NF_SQRT     = 0x4000,
        CO_NF_TAN      = 0x8000,
        CO_NF_PI       = 0x10000,
        CO_NF_RAND     = 0x20000,
        CO_NF_DEGREES  = 0x40000,
        CO_NF_POWER    = 0x100000,
        CO_NF_RADIANS  = 0x200000,
        CO_NF_ROUND    = 0x400000,
        CO_NF_TRUNCATE = 0x800000,
    }

    /// <summary>
    /// Conformance level of the call interface. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [ComVisible(false)]
    public enum ODBCConformance : uint
    {
        OAC_LEVEL1 = 0x1,
    }

    /// <summary>
    /// SQL-92 conformance level. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [ComVisible(false)]
    public enum SQLConformance : uint
    {
        SC_SQL92_ENTRY            = 0x1,
    }

    /// <summary>
    /// Kinds of outer join that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum OuterJoinSupport : uint
    {
        OJ_LEFT               = 0x1,
        OJ_RIGHT              = 0x2,
        OJ_FULL               = 0x4,
        OJ_NESTED             = 0x8,
        OJ_NOT_ORDERED        = 0x10,
        OJ_INNER              = 0x20,
        OJ_ALL_COMPARISON_OPS = 0x40,
    }

    /// <summary>
    /// Row counts of a parameter array execution. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [ComVisible(false)]
    public enum ParameterArrayRowCounts : uint
    {
        PARC_BATCH    = 0x1,
    }

    /// <summary>
    /// Result sets of a parameter array execution. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [ComVisible(false)]
    public enum ParameterArraySelects : uint
    {
        PAS_BATCH     = 0x1,
    }

    /// <summary>
    /// Support for UNION. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum SetQueryOperation : uint
    {
        UN_UNION     = 0x1,
        UN_UNION_ALL = 0x2,
    }

    /// <summary>
    /// Scalar string functions that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum StringFunctions : uint
    {
        CO_SF_CONCAT       = 0x1,
        CO_SF_INSERT       = 0x2,
        CO_SF_LEFT         = 0x4,
        CO_SF_LTRIM        = 0x8,
        CO_SF_LENGTH       = 0x10,
        CO_SF_LOCATE       = 0x20,
        CO_SF_LCASE        = 0x40,
        CO_SF_REPEAT       = 0x80,
        CO_SF_REPLACE      = 0x100,
        CO_SF_RIGHT        = 0x200,
        CO_SF_RTRIM        = 0x400,
        CO_SF_SUBSTRING    = 0x800,
        CO_SF_UCASE        = 0x1000,
        CO_SF_ASCII        = 0x2000,
        CO_SF_CHAR         = 0x4000,
        CO_SF_SPACE        = 0x40000,
        CO_SF_BIT_LENGTH   = 0x80000,
        CO_SF_CHAR_LENGTH  = 0x100000,
        CO_SF_OCTET_LENGTH = 0x400000,
        CO_SF_POSITION     = 0x800000,
    }

    /// <summary>
    /// Predicates that may hold subqueries. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum SupportedSubqueriesFlags : uint
    {
        SQ_COMPARISON          = 0x1,
        SQ_EXISTS              = 0x2,
        SQ_IN                  = 0x4,
        SQ_QUANTIFIED          = 0x8,
        SQ_CORRELATED_SUBQUERY = 0x10,
    }

    /// <summary>
    /// Scalar system functions that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum SystemFunctions : uint
    {
        SF_USERNAME = 0x1,
        SF_DATABASE = 0x2,
        SF_IFNULL   = 0x4,
    }

    /// <summary>
    /// Scalar date and time functions that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum TimeDateFunctions : uint
    {
        CO_TD_NOW               = 0x1,
        CO_TD_DAYOFMONTH        = 0x4,
        CO_TD_DAYOFWEEK         = 0x8,
        CO_TD_DAYOFYEAR         = 0x10,
        CO_TD_MONTH             = 0x20,
        CO_TD_QUARTER           = 0x40,
        CO_TD_WEEK              = 0x80,
        CO_TD_YEAR              = 0x100,
        CO_TD_HOUR              = 0x400,
        CO_TD_MINUTE            = 0x800,
        CO_TD_SECOND            = 0x1000,
        CO_TD_TIMESTAMPADD      = 0x2000,
        CO_TD_TIMESTAMPDIFF     = 0x4000,
        CO_TD_CURRENT_DATE      = 0x20000,
        CO_TD_CURRENT_TIME      = 0x40000,
        CO_TD_CURRENT_TIMESTAMP = 0x80000,
        CO_TD_EXTRACT           = 0x100000,
    }

    /// <summary>
    /// Intervals accepted by TIMESTAMPADD and TIMESTAMPDIFF. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum TimeDateIntervals : uint
    {
        TS_FRAC_SECOND = 0x1,
        TS_MINUTE      = 0x4,
        TS_HOUR        = 0x8,
        TS_DAY         = 0x10,
        TS_WEEK        = 0x20,
        TS_MONTH       = 0x40,
        TS_QUARTER     = 0x80,
        TS_YEAR        = 0x100,
    }

    /// <summary>
    /// Transaction support of the server. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [ComVisible(false)]
    public enum TransactionSupport : uint
    {
        TC_ALL        = 0x2,
    }

    /// <summary>
    /// An on/off connection property value, such as autocommit. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [ComVisible(false)]
    public enum OnOffMode : uint
    {
        OFF = 0x0,
        ON  = 0x1,
    }

    /// <summary>
    /// The access mode connection property value. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [ComVisible(false)]
    public enum ReadOnlyMode : uint
    {
        ReadWrite = 0x0,
        ReadOnly  = 0x1,
    }

    /// <summary>
    /// SQL-92 datetime functions that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum Sql92Datetime : uint
    {
        SD_CURRENT_DATE      = 0x1,
        SD_CURRENT_TIME      = 0x2,
        SD_CURRENT_TIMESTAMP = 0x4,
    }

    /// <summary>
    /// Clauses of GRANT that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum Sql92Grant : uint
    {
        SG_WITH_GRANT_OPTION = 0x10,
        SG_DELETE_TABLE      = 0x20,
        SG_INSERT_TABLE      = 0x40,
        SG_REFERENCES_TABLE  = 0x100,
        SG_SELECT_TABLE      = 0x400,
        SG_UPDATE_TABLE      = 0x800,
    }

    /// <summary>
    /// SQL-92 numeric value functions that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum Sql92NumericValueFunctions : uint
    {
        SV_BIT_LENGTH       = 0x1,
        SV_CHARACTER_LENGTH = 0x4,
        SV_OCTET_LENGTH     = 0x10,
        SV_POSITION         = 0x20,
    }

    /// <summary>
    /// SQL-92 predicates that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum Sql92Predicates : uint
    {
        SP_EXISTS                = 0x1,
        SP_ISNOTNULL             = 0x2,
        SP_ISNULL                = 0x4,
        SP_OVERLAPS              = 0x80,
        SP_IN                    = 0x400,
        SP_BETWEEN               = 0x800,
        SP_COMPARISON            = 0x1000,
        SP_QUANTIFIED_COMPARISON = 0x2000,
    }

    /// <summary>
    /// SQL-92 join operators that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum Sql92RelationalJoinOperators : uint
    {
        SQ_JOINOPER_CROSS      = 0x2,
        SQ_JOINOPER_FULLOUTER  = 0x8,
        SQ_JOINOPER_INNER      = 0x10,
        SQ_JOINOPER_LEFTOUTER  = 0x40,
        SQ_JOINOPER_NATURAL    = 0x80,
        SQ_JOINOPER_RIGHTOUTER = 0x100,
    }

    /// <summary>
    /// Clauses of REVOKE that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum Sql92Revoke : uint
    {
        SR_GRANT_OPTION     = 0x10,
        SR_REVOKE_CASCADE   = 0x20,
        SR_DELETE_TABLE     = 0x80,
        SR_INSERT_TABLE     = 0x100,
        SR_REFERENCES_TABLE = 0x400,
        SR_SELECT_TABLE     = 0x1000,
        SR_UPDATE_TABLE     = 0x2000,
    }

    /// <summary>
    /// SQL-92 row value constructors that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum Sql92RowValueConstructor : uint
    {
        SRVC_VALUE_EXPRESSION = 0x1,
        SRVC_NULL             = 0x2,
        SRVC_DEFAULT          = 0x4,
    }

    /// <summary>
    /// SQL-92 string functions that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum Sql92StringFunctions : uint
    {
        SSF_CONVERT       = 0x1,
        SSF_LOWER         = 0x2,
        SSF_SUBSTRING     = 0x8,
        SSF_TRANSLATE     = 0x10,
        SSF_TRIM_BOTH     = 0x20,
        SSF_TRIM_LEADING  = 0x40,
        SSF_TRIM_TRAILING = 0x80,
    }

    /// <summary>
    /// SQL-92 value expressions that are supported. The values are the SQLGetInfo bit masks and codes the connection properties carry.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum Sql92VaueExpressions : uint
    {
        SVE_CASE     = 0x1,
        SVE_CAST     = 0x2,
        SVE_COALESCE = 0x4,
        SVE_NULLIF   = 0x8,
    }
}
