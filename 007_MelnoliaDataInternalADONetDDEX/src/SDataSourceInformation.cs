/*
 * Supplies identifier quoting, separator and catalog or schema support properties by reading them,
 * by position, from the first row of the connection's ExtraDataSourceInformation schema
 * collection. The constructor registers the property names, RetrieveValue maps each name to a
 * column index, and GetProperty fetches that row once and caches it for later lookups.
 */
using System;
using Microsoft.VisualStudio.Data.Framework;
using Microsoft.VisualStudio.Data.Framework.AdoDotNet;
using Microsoft.VisualStudio.Data.Services;
using System.Data.Common;
using System.Data;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.ADO.Net.DDEX
{
    /// <summary>
    /// Class to provide data source information.
    /// </summary>
    [ComVisible(true)]
    public class SDataSourceInformation : AdoDotNetSourceInformation
    {
        /// <summary>
        /// Cached first row of the schema table. It stays null until a fetch succeeds and is never
        /// cleared, so values come from that first fetch for the life of the instance.
        /// </summary>
        private DataRow m_Row = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="SDataSourceInformation"/> class.
        /// </summary>
        public SDataSourceInformation()
        {
            //Adding properties
            this.AddProperty("IdentifierOpenQuote");
            this.AddProperty("IdentifierCloseQuote");
            this.AddProperty("CatalogSeparator");
            this.AddProperty("CatalogSupported");
            this.AddProperty("CatalogSupportedInDml");
            this.AddProperty("SchemaSupported");
            this.AddProperty("SchemaSupportedInDml");
            this.AddProperty("SchemaSeparator");
            // This property is registered with the value true, while the others get no value here
            // and are filled through RetrieveValue.
            this.AddProperty("SupportsQuotedIdentifierParts", true);
        }

        /// <summary>
        /// Retrieves the value of the specified source information property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>Value of the specified source information property.</returns>
        protected override object RetrieveValue(string propertyName)
        {
            // Names are matched ignoring case. Any exception from GetProperty, such as a failed
            // open, an empty schema table or a missing column, is swallowed, and the base class
            // supplies the value instead; unlisted names also go to the base.
            try
            {

                if (propertyName.Equals("IdentifierCloseQuote", StringComparison.OrdinalIgnoreCase))
                {
                    // Each name maps to a fixed column of the cached row: close quote 0, open
                    // quote 1, separators 2 and 3, and the four support flags 4 to 7.
                    return this.GetProperty(0);
                }
                else if (propertyName.Equals("IdentifierOpenQuote", StringComparison.OrdinalIgnoreCase))
                {
                    return this.GetProperty(1);
                }
                else if (propertyName.Equals("CatalogSeparator", StringComparison.OrdinalIgnoreCase))
                {
                    return this.GetProperty(2);
                }
                else if (propertyName.Equals("SchemaSeparator", StringComparison.OrdinalIgnoreCase))
                {
                    return this.GetProperty(3);
                }
                else if (propertyName.Equals("CatalogSupported", StringComparison.OrdinalIgnoreCase))
                {
                    return this.GetProperty(4);
                }
                else if (propertyName.Equals("CatalogSupportedInDml", StringComparison.OrdinalIgnoreCase))
                {
                    return this.GetProperty(5);
                }
                else if (propertyName.Equals("SchemaSupported", StringComparison.OrdinalIgnoreCase))
                {
                    return this.GetProperty(6);
                }
                else if (propertyName.Equals("SchemaSupportedInDml", StringComparison.OrdinalIgnoreCase))
                {
                    return this.GetProperty(7);
                }
            }
            catch { }

            return base.RetrieveValue(propertyName);
        }

        private object GetProperty(int index)
        {

            // Once cached, the row answers every lookup without touching the connection.
            if (null != m_Row)
            {
                return m_Row[index];
            }

            if (DataConnectionState.Open != this.Site.State)     //Conneciton State needs to be open
            {
                this.Site.Open();
            }

            DbConnection connection = this.Connection;

            if (null != connection)
            {

                DataTable metaData = connection.GetSchema("ExtraDataSourceInformation");
                // Only row 0 is used; an empty table throws here, which RetrieveValue catches.
                m_Row = metaData.Rows[0];

                return m_Row[index];
            }

            // With no connection the value is null, and since null is returned normally, the base
            // class is not consulted.
            return null;
        }
        
    }
}
