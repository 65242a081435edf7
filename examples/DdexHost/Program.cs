/*
 * Drives the Melnolia data designer provider outside Visual Studio. It fills the provider's
 * connection dialog from the command-line string and prints its text boxes. It then opens a
 * DesignerConnection over the provider's connection support and calls the provider's source
 * information, identifier converter, resolver, object selector and view command provider against
 * it, printing each result. Provider and DesignerConnection play the host side, and both XML
 * resources come from the provider assembly through ProviderXml.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Melnolia.Data.DDEX;
using Melnolia.Data.Internal.ADO.Net.DDEX;
using Microsoft.VisualStudio.Data.Core;
using Microsoft.VisualStudio.Data.Services;
using Microsoft.VisualStudio.Data.Services.SupportEntities;

namespace DdexHost
{
   /// <summary>
   /// Plays Visual Studio's part for the Melnolia data designer provider: the connection dialog,
   /// then a designer connection whose services are the provider's classes.
   /// Usage: DdexHost "Host=127.0.0.1;Port=5433;Database=postgres;User=postgres"
   /// </summary>
   static class Program
   {
      /// <summary>
      /// Looks up the factory that creates the raw connection; the same string is what Provider
      /// returns for InvariantName.
      /// </summary>
      const string InvariantName = "Melnolia.Data.MelnoliaClient";

      /// <summary>
      /// Windows Forms controls need a single-threaded apartment on the main thread.
      /// </summary>
      [STAThread]
      static int Main(string[] args)
      {
         // Exactly one argument, the whole connection string, is accepted. Anything else prints
         // usage and exits with code 2, while a full run returns 0.
         if (args.Length != 1)
         {
            Console.Error.WriteLine("usage: DdexHost \"<connection string>\"");
            return 2;
         }

         // The connection dialog: properties sited on the provider, the provider's control in a form.
         var props = new MelnoliaConnectionProperties { Site = new Provider() };
         // The parsed properties feed the dialog and, through ToString, the designer connection's
         // connection string.
         props.Parse(args[0]);
         using (var form = new Form { Text = "Add Connection" })
         {
            var dialog = new MelnoliaConnectionUIControl { Site = props, Dock = DockStyle.Fill };
            form.Controls.Add(dialog);
            form.Show();
            // The form is shown, then the control loads the properties, and DoEvents processes
            // pending window messages before the boxes are read.
            dialog.LoadProperties();
            Application.DoEvents();
            // Each box is printed under its Tag. Password boxes show one asterisk per character,
            // so a 6-character password prints as ******, and disabled boxes are marked (off).
            foreach (TextBox box in Boxes(dialog))
               Console.WriteLine("dialog {0,-9} = {1}{2}", box.Tag, box.PasswordChar != '\0' || box.UseSystemPasswordChar ? new string('*', box.Text.Length) : box.Text, box.Enabled ? "" : " (off)");
            Console.WriteLine("display string: " + props.ToDisplayString());
         }

         // The designer connection over the provider's connection support.
         var support = new MelnoliaConnectionSupport();
         // GetFactory throws if no provider is registered under InvariantName.
         support.Initialize(DbProviderFactories.GetFactory(InvariantName).CreateConnection());
         support.ConnectionString = props.ToString();
         using (var connection = new DesignerConnection(support))
         {
            // DesignerConnection answers this service with the SDataSourceInformation created in
            // its constructor.
            var info = (IVsDataSourceInformation)connection.GetService(typeof(IVsDataSourceInformation));
            foreach (string name in new[] { "IdentifierOpenQuote", "IdentifierCloseQuote", "CatalogSeparator", "SchemaSeparator",
                                            "CatalogSupported", "SchemaSupportedInDml", "SupportsQuotedIdentifierParts", "DefaultCatalog", "DefaultSchema" })
               Console.WriteLine("source {0} = {1}", name, info[name]);

            IVsDataObjectIdentifierConverter converter = new SDataObjectIdentifierConverter { Site = connection };
            // The last part of this three-part identifier holds a space and double quotes.
            // Formatting it with quotes and parsing it back shows how the provider quotes and
            // unquotes names.
            string quoted = converter.ConvertToString("Table", new object[] { info["DefaultCatalog"], "public", "order \"lines\"" }, DataObjectIdentifierFormat.WithQuotes);
            Console.WriteLine("converter to string: " + quoted);
            Console.WriteLine("converter to parts: " + Show(converter.ConvertToArray("Table", quoted)));

            IVsDataObjectIdentifierResolver resolver = new SDataObjectIdentifierResolver { Site = connection };
            // A two-part identifier (schema, table) is expanded to the full form and then
            // contracted again.
            object[] full = resolver.ExpandIdentifier("Table", new object[] { "public", "ddex_child" });
            Console.WriteLine("resolver expand: " + Show(full));
            Console.WriteLine("resolver contract: " + Show(resolver.ContractIdentifier("Table", full)));

            // The raw provider connection creates a parent table and a child with the foreign key
            // ddex_fk. The child is dropped before the parent it references, so the program can be
            // run repeatedly.
            var db = (DbConnection)support.ProviderObject;
            foreach (string sql in new[] { "drop table if exists ddex_child", "drop table if exists ddex_parent",
                                           "create table ddex_parent (id int primary key)",
                                           "create table ddex_child (id int primary key, parent_id int constraint ddex_fk references ddex_parent (id))" })
            {
               using (DbCommand command = db.CreateCommand())
               {
                  command.CommandText = sql;
                  command.ExecuteNonQuery();
               }
            }

            IVsDataObjectSelector selector = new MelnoliaObjectSelector { Site = connection };
            // Restrictions are positional: catalog (null here), schema, table, and for columns
            // also the key name.
            Print("ForeignKey", selector.SelectObjects("ForeignKey", new object[] { null, "public", "ddex_child" }, null, null));
            Print("ForeignKeyColumn", selector.SelectObjects("ForeignKeyColumn", new object[] { null, "public", "ddex_child", "ddex_fk" }, null, null));
            // A restriction holding only a schema is expected to be refused with
            // ArgumentException, and the run goes on. Other exception types are not caught.
            try
            {
               selector.SelectObjects("ForeignKey", new object[] { "public" }, null, null);
            }
            catch (ArgumentException ex)
            {
               Console.WriteLine("selector refused: " + ex.Message);
            }

            // The view's command bindings come from the provider's DataViewSupport XML.
            IVsDataViewCommandProvider commands = new SViewCommandProvider();
            XDocument view = ProviderXml("Melnolia.Data.DDEX.MelnoliaDataViewSupport.xml");
            int item = 0;
            // The command for each CommandBinding is created for a running item number starting at
            // 1 and is invoked only when the provider returns one.
            foreach (XElement binding in view.Descendants(view.Root.Name.Namespace + "CommandBinding"))
            {
               // If the guid or cmdid attribute is missing, the Guid constructor or the int cast
               // throws.
               var id = new CommandID(new Guid((string)binding.Attribute("guid")), (int)binding.Attribute("cmdid"));
               MenuCommand command = commands.CreateCommand(++item, id, null);
               Console.WriteLine("view command {0} on item {1}: {2}", binding.Attribute("name").Value, item, command == null ? "none" : command.GetType().Name + " " + command.CommandID);
               if (command != null)
                  command.Invoke();
            }
         }
         return 0;
      }

      /// <summary>
      /// Walks the control tree depth first, yielding each text box before those nested inside it,
      /// so boxes inside panels are found too.
      /// </summary>
      static IEnumerable<TextBox> Boxes(Control parent)
      {
         foreach (Control child in parent.Controls)
         {
            if (child is TextBox)
               yield return (TextBox)child;
            foreach (TextBox box in Boxes(child))
               yield return box;
         }
      }

      /// <summary>
      /// Formats parts as [a, b, c], writing null for missing parts; the array itself must not be
      /// null.
      /// </summary>
      static string Show(object[] parts)
      {
         return "[" + string.Join(", ", parts.Select(p => p == null ? "null" : p.ToString())) + "]";
      }

      /// <summary>
      /// Prints one line per row as name=value pairs over all items, and disposes the reader even
      /// if printing throws.
      /// </summary>
      static void Print(string type, IVsDataReader reader)
      {
         using (reader)
         {
            while (reader.Read())
               Console.WriteLine("selector " + type + ": " + string.Join(", ", Enumerable.Range(0, reader.ItemCount).Select(i => reader.GetItemName(i) + "=" + reader.GetItem(i))));
         }
      }

      /// <summary>
      /// The name must match the manifest resource name exactly, otherwise the stream is null and
      /// Load throws.
      /// </summary>
      internal static XDocument ProviderXml(string resourceName)
      {
         using (var stream = typeof(MelnoliaDDEXInstaller).Assembly.GetManifestResourceStream(resourceName))
            return XDocument.Load(stream);
      }
   }

   /// <summary>The registered provider as Visual Studio reads it from the registry.</summary>
   sealed class Provider : IVsDataProvider
   {
      /// <summary>
      /// Only InvariantName is answered; every other property name yields null.
      /// </summary>
      public object GetProperty(string name)
      {
         return name == "InvariantName" ? "Melnolia.Data.MelnoliaClient" : null;
      }
   }

   /// <summary>
   /// Visual Studio's connection: it opens the provider's connection support, hands its
   /// connection out locked and serves the provider's source information, the object support
   /// model read from the provider's DataObjectSupport XML, and a member comparer.
   /// </summary>
   sealed class DesignerConnection : IVsDataConnection, IVsDataObjectSupportModel, IVsDataObjectMemberComparer, IDisposable
   {
      private readonly IVsDataConnectionSupport m_support;
      private readonly SDataSourceInformation m_info;
      /// <summary>
      /// Lock calls minus unlock calls; Dispose prints it, so balanced use leaves 0.
      /// </summary>
      private int m_locks;

      public DesignerConnection(IVsDataConnectionSupport support)
      {
         m_support = support;
         m_info = new SDataSourceInformation { Site = this };
         XDocument xml = Program.ProviderXml("Melnolia.Data.DDEX.MelnoliaDataObjectSupport.xml");
         XNamespace ns = xml.Root.Name.Namespace;
         // Maps each Type element's name to its identifier part names in document order; a
         // duplicate type name makes ToDictionary throw.
         Types = xml.Descendants(ns + "Type").ToDictionary(
            t => (string)t.Attribute("name"),
            t => (IVsDataObjectType)new ObjectType(t.Elements(ns + "Identifier").Elements(ns + "Part").Select(p => (string)p.Attribute("name")).ToList()));
      }

      public IDictionary<string, IVsDataObjectType> Types { get; private set; }

      public DataConnectionState State
      {
         get { return m_support.State; }
      }

      public DataConnectionState Open()
      {
         // Opens only when not already open, so repeated calls return the current state without
         // reopening.
         if (m_support.State != DataConnectionState.Open)
            m_support.Open(false);
         return m_support.State;
      }

      public object GetLockedProviderObject()
      {
         m_locks++;
         return m_support.ProviderObject;
      }

      public void UnlockProviderObject()
      {
         m_locks--;
      }

      public object GetService(Type serviceType)
      {
         // Any other service type this class implements is served by the connection itself; all
         // else gets null.
         if (serviceType == typeof(IVsDataSourceInformation))
            return m_info;
         return serviceType.IsInstanceOfType(this) ? this : null;
      }

      public int Compare(string typeName, object[] identifier, int identifierPart, object value)
      {
         // Ordinal comparison of one identifier part with a value; non-strings become null, and
         // null sorts before any string.
         return string.Compare(identifier[identifierPart] as string, value as string, StringComparison.Ordinal);
      }

      public void Dispose()
      {
         // Reports the outstanding lock count before the connection support is disposed.
         Console.WriteLine("locks left: " + m_locks);
         m_support.Dispose();
      }

      sealed class ObjectType : IVsDataObjectType
      {
         public ObjectType(IList<string> identifier)
         {
            Identifier = identifier;
         }

         public IList<string> Identifier { get; private set; }
      }
   }
}
