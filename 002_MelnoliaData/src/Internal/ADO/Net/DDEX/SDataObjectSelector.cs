/*
 * Lists foreign keys and their columns for the data view by reading the connection's "ForeignKeys"
 * schema collection. GetRequiredRestrictions tells the framework which restrictions each of the
 * two types needs. SelectObjects locks the site's provider connection and sends the call to the
 * matching builder. Each builder opens the site if needed, queries the collection filtered by
 * table, and copies chosen columns by position into a new DataTable wrapped in an
 * AdoDotNetTableReader. The copying relies on fixed column positions, so the collection's layout
 * must not change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Data.Framework;
using Microsoft.VisualStudio.Data.Framework.AdoDotNet;
using Microsoft.VisualStudio.Data.Services;
using Microsoft.VisualStudio.Data.Services.SupportEntities;
using Melnolia.Data.Internal.ADO.Net.DDEX.Properties;
using Melnolia.Data.MelnoliaClient;



namespace Melnolia.Data.Internal.ADO.Net.DDEX
{
    [ComVisible(true)]
    public class SDataObjectSelector : DataObjectSelector
    {
        //
        //public
        //
        public SDataObjectSelector()
            : base()
        {
        }



        //
        //protected
        //
        protected override IList<string> GetRequiredRestrictions(string typeName, object[] parameters)
        {
            if( null == typeName )
            {
                throw new ArgumentNullException("typeName");
            }

            // Type names are compared ignoring case. The lists returned here match the restriction
            // counts that the builders check: three for ForeignKey and four for ForeignKeyColumn.
            if( typeName.Equals("ForeignKey", StringComparison.OrdinalIgnoreCase) ) 
            {
                return new string[] { "Database", "Schema", "Table"  };
            }
            else if( typeName.Equals("ForeignKeyColumn", StringComparison.OrdinalIgnoreCase) ) 
            {
                return new string[] { "Database", "Schema", "Table", "ForeignKey"  };
            }
            else
            {
                // Any other type uses the base class rules.
                return base.GetRequiredRestrictions(typeName, parameters);
            }
        }

        protected override IVsDataReader SelectObjects(string typeName, object[] restrictions, string[] properties, object[] parameters)
        {
            if( null == typeName )
            {
                throw new ArgumentNullException("typeName");
            }

            // The connection stays locked for the whole read. The finally block releases it even
            // when a builder throws, including the NotSupportedException raised for any type other
            // than the two foreign-key types.
            DbConnection connection = Site.GetLockedProviderObject() as DbConnection;
            try
            {
                
                    if( typeName.Equals("ForeignKeyColumn", StringComparison.OrdinalIgnoreCase) ) 
                {
                    return GetForeignKeyColumnData(connection, restrictions);
                }
                else if( typeName.Equals("ForeignKey", StringComparison.OrdinalIgnoreCase) ) 
                {
                    return GetForeignKeyData(connection, restrictions);
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
            finally
            {
                Site.UnlockProviderObject();
            }
        }



        //
        //private
        //
        private IVsDataReader GetForeignKeyData(DbConnection connection, object[] restrictions)
        {
            // Restrictions arrive as database, schema and table, in the order
            // GetRequiredRestrictions declares them.
            if( restrictions.Length < 3 )
            {
                throw new ArgumentException(string.Format(Resources.DDEX_INVALID_NUM_RESTRICTIONS_FK, restrictions.Length));
            }

            // GetSchema below needs an open connection, so the site is opened first when it is not
            // already open.
            if( DataConnectionState.Open != Site.State )
            {
                Site.Open();
            }
            
            // The restriction array has six slots. The first three stay null, and the given
            // database, schema and table fill the last three, so the filter applies to the table
            // that owns the key.
            DataTable dt = connection.GetSchema("ForeignKeys", new string[] { null, null, null, restrictions[0] as string, restrictions[1] as string, restrictions[2] as string });



            // The output table copies the source locale so that string handling in the reader
            // matches the schema data.
            DataTable data = new DataTable("ForeignKey");
            data.Locale = dt.Locale;
            data.Columns.Add("Database", typeof(string));
            data.Columns.Add("Schema", typeof(string));
            data.Columns.Add("Table", typeof(string));
            data.Columns.Add("Name", typeof(string));
            data.Columns.Add("ReferencedTableCatalog", typeof(string));
            data.Columns.Add("ReferencedTableSchema", typeof(string));
            data.Columns.Add("ReferencedTableName", typeof(string));
            data.Columns.Add("UpdateAction", typeof(short));
            data.Columns.Add("DeleteAction", typeof(short));

            foreach( DataRow row in dt.Rows )
            {
                // The collection has one row per key column. Keeping only the row whose order is 1
                // gives one output row per key, so a two-column key adds a single row. The cast
                // requires the order column to hold a boxed short.
                if( 1 == (short)row[8] )  // first column of the key
                {
                    data.Rows.Add(new object[] {
                        row[4],     // fk catalog
                        row[5],     // fk schema
                        row[6],     // fk table
                        row[11],    // fk name
                        row[0],     // referenced table catalog
                        row[1],     // referenced table schema
                        row[2],     // referenced table name
                        row[9],     // update action
                        row[10] }); // delete action
                }
            }

            return new AdoDotNetTableReader(data);
        }

        private IVsDataReader GetForeignKeyColumnData(DbConnection connection, object[] restrictions)
        {
            // A fourth restriction, the key name, is required here, although its value may be
            // null.
            if( restrictions.Length < 4 )
            {
                throw new ArgumentException(string.Format(Resources.DDEX_INVALID_NUM_RESTRICTIONS_FKC, restrictions.Length));
            }

            if( DataConnectionState.Open != Site.State )
            {
                Site.Open();
            }
            
            // This is the same table-level query as in GetForeignKeyData; filtering by key name
            // happens afterwards in memory.
            DataTable dt = connection.GetSchema("ForeignKeys", new string[] { null, null, null, restrictions[0] as string, restrictions[1] as string, restrictions[2] as string });



            DataTable data = new DataTable("ForeignKeyColumn");
            data.Locale = dt.Locale;
            data.Columns.Add("Database", typeof(string));
            data.Columns.Add("Schema", typeof(string));
            data.Columns.Add("Table", typeof(string));
            data.Columns.Add("Name", typeof(string));
            data.Columns.Add("ForeignKey", typeof(string));
            data.Columns.Add("Ordinal", typeof(short));
            data.Columns.Add("ReferencedTableCatalog", typeof(string));
            data.Columns.Add("ReferencedTableSchema", typeof(string));
            data.Columns.Add("ReferencedTableName", typeof(string));
            data.Columns.Add("ReferencedColumnName", typeof(string)); // name of the corresponding primary key

            string fkName = restrictions[3] as string;
            // A null key name, or a non-string value that the as cast turns into null, returns
            // every column of every key on the table. Otherwise only rows whose key name matches,
            // ignoring case, are kept.
            if (fkName == null)
            foreach( DataRow row in dt.Rows )
            {
                // Every column row is kept, with its position in Ordinal and the referenced column
                // it points to.
                data.Rows.Add(new object[] {
                    row[4],     // fk catalog
                    row[5],     // fk schema
                    row[6],     // fk table
                    row[7],     // fk column
                    row[11],    // fk name
                    row[8],     // fk column order
                    row[0],     // referenced table catalog
                    row[1],     // referenced table schema
                    row[2],     // referenced table name
                    row[3] });  // referenced table primary key column
            }
            else
                foreach( DataRow row in dt.Rows )
                {
                    if (fkName.Equals(row[11] as string, StringComparison.OrdinalIgnoreCase))
                    data.Rows.Add(new object[] {
                                      row[4],     // fk catalog
                                      row[5],     // fk schema
                                      row[6],     // fk table
                                      row[7],     // fk column
                                      row[11],    // fk name
                                      row[8],     // fk column order
                                      row[0],     // referenced table catalog
                                      row[1],     // referenced table schema
                                      row[2],     // referenced table name
                                      row[3] });  // referenced table primary key column
                }

            return new AdoDotNetTableReader(data);
        }
    }
}
