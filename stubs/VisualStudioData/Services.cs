// Stands in for Microsoft.VisualStudio.Data.Services and ...Services.SupportEntities (Visual
// Studio's data designer service interfaces): the designer's connection, the object support
// model built from a provider's DataObjectSupport XML, and the support entities a provider
// implements or consumes.
using System;
using System.Collections.Generic;

namespace Microsoft.VisualStudio.Data.Services
{
   public enum DataConnectionState
   {
      Closed = 0,
      Open = 1
   }

   [Flags]
   public enum DataObjectIdentifierFormat
   {
      None = 0,
      WithQuotes = 1
   }

   /// <summary>
   /// The designer's connection: it owns the provider's connection object and hands it out
   /// locked, and serves the provider's support entities through GetService.
   /// </summary>
   public interface IVsDataConnection : IServiceProvider
   {
      DataConnectionState State { get; }

      DataConnectionState Open();

      object GetLockedProviderObject();

      void UnlockProviderObject();
   }

   /// <summary>
   /// An object type of the support model; Identifier lists the names of its identifier parts.
   /// </summary>
   public interface IVsDataObjectType
   {
      IList<string> Identifier { get; }
   }

   /// <summary>
   /// The object types a provider's DataObjectSupport XML declares, by name.
   /// </summary>
   public interface IVsDataObjectSupportModel
   {
      IDictionary<string, IVsDataObjectType> Types { get; }
   }
}

namespace Microsoft.VisualStudio.Data.Services.SupportEntities
{
   using Microsoft.VisualStudio.Data.Services;

   /// <summary>
   /// Forward-only rows of selected data objects.
   /// </summary>
   public interface IVsDataReader : IDisposable
   {
      bool Read();

      int ItemCount { get; }

      string GetItemName(int index);

      object GetItem(int index);
   }

   public interface IVsDataSourceInformation
   {
      object this[string propertyName] { get; }
   }

   /// <summary>
   /// Compares one part of an identifier with a value; 0 means equal.
   /// </summary>
   public interface IVsDataObjectMemberComparer
   {
      int Compare(string typeName, object[] identifier, int identifierPart, object value);
   }

   public interface IVsDataObjectSelector
   {
      IVsDataReader SelectObjects(string typeName, object[] restrictions, string[] properties, object[] parameters);
   }

   public interface IVsDataObjectIdentifierConverter
   {
      string ConvertToString(string typeName, object[] identifier, DataObjectIdentifierFormat format);

      object[] ConvertToArray(string typeName, string identifier);
   }

   public interface IVsDataObjectIdentifierResolver
   {
      object[] ExpandIdentifier(string typeName, object[] partialIdentifier);

      object[] ContractIdentifier(string typeName, object[] fullIdentifier);
   }

   public interface IVsDataConnectionProperties
   {
      void Parse(string connectionString);

      string ToDisplayString();
   }

   public interface IVsDataConnectionUIProperties : IVsDataConnectionProperties
   {
   }

   public interface IVsDataConnectionSupport : IDisposable
   {
      void Initialize(object providerObj);

      string ConnectionString { get; set; }

      object ProviderObject { get; }

      DataConnectionState State { get; }

      bool Open(bool doPromptCheck);
   }

   public interface IVsDataViewCommandProvider
   {
      System.ComponentModel.Design.MenuCommand CreateCommand(int itemId, System.ComponentModel.Design.CommandID commandId, object[] parameters);
   }
}
