/*
 * These tests drive the DDEX designer classes against one Host object that plays all of Visual
 * Studio's side: it is the connection, the provider, the source information, the support model and
 * the member comparer, and GetService answers with the host itself for any interface it
 * implements. The dialog and property tests reach private fields and methods by reflection. The
 * identifier, selector and command tests run with no connection. LiveTests need a server at the
 * address Host.Live builds, and they create and drop tables there. The installer tests load a copy
 * of the assembly from a named folder and point Mono's registry at a fresh temporary path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Configuration.Install;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Melnolia.Data.DDEX;
using Melnolia.Data.Internal.ADO.Net.DDEX;
using Melnolia.Data.MelnoliaClient;
using Microsoft.VisualStudio.Data.Core;
using Microsoft.VisualStudio.Data.Framework;
using Microsoft.VisualStudio.Data.Services;
using Microsoft.VisualStudio.Data.Services.SupportEntities;
using Microsoft.Win32;
using Xunit;

namespace DDEX.Tests
{
   /// <summary>Visual Studio's side of a designer connection, as far as the tests need it.</summary>
   sealed class Host : IVsDataConnection, IVsDataProvider, IVsDataSourceInformation, IVsDataObjectSupportModel, IVsDataObjectMemberComparer
   {
      /// <summary>
      /// The provider object that GetLockedProviderObject hands out. It is null in the offline
      /// tests, so State reads Closed there and Open would throw NullReferenceException.
      /// </summary>
      public DbConnection Connection;
      /// <summary>
      /// This counts lock calls minus unlock calls. Tests assert it is back to 0, which shows that
      /// the code under test released every lock it took, including on the paths that throw.
      /// </summary>
      public int Locks;
      /// <summary>
      /// Only "Table" is declared, with three identifier parts. The identifier tests expect
      /// ArgumentException for "Index" because that type is absent here.
      /// </summary>
      public IDictionary<string, IVsDataObjectType> Types { get; } = new Dictionary<string, IVsDataObjectType>
      {
         { "Table", new ObjectType { Identifier = new[] { "Database", "Schema", "Name" } } },
      };

      /// <summary>
      /// These are fixed source values: a double quote for both quote characters, "." as the
      /// separator, and the defaults "db" and "public", which the resolver test expects to be
      /// filled in and stripped. Any other name gives null.
      /// </summary>
      public object this[string name]
      {
         get
         {
            switch (name)
            {
               case "IdentifierOpenQuote": case "IdentifierCloseQuote": return "\"";
               case "CatalogSeparator": return ".";
               case "DefaultCatalog": return "db";
               case "DefaultSchema": return "public";
               default: return null;
            }
         }
      }

      public DataConnectionState State
      {
         get { return Connection != null && Connection.State == ConnectionState.Open ? DataConnectionState.Open : DataConnectionState.Closed; }
      }

      public DataConnectionState Open() { Connection.Open(); return State; }
      public object GetLockedProviderObject() { Locks++; return Connection; }
      public void UnlockProviderObject() { Locks--; }
      /// <summary>
      /// The classes under test find every service on this one object. A type the host does not
      /// implement gives null.
      /// </summary>
      public object GetService(Type type) { return type.IsInstanceOfType(this) ? this : null; }
      /// <summary>
      /// Only "InvariantName" gets an answer. The connection properties base uses it to create its
      /// builder from the factory registered under that name, so the tests get the provider's typed
      /// builder.
      /// </summary>
      public object GetProperty(string name) { return name == "InvariantName" ? "Melnolia.Data.MelnoliaClient" : null; }

      public int Compare(string typeName, object[] identifier, int identifierPart, object value)
      {
         // The comparison is ordinal and case-sensitive. A part or value that is not a string
         // compares as null.
         return string.CompareOrdinal(identifier[identifierPart] as string, value as string);
      }

      public static string Live
      {
         // The port and password fall back to fixed defaults when MELNOLIA_PORT and
         // MELNOLIA_PASSWORD are unset. The host and database are fixed.
         get { return "Host=127.0.0.1;Port=" + (Environment.GetEnvironmentVariable("MELNOLIA_PORT") ?? "5433") + ";Database=postgres;User=postgres;Password=" + (Environment.GetEnvironmentVariable("MELNOLIA_PASSWORD") ?? "melnolia"); }
      }
   }

   sealed class ObjectType : IVsDataObjectType
   {
      public IList<string> Identifier { get; set; }
   }

   public class ConnectionPropertiesTests
   {
      /// <summary>
      /// A wrong field name gives a null FieldInfo and so a NullReferenceException. A wrong T gives
      /// InvalidCastException.
      /// </summary>
      internal static T Get<T>(object o, string field)
      {
         return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
      }

      /// <summary>
      /// The steps follow the host's order: site the properties on a Host so the typed builder
      /// exists, parse, site the control on the properties, and only then LoadProperties, which
      /// fills the boxes from the builder.
      /// </summary>
      internal static MelnoliaConnectionUIControl Dialog(string connectionString, out MelnoliaConnectionProperties props)
      {
         props = new MelnoliaConnectionProperties { Site = new Host() };
         props.Parse(connectionString);
         var control = new MelnoliaConnectionUIControl { Site = props };
         control.LoadProperties();
         return control;
      }

      /// <summary>
      /// Each test calls the control's private UpdateProperties this way, with the edited box as
      /// sender, to write that box's text into the properties.
      /// </summary>
      static void Leave(MelnoliaConnectionUIControl control, Control box)
      {
         typeof(MelnoliaConnectionUIControl).GetMethod("UpdateProperties", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(control, new object[] { box, EventArgs.Empty });
      }

      static bool PortValid(MelnoliaConnectionProperties props)
      {
         return (bool)typeof(MelnoliaConnectionProperties).GetProperty("IsPortValid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(props);
      }

      [Fact]
      public void PropertiesParseAndShowTheConnectionString()
      {
         var props = new MelnoliaConnectionProperties { Site = new Host() };
         props.Parse("Host=h;Database=d;Port=6000;uid=u");

         // The typed builder properties show that Parse converted Port to the number 6000 and took
         // the alias "uid" as User.
         Assert.False(props.ConnectionStringBuilder.BrowsableConnectionString);
         Assert.Equal(6000, props.ConnectionStringBuilder.Port);
         Assert.Equal("u", props.ConnectionStringBuilder.User);
         Assert.Equal(props.ConnectionStringBuilder.ConnectionString, props.ToDisplayString());
      }

      [Fact]
      public void DialogLoadsTheBuilderAndWritesEditsBack()
      {
         MelnoliaConnectionProperties props;
         var control = Dialog("Host=h;Database=d;Port=6000;User=u;Password=p", out props);

         Assert.Equal("d", Get<TextBox>(control, "textBoxDatabase").Text);
         Assert.Equal("h", Get<TextBox>(control, "textBoxHost").Text);
         Assert.Equal("6000", Get<TextBox>(control, "textBoxPort").Text);
         Assert.Equal("u", Get<TextBox>(control, "textBoxUser").Text);
         Assert.Equal("p", Get<TextBox>(control, "textBoxPassword").Text);
         // With a user and password and no integrated security, the Melnolia authentication radio
         // starts checked.
         Assert.True(Get<RadioButton>(control, "rdMelnoliaAuthentication").Checked);

         var host = Get<TextBox>(control, "textBoxHost");
         host.Text = "h2";
         Leave(control, host);
         Assert.Equal("h2", props.ConnectionStringBuilder.Host);
      }

      [Fact]
      public void WindowsAuthenticationDropsTheCredentialsAndBack()
      {
         MelnoliaConnectionProperties props;
         var control = Dialog("Host=h;User=u;Password=p", out props);

         // Checking the radio alone, with no Leave call, changes the properties. It sets
         // IntegratedSecurity, removes the User and Password keys and disables the user box.
         Get<RadioButton>(control, "rdWindowsAuthentication").Checked = true;
         Assert.True(props.ConnectionStringBuilder.IntegratedSecurity);
         Assert.False(props.ContainsKey("User"));
         Assert.False(props.ContainsKey("Password"));
         Assert.False(Get<TextBox>(control, "textBoxUser").Enabled);

         // Switching back removes IntegratedSecurity and brings User "u" back even though the key
         // had been removed, so the value must be kept outside the builder in the meantime.
         Get<RadioButton>(control, "rdMelnoliaAuthentication").Checked = true;
         Assert.False(props.ContainsKey("IntegratedSecurity"));
         Assert.Equal("u", props.ConnectionStringBuilder.User);
         Assert.True(Get<TextBox>(control, "textBoxPassword").Enabled);

         // A string that already carries IntegratedSecurity loads without User, so the credentials
         // are dropped on load as well as on a switch.
         Dialog("Host=h;User=u;IntegratedSecurity=sspi", out props);
         Assert.False(props.ContainsKey("User"));
      }

      [Fact]
      public void BadPortIsShownOnThePortLabelUntilMended()
      {
         MelnoliaConnectionProperties props;
         var control = Dialog("Host=h;Port=6000", out props);
         var port = Get<TextBox>(control, "textBoxPort");
         var errors = Get<ErrorProvider>(control, "errorProvider1");
         var label = Get<Label>(control, "labelPort");

         // "12x" does not parse as a number and "99999999999" is beyond the int range. Each must
         // put an error on the port label, mark the port invalid and leave the stored port at
         // 6000.
         foreach (string bad in new[] { "12x", "99999999999" })
         {
            port.Text = bad;
            Leave(control, port);
            Assert.NotEqual("", errors.GetError(label));
            Assert.False(PortValid(props));
            Assert.Equal(6000, props.ConnectionStringBuilder.Port);
         }

         // A valid port clears the error (GetError gives "" when there is none) and is stored.
         port.Text = "6001";
         Leave(control, port);
         Assert.Equal("", errors.GetError(label));
         Assert.True(PortValid(props));
         Assert.Equal(6001, props.ConnectionStringBuilder.Port);
      }
   }

   public class IdentifierTests
   {
      [Fact]
      public void ConverterQuotesSplitsAndUnquotes()
      {
         // Sited on the Host, the converter takes the quote characters and the "." separator from
         // the host's source information.
         IVsDataObjectIdentifierConverter converter = new SDataObjectIdentifierConverter { Site = new Host() };

         // Every part is quoted. An embedded quote is doubled, so a"b becomes "a""b", and a "."
         // inside quotes does not split the part.
         Assert.Equal("\"db\".\"a\"\"b\".\"t.x\"", converter.ConvertToString("Table", new object[] { "db", "a\"b", "t.x" }, DataObjectIdentifierFormat.WithQuotes));
         // A DBNull part is left out, and without WithQuotes the parts are joined bare.
         Assert.Equal("s.t", converter.ConvertToString("Table", new object[] { DBNull.Value, "s", "t" }, DataObjectIdentifierFormat.None));
         Assert.Equal(new object[] { "db", "a\"b", "t.x" }, converter.ConvertToArray("Table", "\"db\".\"a\"\"b\".\"t.x\""));
         // Two parts are trimmed and padded on the left with null up to the three identifier parts
         // of Table.
         Assert.Equal(new object[] { null, "s", "t" }, converter.ConvertToArray("Table", "s. t "));
         // An unterminated quote gives FormatException. A type missing from the host's Types gives
         // ArgumentException.
         Assert.Throws<FormatException>(() => converter.ConvertToArray("Table", "\"t"));
         Assert.Throws<ArgumentException>(() => converter.ConvertToArray("Index", "t"));
      }

      [Fact]
      public void ResolverExpandsAndContractsWithTheSourceDefaults()
      {
         IVsDataObjectIdentifierResolver resolver = new SDataObjectIdentifierResolver { Site = new Host() };

         // One part gets both the default catalog and the default schema. Two parts get only the
         // catalog.
         Assert.Equal(new object[] { "db", "public", "t" }, resolver.ExpandIdentifier("Table", new object[] { "t" }));
         Assert.Equal(new object[] { "db", "s", "t" }, resolver.ExpandIdentifier("Table", new object[] { "s", "t" }));
         // Contracting nulls the parts equal to the defaults. "db2" differs, so it stays. Input
         // with two parts is padded to three.
         Assert.Equal(new object[] { null, null, "t" }, resolver.ContractIdentifier("Table", new object[] { "db", "public", "t" }));
         Assert.Equal(new object[] { "db2", "s", "t" }, resolver.ContractIdentifier("Table", new object[] { "db2", "s", "t" }));
         Assert.Equal(new object[] { null, "s", "t" }, resolver.ContractIdentifier("Table", new object[] { "s", "t" }));
         // Four parts, more than Table has, give FormatException.
         Assert.Throws<FormatException>(() => resolver.ExpandIdentifier("Table", new object[4]));
         Assert.Throws<ArgumentException>(() => resolver.ContractIdentifier("Index", new object[1]));
      }
   }

   public class SelectorAndCommandTests
   {
      [Fact]
      public void SelectorRefusesTooFewRestrictionsAndOtherTypes()
      {
         var host = new Host();
         IVsDataObjectSelector selector = new MelnoliaObjectSelector { Site = host };

         // ForeignKey is refused with 2 restrictions and ForeignKeyColumn with 3. Each message
         // holds its count, and the two messages still differ once the digits are removed, so each
         // names its own type.
         var fk = Assert.Throws<ArgumentException>(() => selector.SelectObjects("ForeignKey", new object[2], null, null));
         Assert.Contains("2", fk.Message);
         var fkc = Assert.Throws<ArgumentException>(() => selector.SelectObjects("ForeignKeyColumn", new object[3], null, null));
         Assert.Contains("3", fkc.Message);
         Assert.NotEqual(fk.Message.Replace("2", ""), fkc.Message.Replace("3", ""));
         // Table is not selectable through this selector even though null restrictions are
         // allowed. Locks stays 0 because no failure leaves the provider object locked.
         Assert.Throws<NotSupportedException>(() => selector.SelectObjects("Table", null, null, null));
         Assert.Equal(0, host.Locks);
      }

      [Fact]
      public void ViewCommandsAreMadeForTheTableCommandsOnly()
      {
         IVsDataViewCommandProvider provider = new SViewCommandProvider();
         // Each of the four table commands must come back as a DataViewMenuCommand with the same
         // CommandID and item id, and Invoke must not throw with no connection. An unknown command
         // gives null.
         foreach (CommandID id in new[] { SViewCommands.GlobalCreateTable, SViewCommands.CreateTable, SViewCommands.AlterTable, SViewCommands.DropTable })
         {
            var command = Assert.IsType<DataViewMenuCommand>(provider.CreateCommand(7, id, null));
            Assert.Equal(id, command.CommandID);
            Assert.Equal(7, command.ItemId);
            command.Invoke();
         }
         Assert.Null(provider.CreateCommand(7, new CommandID(Guid.NewGuid(), 0x2001), null));
      }
   }

   /// <summary>These need the Melnolia server stand-in.</summary>
   public class LiveTests
   {
      static void Execute(DbConnection connection, string sql)
      {
         using (DbCommand command = connection.CreateCommand())
         {
            command.CommandText = sql;
            command.ExecuteNonQuery();
         }
      }

      /// <summary>
      /// This drains the reader into one dictionary per row, keyed by column name. The reader is
      /// not disposed.
      /// </summary>
      static List<Dictionary<string, object>> Rows(IVsDataReader reader)
      {
         var rows = new List<Dictionary<string, object>>();
         while (reader.Read())
         {
            var row = new Dictionary<string, object>();
            for (int i = 0; i < reader.ItemCount; i++)
               row[reader.GetItemName(i)] = reader.GetItem(i);
            rows.Add(row);
         }
         return rows;
      }

      [Fact]
      public void SourceInformationComesFromTheConnection()
      {
         // The connection is not opened here. Reading DefaultCatalog must open it through
         // host.Open. "postgres", which differs from the host's "db", shows the catalog comes from
         // the connection's Database.
         using (var connection = new MelnoliaConnection(Host.Live))
         {
            var host = new Host { Connection = connection };
            IVsDataSourceInformation info = new SDataSourceInformation { Site = host };

            Assert.Equal("\"", info["IdentifierOpenQuote"]);
            Assert.Equal("\"", info["IdentifierCloseQuote"]);
            Assert.Equal(".", info["CatalogSeparator"]);
            Assert.Equal(true, info["SchemaSupported"]);
            Assert.Equal(true, info["SupportsQuotedIdentifierParts"]);
            Assert.Equal("postgres", info["DefaultCatalog"]);
            Assert.Equal(DataConnectionState.Open, host.State);
            Assert.Equal(0, host.Locks);
         }
      }

      [Fact]
      public void SelectorListsForeignKeysAndTheirColumns()
      {
         using (var connection = new MelnoliaConnection(Host.Live))
         {
            connection.Open();
            // The child is dropped first because its foreign key references the parent.
            Execute(connection, "drop table if exists ddex_child");
            Execute(connection, "drop table if exists ddex_parent");
            Execute(connection, "create table ddex_parent (id int primary key)");
            Execute(connection, "create table ddex_child (id int primary key, parent_id int constraint ddex_fk references ddex_parent (id))");
            IVsDataObjectSelector selector = new MelnoliaObjectSelector { Site = new Host { Connection = connection } };

            // The restrictions are catalog (null), schema and table.
            var key = Assert.Single(Rows(selector.SelectObjects("ForeignKey", new object[] { null, "public", "ddex_child" }, null, null)));
            Assert.Equal("ddex_fk", key["Name"]);
            Assert.Equal("ddex_parent", key["ReferencedTableName"]);
            Assert.Equal("ddex_child", key["Table"]);

            // "DDEX_FK" differs in case from the constraint name, yet one row is expected, so the
            // selector matches this restriction without regard to case. "other" matches nothing.
            var column = Assert.Single(Rows(selector.SelectObjects("ForeignKeyColumn", new object[] { null, "public", "ddex_child", "DDEX_FK" }, null, null)));
            Assert.Equal("parent_id", column["Name"]);
            Assert.Equal("id", column["ReferencedColumnName"]);
            Assert.Equal((short)1, column["Ordinal"]);
            Assert.Empty(Rows(selector.SelectObjects("ForeignKeyColumn", new object[] { null, "public", "ddex_child", "other" }, null, null)));
         }
      }
   }

   public class InstallerTests
   {
      /// <summary>
      /// The installer is run from a "VS2015" folder, and the test expects its keys under this 14.0
      /// key.
      /// </summary>
      const string VsKey = @"SOFTWARE\Microsoft\VisualStudio\14.0";

      /// <summary>The installer takes the Visual Studio version from the name of its assembly's folder.</summary>
      static Installer InstallerIn(string folder)
      {
         // Each call uses a new temporary folder, so the copied DLL never clashes with an earlier
         // one.
         string dir = Path.Combine(Path.GetTempPath(), "ddex-" + Guid.NewGuid().ToString("N"), folder);
         Directory.CreateDirectory(dir);
         string dll = Path.Combine(dir, "Melnolia.Data.DDEX.dll");
         File.Copy(typeof(MelnoliaDDEXInstaller).Assembly.Location, dll);
         // LoadFile loads the copy, so the installer's assembly location lies in the named folder.
         // The type is created from that copy by its full name.
         var installer = (Installer)Activator.CreateInstance(Assembly.LoadFile(dll).GetType(typeof(MelnoliaDDEXInstaller).FullName));
         installer.Context = new InstallContext();
         return installer;
      }

      [Fact]
      public void InstallRegistersTheProviderForTheFolderVersionAndUninstallRemovesIt()
      {
         // Mono's registry is pointed at an unused temporary path, and the Visual Studio key is
         // created with empty DataProviders and DataSources keys for the installer to write under.
         Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "ddex-registry-" + Guid.NewGuid().ToString("N")));
         using (RegistryKey vs = Registry.LocalMachine.CreateSubKey(VsKey))
         {
            vs.CreateSubKey("DataProviders").Close();
            vs.CreateSubKey("DataSources").Close();
         }
         string provider = VsKey + @"\DataProviders\{6CED81E2-A77E-400D-9555-B9F60628C11C}";
         string source = VsKey + @"\DataSources\{3C74D402-B448-4664-ACC6-C98A408080C8}";
         var state = new Hashtable();
         Installer installer = InstallerIn("VS2015");

         // The same state Hashtable is passed to Install and Uninstall.
         installer.Install(state);
         using (RegistryKey objects = Registry.LocalMachine.OpenSubKey(provider + @"\SupportedObjects"))
         {
            // Every subkey whose default value names a "Melnolia." type must resolve in the
            // assembly, and the XML resources it names must be embedded.
            Assert.Equal(typeof(SDataObjectIdentifierResolver).FullName, objects.OpenSubKey("IVsObjectIdentifierResolver").GetValue(""));
            foreach (string name in objects.GetSubKeyNames())
            {
               string type = objects.OpenSubKey(name).GetValue("") as string;
               if (type != null && type.StartsWith("Melnolia."))
                  Assert.NotNull(typeof(MelnoliaDDEXInstaller).Assembly.GetType(type));
            }
            foreach (string support in new[] { "IVsDataObjectSupport", "IVsDataViewSupport" })
               Assert.NotNull(typeof(MelnoliaDDEXInstaller).Assembly.GetManifestResourceInfo((string)objects.OpenSubKey(support).GetValue("XmlResource")));
         }
         Assert.Equal("{6CED81E2-A77E-400D-9555-B9F60628C11C}", Registry.LocalMachine.OpenSubKey(source).GetValue("DefaultProvider"));

         // Uninstall removes the provider and source keys but keeps their parent DataProviders
         // key.
         installer.Uninstall(state);
         Assert.Null(Registry.LocalMachine.OpenSubKey(provider));
         Assert.Null(Registry.LocalMachine.OpenSubKey(source));
         Assert.NotNull(Registry.LocalMachine.OpenSubKey(VsKey + @"\DataProviders"));

         // A fresh state is used for a second Install, and Rollback of that install removes the
         // provider key again.
         state = new Hashtable();
         installer.Install(state);
         Assert.NotNull(Registry.LocalMachine.OpenSubKey(provider));
         installer.Rollback(state);
         Assert.Null(Registry.LocalMachine.OpenSubKey(provider));
      }

      [Fact]
      public void InstallFailsInAFolderNamingNoVisualStudio()
      {
         // "plugins" names no Visual Studio version, so Install throws InstallException.
         Assert.Throws<InstallException>(() => InstallerIn("plugins").Install(new Hashtable()));
      }
   }
}
