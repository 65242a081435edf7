/*
 * Supplies foreign key and foreign key column objects to the data tools by querying the
 * connection's ForeignKeys schema collection and copying selected columns, by position, into new
 * tables read through AdoDotNetTableReader. GetRequiredRestrictions declares how many identifier
 * parts each of the two types needs. SelectObjects takes the locked provider connection and hands
 * it to GetForeignKeyData or GetForeignKeyColumnData. Each of those checks the restriction count,
 * opens the site connection if needed and builds its table. Any other type name ends in
 * NotSupportedException, and the lock is released in every outcome.
 */
using System;
using Microsoft.VisualStudio.Data.Framework;
using Microsoft.VisualStudio.Data.Framework.AdoDotNet;
using Microsoft.VisualStudio.Data.Services;
using Microsoft.VisualStudio.Data.Services.SupportEntities;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.Runtime.InteropServices;
using Melnolia.Data.Internal.ADO.Net.DDEX.Properties;
using System.Diagnostics.CodeAnalysis;

namespace Melnolia.Data.Internal.ADO.Net.DDEX
{
    /// <summary>
    /// Class to select data object with specified identifier.
    /// </summary>
    [ComVisible(true)]
    public class SDataObjectSelector : DataObjectSelector
    {
        /// <summary>
        /// Gets the restrictions required for the specified type.
        /// </summary>
        /// <param name="typeName">
        ///     The typename of channel.
        /// </param>
        /// <param name="parameters">
        ///     The restrictions associated with the specified object identifier.
        /// </param>
        /// <returns>
        ///     The required restrictions for the specified type.
        /// </returns>
        protected override IList<string> GetRequiredRestrictions(string typeName, object[] parameters)
        {

            // Both type comparisons below call Equals on typeName, so a null name is rejected
            // first with the parameter name.
            if (typeName == null)
            {
                throw new ArgumentNullException("typeName");
            }

            // Type names match without regard to case. ForeignKey requires three parts and
            // ForeignKeyColumn four; these counts match the minimum restriction lengths that
            // GetForeignKeyData and GetForeignKeyColumnData enforce before indexing into the
            // array.
            if (typeName.Equals("ForeignKey", StringComparison.OrdinalIgnoreCase))
            {
                return new string[]{"Database", "Schema", "Table"};
            }
            else if (typeName.Equals("ForeignKeyColumn", StringComparison.OrdinalIgnoreCase))
            {
                return new string[] { "Database", "Schema", "Table", "ForeignKey" };
            }

            // All other types keep the base class's required restrictions.
            return base.GetRequiredRestrictions(typeName, parameters);
        }

        /// <summary>
        /// Selects objects of the specified schema type that have the specified
        /// identifier parts as restrictions.
        /// </summary>
        /// <param name="typeName">
        ///     The typename of the channel.
        /// </param>
        /// <param name="restrictions">
        ///     The identifier value as schema restrictions.
        /// </param>
        /// <param name="properties">
        ///     The name of properties to be added to the reader.
        /// </param>
        /// <param name="parameters">
        ///     The additional selection parameters.
        /// </param>
        /// <returns>
        ///     Data reader with the specified objects.
        /// </returns>
        protected override IVsDataReader SelectObjects(string typeName, object[] restrictions, string[] properties, object[] parameters)
        {

            if (typeName == null)
            {
                throw new ArgumentNullException("typeName");
            }

            // The site's provider object is locked and cast to DbConnection. UnlockProviderObject
            // must follow, and the finally block runs it whether a branch returns a reader or
            // throws.
            DbConnection connection = this.Site.GetLockedProviderObject() as DbConnection;

            try
            {
                if (typeName.Equals("ForeignKeyColumn", StringComparison.OrdinalIgnoreCase))
                {
                    return GetForeignKeyColumnData(connection, restrictions);
                }
                else if (typeName.Equals("ForeignKey", StringComparison.OrdinalIgnoreCase))
                {
                    return GetForeignKeyData(connection, restrictions);
                }
                else
                {
                    // Only the two foreign key types are served here; any other name throws after
                    // which the finally block still releases the lock.
                    throw new NotSupportedException();
                }
            }
            finally // Unlock Provider object, Ensuring that the ProviderObject get unlocked
            {
                this.Site.UnlockProviderObject();    
            }
        }

        private IVsDataReader GetForeignKeyData(DbConnection connection, object[] restrictions)
        {
            // Restrictions 0 to 2 are read by index below, so fewer than three is rejected with a
            // message built from the resource format and the actual count; for example, two
            // restrictions reports 2.
            if (restrictions.Length < 3)
            {
                string message;
                message = string.Format(Resources.DDEX_INVALID_NUM_RESTRICTIONS_FK, restrictions.Length);
                throw new ArgumentException(message);
            }

            // GetSchema needs an open connection, so the site is opened when its state is anything
            // other than Open.
            if (DataConnectionState.Open != this.Site.State)    // Conneciton State needs to be open
            {
                this.Site.Open();
            }

            // The first three restriction slots stay null, and the caller's Database, Schema and
            // Table restrictions fill slots 3, 4 and 5 of the ForeignKeys query. A restriction
            // that is not a string becomes null through the as cast and so does not narrow the
            // query.
            DataTable metaData = connection.GetSchema("ForeignKeys", new string[] {   null, 
                                                                                      null, 
                                                                                      null,
                                                                                      restrictions[0] as string,
                                                                                      restrictions[1] as string,
                                                                                      restrictions[2] as string});

            // Columns are declared in the order that the positional object array in Rows.Add fills
            // them; adding, removing or reordering a column here must be matched there.
            DataTable table = new DataTable("ForeignKey");
           
            table.Locale = metaData.Locale;
            table.Columns.Add("Database", typeof(string));
            table.Columns.Add("Schema", typeof(string));
            table.Columns.Add("Table", typeof(string));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("ReferencedTableCatalog", typeof(string));
            table.Columns.Add("ReferencedTableSchema", typeof(string));
            table.Columns.Add("ReferencedTableName", typeof(string));
            table.Columns.Add("UpdateAction", typeof(short));
            table.Columns.Add("DeleteAction", typeof(short));

            foreach (DataRow srcRow in metaData.Rows)
            {
                // A source row is kept only when its column 8 holds the short value 1; the same
                // column feeds Ordinal in GetForeignKeyColumnData. The cast throws if that column
                // holds any other type, including DBNull.
                if (1 == (short)srcRow[8])
                {
                    // Values copy by position: columns 4, 5, 6 and 11 become Database, Schema,
                    // Table and Name, columns 0 to 2 the referenced table parts, and columns 9 and
                    // 10 the update and delete actions.
                    table.Rows.Add(new object[] {
                         srcRow[4], 
                         srcRow[5] ,
                         srcRow[6],
                         srcRow[11],
                         srcRow[0],
                         srcRow[1],
                         srcRow[2],
                         srcRow[9],
                         srcRow[10]
                    });
                }
            }

            // The table is fully built before it is wrapped, so the reader serves rows from
            // memory.
            return new AdoDotNetTableReader(table);        
        }

        private IVsDataReader GetForeignKeyColumnData(DbConnection connection, object[] restrictions)
        {
            // Restriction 3 is read below, so at least four are required, matching
            // GetRequiredRestrictions for ForeignKeyColumn.
            if (restrictions.Length < 4)
            {
                string message;
                message = string.Format(Resources.DDEX_INVALID_NUM_RESTRICTIONS_FKC, restrictions.Length);
                throw new ArgumentException(message);
            }

            if(DataConnectionState.Open != this.Site.State)    // Conneciton State needs to be open
            {
                this.Site.Open();
            }

            // The fourth restriction names one foreign key; when it is null or not a string, every
            // row the schema query returns is copied.
            string restrColumn = restrictions[3] as string;
            DataTable metaData;
            DataTable table = new DataTable("ForeignKeyColumn");

            // Same ForeignKeys query as GetForeignKeyData, so the Database, Schema and Table
            // restrictions narrow the rows the same way.
            metaData = connection.GetSchema("ForeignKeys", new string[] { null, 
                                                                                null, 
                                                                                null,
                                                                                restrictions[0] as string,
                                                                                restrictions[1] as string,
                                                                                restrictions[2] as string});


            table.Locale = metaData.Locale;
            table.Columns.Add("Database", typeof(string));
            table.Columns.Add("Schema", typeof(string));
            table.Columns.Add("Table", typeof(string));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("ForeignKey", typeof(string));
            table.Columns.Add("Ordinal", typeof(short));
            table.Columns.Add("ReferencedTableCatalog", typeof(string));
            table.Columns.Add("ReferencedTableSchema", typeof(string));
            table.Columns.Add("ReferencedTableName", typeof(string));
            table.Columns.Add("ReferencedColumnName", typeof(string));

            // Unlike GetForeignKeyData, rows are not filtered on column 8; that column is copied
            // into Ordinal instead.
            if(restrColumn == null)
            {
                foreach (DataRow srcRow in metaData.Rows)
                {                
                    // Both branches copy the same way: columns 4 to 7 become Database, Schema,
                    // Table and Name, 11 becomes ForeignKey, 8 Ordinal, and 0 to 3 the referenced
                    // table and column parts.
                    table.Rows.Add(new object[] {
                         srcRow[4], 
                         srcRow[5] ,
                         srcRow[6],
                         srcRow[7],
                         srcRow[11],
                         srcRow[8],
                         srcRow[0],
                         srcRow[1],
                         srcRow[2],
                         srcRow[3]
                    });            
                }
            }
            else
            {
                foreach (DataRow srcRow in metaData.Rows)
                {
                    // The key name is compared ordinally, ignoring case, against column 11, so a
                    // restriction of fk_a matches FK_A; a DBNull or non-string column 11 gives
                    // null and never matches.
                    if (restrColumn.Equals(srcRow[11] as string, StringComparison.OrdinalIgnoreCase))
                    {
                        table.Rows.Add(new object[] {
                             srcRow[4], 
                             srcRow[5] ,
                             srcRow[6],
                             srcRow[7],
                             srcRow[11],
                             srcRow[8],
                             srcRow[0],
                             srcRow[1],
                             srcRow[2],
                             srcRow[3]
                        });                     
                    }
                }               
            }
            return new AdoDotNetTableReader(table);
        }
        
    }
}
