using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.Contracts;
using Melnolia.Data.Internal.DotNetDSI.DataEngine.Filters;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
  /// <summary>
  /// Turns positional filter values into in-memory filters plus restrictions passed down to the
  /// data source.
  /// </summary>
  internal class DSIMetadataFilterFactory
  {
    /// <summary>
    /// When true, pattern filters that can match in memory don't also produce a restriction, and
    /// table types use a list filter.
    /// </summary>
    bool m_PerformFiltering;

    internal DSIMetadataFilterFactory(bool performFiltering)
    {
      m_PerformFiltering = performFiltering;
    }

    /// <summary>   <para>Creates the filters and restrictions for a metadata source.</para> </summary>
    /// <param name="metadataSourceID">   Metadata source to create the filters for. </param>
    /// <param name="filterValues">     Values to filter with. </param>
    /// <param name="escapeChar">     ESCAPE clause character to escape pattern special characters. </param>
    /// <param name="identifierQuoteChar">     REGULAR identifier QUOTE character. </param>
    /// <param name="filterAsIdentifier">     If true, use the filter values as identifiers. Otherwise use pattern value. </param>
    /// <param name="filters">   Output: the created filters. </param>
    /// <param name="restrictions">   Output: the created restrictions. </param>
    public void CreateFilters(MetadataSourceID metadataSourceID, IList<object> filterValues, string escapeChar, string identifierQuoteChar, bool filterAsIdentifier, out IList<IFilter> filters, out IDictionary<MetadataSourceColumnTag, string> restrictions)
    {
      filters = new List<IFilter>();
      // Each column may get at most one restriction; a second Add on the same tag would throw.
      restrictions = new Dictionary<MetadataSourceColumnTag, string>(MetadataSourceColumnTagComparator.Default);

      // Each source expects a fixed number of filter values in a fixed order; a shorter list
      // throws ArgumentOutOfRangeException.
      switch (metadataSourceID)
      {
        case MetadataSourceID.CatalogSchemaOnly:
          CreateCatalogSchemaOnlyFilters(filterValues, escapeChar, identifierQuoteChar, filterAsIdentifier, filters, restrictions);
          break;

        case MetadataSourceID.ColumnPrivileges:
          CreateColumnPrivilegesFilters(filterValues, escapeChar, identifierQuoteChar, filterAsIdentifier, filters, restrictions);
          break;

        case MetadataSourceID.Columns:
          CreateColumnsFilters(filterValues, escapeChar, identifierQuoteChar, filterAsIdentifier, filters, restrictions);
          break;

        case MetadataSourceID.ForeignKeys:
          CreateForeignKeysFilters(filterValues, identifierQuoteChar, filterAsIdentifier, filters, restrictions);
          break;

        case MetadataSourceID.PrimaryKeys:
          CreatePrimaryKeysFilters(filterValues, identifierQuoteChar, filterAsIdentifier, filters, restrictions);
          break;

        case MetadataSourceID.ProcedureColumns:
          CreateProcedureColumnsFilters(filterValues, escapeChar, identifierQuoteChar, filterAsIdentifier, filters, restrictions);
          break;

        case MetadataSourceID.Procedures:
          CreateProceduresFilters(filterValues, escapeChar, identifierQuoteChar, filterAsIdentifier, filters, restrictions);
          break;

        case MetadataSourceID.SpecialColumns:
          CreateSpecialColumnsFilters(filterValues, identifierQuoteChar, filterAsIdentifier, filters, restrictions);
          break;

        case MetadataSourceID.Statistics:
          CreateStatisticsFilters(filterValues, identifierQuoteChar, filterAsIdentifier, filters, restrictions);
          break;

        case MetadataSourceID.TablePrivileges:
          CreateTablePrivilegesFilters(filterValues, escapeChar, identifierQuoteChar, filterAsIdentifier, filters, restrictions);
          break;

        case MetadataSourceID.CatalogOnly:
          CreateCatalogOnlyFilters(filterValues, escapeChar, identifierQuoteChar, filterAsIdentifier, filters, restrictions);
          break;

        case MetadataSourceID.SchemaOnly:
          CreateSchemaOnlyFilters(filterValues, escapeChar, identifierQuoteChar, filterAsIdentifier, filters, restrictions);
          break;

        case MetadataSourceID.TableTypeOnly:
          CreateTableTypeOnlyFilters(filterValues, filters);
          break;

        case MetadataSourceID.Tables:
          CreateTablesFilters(filterValues, escapeChar, identifierQuoteChar, filterAsIdentifier, filters, restrictions);
          break;

        case MetadataSourceID.TypeInfo:
          CreateTypeInfoFilters(filterValues, filters, restrictions);
          break;
        default:
          // Reached for any source ID that has no filter layout here.
          throw ExceptionBuilder.CreateException(Properties.Resources.INVALID_METADATA_ID);
        }
      
    }

    /// <summary>   <para>Create the filters for the catalogs metadata source.</para> </summary>
    /// <param name="filterValues">   Value to filter with. </param>
    /// <param name="escapeChar">   ESCAPE clause character to escape pattern special characters. </param>
    /// <param name="identifierQuoteChar">   REGULAR identifier QUOTE character. </param>
    /// <param name="filterAsIdentifier">   If true, use the filter values as identifiers. Otherwise use pattern value. </param>
    /// <param name="filters">   Filters to be created from input parameters. </param>
    /// <param name="restrictions">   Restriction to be applied to SQLTables. </param>
    private void CreateCatalogOnlyFilters(IList<object> filterValues, string escapeChar, string identifierQuoteChar, bool filterAsIdentifier, ICollection<IFilter> filters, IDictionary<MetadataSourceColumnTag, string> restrictions)
    {
      if (filterAsIdentifier)
      {
        CreateIdentifierFilter(MetadataSourceColumnTag.CATALOG_NAME, filterValues[0], identifierQuoteChar, filters, restrictions);
      }
      else
      {
        CreatePatternFilter(MetadataSourceColumnTag.CATALOG_NAME, filterValues[0], escapeChar, filters, restrictions);
      }
    }

    /// <summary>   <para>Create the filters for the catalog and schema metadata source.</para> </summary>
    /// <param name="filterValues">   Value to filter with. </param>
    /// <param name="escapeChar">   ESCAPE clause character to escape pattern special characters. </param>
    /// <param name="identifierQuoteChar">   REGULAR identifier QUOTE character. </param>
    /// <param name="filterAsIdentifier">   If true, use the filter values as identifiers. Otherwise use pattern value. </param>
    /// <param name="filters">   Filters to be created from input parameters. </param>
    /// <param name="restrictions">   Restriction to be applied to SQLTables. </param>
    private void CreateCatalogSchemaOnlyFilters(IList<object> filterValues, string escapeChar, string identifierQuoteChar, bool filterAsIdentifier, ICollection<IFilter> filters, IDictionary<MetadataSourceColumnTag, string> restrictions)
    {
      if (filterAsIdentifier)
      {
        CreateIdentifierFilter(MetadataSourceColumnTag.CATALOG_NAME, filterValues[0], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.SCHEMA_NAME, filterValues[1], identifierQuoteChar, filters, restrictions);
      }
      else
      {
        CreatePatternFilter(MetadataSourceColumnTag.CATALOG_NAME, filterValues[0], escapeChar, filters, restrictions);
        CreatePatternFilter(MetadataSourceColumnTag.SCHEMA_NAME, filterValues[1], escapeChar, filters, restrictions);
      }
    }

    /// <summary>   <para>Create the filters for the column privileges metadata source.</para> </summary>
    /// <param name="filterValues">   Value to filter with. </param>
    /// <param name="escapeChar">   ESCAPE clause character to escape pattern special characters. </param>
    /// <param name="identifierQuoteChar">   REGULAR identifier QUOTE character. </param>
    /// <param name="filterAsIdentifier">   If true, use the filter values as identifiers. Otherwise use pattern value. </param>
    /// <param name="filters">   Filters to be created from input parameters. </param>
    /// <param name="restrictions">   Restriction to be applied to SQLTables. </param>
    private void CreateColumnPrivilegesFilters(IList<object> filterValues, string escapeChar, string identifierQuoteChar, bool filterAsIdentifier, ICollection<IFilter> filters, IDictionary<MetadataSourceColumnTag, string> restrictions)
    {
      if (filterAsIdentifier)
      {
        CreateIdentifierFilter(MetadataSourceColumnTag.CATALOG_NAME, filterValues[0], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.SCHEMA_NAME, filterValues[1], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.TABLE_NAME, filterValues[2], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.COLUMN_NAME, filterValues[3], identifierQuoteChar, filters, restrictions);
      }
      else
      {
        // In pattern mode, catalog, schema and table are matched as plain strings; only the column
        // name is a pattern.
        CreateStringFilter(MetadataSourceColumnTag.CATALOG_NAME, filterValues[0], filters, restrictions);
        CreateStringFilter(MetadataSourceColumnTag.SCHEMA_NAME, filterValues[1], filters, restrictions);
        CreateStringFilter(MetadataSourceColumnTag.TABLE_NAME, filterValues[2], filters, restrictions);
        CreatePatternFilter(MetadataSourceColumnTag.COLUMN_NAME, filterValues[3], escapeChar, filters, restrictions);
      }
    }

    /// <summary>   <para>Create the filters for the columns metadata source.</para> </summary>
    /// <param name="filterValues">   Value to filter with. </param>
    /// <param name="escapeChar">   ESCAPE clause character to escape pattern special characters. </param>
    /// <param name="identifierQuoteChar">   REGULAR identifier QUOTE character. </param>
    /// <param name="filterAsIdentifier">   If true, use the filter values as identifiers. Otherwise use pattern value. </param>
    /// <param name="filters">   Filters to be created from input parameters. </param>
    /// <param name="restrictions">   Restriction to be applied to SQLTables. </param>
    private void CreateColumnsFilters(IList<object> filterValues, string escapeChar, string identifierQuoteChar, bool filterAsIdentifier, ICollection<IFilter> filters, IDictionary<MetadataSourceColumnTag, string> restrictions)
    {
      if (filterAsIdentifier)
      {
        CreateIdentifierFilter(MetadataSourceColumnTag.CATALOG_NAME, filterValues[0], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.SCHEMA_NAME, filterValues[1], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.TABLE_NAME, filterValues[2], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.COLUMN_NAME, filterValues[3], identifierQuoteChar, filters, restrictions);
      }
      else
      {
        // The catalog name is never treated as a pattern in this mode, while schema, table and
        // column are.
        CreateStringFilter(MetadataSourceColumnTag.CATALOG_NAME, filterValues[0], filters, restrictions);
        CreatePatternFilter(MetadataSourceColumnTag.SCHEMA_NAME, filterValues[1], escapeChar, filters, restrictions);
        CreatePatternFilter(MetadataSourceColumnTag.TABLE_NAME, filterValues[2], escapeChar, filters, restrictions);
        CreatePatternFilter(MetadataSourceColumnTag.COLUMN_NAME, filterValues[3], escapeChar, filters, restrictions);
      }
    }

    /// <summary>   <para>Create the filters for the foreign keys metadata source.</para> </summary>
    /// <param name="filterValues">   Value to filter with. </param>
    /// <param name="identifierQuoteChar">   REGULAR identifier QUOTE character. </param>
    /// <param name="filterAsIdentifier">   If true, use the filter values as identifiers. Otherwise use pattern value. </param>
    /// <param name="filters">   Filters to be created from input parameters. </param>
    /// <param name="restrictions">   Restriction to be applied to SQLTables. </param>
    private void CreateForeignKeysFilters(IList<object> filterValues, string identifierQuoteChar, bool filterAsIdentifier, ICollection<IFilter> filters, IDictionary<MetadataSourceColumnTag, string> restrictions)
    {
      if (filterAsIdentifier)
      {
        CreateIdentifierFilter(MetadataSourceColumnTag.PRIMARY_KEY_CATALOG_NAME, filterValues[0], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.PRIMARY_KEY_SCHEMA_NAME, filterValues[1], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.PRIMARY_KEY_TABLE_NAME, filterValues[2], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.FOREIGN_KEY_CATALOG_NAME, filterValues[3], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.FOREIGN_KEY_SCHEMA_NAME, filterValues[4], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.FOREIGN_KEY_TABLE_NAME, filterValues[5], identifierQuoteChar, filters, restrictions);
      }
      else
      {
        // Key lookups take exact names in this mode; six values are expected, primary key side
        // first.
        CreateStringFilter(MetadataSourceColumnTag.PRIMARY_KEY_CATALOG_NAME, filterValues[0], filters, restrictions);
        CreateStringFilter(MetadataSourceColumnTag.PRIMARY_KEY_SCHEMA_NAME, filterValues[1], filters, restrictions);
        CreateStringFilter(MetadataSourceColumnTag.PRIMARY_KEY_TABLE_NAME, filterValues[2], filters, restrictions);
        CreateStringFilter(MetadataSourceColumnTag.FOREIGN_KEY_CATALOG_NAME, filterValues[3], filters, restrictions);
        CreateStringFilter(MetadataSourceColumnTag.FOREIGN_KEY_SCHEMA_NAME, filterValues[4], filters, restrictions);
        CreateStringFilter(MetadataSourceColumnTag.FOREIGN_KEY_TABLE_NAME, filterValues[5], filters, restrictions);
      }
    }

    /// <summary>   <para>Create the filters for the primary keys metadata source.</para> </summary>
    /// <param name="filterValues">   Value to filter with. </param>
    /// <param name="identifierQuoteChar">   REGULAR identifier QUOTE character. </param>
    /// <param name="filterAsIdentifier">   If true, use the filter values as identifiers. Otherwise use pattern value. </param>
    /// <param name="filters">   Filters to be created from input parameters. </param>
    /// <param name="restrictions">   Restriction to be applied to SQLTables. </param>
    private void CreatePrimaryKeysFilters(IList<object> filterValues, string identifierQuoteChar, bool filterAsIdentifier, ICollection<IFilter> filters, IDictionary<MetadataSourceColumnTag, string> restrictions)
    {
      if (filterAsIdentifier)
      {
        CreateIdentifierFilter(MetadataSourceColumnTag.PRIMARY_KEY_CATALOG_NAME, filterValues[0], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.PRIMARY_KEY_SCHEMA_NAME, filterValues[1], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.PRIMARY_KEY_TABLE_NAME, filterValues[2], identifierQuoteChar, filters, restrictions);
      }
      else
      {
        CreateStringFilter(MetadataSourceColumnTag.PRIMARY_KEY_CATALOG_NAME, filterValues[0], filters, restrictions);
        CreateStringFilter(MetadataSourceColumnTag.PRIMARY_KEY_SCHEMA_NAME, filterValues[1], filters, restrictions);
        CreateStringFilter(MetadataSourceColumnTag.PRIMARY_KEY_TABLE_NAME, filterValues[2], filters, restrictions);
      }
    }

    /// <summary>   <para>Create the filters for the procedure columns metadata source.</para> </summary>
    /// <param name="filterValues">   Value to filter with. </param>
    /// <param name="escapeChar">   ESCAPE clause character to escape pattern special characters. </param>
    /// <param name="identifierQuoteChar">   REGULAR identifier QUOTE character. </param>
    /// <param name="filterAsIdentifier">   If true, use the filter values as identifiers. Otherwise use pattern value. </param>
    /// <param name="filters">   Filters to be created from input parameters. </param>
    /// <param name="restrictions">   Restriction to be applied to SQLTables. </param>
    private void CreateProcedureColumnsFilters(IList<object> filterValues, string escapeChar, string identifierQuoteChar, bool filterAsIdentifier, ICollection<IFilter> filters, IDictionary<MetadataSourceColumnTag, string> restrictions)
    {
      if (filterAsIdentifier)
      {
        CreateIdentifierFilter(MetadataSourceColumnTag.CATALOG_NAME, filterValues[0], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.SCHEMA_NAME, filterValues[1], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.PROCEDURE_NAME, filterValues[2], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.COLUMN_NAME, filterValues[3], identifierQuoteChar, filters, restrictions);
      }
      else
      {
        CreateStringFilter(MetadataSourceColumnTag.CATALOG_NAME, filterValues[0], filters, restrictions);
        CreatePatternFilter(MetadataSourceColumnTag.SCHEMA_NAME, filterValues[1], escapeChar, filters, restrictions);
        CreatePatternFilter(MetadataSourceColumnTag.PROCEDURE_NAME, filterValues[2], escapeChar, filters, restrictions);
        CreatePatternFilter(MetadataSourceColumnTag.COLUMN_NAME, filterValues[3], escapeChar, filters, restrictions);
      }
    }

    /// <summary>   <para>Create the filters for the procedures metadata source.</para> </summary>
    /// <param name="filterValues">   Value to filter with. </param>
    /// <param name="escapeChar">   ESCAPE clause character to escape pattern special characters. </param>
    /// <param name="identifierQuoteChar">   REGULAR identifier QUOTE character. </param>
    /// <param name="filterAsIdentifier">   If true, use the filter values as identifiers. Otherwise use pattern value. </param>
    /// <param name="filters">   Filters to be created from input parameters. </param>
    /// <param name="restrictions">   Restriction to be applied to SQLTables. </param>
    private void CreateProceduresFilters(IList<object> filterValues, string escapeChar, string identifierQuoteChar, bool filterAsIdentifier, ICollection<IFilter> filters, IDictionary<MetadataSourceColumnTag, string> restrictions)
    {
      if (filterAsIdentifier)
      {
        CreateIdentifierFilter(MetadataSourceColumnTag.CATALOG_NAME, filterValues[0], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.SCHEMA_NAME, filterValues[1], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.PROCEDURE_NAME, filterValues[2], identifierQuoteChar, filters, restrictions);
      }
      else
      {
        CreateStringFilter(MetadataSourceColumnTag.CATALOG_NAME, filterValues[0], filters, restrictions);
        CreatePatternFilter(MetadataSourceColumnTag.SCHEMA_NAME, filterValues[1], escapeChar, filters, restrictions);
        CreatePatternFilter(MetadataSourceColumnTag.PROCEDURE_NAME, filterValues[2], escapeChar, filters, restrictions);
      }
    }

    /// <summary>   <para>Create the filters for the schemas metadata source.</para> </summary>
    /// <param name="filterValues">   Value to filter with. </param>
    /// <param name="escapeChar">   ESCAPE clause character to escape pattern special characters. </param>
    /// <param name="identifierQuoteChar">   REGULAR identifier QUOTE character. </param>
    /// <param name="filterAsIdentifier">   If true, use the filter values as identifiers. Otherwise use pattern value. </param>
    /// <param name="filters">   Filters to be created from input parameters. </param>
    /// <param name="restrictions">   Restriction to be applied to SQLTables. </param>
    private void CreateSchemaOnlyFilters(IList<object> filterValues, string escapeChar, string identifierQuoteChar, bool filterAsIdentifier, ICollection<IFilter> filters, IDictionary<MetadataSourceColumnTag, string> restrictions)
    {
      if (filterAsIdentifier)
      {
        CreateIdentifierFilter(MetadataSourceColumnTag.SCHEMA_NAME, filterValues[0], identifierQuoteChar, filters, restrictions);
      }
      else
      {
        CreatePatternFilter(MetadataSourceColumnTag.SCHEMA_NAME, filterValues[0], escapeChar, filters, restrictions);
      }
    }

    /// <summary>   <para>Create the filters for the special columns metadata source.</para> </summary>
    /// <param name="filterValues">   Value to filter with. </param>
    /// <param name="identifierQuoteChar">   REGULAR identifier QUOTE character. </param>
    /// <param name="filterAsIdentifier">   If true, use the filter values as identifiers. Otherwise use pattern value. </param>
    /// <param name="filters">   Filters to be created from input parameters. </param>
    /// <param name="restrictions">   Restriction to be applied to SQLTables. </param>
    private void CreateSpecialColumnsFilters(IList<object> filterValues, string identifierQuoteChar, bool filterAsIdentifier, ICollection<IFilter> filters, IDictionary<MetadataSourceColumnTag, string> restrictions)
    {
      if (filterAsIdentifier)
      {
        // Index 0 is skipped here; the names start at index 1 and the scope value is at index 4.
        CreateIdentifierFilter(MetadataSourceColumnTag.CATALOG_NAME, filterValues[1], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.SCHEMA_NAME, filterValues[2], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.TABLE_NAME, filterValues[3], identifierQuoteChar, filters, restrictions);
      }
      else
      {
        CreateStringFilter(MetadataSourceColumnTag.CATALOG_NAME, filterValues[1], filters, restrictions);
        CreateStringFilter(MetadataSourceColumnTag.SCHEMA_NAME, filterValues[2], filters, restrictions);
        CreateStringFilter(MetadataSourceColumnTag.TABLE_NAME, filterValues[3], filters, restrictions);
      }
      // <c>scope</c> value. 
      filters.Add(new ObjectFilter(MetadataSourceColumnTag.SCOPE, filterValues[4]));
      // Scope applies in both modes and is added as a restriction whenever it is non-null.
      AddRestriction(filterValues[4], MetadataSourceColumnTag.SCOPE, restrictions);
    }

    /// <summary>   <para>Create the filters for the statistics metadata source.</para> </summary>
    /// <param name="filterValues">   Value to filter with. </param>
    /// <param name="identifierQuoteChar">   REGULAR identifier QUOTE character. </param>
    /// <param name="filterAsIdentifier">   If true, use the filter values as identifiers. Otherwise use pattern value. </param>
    /// <param name="filters">   Filters to be created from input parameters. </param>
    /// <param name="restrictions">   Restriction to be applied to SQLTables. </param>
    private void CreateStatisticsFilters(IList<object> filterValues, string identifierQuoteChar, bool filterAsIdentifier, ICollection<IFilter> filters, IDictionary<MetadataSourceColumnTag, string> restrictions)
    {
      if (filterAsIdentifier)
      {
        CreateIdentifierFilter(MetadataSourceColumnTag.CATALOG_NAME, filterValues[0], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.SCHEMA_NAME, filterValues[1], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.TABLE_NAME, filterValues[2], identifierQuoteChar, filters, restrictions);
      }
      else
      {
        CreateStringFilter(MetadataSourceColumnTag.CATALOG_NAME, filterValues[0], filters, restrictions);
        CreateStringFilter(MetadataSourceColumnTag.SCHEMA_NAME, filterValues[1], filters, restrictions);
        CreateStringFilter(MetadataSourceColumnTag.TABLE_NAME, filterValues[2], filters, restrictions);
      }
    }

    /// <summary>   <para>Create the filters for the table privileges metadata source.</para> </summary>
    /// <param name="filterValues">   Value to filter with. </param>
    /// <param name="escapeChar">   ESCAPE clause character to escape pattern special characters. </param>
    /// <param name="identifierQuoteChar">   REGULAR identifier QUOTE character. </param>
    /// <param name="filterAsIdentifier">   If true, use the filter values as identifiers. Otherwise use pattern value. </param>
    /// <param name="filters">   Filters to be created from input parameters. </param>
    /// <param name="restrictions">   Restriction to be applied to SQLTables. </param>
    private void CreateTablePrivilegesFilters(IList<object> filterValues, string escapeChar, string identifierQuoteChar, bool filterAsIdentifier, ICollection<IFilter> filters, IDictionary<MetadataSourceColumnTag, string> restrictions)
    {
      if (filterAsIdentifier)
      {
        CreateIdentifierFilter(MetadataSourceColumnTag.CATALOG_NAME, filterValues[0], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.SCHEMA_NAME, filterValues[1], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.TABLE_NAME, filterValues[2], identifierQuoteChar, filters, restrictions);
      }
      else
      {
        CreateStringFilter(MetadataSourceColumnTag.CATALOG_NAME, filterValues[0], filters, restrictions);
        CreatePatternFilter(MetadataSourceColumnTag.SCHEMA_NAME, filterValues[1], escapeChar, filters, restrictions);
        CreatePatternFilter(MetadataSourceColumnTag.TABLE_NAME, filterValues[2], escapeChar, filters, restrictions);
      }
    }

    /// <summary>   <para>Create the filters for the tables metadata source.</para> </summary>
    /// <param name="filterValues">   Value to filter with. </param>
    /// <param name="escapeChar">   ESCAPE clause character to escape pattern special characters. </param>
    /// <param name="identifierQuoteChar">   REGULAR identifier QUOTE character. </param>
    /// <param name="filterAsIdentifier">   If true, use the filter values as identifiers. Otherwise use pattern value. </param>
    /// <param name="filters">   Filters to be created from input parameters. </param>
    /// <param name="restrictions">   Restriction to be applied to SQLTables. </param>
    private void CreateTablesFilters(IList<object> filterValues, string escapeChar, string identifierQuoteChar, bool filterAsIdentifier, ICollection<IFilter> filters, IDictionary<MetadataSourceColumnTag, string> restrictions)
    {
      if (filterAsIdentifier)
      {
        CreateIdentifierFilter(MetadataSourceColumnTag.CATALOG_NAME, filterValues[0], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.SCHEMA_NAME, filterValues[1], identifierQuoteChar, filters, restrictions);
        CreateIdentifierFilter(MetadataSourceColumnTag.TABLE_NAME, filterValues[2], identifierQuoteChar, filters, restrictions);
      }
      else
      {
        CreatePatternFilter(MetadataSourceColumnTag.CATALOG_NAME, filterValues[0], escapeChar, filters, restrictions);
        CreatePatternFilter(MetadataSourceColumnTag.SCHEMA_NAME, filterValues[1], escapeChar, filters, restrictions);
        CreatePatternFilter(MetadataSourceColumnTag.TABLE_NAME, filterValues[2], escapeChar, filters, restrictions);
      }

      // Table type value.
      if (m_PerformFiltering)
      {
        // With in-memory filtering the value is treated as a list of types and gets no
        // restriction.
        filters.Add(new StringListFilter(MetadataSourceColumnTag.TABLE_TYPE, filterValues[3]));
      }
      else
      {
        // Without in-memory filtering the whole table type value is passed on as a single
        // restriction string.
        CreateStringFilter(MetadataSourceColumnTag.TABLE_TYPE, filterValues[3], filters, restrictions);
      }
    }

    /// <summary>   <para>Create the filters for the table types metadata source.</para> </summary>
    /// <param name="filterValues">   Value to filter with. </param>
    /// <param name="filters">   Filters to be created from input parameters. </param>
    private void CreateTableTypeOnlyFilters(IList<object> filterValues, ICollection<IFilter> filters)
    {
      filters.Add(new StringListFilter(MetadataSourceColumnTag.TABLE_TYPE, filterValues[0]));
    }

    /// <summary>   <para>Create the filters for the type info metadata source.</para> </summary>
    /// <param name="filterValues">   Value to filter with. </param>
    /// <param name="filters">   Filters to be created from input parameters. </param>
    /// <param name="restrictions">   Restriction to be applied to SQLTables. </param>
    private void CreateTypeInfoFilters(IList<object> filterValues, ICollection<IFilter> filters, IDictionary<MetadataSourceColumnTag, string> restrictions)
    {
      // data value
      object data = filterValues[0];
      // A zero data type means every type, so no filter is added; a non-short boxed value throws
      // InvalidCastException on unboxing.
      if (data != null && (short)data != 0) // SQL_ALL_TYPES
      {
        filters.Add(new ObjectFilter(MetadataSourceColumnTag.DATA_TYPE, filterValues[0]));
        AddRestriction(filterValues[0], MetadataSourceColumnTag.DATA_TYPE, restrictions);
      }
    }

    /// <summary>   <para>Create an identifier filter, and add a filter and restriction for the specified column and value.</para> </summary> 
    /// <param name="column">   Column to filter on. </param>
    /// <param name="value">   Value to filter with. </param>
    /// <param name="identifierQuoteChar">   REGULAR identifier QUOTE character. </param>
    /// <param name="filters">   Filters to be created from input parameters. </param>
    /// <param name="restrictions">   Restriction to be applied to SQLTables. </param>
    private void CreateIdentifierFilter(MetadataSourceColumnTag column, object value, string identifierQuoteChar, ICollection<IFilter> filters, IDictionary<MetadataSourceColumnTag, string> restrictions)
    {
      filters.Add(new IdentifierFilter(column, value, identifierQuoteChar));
      AddRestriction(value, column, restrictions);
    }

    /// <summary>   <para>Create a string filter, and add a filter and restriction for the specified column and value.</para> </summary>
    /// <param name="column">   Column to filter on. </param>
    /// <param name="value">   Value to filter with. </param>
    /// <param name="filters">   Filters to be created from input parameters. </param>
    /// <param name="restrictions">   Restriction to be applied to SQLTables. </param>
    private void CreateStringFilter(MetadataSourceColumnTag column, object value, ICollection<IFilter> filters, IDictionary<MetadataSourceColumnTag, string> restrictions)
    {
      filters.Add(new StringFilter(column, value));
      AddRestriction(value, column, restrictions);
    }

    /// <summary>   <para>Create a pattern filter, and add a filter and restriction for the specified column and value.</para> </summary>
    /// <param name="column">   Column to filter on. </param>
    /// <param name="value">   Value to filter with. </param>
    /// <param name="escapeChar">   Escape char. </param>
    /// <param name="filters">   Filters to be created from input parameters. </param>
    /// <param name="restrictions">   Restriction to be applied to SQLTables. </param>
    private void CreatePatternFilter(MetadataSourceColumnTag column, object value, string escapeChar, ICollection<IFilter> filters, IDictionary<MetadataSourceColumnTag, string> restrictions)
    {
      StringPatternFilter pattern = new StringPatternFilter(column, value, escapeChar);
      filters.Add(pattern);
      // The pattern overload may drop the restriction when the filter can do the matching itself.
      AddRestriction(pattern, value, column, restrictions);
    }

    /// <summary>   <para>Adds a restriction for a non-null value, unless filtering is performed and the pattern filter handles it.</para> </summary>
    /// <param name="filter">   Filter of condition. </param>
    /// <param name="value">   Value to filter with. </param>
    /// <param name="columnTag">   Column meta information. </param>
    /// <param name="restrictions">   Restriction to be applied to SQLTables. </param>
    private void AddRestriction(StringPatternFilter filter, object value, MetadataSourceColumnTag columnTag, IDictionary<MetadataSourceColumnTag, string> restrictions)
    {
      // A null value means no restriction on this column, so every row passes for it.
      if (value != null)
      {
        // If can't filter pattern, need to set restriction   
        if (!m_PerformFiltering || !filter.HasPatternFilter)
        {
          restrictions.Add(columnTag, value.ToString());
        }
      }
    }

    /// <summary>   <para>Adds a restriction for a non-null value.</para> </summary>
    /// <param name="value">   Value to filter with. </param>
    /// <param name="columnTag">   Column meta information. </param>
    /// <param name="restrictions">   Restriction to be applied to SQLTables. </param>
    private void AddRestriction(object value, MetadataSourceColumnTag columnTag, IDictionary<MetadataSourceColumnTag, string> restrictions)
    {
      if (value != null)
      {
        // ToString gives the raw value; no quoting or escaping is applied here.
        restrictions.Add(columnTag, value.ToString());
      }
    }
  }
}
