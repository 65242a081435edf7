/*
 * Answers the catalog functions from the server's catalog tables. The constructor only stores the
 * restrictions. The first MoveToNextRow calls ReadRows, which picks a query by m_metadataType,
 * turns restrictions into parameterized conditions through Condition, runs the query through Query
 * on a new statement, and turns each result row into a dictionary keyed by column tag. Catalog
 * restrictions are not sent to the server: CatalogMatches tests them in memory against the
 * connection's database, which is the catalog only when three-part naming is on. GetMetadata reads
 * from the current dictionary, and CloseCursor rewinds without querying again. AddTypeColumns and
 * ToServerType fill the type columns of column, special-column and type-info rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Melnolia.Data.Internal.Core;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.DotNetDSI.DataEngine.Filters;
using Melnolia.Data.Internal.Util;

namespace Melnolia.Data.Internal.DataEngine
{
  /// <summary>
  /// Metadata rows for the catalog functions (tables, columns, keys, privileges, types) read from
  /// the server's catalog with parameterized queries; all rows are read on the first move, so the
  /// connection is free while they are walked.
  /// </summary>
  internal class VMetadataSource : IMetadataSource
  {
    #region Queries

    /// <summary>
    /// Schemas of the server's own temporary and toast storage are left out of every list.
    /// </summary>
    private const string USER_SCHEMAS = " AND n.nspname NOT LIKE 'pg_toast%' AND n.nspname NOT LIKE 'pg_temp%'";

    /// <summary>
    /// Template databases are left out; a catalog restriction becomes a condition on d.datname.
    /// </summary>
    private const string CATALOGS_SQL =
      "SELECT CAST(d.datname AS VARCHAR) FROM pg_catalog.pg_database d WHERE NOT d.datistemplate";

    /// <summary>
    /// "WHERE 1 = 1" lets every appended condition start with " AND", whether or not other
    /// conditions come first.
    /// </summary>
    private const string SCHEMAS_SQL =
      "SELECT CAST(n.nspname AS VARCHAR) FROM pg_catalog.pg_namespace n WHERE 1 = 1" + USER_SCHEMAS;

    /// <summary>
    /// The third column computes the table type. Tables in pg_catalog and information_schema are
    /// SYSTEM TABLE whatever their kind, relkinds v and m are VIEW, and the others are TABLE.
    /// Table-type restrictions are matched against this computed value after the query.
    /// </summary>
    private const string TABLES_SQL =
      "SELECT CAST(n.nspname AS VARCHAR), CAST(c.relname AS VARCHAR), " +
      "CAST(CASE WHEN n.nspname IN ('pg_catalog', 'information_schema') THEN 'SYSTEM TABLE' " +
      "WHEN c.relkind IN ('v', 'm') THEN 'VIEW' ELSE 'TABLE' END AS VARCHAR), " +
      "CAST(pg_catalog.obj_description(c.oid, 'pg_class') AS VARCHAR) " +
      "FROM pg_catalog.pg_class c JOIN pg_catalog.pg_namespace n ON n.oid = c.relnamespace " +
      "WHERE c.relkind IN ('r', 'p', 'v', 'm', 'f')" + USER_SCHEMAS;

    /// <summary>
    /// attnum &gt; 0 skips system columns, and dropped columns are excluded. The ninth column,
    /// attnum, orders the columns. The left join gives a null default when a column has none.
    /// </summary>
    private const string COLUMNS_SQL =
      "SELECT CAST(n.nspname AS VARCHAR), CAST(c.relname AS VARCHAR), CAST(a.attname AS VARCHAR), " +
      "CAST(t.typname AS VARCHAR), CAST(a.atttypmod AS INTEGER), CASE WHEN a.attnotnull THEN 0 ELSE 1 END, " +
      "CAST(pg_catalog.col_description(c.oid, a.attnum) AS VARCHAR), " +
      "CAST(pg_catalog.pg_get_expr(d.adbin, d.adrelid) AS VARCHAR), CAST(a.attnum AS INTEGER) " +
      "FROM pg_catalog.pg_attribute a " +
      "JOIN pg_catalog.pg_class c ON c.oid = a.attrelid " +
      "JOIN pg_catalog.pg_namespace n ON n.oid = c.relnamespace " +
      "JOIN pg_catalog.pg_type t ON t.oid = a.atttypid " +
      "LEFT JOIN pg_catalog.pg_attrdef d ON d.adrelid = a.attrelid AND d.adnum = a.attnum " +
      "WHERE a.attnum > 0 AND NOT a.attisdropped AND c.relkind IN ('r', 'p', 'v', 'm', 'f')" + USER_SCHEMAS;

    /// <summary>
    /// WITH ORDINALITY numbers each column by its place in the key from 1, which becomes KEY_SEQ;
    /// PRIMARY KEY (b, a) gives b 1 and a 2.
    /// </summary>
    private const string PRIMARY_KEYS_SQL =
      "SELECT CAST(n.nspname AS VARCHAR), CAST(c.relname AS VARCHAR), CAST(a.attname AS VARCHAR), " +
      "CAST(k.seq AS INTEGER), CAST(con.conname AS VARCHAR) " +
      "FROM pg_catalog.pg_constraint con " +
      "JOIN pg_catalog.pg_class c ON c.oid = con.conrelid " +
      "JOIN pg_catalog.pg_namespace n ON n.oid = c.relnamespace " +
      "CROSS JOIN LATERAL pg_catalog.unnest(con.conkey) WITH ORDINALITY AS k(attnum, seq) " +
      "JOIN pg_catalog.pg_attribute a ON a.attrelid = con.conrelid AND a.attnum = k.attnum " +
      "WHERE con.contype = 'p'";

    /// <summary>
    /// Update and delete rules and deferrability come as the catalog-function codes: cascade 0,
    /// restrict 1, set null 2, no action 3, set default 4; initially deferred 5, initially
    /// immediate 6, not deferrable 7.
    /// </summary>
    private const string FOREIGN_KEYS_SQL =
      "SELECT CAST(pn.nspname AS VARCHAR), CAST(pc.relname AS VARCHAR), CAST(pa.attname AS VARCHAR), " +
      "CAST(fn.nspname AS VARCHAR), CAST(fc.relname AS VARCHAR), CAST(fa.attname AS VARCHAR), CAST(k.seq AS INTEGER), " +
      "CASE con.confupdtype WHEN 'c' THEN 0 WHEN 'r' THEN 1 WHEN 'n' THEN 2 WHEN 'd' THEN 4 ELSE 3 END, " +
      "CASE con.confdeltype WHEN 'c' THEN 0 WHEN 'r' THEN 1 WHEN 'n' THEN 2 WHEN 'd' THEN 4 ELSE 3 END, " +
      "CAST(con.conname AS VARCHAR), " +
      "CAST((SELECT pk.conname FROM pg_catalog.pg_constraint pk WHERE pk.conrelid = con.confrelid " +
      "AND pk.conindid = con.conindid AND pk.contype IN ('p', 'u') LIMIT 1) AS VARCHAR), " +
      "CASE WHEN NOT con.condeferrable THEN 7 WHEN con.condeferred THEN 5 ELSE 6 END " +
      "FROM pg_catalog.pg_constraint con " +
      "JOIN pg_catalog.pg_class fc ON fc.oid = con.conrelid " +
      "JOIN pg_catalog.pg_namespace fn ON fn.oid = fc.relnamespace " +
      "JOIN pg_catalog.pg_class pc ON pc.oid = con.confrelid " +
      "JOIN pg_catalog.pg_namespace pn ON pn.oid = pc.relnamespace " +
      "CROSS JOIN LATERAL ROWS FROM (pg_catalog.unnest(con.conkey), pg_catalog.unnest(con.confkey)) WITH ORDINALITY AS k(fkattnum, pkattnum, seq) " +
      "JOIN pg_catalog.pg_attribute fa ON fa.attrelid = con.conrelid AND fa.attnum = k.fkattnum " +
      "JOIN pg_catalog.pg_attribute pa ON pa.attrelid = con.confrelid AND pa.attnum = k.pkattnum " +
      "WHERE con.contype = 'f'";

    /// <summary>
    /// The best row identifier of a table is its primary key.
    /// </summary>
    private const string SPECIAL_COLUMNS_SQL =
      "SELECT CAST(a.attname AS VARCHAR), CAST(t.typname AS VARCHAR), CAST(a.atttypmod AS INTEGER) " +
      "FROM pg_catalog.pg_index i " +
      "JOIN pg_catalog.pg_class c ON c.oid = i.indrelid " +
      "JOIN pg_catalog.pg_namespace n ON n.oid = c.relnamespace " +
      "JOIN pg_catalog.pg_attribute a ON a.attrelid = i.indrelid AND a.attnum = ANY (i.indkey) " +
      "JOIN pg_catalog.pg_type t ON t.oid = a.atttypid " +
      "WHERE i.indisprimary";

    /// <summary>
    /// Read from information_schema, so only privileges the server shows there to the current user
    /// appear; WHERE 1 = 1 serves the same purpose as in SCHEMAS_SQL.
    /// </summary>
    private const string TABLE_PRIVILEGES_SQL =
      "SELECT CAST(p.table_schema AS VARCHAR), CAST(p.table_name AS VARCHAR), CAST(p.grantor AS VARCHAR), " +
      "CAST(p.grantee AS VARCHAR), CAST(p.privilege_type AS VARCHAR), CAST(p.is_grantable AS VARCHAR) " +
      "FROM information_schema.table_privileges p WHERE 1 = 1";

    /// <summary>
    /// Same shape as TABLE_PRIVILEGES_SQL, with the column name as the third column.
    /// </summary>
    private const string COLUMN_PRIVILEGES_SQL =
      "SELECT CAST(p.table_schema AS VARCHAR), CAST(p.table_name AS VARCHAR), CAST(p.column_name AS VARCHAR), " +
      "CAST(p.grantor AS VARCHAR), CAST(p.grantee AS VARCHAR), CAST(p.privilege_type AS VARCHAR), CAST(p.is_grantable AS VARCHAR) " +
      "FROM information_schema.column_privileges p WHERE 1 = 1";

    /// <summary>
    /// The server's types, in the order they are listed by the type-info source.
    /// </summary>
    private static readonly int[] SERVER_TYPES =
    {
      MelnoliaTypes.BOOL, MelnoliaTypes.INT8, MelnoliaTypes.FLOAT8, MelnoliaTypes.NUMERIC,
      MelnoliaTypes.CHAR, MelnoliaTypes.VARCHAR, MelnoliaTypes.LONGVARCHAR,
      MelnoliaTypes.BINARY, MelnoliaTypes.VARBINARY, MelnoliaTypes.LONGVARBINARY,
      MelnoliaTypes.DATE, MelnoliaTypes.TIME, MelnoliaTypes.TIMETZ, MelnoliaTypes.TIMESTAMP, MelnoliaTypes.TIMESTAMPTZ,
      MelnoliaTypes.INTERVAL, MelnoliaTypes.INTERVALYM, MelnoliaTypes.UUID
    };

    /// <summary>
    /// Table types in the order the table-type source lists them.
    /// </summary>
    private static readonly string[] TABLE_TYPES = { "SYSTEM TABLE", "TABLE", "VIEW" };

    #endregion

    /// <summary>
    /// Constructs a metadata source; nothing is read from the server until the first move.
    /// </summary>
    /// <param name="connection">The connection the catalog is read on.</param>
    /// <param name="metadataType">The catalog function.</param>
    /// <param name="restrictions">Values restricting the rows, by column.</param>
    /// <param name="escapeChar">The escape character of search patterns.</param>
    /// <param name="identifierQuoteChar">The character quoting identifiers.</param>
    /// <param name="filterAsIdentifier">True when restrictions are identifiers, not patterns.</param>
    public VMetadataSource(VConnection connection, MetadataSourceID metadataType, IDictionary<MetadataSourceColumnTag, string> restrictions,
      string escapeChar, string identifierQuoteChar, bool filterAsIdentifier)
    {
      m_connection = connection;
      m_log = connection.Log;
      m_metadataType = metadataType;
      // A null restriction map becomes empty, so later TryGetValue calls need no null check.
      m_restrictions = restrictions ?? new Dictionary<MetadataSourceColumnTag, string>();
      m_escapeChar = escapeChar ?? "";
      // A double quote is used when no quote character is given; Unquote and IdentifierFilter
      // depend on it.
      m_identifierQuoteChar = identifierQuoteChar ?? "\"";
      m_filterAsIdentifier = filterAsIdentifier;
      // -1 places the cursor before the first row; m_rows stays null until the first move.
      m_current = -1;
      LogUtilities.LogFunctionEntrance(m_log, connection, metadataType, restrictions, escapeChar, identifierQuoteChar, filterAsIdentifier);
    }

    #region IMetadataSource

    /// <summary>
    /// Moves back before the first row; the rows already read are kept.
    /// </summary>
    public void CloseCursor()
    {
      LogUtilities.LogFunctionEntrance(m_log);
      // m_rows is kept, so the next MoveToNextRow starts again at row 0 without a new query.
      m_current = -1;
    }

    /// <summary>
    /// Closes the cursor.
    /// </summary>
    public void Dispose()
    {
      // No statement is held open between calls, because Query disposes its own, so rewinding is
      // all that is left to do.
      CloseCursor();
    }

    /// <summary>
    /// Gives the whole value of a column of the current row, or null for a column this source
    /// does not fill; always returns false, as nothing is left to read.
    /// </summary>
    public bool GetMetadata(MetadataSourceColumnTag columnTag, long offset, long maxSize, out object out_data)
    {
      // Offset and maxSize are ignored: the whole value comes back in one call.
      out_data = null;
      if (m_rows != null && m_current >= 0 && m_current < m_rows.Count)
      {
        // A tag the row does not have leaves out_data null.
        m_rows[m_current].TryGetValue(columnTag, out out_data);
      }
      return false;
    }

    /// <summary>
    /// Moves to the next row, reading all rows from the server on the first call.
    /// </summary>
    public bool MoveToNextRow()
    {
      // Query errors therefore surface on the first move, not in the constructor.
      if (m_rows == null)
      {
        m_rows = ReadRows();
      }
      // The index never passes Count. With 2 rows, the moves give true, true, false, and every
      // later move stays at 2 and also returns false.
      if (m_current < m_rows.Count)
      {
        m_current++;
      }
      return m_current < m_rows.Count;
    }

    #endregion

    #region Rows

    private List<Dictionary<MetadataSourceColumnTag, object>> ReadRows()
    {
      List<Dictionary<MetadataSourceColumnTag, object>> rows = new List<Dictionary<MetadataSourceColumnTag, object>>();
      // Without three-part naming, the catalog is null, so catalog columns hold null and
      // CatalogOnly returns no rows.
      string catalog = m_connection.UseThreePartNaming ? m_connection.Database : null;
      switch (m_metadataType)
      {
        case MetadataSourceID.CatalogOnly:
          if (catalog != null)
          {
            // Lists every database that passes the restriction, not only the connection's.
            foreach (object[] r in Query(CATALOGS_SQL, " ORDER BY 1", Condition(MetadataSourceColumnTag.CATALOG_NAME, "d.datname")))
            {
              rows.Add(Row(MetadataSourceColumnTag.CATALOG_NAME, r[0]));
            }
          }
          break;

        case MetadataSourceID.SchemaOnly:
        case MetadataSourceID.CatalogSchemaOnly:
          // The schema query has no catalog column, so the catalog restriction is checked here
          // once for all rows.
          if (CatalogMatches(MetadataSourceColumnTag.CATALOG_NAME, catalog))
          {
            foreach (object[] r in Query(SCHEMAS_SQL, " ORDER BY 1", Condition(MetadataSourceColumnTag.SCHEMA_NAME, "n.nspname")))
            {
              rows.Add(Row(MetadataSourceColumnTag.CATALOG_NAME, catalog, MetadataSourceColumnTag.SCHEMA_NAME, r[0]));
            }
          }
          break;

        case MetadataSourceID.TableTypeOnly:
          foreach (string type in TABLE_TYPES)
          {
            rows.Add(Row(MetadataSourceColumnTag.TABLE_TYPE, type));
          }
          break;

        case MetadataSourceID.Tables:
          if (CatalogMatches(MetadataSourceColumnTag.CATALOG_NAME, catalog))
          {
            // Null means all types. Otherwise the filter is a case-insensitive set applied to the
            // computed third column, so "'TABLE','VIEW'" keeps tables and views.
            ICollection<string> types = GetTableTypes();
            // Ordered by type, then schema, then name.
            foreach (object[] r in Query(TABLES_SQL, " ORDER BY 3, 1, 2",
              Condition(MetadataSourceColumnTag.SCHEMA_NAME, "n.nspname"), Condition(MetadataSourceColumnTag.TABLE_NAME, "c.relname")))
            {
              if (types == null || types.Contains((string)r[2]))
              {
                rows.Add(Row(MetadataSourceColumnTag.CATALOG_NAME, catalog, MetadataSourceColumnTag.SCHEMA_NAME, r[0],
                  MetadataSourceColumnTag.TABLE_NAME, r[1], MetadataSourceColumnTag.TABLE_TYPE, r[2], MetadataSourceColumnTag.REMARKS, r[3]));
              }
            }
          }
          break;

        case MetadataSourceID.Columns:
          if (CatalogMatches(MetadataSourceColumnTag.CATALOG_NAME, catalog))
          {
            // Ordered by schema, table and attnum, so ORDINAL_POSITION rises within each table.
            foreach (object[] r in Query(COLUMNS_SQL, " ORDER BY 1, 2, 9",
              Condition(MetadataSourceColumnTag.SCHEMA_NAME, "n.nspname"), Condition(MetadataSourceColumnTag.TABLE_NAME, "c.relname"),
              Condition(MetadataSourceColumnTag.COLUMN_NAME, "a.attname")))
            {
              // The sixth column is 1 when the column lacks NOT NULL; both NULLABLE and
              // IS_NULLABLE come from this one flag.
              bool nullable = Convert.ToInt32(r[5]) == 1;
              Dictionary<MetadataSourceColumnTag, object> row = Row(MetadataSourceColumnTag.CATALOG_NAME, catalog,
                MetadataSourceColumnTag.SCHEMA_NAME, r[0], MetadataSourceColumnTag.TABLE_NAME, r[1], MetadataSourceColumnTag.COLUMN_NAME, r[2],
                MetadataSourceColumnTag.NULLABLE, (short)(nullable ? Nullability.Nullable : Nullability.NoNulls),
                MetadataSourceColumnTag.REMARKS, r[6], MetadataSourceColumnTag.COLUMN_DEF, r[7],
                MetadataSourceColumnTag.ORDINAL_POSITION, Convert.ToInt32(r[8]), MetadataSourceColumnTag.IS_NULLABLE, nullable ? "YES" : "NO");
              // The catalog type name and its modifier fill the type columns; names that
              // ToServerType does not know come out as VARCHAR.
              AddTypeColumns(row, (string)r[3], Convert.ToInt32(r[4]));
              rows.Add(row);
            }
          }
          break;

        case MetadataSourceID.PrimaryKeys:
          // The primary-key catalog restriction has its own tag, so it is looked up under
          // PRIMARY_KEY_CATALOG_NAME.
          if (CatalogMatches(MetadataSourceColumnTag.PRIMARY_KEY_CATALOG_NAME, catalog))
          {
            foreach (object[] r in Query(PRIMARY_KEYS_SQL, " ORDER BY 1, 2, 4",
              Condition(MetadataSourceColumnTag.PRIMARY_KEY_SCHEMA_NAME, "n.nspname"), Condition(MetadataSourceColumnTag.PRIMARY_KEY_TABLE_NAME, "c.relname")))
            {
              rows.Add(Row(MetadataSourceColumnTag.PRIMARY_KEY_CATALOG_NAME, catalog, MetadataSourceColumnTag.PRIMARY_KEY_SCHEMA_NAME, r[0],
                MetadataSourceColumnTag.PRIMARY_KEY_TABLE_NAME, r[1], MetadataSourceColumnTag.PRIMARY_KEY_COLUMN_NAME, r[2],
                MetadataSourceColumnTag.KEY_SEQ, Convert.ToInt16(r[3]), MetadataSourceColumnTag.PRIMARY_KEY_NAME, r[4]));
            }
          }
          break;

        case MetadataSourceID.ForeignKeys:
          // Both sides carry the connection's catalog, so both catalog restrictions must pass.
          if (CatalogMatches(MetadataSourceColumnTag.PRIMARY_KEY_CATALOG_NAME, catalog) && CatalogMatches(MetadataSourceColumnTag.FOREIGN_KEY_CATALOG_NAME, catalog))
          {
            // Ordered by foreign-key schema, foreign-key table, constraint name and key position.
            foreach (object[] r in Query(FOREIGN_KEYS_SQL, " ORDER BY 4, 5, 10, 7",
              Condition(MetadataSourceColumnTag.PRIMARY_KEY_SCHEMA_NAME, "pn.nspname"), Condition(MetadataSourceColumnTag.PRIMARY_KEY_TABLE_NAME, "pc.relname"),
              Condition(MetadataSourceColumnTag.FOREIGN_KEY_SCHEMA_NAME, "fn.nspname"), Condition(MetadataSourceColumnTag.FOREIGN_KEY_TABLE_NAME, "fc.relname")))
            {
              rows.Add(Row(MetadataSourceColumnTag.PRIMARY_KEY_CATALOG_NAME, catalog, MetadataSourceColumnTag.PRIMARY_KEY_SCHEMA_NAME, r[0],
                MetadataSourceColumnTag.PRIMARY_KEY_TABLE_NAME, r[1], MetadataSourceColumnTag.PRIMARY_KEY_COLUMN_NAME, r[2],
                MetadataSourceColumnTag.FOREIGN_KEY_CATALOG_NAME, catalog, MetadataSourceColumnTag.FOREIGN_KEY_SCHEMA_NAME, r[3],
                MetadataSourceColumnTag.FOREIGN_KEY_TABLE_NAME, r[4], MetadataSourceColumnTag.FOREIGN_KEY_COLUMN_NAME, r[5],
                MetadataSourceColumnTag.KEY_SEQ, Convert.ToInt16(r[6]), MetadataSourceColumnTag.FOREIGN_KEY_UPDATE_RULE, Convert.ToInt16(r[7]),
                MetadataSourceColumnTag.FOREIGN_KEY_DELETE_RULE, Convert.ToInt16(r[8]), MetadataSourceColumnTag.FOREIGN_KEY_NAME, r[9],
                MetadataSourceColumnTag.PRIMARY_KEY_NAME, r[10], MetadataSourceColumnTag.DEFERRABILITY, Convert.ToInt16(r[11])));
            }
          }
          break;

        case MetadataSourceID.SpecialColumns:
          if (CatalogMatches(MetadataSourceColumnTag.CATALOG_NAME, catalog))
          {
            // Primary-key columns come in column-number order, not key order.
            foreach (object[] r in Query(SPECIAL_COLUMNS_SQL, " ORDER BY a.attnum",
              Condition(MetadataSourceColumnTag.SCHEMA_NAME, "n.nspname"), Condition(MetadataSourceColumnTag.TABLE_NAME, "c.relname")))
            {
              // A primary key lasts for the session; the columns are real, not pseudo columns.
              Dictionary<MetadataSourceColumnTag, object> row = Row(MetadataSourceColumnTag.SCOPE, (short)2,
                MetadataSourceColumnTag.COLUMN_NAME, r[0], MetadataSourceColumnTag.PSEUDO, (short)1);
              // Type columns are added after SCOPE, COLUMN_NAME and PSEUDO, in the same
              // dictionary.
              AddTypeColumns(row, (string)r[1], Convert.ToInt32(r[2]));
              rows.Add(row);
            }
          }
          break;

        case MetadataSourceID.TablePrivileges:
          if (CatalogMatches(MetadataSourceColumnTag.CATALOG_NAME, catalog))
          {
            // Ordered by schema, table and privilege.
            foreach (object[] r in Query(TABLE_PRIVILEGES_SQL, " ORDER BY 1, 2, 5",
              Condition(MetadataSourceColumnTag.SCHEMA_NAME, "p.table_schema"), Condition(MetadataSourceColumnTag.TABLE_NAME, "p.table_name")))
            {
              rows.Add(Row(MetadataSourceColumnTag.CATALOG_NAME, catalog, MetadataSourceColumnTag.SCHEMA_NAME, r[0],
                MetadataSourceColumnTag.TABLE_NAME, r[1], MetadataSourceColumnTag.GRANTOR, r[2], MetadataSourceColumnTag.GRANTEE, r[3],
                MetadataSourceColumnTag.PRIVILEGE, r[4], MetadataSourceColumnTag.ISGRANTABLE, r[5]));
            }
          }
          break;

        case MetadataSourceID.ColumnPrivileges:
          if (CatalogMatches(MetadataSourceColumnTag.CATALOG_NAME, catalog))
          {
            // Ordered by column name, then privilege.
            foreach (object[] r in Query(COLUMN_PRIVILEGES_SQL, " ORDER BY 3, 6",
              Condition(MetadataSourceColumnTag.SCHEMA_NAME, "p.table_schema"), Condition(MetadataSourceColumnTag.TABLE_NAME, "p.table_name"),
              Condition(MetadataSourceColumnTag.COLUMN_NAME, "p.column_name")))
            {
              rows.Add(Row(MetadataSourceColumnTag.CATALOG_NAME, catalog, MetadataSourceColumnTag.SCHEMA_NAME, r[0],
                MetadataSourceColumnTag.TABLE_NAME, r[1], MetadataSourceColumnTag.COLUMN_NAME, r[2], MetadataSourceColumnTag.GRANTOR, r[3],
                MetadataSourceColumnTag.GRANTEE, r[4], MetadataSourceColumnTag.PRIVILEGE, r[5], MetadataSourceColumnTag.ISGRANTABLE, r[6]));
            }
          }
          break;

        case MetadataSourceID.TypeInfo:
          // Type info ignores the catalog and has no query; it is built from SERVER_TYPES.
          AddTypeInfoRows(rows);
          break;

        default:
          // Other catalog functions give an empty list, so the first move returns false.
          break;
      }
      LogUtilities.LogInfo(m_log, "Read " + rows.Count + " metadata rows for " + m_metadataType);
      return rows;
    }

    /// <summary>
    /// One row per server type, or only the types of the restricted data type.
    /// </summary>
    private void AddTypeInfoRows(List<Dictionary<MetadataSourceColumnTag, object>> rows)
    {
      string restriction;
      // 0 means no data-type restriction, so every server type is listed.
      short dataType = 0;
      if (m_restrictions.TryGetValue(MetadataSourceColumnTag.DATA_TYPE, out restriction) && restriction != null)
      {
        // A non-numeric restriction throws FormatException, and one out of range throws
        // OverflowException.
        dataType = Int16.Parse(restriction);
      }
      foreach (int oid in SERVER_TYPES)
      {
        Dictionary<MetadataSourceColumnTag, object> row = new Dictionary<MetadataSourceColumnTag, object>();
        // A modifier of -1 asks for the type's defaults.
        AddTypeColumns(row, oid, -1);
        // Compared with DATA_TYPE as AddTypeColumns sets it, the SqlType code, not the
        // SQL_DATA_TYPE datetime or interval code.
        if (dataType != 0 && dataType != (short)row[MetadataSourceColumnTag.DATA_TYPE])
        {
          continue;
        }
        SqlType type = TypeUtils.GetSQLType(oid, -1);
        bool isText = oid == MelnoliaTypes.CHAR || oid == MelnoliaTypes.VARCHAR || oid == MelnoliaTypes.LONGVARCHAR;
        bool isBinary = oid == MelnoliaTypes.BINARY || oid == MelnoliaTypes.VARBINARY || oid == MelnoliaTypes.LONGVARBINARY;
        bool isNumber = oid == MelnoliaTypes.INT8 || oid == MelnoliaTypes.FLOAT8 || oid == MelnoliaTypes.NUMERIC;
        // Text, dates, times, intervals and uuid take quoted literals; numbers, binary and bool do
        // not.
        bool isQuoted = !isNumber && !isBinary && oid != MelnoliaTypes.BOOL;
        object maxScale = null;
        if (oid == MelnoliaTypes.NUMERIC)
        {
          // NUMERIC allows scales up to 1000.
          maxScale = (short)1000;
        }
        else if (row[MetadataSourceColumnTag.SQL_DATETIME_SUB] != null && oid != MelnoliaTypes.DATE)
        {
          // A non-null subcode marks datetime and interval types; except DATE, they allow up to 6
          // fractional digits.
          maxScale = (short)6;
        }

        row[MetadataSourceColumnTag.LITERAL_PREFIX] = isQuoted ? "'" : null;
        row[MetadataSourceColumnTag.LITERAL_SUFFIX] = isQuoted ? "'" : null;
        // Text and binary types take a length, NUMERIC takes precision and scale, and the others
        // take nothing.
        row[MetadataSourceColumnTag.CREATE_PARAM] = (isText || isBinary) ? "max length" : (oid == MelnoliaTypes.NUMERIC ? "precision,scale" : null);
        row[MetadataSourceColumnTag.NULLABLE] = (short)Nullability.Nullable;
        row[MetadataSourceColumnTag.CASE_SENSITIVE] = (short)(isText ? 1 : 0);
        row[MetadataSourceColumnTag.SEARCHABLE] = (short)(isText ? Searchable.Searchable : Searchable.PredicateBasic);
        row[MetadataSourceColumnTag.UNSIGNED_ATTRIBUTE] = isNumber ? (object)(short)0 : null;
        row[MetadataSourceColumnTag.FIXED_PREC_SCALE] = (short)0;
        row[MetadataSourceColumnTag.AUTO_UNIQUE] = isNumber ? (object)(short)0 : null;
        row[MetadataSourceColumnTag.LOCAL_TYPE_NAME] = row[MetadataSourceColumnTag.DATA_TYPE_NAME];
        // MINIMUM_SCALE is 0 only where a maximum scale exists, and null elsewhere.
        row[MetadataSourceColumnTag.MINIMUM_SCALE] = maxScale == null ? null : (object)(short)0;
        row[MetadataSourceColumnTag.MAXIMUM_SCALE] = maxScale;
        // Interval types report a precision of 9, and the others null.
        row[MetadataSourceColumnTag.INTERVAL_PRECISION] = TypeUtilities.IsIntervalType(type) ? (object)(short)9 : null;
        // The type-info source gives the radix as an integer.
        row[MetadataSourceColumnTag.NUM_PREC_RADIX] = isNumber ? (object)10 : null;
        rows.Add(row);
      }
    }

    /// <summary>
    /// Fills the type columns of a column row from the catalog's type name and modifier.
    /// </summary>
    private static void AddTypeColumns(Dictionary<MetadataSourceColumnTag, object> row, string catalogTypeName, int typmod)
    {
      // The catalog name is first narrowed to one of the server types that the oid overload
      // handles.
      AddTypeColumns(row, ToServerType(catalogTypeName), typmod);
    }

    /// <summary>
    /// Fills the type columns of a row from a server type and modifier.
    /// </summary>
    private static void AddTypeColumns(Dictionary<MetadataSourceColumnTag, object> row, int oid, int typmod)
    {
      // The metadata provides the type code, name, precision, scale and user data type used below.
      TypeMetadata metadata = TypeUtils.CreateTypeMetadata(oid, typmod, TypeUtils.GetTypeName(oid, typmod));
      SqlType type = metadata.Type;
      bool isText = oid == MelnoliaTypes.CHAR || oid == MelnoliaTypes.VARCHAR || oid == MelnoliaTypes.LONGVARCHAR;
      bool isBinary = oid == MelnoliaTypes.BINARY || oid == MelnoliaTypes.VARBINARY || oid == MelnoliaTypes.LONGVARBINARY;
      bool isNumber = oid == MelnoliaTypes.INT8 || oid == MelnoliaTypes.FLOAT8 || oid == MelnoliaTypes.NUMERIC;
      bool hasFraction = oid == MelnoliaTypes.NUMERIC || oid == MelnoliaTypes.TIME || oid == MelnoliaTypes.TIMETZ ||
        oid == MelnoliaTypes.TIMESTAMP || oid == MelnoliaTypes.TIMESTAMPTZ || oid == MelnoliaTypes.INTERVAL || oid == MelnoliaTypes.INTERVALYM;

      // Date and time types report the datetime (9) or interval (10) code with a subcode.
      short sqlDataType = (short)type;
      object subCode = null;
      if (TypeUtilities.IsIntervalType(type))
      {
        sqlDataType = (short)SqlType.Interval;
        // Interval codes run from 101 to 113, so the subcode is 1 to 13; a code of 103 gives 3.
        subCode = (short)((short)type - 100);
      }
      else if (type == SqlType.Type_Date || type == SqlType.Type_Time || type == SqlType.Type_Timestamp || type == SqlType.DateTimeOffset)
      {
        sqlDataType = (short)SqlType.DateTime;
        // DATE gives 1 and TIME 2, while TIMESTAMP and DateTimeOffset both give 3.
        subCode = (short)(type == SqlType.Type_Date ? 1 : (type == SqlType.Type_Time ? 2 : 3));
      }

      // The size is a long, so each column that uses it is capped at int.MaxValue.
      long size = TypeUtils.GetColumnSize(oid, typmod);
      row[MetadataSourceColumnTag.DATA_TYPE] = (short)type;
      row[MetadataSourceColumnTag.DATA_TYPE_NAME] = metadata.TypeName;
      // The column size of a number is its digits, of the other types their characters.
      row[MetadataSourceColumnTag.COLUMN_SIZE] = isNumber ? metadata.Precision : (int)Math.Min(size, int.MaxValue);
      row[MetadataSourceColumnTag.BUFFER_LENGTH] = (int)Math.Min(size, int.MaxValue);
      // Fractional types report their scale, INT8 reports 0, and other types report null.
      row[MetadataSourceColumnTag.DECIMAL_DIGITS] = hasFraction ? (object)metadata.Scale : (oid == MelnoliaTypes.INT8 ? (object)(short)0 : null);
      // The type-info rows overwrite this short with an int.
      row[MetadataSourceColumnTag.NUM_PREC_RADIX] = isNumber ? (object)(short)10 : null;
      row[MetadataSourceColumnTag.SQL_DATA_TYPE] = sqlDataType;
      row[MetadataSourceColumnTag.SQL_DATETIME_SUB] = subCode;
      row[MetadataSourceColumnTag.CHAR_OCTET_LENGTH] = (isText || isBinary) ? (object)(int)Math.Min(size, int.MaxValue) : null;
      row[MetadataSourceColumnTag.USER_DATA_TYPE] = metadata.UserDataType;
    }

    /// <summary>
    /// The server type a type of the catalog is presented as; types without their own server type
    /// are read as text.
    /// </summary>
    private static int ToServerType(string catalogTypeName)
    {
      // int2, int4, int8 and oid all present as INT8, and float4 as FLOAT8. varchar, text and
      // every other name present as VARCHAR.
      switch (catalogTypeName)
      {
        case "bool": return MelnoliaTypes.BOOL;
        case "int2":
        case "int4":
        case "int8":
        case "oid": return MelnoliaTypes.INT8;
        case "float4":
        case "float8": return MelnoliaTypes.FLOAT8;
        case "numeric": return MelnoliaTypes.NUMERIC;
        case "bpchar":
        case "char": return MelnoliaTypes.CHAR;
        case "date": return MelnoliaTypes.DATE;
        case "time": return MelnoliaTypes.TIME;
        case "timetz": return MelnoliaTypes.TIMETZ;
        case "timestamp": return MelnoliaTypes.TIMESTAMP;
        case "timestamptz": return MelnoliaTypes.TIMESTAMPTZ;
        case "interval": return MelnoliaTypes.INTERVAL;
        case "bytea": return MelnoliaTypes.VARBINARY;
        case "uuid": return MelnoliaTypes.UUID;
        default: return MelnoliaTypes.VARCHAR;
      }
    }

    /// <summary>
    /// The table types asked for, or null for all; the list may be quoted and comma separated.
    /// </summary>
    private ICollection<string> GetTableTypes()
    {
      string restriction;
      // A missing or empty restriction means all table types.
      if (!m_restrictions.TryGetValue(MetadataSourceColumnTag.TABLE_TYPE, out restriction) || String.IsNullOrEmpty(restriction))
      {
        return null;
      }
      HashSet<string> types = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      foreach (string type in restriction.Split(','))
      {
        // Blanks, single quotes and blanks again are trimmed, so " 'VIEW' " becomes "VIEW".
        types.Add(type.Trim().Trim('\'').Trim());
      }
      return types;
    }

    /// <summary>
    /// Takes tag and value pairs, with a tag at each even index and its value right after it.
    /// </summary>
    private static Dictionary<MetadataSourceColumnTag, object> Row(params object[] tagsAndValues)
    {
      Dictionary<MetadataSourceColumnTag, object> row = new Dictionary<MetadataSourceColumnTag, object>();
      for (int i = 0; i < tagsAndValues.Length; i += 2)
      {
        // A tag given twice keeps its later value.
        row[(MetadataSourceColumnTag)tagsAndValues[i]] = tagsAndValues[i + 1];
      }
      return row;
    }

    #endregion

    #region Restrictions

    /// <summary>
    /// A restriction as a SQL condition with its parameter values, or null when the column is not
    /// restricted.
    /// </summary>
    private class SqlCondition
    {
      /// <summary>
      /// Starts with " AND" and holds one ? for each entry in Values, in the same order.
      /// </summary>
      public string Text;
      public object[] Values;
    }

    /// <summary>
    /// Turns the restriction of a column into a condition: identifiers match without regard to
    /// case, patterns with LIKE and the search escape, other values exactly.
    /// </summary>
    private SqlCondition Condition(MetadataSourceColumnTag tag, string column)
    {
      string value;
      // A missing or null restriction adds no condition. An empty string is not null, so it still
      // produces one.
      if (!m_restrictions.TryGetValue(tag, out value) || value == null)
      {
        return null;
      }
      if (m_filterAsIdentifier)
      {
        // Identifier mode compares lowercased names, with quotes stripped by Unquote, so "Orders"
        // and orders match the same table.
        return new SqlCondition
        {
          Text = " AND LOWER(" + column + ") = LOWER(CAST(? AS VARCHAR))",
          Values = new object[] { Unquote(value) }
        };
      }
      if (IsPattern(tag))
      {
        // The escape character goes in as a second parameter, so the pattern is not edited here.
        return new SqlCondition
        {
          Text = " AND " + column + " LIKE CAST(? AS VARCHAR) ESCAPE CAST(? AS VARCHAR)",
          Values = new object[] { value, m_escapeChar }
        };
      }
      // Exact matches drop trailing blanks from the value.
      return new SqlCondition
      {
        Text = " AND " + column + " = CAST(? AS VARCHAR)",
        Values = new object[] { value.TrimEnd(' ') }
      };
    }

    /// <summary>
    /// Whether the restriction of a column is a search pattern for this catalog function.
    /// </summary>
    private bool IsPattern(MetadataSourceColumnTag tag)
    {
      // Decides per catalog function which restricted columns hold patterns; any other column is
      // matched exactly.
      switch (m_metadataType)
      {
        case MetadataSourceID.CatalogOnly:
        case MetadataSourceID.SchemaOnly:
        case MetadataSourceID.CatalogSchemaOnly:
        case MetadataSourceID.Tables:
          return true;
        case MetadataSourceID.TablePrivileges:
          return tag == MetadataSourceColumnTag.SCHEMA_NAME || tag == MetadataSourceColumnTag.TABLE_NAME;
        case MetadataSourceID.Columns:
          return tag == MetadataSourceColumnTag.SCHEMA_NAME || tag == MetadataSourceColumnTag.TABLE_NAME || tag == MetadataSourceColumnTag.COLUMN_NAME;
        case MetadataSourceID.ColumnPrivileges:
          return tag == MetadataSourceColumnTag.COLUMN_NAME;
        default:
          return false;
      }
    }

    /// <summary>
    /// Whether the connection's catalog passes the restriction on a catalog column; with no
    /// catalog (three-part naming off) only an empty restriction passes.
    /// </summary>
    private bool CatalogMatches(MetadataSourceColumnTag tag, string catalog)
    {
      string value;
      if (!m_restrictions.TryGetValue(tag, out value) || String.IsNullOrEmpty(value))
      {
        // A missing or empty restriction lets every catalog pass, the null catalog included.
        return true;
      }
      IFilter filter;
      if (m_filterAsIdentifier)
      {
        // The same three matching modes as Condition, applied in memory because the queries have
        // no catalog column.
        filter = new IdentifierFilter(tag, value, m_identifierQuoteChar);
      }
      else if (IsPattern(tag))
      {
        filter = new StringPatternFilter(tag, value, m_escapeChar);
      }
      else
      {
        filter = new StringFilter(tag, value);
      }
      return filter.Filter(catalog);
    }

    /// <summary>
    /// The name inside identifier quotes, or the name without trailing blanks.
    /// </summary>
    private string Unquote(string value)
    {
      // Takes the text between the first quote and the next one: "My Table" in quotes gives My
      // Table.
      int start = m_identifierQuoteChar.Length > 0 ? value.IndexOf(m_identifierQuoteChar, StringComparison.Ordinal) : -1;
      if (start >= 0)
      {
        int end = value.IndexOf(m_identifierQuoteChar, start + 1, StringComparison.Ordinal);
        if (end >= 0)
        {
          return value.Substring(start + 1, end - start - 1);
        }
      }
      // With no closing quote, or no quote character, the value is kept apart from its trailing
      // blanks.
      return value.TrimEnd(' ');
    }

    #endregion

    #region Query

    /// <summary>
    /// Runs a catalog query with the given conditions appended, taking their values as
    /// parameters, and reads all its rows.
    /// </summary>
    private List<object[]> Query(string select, string orderBy, params SqlCondition[] conditions)
    {
      StringBuilder sql = new StringBuilder(select);
      List<object> values = new List<object>();
      // Null conditions are skipped, and values are appended in the same order as their
      // placeholders.
      foreach (SqlCondition condition in conditions.Where(c => c != null))
      {
        sql.Append(condition.Text);
        values.AddRange(condition.Values);
      }
      // ORDER BY is appended after every condition, so that the SQL stays valid.
      sql.Append(orderBy);

      List<object[]> rows = new List<object[]>();
      // Each query has its own statement, disposed in finally even when preparing or executing
      // throws.
      VStatement statement = (VStatement)m_connection.CreateStatement();
      try
      {
        statement.ResultBufferSize = long.MaxValue;
        VDataEngine engine = new VDataEngine(statement, false);
        using (IQueryExecutor executor = engine.Prepare(sql.ToString()))
        {
          IList<ParameterMetadata> parameters = executor.ParameterMetadata;
          List<ParameterInputValue> inputs = new List<ParameterInputValue>(parameters.Count);
          for (int i = 0; i < parameters.Count; i++)
          {
            // Values are matched to parameters by position; a parameter with no value gets null.
            inputs.Add(new ParameterInputValue(i < values.Count ? values[i] : null, parameters[i]));
          }
          // Runs once with one set of inputs; warnings go to the connection's listener.
          executor.Execute(new ExecutionContexts(parameters, new List<IList<ParameterInputValue>>(1) { inputs }), m_connection.WarningListener);

          // Each catalog query returns one result set, read as the first result.
          IResultSet result = (IResultSet)executor.Results[0];
          int columns = result.SelectColumns.Count;
          while (result.Move(MoveDirection.Next, 1))
          {
            object[] row = new object[columns];
            for (int c = 0; c < columns; c++)
            {
              object value;
              // A value is stored only when GetData returns false and the value is not DBNull;
              // otherwise the cell stays null, the same null that the row dictionaries use.
              if (!result.GetData(c, 0, -1, out value) && value != DBNull.Value)
              {
                row[c] = value;
              }
            }
            rows.Add(row);
          }
          // The cursor is closed before the executor is disposed at the end of the using block.
          result.CloseCursor();
        }
      }
      finally
      {
        statement.Dispose();
      }
      return rows;
    }

    #endregion

    #region Fields

    private readonly VConnection m_connection;
    private readonly ILogger m_log;
    private readonly MetadataSourceID m_metadataType;
    /// <summary>
    /// Never null after the constructor.
    /// </summary>
    private readonly IDictionary<MetadataSourceColumnTag, string> m_restrictions;
    private readonly string m_escapeChar;
    private readonly string m_identifierQuoteChar;
    /// <summary>
    /// When true, every restriction is matched as an identifier, whatever IsPattern says.
    /// </summary>
    private readonly bool m_filterAsIdentifier;

    /// <summary>
    /// All rows, read on the first move; null before.
    /// </summary>
    private List<Dictionary<MetadataSourceColumnTag, object>> m_rows;

    /// <summary>
    /// The index of the current row; -1 before the first.
    /// </summary>
    private int m_current;

    #endregion
  }
}
