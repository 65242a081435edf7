/*
 * Answers Visual Studio's data source information queries from one row of the connection's
 * ExtraDataSourceInformation schema collection. RetrieveValue maps each known property name to a
 * column position, and GetProperty reads that column, opening the connection and caching the row
 * on first use. Names that are not mapped, and any exception, fall back to the base class.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;

using System.Linq;

using Microsoft.VisualStudio.Data.Framework.AdoDotNet;
using Microsoft.VisualStudio.Data.Services;

// this class provides additional information about the data connector provider.
// if we don't provide something for a DataSource, Visual Studio will provide defaults.
// we would provide overrides here if the settings must differ from the default
namespace Melnolia.Data.Internal.ADO.Net.DDEX
{
   [ComVisible(true)]
   public class SDataSourceInformation : AdoDotNetSourceInformation
   {
      /// <summary>
      /// Cached first row; once set, it is used for the rest of this object's life and never
      /// re-read.
      /// </summary>
      private DataRow m_Row;

      /// <summary>
      /// SupportsQuotedIdentifierParts is registered with the value true and is not among the names
      /// RetrieveValue maps.
      /// </summary>
      public SDataSourceInformation()
      {
         AddProperty("IdentifierOpenQuote");
         AddProperty("IdentifierCloseQuote");
         AddProperty("CatalogSeparator");
         AddProperty("CatalogSupported");
         AddProperty("CatalogSupportedInDml");
         AddProperty("SchemaSupported");
         AddProperty("SchemaSupportedInDml");
         AddProperty("SchemaSeparator");
         AddProperty("SupportsQuotedIdentifierParts", true);
      }

      /// <summary>
      /// Names match ignoring case. The close quote maps to column 0 and the open quote to column
      /// 1, so the schema columns must follow that order.
      /// </summary>
      protected override object RetrieveValue(string propertyName)
      {
         try
         {
            // 0 IdentifierCloseQuote
            if (propertyName.Equals("IdentifierCloseQuote", StringComparison.OrdinalIgnoreCase))
               return GetProperty(0);
            // 1 IdentifierOpenQuote
            else if (propertyName.Equals("IdentifierOpenQuote", StringComparison.OrdinalIgnoreCase))
               return GetProperty(1);
            // 2 CatalogSeparator
             else if (propertyName.Equals("CatalogSeparator", StringComparison.OrdinalIgnoreCase))
               return GetProperty(2);
            // 3 SchemaSeparator
             else if (propertyName.Equals("SchemaSeparator", StringComparison.OrdinalIgnoreCase))
               return GetProperty(3);
            // 4 CatalogSupported
             else if (propertyName.Equals("CatalogSupported", StringComparison.OrdinalIgnoreCase))
               return GetProperty(4);
            // 5 CatalogSupportedInDml
             else if (propertyName.Equals("CatalogSupportedInDml", StringComparison.OrdinalIgnoreCase))
               return GetProperty(5);
            // 6 SchemaSupported
             else if (propertyName.Equals("SchemaSupported", StringComparison.OrdinalIgnoreCase))
               return GetProperty(6);
              else if (propertyName.Equals("SchemaSupportedInDml", StringComparison.OrdinalIgnoreCase))
               return GetProperty(7);

         }
         catch { };

         return base.RetrieveValue(propertyName);
      }

      /// <summary>
      /// Returns property value at index from the extra data source info.
      /// </summary>
      /// <returns>Property value</returns>
      private object GetProperty(int index)
      {
         if (m_Row != null)
            return m_Row[index];

         // Opens the site's connection if needed and leaves it open.
         if (base.Site.State != DataConnectionState.Open)
            base.Site.Open();

         System.Data.Common.DbConnection connection = base.Connection;
         if (connection != null)
         {
            DataTable schemaTable = connection.GetSchema("ExtraDataSourceInformation");
            // A table with no rows throws here. RetrieveValue swallows the exception and returns
            // the base value, and m_Row stays null so the next query tries again.
            m_Row = schemaTable.Rows[0];
            return m_Row[index];
         }
         // With no connection, null is returned, and RetrieveValue passes it on instead of falling
         // back to the base.
         return null;
      }
   }
}
