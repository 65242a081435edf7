// Stands in for Microsoft.VisualStudio.Data.Framework (Visual Studio's base classes for data
// designer providers): siteable objects, the connection dialog control, object selector,
// identifier converter and resolver, source information and view commands.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Microsoft.VisualStudio.Data.Services;
using Microsoft.VisualStudio.Data.Services.SupportEntities;

namespace Microsoft.VisualStudio.Data.Framework
{
   /// <summary>
   /// Holds the site and tells subclasses when it changes.
   /// </summary>
   public class DataSiteableObject<T> where T : class
   {
      private T m_site;

      public T Site
      {
         get { return m_site; }
         set
         {
            if (!ReferenceEquals(m_site, value))
            {
               m_site = value;
               OnSiteChanged(EventArgs.Empty);
            }
         }
      }

      protected virtual void OnSiteChanged(EventArgs e)
      {
      }
   }

   /// <summary>
   /// The control shown inside the designer's connection dialog. The host sets Site to the
   /// connection UI properties and then calls LoadProperties.
   /// </summary>
   public class DataConnectionUIControl : UserControl
   {
      public new IVsDataConnectionUIProperties Site { get; set; }

      public virtual void LoadProperties()
      {
      }
   }

   /// <summary>
   /// Selects data objects of a type. Null restrictions count as none.
   /// </summary>
   public abstract class DataObjectSelector : DataSiteableObject<IVsDataConnection>, IVsDataObjectSelector
   {
      IVsDataReader IVsDataObjectSelector.SelectObjects(string typeName, object[] restrictions, string[] properties, object[] parameters)
      {
         return SelectObjects(typeName, restrictions ?? new object[0], properties, parameters);
      }

      /// <summary>
      /// The names of the restrictions a selection of the type needs; by default none.
      /// </summary>
      protected virtual IList<string> GetRequiredRestrictions(string typeName, object[] parameters)
      {
         return new string[0];
      }

      protected abstract IVsDataReader SelectObjects(string typeName, object[] restrictions, string[] properties, object[] parameters);
   }

   /// <summary>
   /// Converts identifiers between part arrays and strings. Parts are joined and split on the
   /// source's catalog separator ("." when the source names none).
   /// </summary>
   public class DataObjectIdentifierConverter : DataSiteableObject<IVsDataConnection>, IVsDataObjectIdentifierConverter
   {
      public string ConvertToString(string typeName, object[] identifier, DataObjectIdentifierFormat format)
      {
         if (identifier == null)
            return null;

         List<string> parts = new List<string>();
         foreach (object part in identifier)
         {
            string formatted = FormatPart(typeName, part, format);
            if (formatted != null)
               parts.Add(formatted);
         }
         return string.Join(Separator, parts);
      }

      public object[] ConvertToArray(string typeName, string identifier)
      {
         string[] parts = SplitIntoParts(typeName, identifier);
         object[] result = new object[parts.Length];
         for (int i = 0; i < parts.Length; i++)
            result[i] = UnformatPart(typeName, parts[i]);
         return result;
      }

      protected virtual string FormatPart(string typeName, object identifierPart, DataObjectIdentifierFormat format)
      {
         return identifierPart == null || identifierPart is DBNull ? null : identifierPart.ToString();
      }

      protected virtual string[] SplitIntoParts(string typeName, string identifier)
      {
         return identifier == null ? new string[0] : identifier.Split(new string[] { Separator }, StringSplitOptions.None);
      }

      protected virtual object UnformatPart(string typeName, string identifierPart)
      {
         return identifierPart;
      }

      private string Separator
      {
         get
         {
            IVsDataSourceInformation srcInfo = Site == null ? null : Site.GetService(typeof(IVsDataSourceInformation)) as IVsDataSourceInformation;
            string separator = srcInfo == null ? null : srcInfo["CatalogSeparator"] as string;
            return string.IsNullOrEmpty(separator) ? "." : separator;
         }
      }
   }

   /// <summary>
   /// Expands partial identifiers to full ones and contracts full ones; contracting leaves the
   /// identifier as it is unless a provider knows better.
   /// </summary>
   public abstract class DataObjectIdentifierResolver : DataSiteableObject<IVsDataConnection>, IVsDataObjectIdentifierResolver
   {
      public abstract object[] ExpandIdentifier(string typeName, object[] partialIdentifier);

      public virtual object[] ContractIdentifier(string typeName, object[] fullIdentifier)
      {
         return fullIdentifier == null ? null : (object[])fullIdentifier.Clone();
      }
   }

   /// <summary>
   /// Named properties of a data source. A property added with a value answers that value; one
   /// added without is asked of RetrieveValue each time it is read. Unknown names read as null.
   /// </summary>
   public class DataSourceInformation : DataSiteableObject<IVsDataConnection>, IVsDataSourceInformation
   {
      private readonly Dictionary<string, object> m_values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
      private readonly HashSet<string> m_retrieved = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

      public object this[string propertyName]
      {
         get
         {
            object value;
            if (m_values.TryGetValue(propertyName, out value))
               return value;
            return m_retrieved.Contains(propertyName) ? RetrieveValue(propertyName) : null;
         }
      }

      protected void AddProperty(string propertyName)
      {
         m_values.Remove(propertyName);
         m_retrieved.Add(propertyName);
      }

      protected void AddProperty(string propertyName, object value)
      {
         m_retrieved.Remove(propertyName);
         m_values[propertyName] = value;
      }

      protected virtual object RetrieveValue(string propertyName)
      {
         return null;
      }
   }

   /// <summary>
   /// Creates the menu commands of the designer's view; by default it handles none (null).
   /// </summary>
   public class DataViewCommandProvider : IVsDataViewCommandProvider
   {
      MenuCommand IVsDataViewCommandProvider.CreateCommand(int itemId, CommandID commandId, object[] parameters)
      {
         return CreateCommand(itemId, commandId, parameters);
      }

      protected virtual MenuCommand CreateCommand(int itemId, CommandID commandId, object[] parameters)
      {
         return null;
      }
   }

   /// <summary>
   /// A menu command bound to one item of the view.
   /// </summary>
   public class DataViewMenuCommand : MenuCommand
   {
      public DataViewMenuCommand(int itemId, CommandID command, EventHandler handler)
         : base(handler, command)
      {
         ItemId = itemId;
      }

      public int ItemId { get; private set; }
   }
}
