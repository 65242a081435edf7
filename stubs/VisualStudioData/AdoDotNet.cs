// Stands in for Microsoft.VisualStudio.Data.Framework.AdoDotNet (Visual Studio's base classes
// for data designer providers built on an ADO.NET provider): connection properties over the
// provider's connection string builder, connection support over its connection, identifier
// quoting, source information from the connection, and a reader over a DataTable.
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Reflection;
using Microsoft.VisualStudio.Data.Core;
using Microsoft.VisualStudio.Data.Services;
using Microsoft.VisualStudio.Data.Services.SupportEntities;

namespace Microsoft.VisualStudio.Data.Framework.AdoDotNet
{
   /// <summary>
   /// The connection properties of an ADO.NET provider. When sited on a provider, the builder is
   /// created by the DbProviderFactory registered under the provider's "InvariantName". Values of
   /// a builder property with a primitive type are converted to that type before they are
   /// stored, so a bad number throws FormatException or OverflowException.
   /// </summary>
   public class AdoDotNetConnectionProperties : DataSiteableObject<IVsDataProvider>, IVsDataConnectionUIProperties, INotifyPropertyChanged
   {
      private DbConnectionStringBuilder m_builder = new DbConnectionStringBuilder();

      public event PropertyChangedEventHandler PropertyChanged;

      protected DbConnectionStringBuilder ConnectionStringBuilder
      {
         get { return m_builder; }
      }

      protected override void OnSiteChanged(EventArgs e)
      {
         base.OnSiteChanged(e);
         string invariantName = Site == null ? null : Site.GetProperty("InvariantName") as string;
         if (invariantName != null)
         {
            DbConnectionStringBuilder builder = DbProviderFactories.GetFactory(invariantName).CreateConnectionStringBuilder();
            builder.ConnectionString = m_builder.ConnectionString;
            m_builder = builder;
         }
      }

      public object this[string key]
      {
         get { return m_builder[key]; }
         set
         {
            m_builder[key] = ConvertValue(key, value);
            OnPropertyChanged(new PropertyChangedEventArgs(key));
         }
      }

      public bool ContainsKey(string key)
      {
         return m_builder.ContainsKey(key);
      }

      public void Add(string key, object value)
      {
         this[key] = value;
      }

      public bool Remove(string key)
      {
         bool removed = m_builder.Remove(key);
         if (removed)
            OnPropertyChanged(new PropertyChangedEventArgs(key));
         return removed;
      }

      public virtual void Parse(string connectionString)
      {
         m_builder.ConnectionString = connectionString;
         OnPropertyChanged(new PropertyChangedEventArgs(string.Empty));
      }

      public virtual string ToDisplayString()
      {
         return m_builder.ConnectionString;
      }

      public override string ToString()
      {
         return m_builder.ConnectionString;
      }

      protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
      {
         PropertyChangedEventHandler handler = PropertyChanged;
         if (handler != null)
            handler(this, e);
      }

      private object ConvertValue(string key, object value)
      {
         string text = value as string;
         if (string.IsNullOrEmpty(text))
            return value;
         PropertyInfo property = m_builder.GetType().GetProperty(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
         if (property == null || !property.PropertyType.IsPrimitive)
            return value;
         return Convert.ChangeType(text, property.PropertyType, CultureInfo.CurrentCulture);
      }
   }

   /// <summary>
   /// The designer's hold on the provider's DbConnection.
   /// </summary>
   public class AdoDotNetConnectionSupport : IVsDataConnectionSupport
   {
      private DbConnection m_connection;

      public void Initialize(object providerObj)
      {
         m_connection = (DbConnection)providerObj;
      }

      public string ConnectionString
      {
         get { return m_connection.ConnectionString; }
         set { m_connection.ConnectionString = value; }
      }

      public object ProviderObject
      {
         get { return m_connection; }
      }

      public DataConnectionState State
      {
         get
         {
            return (m_connection.State & ConnectionState.Open) != 0 ? DataConnectionState.Open : DataConnectionState.Closed;
         }
      }

      public bool Open(bool doPromptCheck)
      {
         m_connection.Open();
         return true;
      }

      public void Dispose()
      {
         if (m_connection != null)
            m_connection.Dispose();
      }
   }

   /// <summary>
   /// Identifier conversion for ADO.NET sources; by default every non-empty part needs quotes.
   /// </summary>
   public class AdoDotNetObjectIdentifierConverter : DataObjectIdentifierConverter
   {
      protected virtual bool RequiresQuoting(string identifierPart)
      {
         return !string.IsNullOrEmpty(identifierPart);
      }
   }

   /// <summary>
   /// Source information read from the site's DbConnection: DefaultCatalog is the connection's
   /// database (the connection is opened for it). DefaultSchema has no ADO.NET source and reads
   /// as null unless a provider answers it.
   /// </summary>
   public class AdoDotNetSourceInformation : DataSourceInformation
   {
      public AdoDotNetSourceInformation()
      {
         AddProperty("DefaultCatalog");
      }

      /// <summary>
      /// The site's connection object; it is locked only while it is fetched.
      /// </summary>
      protected DbConnection Connection
      {
         get
         {
            try
            {
               return Site.GetLockedProviderObject() as DbConnection;
            }
            finally
            {
               Site.UnlockProviderObject();
            }
         }
      }

      protected override object RetrieveValue(string propertyName)
      {
         DbConnection connection = propertyName == "DefaultCatalog" && Site != null ? Connection : null;
         if (connection == null)
            return base.RetrieveValue(propertyName);
         if (connection.State != ConnectionState.Open)
            Site.Open();
         return connection.Database;
      }
   }

   /// <summary>
   /// Reads the rows of a DataTable.
   /// </summary>
   public class AdoDotNetTableReader : IVsDataReader
   {
      private readonly DataTable m_table;
      private int m_row = -1;

      public AdoDotNetTableReader(DataTable dataTable)
      {
         m_table = dataTable;
      }

      public bool Read()
      {
         return ++m_row < m_table.Rows.Count;
      }

      public int ItemCount
      {
         get { return m_table.Columns.Count; }
      }

      public string GetItemName(int index)
      {
         return m_table.Columns[index].ColumnName;
      }

      public object GetItem(int index)
      {
         return m_table.Rows[m_row][index];
      }

      public void Dispose()
      {
         m_table.Dispose();
      }
   }
}
