/*
 * Builds catalog metadata result sets for a statement. MakeNewMetadataResult copies the caller's
 * filter values and rewrites older date and time type codes for TypeInfo requests. A
 * DSIMetadataFilterFactory then turns those values into filters and restrictions, the subclass
 * supplies a metadata source, and the source is wrapped in a DSIMetadataResultSet. Whether the
 * factory filters is read from the driver's DSI_FILTER_METADATA_SOURCE property on each call, and
 * custom metadata IDs are rejected unless overridden.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Melnolia.Data.Internal.DotNetDSI.DataEngine.Filters;
using Melnolia.Data.Internal.DotNetDSI.Properties;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// The base implementation for a DSI data engine. Automatically connects to the
    /// owning statement and logger. This implementation also offers default implementations for
    /// IDataEngine methods MakeNewCustomMetadataResult and MakeNewMetadataResult.
    /// </summary>
    [ComVisible(false)]
    public abstract class DSIDataEngine : IDataEngine, IDisposable
    {
        #region Constants
        /// <summary>
        /// ODBC 2.x date, time and timestamp type codes, followed by the ODBC 3.x codes they are
        /// mapped to.
        /// </summary>
        private const short SQL_DATE = 9;
        private const short SQL_TIME = 10;
        private const short SQL_TIMESTAMP = 11;
        private const short SQL_TYPE_DATE = 91;
        private const short SQL_TYPE_TIME = 92;
        private const short SQL_TYPE_TIMESTAMP = 93;
        #endregion

        #region Public Properties
        public bool IsDirectExecute
        {
            get;
            set;
        }
        #endregion

        #region Ctor
        protected DSIDataEngine(IStatement statement)
        {
            // Checked first because the next lines dereference statement.Connection.
            Utilities.NullCheck("statement", statement);
            IsDirectExecute = false;
            // The logger comes from the statement's connection, so that connection must already be
            // set.
            Log = statement.Connection.Log;
            Statement = statement;
        }
        #endregion

        #region Protected Properties
        protected ILogger Log { get; private set; }
        protected IStatement Statement { get; private set; }
        #endregion

        #region Public Methods
        public abstract IMetadataSource MakeNewMetadataSource(MetadataSourceID metadataID, IDictionary<MetadataSourceColumnTag, string> restrictions, string escapeChar, string identifierQuoteChar, bool filterAsIdentifier);

        #region IDisposable
        public virtual void Dispose()
        {
            Statement = null;
            Log = null;
        }
        #endregion
        #endregion

        #region IDataEngine Implementations
        public abstract IQueryExecutor Prepare(string sqlQuery);

        public virtual IResultSet MakeNewCustomMetadataResult(string metadataID, IList<object> filterValues, string escapeChar, string identifierQuoteChar, bool filterAsIdentifier)
        {
            LogUtilities.LogFunctionEntrance(Log, metadataID, filterValues, escapeChar, identifierQuoteChar, filterAsIdentifier);
            // Always throws, so custom metadata IDs are unsupported unless a subclass overrides
            // this.
            throw ExceptionBuilder.CreateException(Resources.INVALID_METADATA_ID);
        }

        public virtual IResultSet MakeNewMetadataResult(MetadataSourceID metadataID, IList<object> filterValues, string escapeChar, string identifierQuoteChar, bool filterAsIdentifier)
        {
            LogUtilities.LogFunctionEntrance(Log, metadataID, filterValues, escapeChar, identifierQuoteChar, filterAsIdentifier);
            // Copying keeps the date-type rewrite from altering the caller's list; a null
            // filterValues makes this constructor throw.
            var newFilterValues = new List<object>(filterValues);
            if(MetadataSourceID.TypeInfo == metadataID)
            {
                // Only TypeInfo requests get the mapping; for example, a filter value of (short)9
                // becomes 91.
                MapDatetimeTypes(newFilterValues);
            }
            IList<IFilter> filters = null;
            IDictionary<MetadataSourceColumnTag, string> restrictions = null;

            var metadataSourceFactory = new DSIMetadataFilterFactory(ShouldPerformFiltering());
            // The factory fills filters, which go to the result set, and restrictions, which go to
            // MakeNewMetadataSource.
            metadataSourceFactory.CreateFilters(metadataID, newFilterValues, escapeChar, identifierQuoteChar, filterAsIdentifier, out filters, out restrictions);

            IMetadataSource metadataSource = MakeNewMetadataSource(metadataID, restrictions, escapeChar, identifierQuoteChar, filterAsIdentifier);

            return GetMetadataResultImplementation(metadataID, restrictions, metadataSource, filters);
        }
        #endregion

        #region Protected Methods
        protected virtual IResultSet GetMetadataResultImplementation(MetadataSourceID metadataID, IDictionary<MetadataSourceColumnTag, string> restrictions, IMetadataSource metadataSource, IList<IFilter> filters)
        {
            // A null source from the subclass yields an empty result set for any ID, still
            // carrying the filters, rather than an error.
            if(null == metadataSource)
            {
                return new DSIMetadataResultSet(Statement, metadataID, new DSIEmptyMetadataSource(), filters);
            }
            switch(metadataID)
            {
                case MetadataSourceID.Tables:
                case MetadataSourceID.CatalogOnly:
                case MetadataSourceID.SchemaOnly:
                case MetadataSourceID.TableTypeOnly:
                case MetadataSourceID.TablePrivileges:
                case MetadataSourceID.Columns:
                case MetadataSourceID.ColumnPrivileges:
                case MetadataSourceID.ForeignKeys:
                case MetadataSourceID.PrimaryKeys:
                case MetadataSourceID.SpecialColumns:
                case MetadataSourceID.Statistics:
                case MetadataSourceID.Procedures:
                case MetadataSourceID.ProcedureColumns:
                case MetadataSourceID.TypeInfo:
                case MetadataSourceID.CatalogSchemaOnly:
                    return new DSIMetadataResultSet(Statement, metadataID, metadataSource, filters);
                // Once a source exists, IDs outside the listed ones throw.
                default:
                   throw ExceptionBuilder.CreateException(Resources.INVALID_METADATA_ID);
            }
        }

        private static void MapDatetimeTypes(IList<object> filters)
        {
            for (int i = 0; i < filters.Count; ++i)
            {
                // Null values are skipped, since unboxing them would throw.
                if (null == filters[i])
                {
                    continue;
                }

                // Each non-null value must be a boxed short, or the cast throws
                // InvalidCastException. Codes other than the three older ones are kept, so 91
                // stays 91 while 10 becomes 92.
                switch ((Int16)filters[i])
                {
                    case SQL_DATE:
                        filters[i] = SQL_TYPE_DATE;
                        break;
                    case SQL_TIME:
                        filters[i] = SQL_TYPE_TIME;
                        break;
                    case SQL_TIMESTAMP:
                        filters[i] = SQL_TYPE_TIMESTAMP;
                        break;
                }
            }
        }

        private bool ShouldPerformFiltering()
        {
            var driver = Statement.Connection.Environment.Driver;
            // The property must be a boxed uint, and only exactly 1 enables filtering, so both 0
            // and 2 give false.
            uint filters = (uint)driver.GetProperty(DriverPropertyKey.DSI_FILTER_METADATA_SOURCE);

            return 1U == filters;
        }
        #endregion
    }
}
