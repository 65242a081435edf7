/*
 * Drives the provider's ADO.NET surface against a live server reached through
 * CommandTests.ConnectionString. It covers adapter fill and update with builder-made commands,
 * identifier quoting, GetSchema collections and restrictions, bulk load through the copy stream,
 * and the provider factory. Tests open their own connection and recreate their tables with
 * drop-if-exists, so a rerun starts from the same state. Adapter builds the three-row table that
 * the two adapter tests edit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using Melnolia.Data.MelnoliaClient;
using Xunit;

namespace Melnolia.Data.Tests
{
	/// <summary>
	/// Data adapter, command builder, GetSchema, copy stream and provider factory against the server
	/// stand-in (connection settings as in CommandTests).
	/// </summary>
	public class SchemaTests
	{
		/// <summary>
		/// Returns an already opened connection; callers dispose it through using.
		/// </summary>
		private static MelnoliaConnection Open()
		{
			var connection = new MelnoliaConnection(CommandTests.ConnectionString());
			connection.Open();
			return connection;
		}

		private static void NonQuery(MelnoliaConnection c, string sql)
		{
			using (MelnoliaCommand command = new MelnoliaCommand(sql, c))
			{
				command.ExecuteNonQuery();
			}
		}

		private static MelnoliaDataAdapter Adapter(MelnoliaConnection c, string table)
		{
			// Dropping first makes every run start from rows 1 a 1.50, 2 b 2.50, 3 c 3.50. The
			// primary key gives the builder a key for its WHERE clauses.
			NonQuery(c, "drop table if exists " + table + "; create table " + table + " (id int primary key, name varchar(20), amount numeric(10,2));"
				+ "insert into " + table + " values (1, 'a', 1.50), (2, 'b', 2.50), (3, 'c', 3.50)");
			var adapter = new MelnoliaDataAdapter(new MelnoliaCommand("select * from " + table + " order by id", c));
			// The builder object is not kept. Later Update calls still succeed with no update,
			// insert or delete command set by hand, so linking it through DataAdapter is all the
			// adapter needs.
			new MelnoliaCommandBuilder { DataAdapter = adapter };
			return adapter;
		}

		[Fact]
		public void AdapterFillsAndUpdatesAddedChangedAndDeletedRowsWithBuilderCommands()
		{
			using (MelnoliaConnection c = Open())
			{
				MelnoliaDataAdapter adapter = Adapter(c, "schema_adapter");
				var events = new List<string>();
				adapter.RowUpdating += (s, e) => events.Add("ing " + e.StatementType);
				adapter.RowUpdated += (s, e) => events.Add("ed " + e.StatementType + " " + e.RecordsAffected);
				var data = new DataSet();
				// Fill returns the number of rows loaded. The int and numeric columns come back as
				// long and decimal, as the ItemArray check shows.
				Assert.Equal(3, adapter.Fill(data, "t"));
				DataTable table = data.Tables["t"];
				Assert.Equal(new object[] { 2L, "b", 2.50m }, table.Rows[1].ItemArray);

				// The builder's commands reuse their parameters from row to row.
				table.Rows[0]["name"] = "z";
				table.Rows[0]["amount"] = 9.75m;
				table.Rows[1]["name"] = "y";
				table.Rows[2].Delete();
				table.Rows.Add(4, "d", 4.25m);
				// Four changed rows give four statements, run in row order: two updates, the
				// delete, then the insert. Each raises RowUpdating, then RowUpdated with one
				// record affected.
				Assert.Equal(4, adapter.Update(data, "t"));
				Assert.Equal(new[] { "ing Update", "ed Update 1", "ing Update", "ed Update 1", "ing Delete", "ed Delete 1", "ing Insert", "ed Insert 1" }, events);

				NonQuery(c, "update schema_adapter set name = 'other' where id = 2");
				table.Rows[1]["amount"] = 0m;
				// Another session changed row 2's name, so the builder's update, which matches the
				// values the row last held, finds no row and raises DBConcurrencyException instead
				// of overwriting.
				Assert.Throws<DBConcurrencyException>(() => adapter.Update(data, "t"));

				var again = new DataTable();
				adapter.Fill(again);
				// Row 2 still has 'other' and 2.50 because the failed update wrote nothing; row 3
				// is gone and row 4 was inserted.
				Assert.Equal("1 z 9.75|2 other 2.50|4 d 4.25", string.Join("|", again.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray))));
			}
		}

		[Theory]
		[InlineData(1)]
		[InlineData(5)]
		public void BuilderCommandsDetectARowChangedSinceFill(int batchSize)
		{
			using (MelnoliaConnection c = Open())
			{
				MelnoliaDataAdapter adapter = Adapter(c, "schema_conflict" + batchSize);
				// Batches group by the adapter's own commands unless kept in row order.
				adapter.StrictBatchOrdering = true;
				// Size 1 sends rows one at a time and size 5 groups them; both must report the
				// conflict the same way.
				adapter.UpdateBatchSize = batchSize;
				var table = new DataTable();
				adapter.Fill(table);
				NonQuery(c, "update schema_conflict" + batchSize + " set name = 'other' where id = 1");
				table.Rows[0]["name"] = "mine";
				// The first Update stops at the conflict on row 0, and the row stays modified.
				Assert.Throws<DBConcurrencyException>(() => adapter.Update(table));
				table.Rows[1].Delete();
				adapter.ContinueUpdateOnError = true;
				// With ContinueUpdateOnError, the retried row 0 is marked with an error instead of
				// throwing, the delete still runs, and Update reports one row.
				Assert.Equal(1, adapter.Update(table));
				Assert.True(table.Rows[0].HasErrors);
			}
		}

		[Fact]
		public void QuoteIdentifierEscapesQuotesAndUnquoteReverses()
		{
			var builder = new MelnoliaCommandBuilder();
			// An embedded double quote is escaped with a backslash, and an already escaped one is
			// not escaped twice. UnquoteIdentifier drops the escape; given a lone opening quote,
			// it just strips it.
			Assert.Equal("\"a\\\"b\"", builder.QuoteIdentifier("a\"b"));
			Assert.Equal("\"a\\\"b\"", builder.QuoteIdentifier("a\\\"b"));
			Assert.Equal("a\"b", builder.UnquoteIdentifier("\"a\\\"b\""));
			Assert.Equal("name", builder.UnquoteIdentifier("\"name"));
		}

		[Fact]
		public void EveryListedCollectionAnswersWithItsRestrictionCount()
		{
			using (MelnoliaConnection c = Open())
			{
				DataTable collections = c.GetSchema();
				DataTable restrictions = c.GetSchema(DbMetaDataCollectionNames.Restrictions);
				string[] names = collections.Rows.Cast<DataRow>().Select(r => (string)r[0]).ToArray();
				Assert.DoesNotContain("Statistics", names);
				Assert.DoesNotContain("Procedures", restrictions.Rows.Cast<DataRow>().Select(r => (string)r[0]));
				foreach (DataRow row in collections.Rows)
				{
					string name = (string)row[0];
					if (name != DbMetaDataCollectionNames.MetaDataCollections)
						Assert.Equal((int)row[1], restrictions.Select("CollectionName = '" + name + "'").Length);
					Assert.Equal(name, c.GetSchema(name).TableName);
				}

				DataRow info = c.GetSchema(DbMetaDataCollectionNames.DataSourceInformation).Rows[0];
				using (var version = new MelnoliaCommand("select current_setting('server_version_num')::int", c))
				{
					long number = Convert.ToInt64(version.ExecuteScalar());
					// server_version_num packs the version into one number. For example, 160002
					// gives 160002/10000 = 16 and 160002%100 = 2, so the product version must
					// start with "16.2.".
					Assert.StartsWith(number / 10000 + "." + number % 100 + ".", (string)info[DbMetaDataColumnNames.DataSourceProductVersion]);
				}
				DataRow varchar = c.GetSchema(DbMetaDataCollectionNames.DataTypes).Select("TypeName = 'Varchar'").Single();
				Assert.Equal(typeof(string).FullName, varchar[DbMetaDataColumnNames.DataType]);
				Assert.Contains("SELECT", c.GetSchema(DbMetaDataCollectionNames.ReservedWords).Rows.Cast<DataRow>().Select(r => r[0]));
				Assert.Equal("\"", c.GetSchema("ExtraDataSourceInformation").Rows[0]["IdentifierOpenQuote"]);
				Assert.Contains("postgres", c.GetSchema("CatalogsOnly").Rows.Cast<DataRow>().Select(r => r[0]));
				// Tables is called with two restrictions here and is rejected with
				// ArgumentException. An unknown collection name raises
				// ArgumentOutOfRangeException.
				Assert.Throws<ArgumentException>(() => c.GetSchema("Tables", new string[2]));
				Assert.Throws<ArgumentOutOfRangeException>(() => c.GetSchema("NoSuchCollection"));
			}
		}

		[Fact]
		public void RestrictionsFilterTablesColumnsAndKeys()
		{
			using (MelnoliaConnection c = Open())
			{
				// The child table and the view are dropped first because both depend on
				// schema_parent.
				NonQuery(c, "drop table if exists schema_child; drop view if exists schema_view; drop table if exists schema_parent;"
					+ "create table schema_parent (id int primary key, name varchar(20) not null);"
					+ "create table schema_child (id int, pid int references schema_parent (id) on delete cascade);"
					+ "create view schema_view as select id from schema_parent");

				// Restriction values act as LIKE patterns, so the underscore is escaped to match
				// only itself. The table type is given as a quoted literal.
				DataTable views = c.GetSchema("Tables", new[] { null, "public", "schema\\_%", "'VIEW'" });
				Assert.Equal("schema_view", views.Rows.Cast<DataRow>().Single()["TABLE_NAME"]);
				DataTable tables = c.GetSchema("Tables", new[] { null, null, "schema\\_par%", null });
				Assert.Equal(new object[] { "postgres", "public", "schema_parent", "TABLE", DBNull.Value }, tables.Rows.Cast<DataRow>().Single().ItemArray);

				DataTable columns = c.GetSchema("Columns", new[] { null, "public", "schema_parent", null });
				Assert.Equal("id name", string.Join(" ", columns.Rows.Cast<DataRow>().Select(r => r["COLUMN_NAME"])));
				// The second column, name, reports its declared length 20 and NO for nullable
				// because of the not null constraint.
				Assert.Equal(new object[] { (short)12, 20, "NO" }, new[] { columns.Rows[1]["DATA_TYPE"], columns.Rows[1]["COLUMN_SIZE"], columns.Rows[1]["IS_NULLABLE"] });
				// An unmatched column restriction yields an empty table, not an error.
				Assert.Empty(c.GetSchema("Columns", new[] { null, null, "schema_parent", "nosuch" }).Rows);

				DataRow key = c.GetSchema("PrimaryKeys", new[] { null, null, "schema_parent" }).Rows.Cast<DataRow>().Single();
				Assert.Equal("id schema_parent_pkey", key["COLUMN_NAME"] + " " + key["PK_NAME"]);
				// Restricting the third slot to schema_parent finds the key that references it, so
				// the row describes schema_child.pid.
				DataRow foreign = c.GetSchema("ForeignKeys", new[] { null, null, "schema_parent", null, null, null }).Rows.Cast<DataRow>().Single();
				Assert.Equal("schema_child pid 0", foreign["FKTABLE_NAME"] + " " + foreign["FKCOLUMN_NAME"] + " " + foreign["DELETE_RULE"]);
			}
		}

		[Fact]
		public void CopyStreamLoadsRowsAndReportsRejectedOnes()
		{
			using (MelnoliaConnection c = Open())
			{
				NonQuery(c, "drop table if exists schema_copy; create table schema_copy (id int primary key, name varchar(5))");
				var copy = new MelnoliaCopyStream(c, "copy schema_copy from stdin delimiter '|'");
				// The two streams are read one after another as one input. Rejects numbers rows
				// across both: row 2 has a non-integer id, row 4 repeats key 1, and row 5 is
				// longer than varchar(5). The final row needs no trailing newline.
				copy.AddStream(new MemoryStream(Encoding.UTF8.GetBytes("1|a\nx|b\n2|c\n")), true);
				copy.AddStream(new MemoryStream(Encoding.UTF8.GetBytes("1|dup\n3|toolong\n4|d")), true);
				copy.Start();
				Assert.Equal(new long[] { 2, 4, 5 }, copy.Rejects);
				// Finish returns the rows actually loaded: 3 of the 6.
				Assert.Equal(3, copy.Finish());
				using (var command = new MelnoliaCommand("select string_agg(name, ',' order by id) from schema_copy", c))
					Assert.Equal("a,c,d", command.ExecuteScalar());
				// A statement that is not a COPY is refused when the stream is constructed.
				Assert.Throws<MelnoliaException>(() => new MelnoliaCopyStream(c, "insert into schema_copy values (5, 'e')"));
			}
		}

		[Fact]
		public void FactoryMakesEveryProviderObject()
		{
			DbProviderFactory factory = MelnoliaObjectFactory.Instance;
			DbConnectionStringBuilder settings = factory.CreateConnectionStringBuilder();
			settings.ConnectionString = CommandTests.ConnectionString();
			using (DbConnection connection = factory.CreateConnection())
			{
				connection.ConnectionString = settings.ConnectionString;
				connection.Open();
				DbCommand command = factory.CreateCommand();
				command.Connection = connection;
				command.CommandText = "select @x + 1 as y";
				DbParameter parameter = factory.CreateParameter();
				// The name is given without "@" and still binds to the @x marker in the command
				// text.
				parameter.ParameterName = "x";
				parameter.Value = 41;
				command.Parameters.Add(parameter);
				DbDataAdapter adapter = factory.CreateDataAdapter();
				adapter.SelectCommand = command;
				var table = new DataTable();
				adapter.Fill(table);
				Assert.Equal(42L, Convert.ToInt64(table.Rows[0]["y"]));
				Assert.IsType<MelnoliaCommandBuilder>(factory.CreateCommandBuilder());
				// GetFactory on the open connection yields the same Instance the test started
				// from.
				Assert.Same(factory, DbProviderFactories.GetFactory(connection));
			}
		}
	}
}
