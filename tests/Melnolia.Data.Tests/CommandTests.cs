/*
 * Exercises the provider's connection, command, reader, parameter and transaction types against a
 * running server chosen by environment variables. Helpers build the connection string, open
 * connections, run one statement as a non-query or a scalar, and recreate a named table for each
 * test. Server unwraps the DSIException that the provider nests inside MelnoliaException, exposing
 * the server's error code. Every test opens its own connections in using blocks, so only the
 * server's tables are shared between tests, and each table is dropped and recreated before use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using Melnolia.Data.Internal.ADO.Net;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.MelnoliaClient;
using Xunit;

namespace Melnolia.Data.Tests
{
	/// <summary>
	/// Commands, readers, parameters and transactions through the provider against the server
	/// stand-in (scripts/server-start); host and port from MELNOLIA_HOST / MELNOLIA_PORT.
	/// </summary>
	public class CommandTests
	{
		/// <summary>
		/// Each part falls back to a default when its variable is unset. extra follows the trailing
		/// ';' and so adds options such as "BinaryTransfer=false" or "AutoCommit=false".
		/// </summary>
		internal static string ConnectionString(string extra = "")
		{
			string host = Environment.GetEnvironmentVariable("MELNOLIA_HOST") ?? "127.0.0.1";
			string port = Environment.GetEnvironmentVariable("MELNOLIA_PORT") ?? "5433";
			string password = Environment.GetEnvironmentVariable("MELNOLIA_PASSWORD") ?? "melnolia";
			return "Host=" + host + ";Port=" + port + ";Database=postgres;User=postgres;Password=" + password + ";" + extra;
		}

		private static MelnoliaConnection Open(string extra = "")
		{
			var connection = new MelnoliaConnection(ConnectionString(extra));
			connection.Open();
			return connection;
		}

		private static int NonQuery(MelnoliaConnection c, string sql)
		{
			// The command is disposed after the run. The result is the count the provider reports,
			// which is -1 for statements without a row count, as the first test shows.
			using (MelnoliaCommand command = c.CreateCommand())
			{
				command.CommandText = sql;
				return command.ExecuteNonQuery();
			}
		}

		private static object Scalar(MelnoliaConnection c, string sql)
		{
			// Returns the first column of the first row. That is null when there is no row and
			// DBNull.Value when the value is SQL null, as the tests below show.
			using (MelnoliaCommand command = new MelnoliaCommand(sql, c))
			{
				return command.ExecuteScalar();
			}
		}

		/// <summary>A fresh table per test, so the tests can run side by side.</summary>
		private static string Table(MelnoliaConnection c, string name, string columns)
		{
			// Drop and create go in one command text and run as a compound statement; the name is
			// returned so callers can use it inline.
			NonQuery(c, "drop table if exists " + name + "; create table " + name + " (" + columns + ")");
			return name;
		}

		private static DSIException Server(MelnoliaException ex)
		{
			// Fails the test unless the inner exception is a DSIException, and returns it typed so
			// that CustomErrorCode can be read.
			return Assert.IsAssignableFrom<DSIException>(ex.InnerException);
		}

		[Fact]
		public void NonQueryCountsRowsAndScalarReadsOneValue()
		{
			using (MelnoliaConnection c = Open())
			{
				// DDL reports -1, while DML reports the rows touched: 3 inserted, 2 updated (i = 2
				// and 3), 1 deleted (i = 1).
				Assert.Equal(-1, NonQuery(c, "drop table if exists cmd_counts"));
				Assert.Equal(-1, NonQuery(c, "create table cmd_counts (i int, s varchar(10))"));
				Assert.Equal(3, NonQuery(c, "insert into cmd_counts values (1, 'a'), (2, 'b'), (3, null)"));
				Assert.Equal(2, NonQuery(c, "update cmd_counts set s = 'z' where i > 1"));
				Assert.Equal(1, NonQuery(c, "delete from cmd_counts where i = 1"));
				// count(*) comes back as a long. After the delete both remaining rows hold 'z', so
				// the first by i is 'z', and a query with no row gives null, not DBNull.
				Assert.Equal(2L, Scalar(c, "select count(*) from cmd_counts"));
				Assert.Equal("z", Scalar(c, "select s from cmd_counts order by i"));
				Assert.Null(Scalar(c, "select i from cmd_counts where i < 0"));
			}
		}

		/// <summary>
		/// One row of seventeen columns, one for each server type, plus a null int and a false
		/// boolean. The aliases a to q give ordinals 0 to 16.
		/// </summary>
		private const string AllTypes =
			"select 7::int2 a, -8::int4 b, 9000000000::int8 c, 1.5::float4 d, -2.25::float8 e, -12.345::numeric(10,3) f," +
			" 'x y'::varchar g, 'ab'::char(3) h, true i, date '2024-02-29' j, time '13:14:15.5' k," +
			" timestamp '1970-01-02 03:04:05.678' l, timestamptz '2024-01-02 03:04:05+00' m," +
			" interval '1 day 02:03:04.5' n, '\\x0102ff'::bytea o, null::int p, false q";

		private static void ReadsEveryType(string extra)
		{
			using (MelnoliaConnection c = Open(extra))
			using (MelnoliaCommand command = new MelnoliaCommand(AllTypes, c))
			using (MelnoliaDataReader r = command.ExecuteReader())
			{
				// Run with binary and with text transfer; both must decode each type to the same
				// .NET value.
				Assert.True(r.HasRows);
				Assert.True(r.Read());
				Assert.Equal(17, r.FieldCount);
				Assert.Equal((short)7, r.GetInt16(0));
				Assert.Equal(-8, r.GetInt32(1));
				Assert.Equal(9000000000L, r.GetInt64(2));
				Assert.Equal(1.5f, r.GetFloat(3));
				Assert.Equal(-2.25, r.GetDouble(4));
				Assert.Equal(-12.345m, r.GetDecimal(5));
				Assert.Equal("x y", r.GetString(6));
				// char(3) is blank-padded to "ab ", and GetChar returns its first character.
				Assert.Equal("ab ", r.GetString(7));
				Assert.Equal('a', r.GetChar(7));
				Assert.True(r.GetBoolean(8));
				Assert.False(r.GetBoolean(16));
				Assert.Equal(new DateTime(2024, 2, 29), r.GetDateTime(9));
				// A time value is read through GetDateTime, so only its TimeOfDay is compared.
				Assert.Equal(new TimeSpan(0, 13, 14, 15, 500), r.GetDateTime(10).TimeOfDay);
				Assert.Equal(new DateTime(1970, 1, 2, 3, 4, 5, 678), r.GetDateTime(11));
				Assert.Equal(new DateTimeOffset(2024, 1, 2, 3, 4, 5, TimeSpan.Zero), r.GetDateTimeOffset(12));
				Assert.Equal(new TimeSpan(1, 2, 3, 4, 500), r.GetInterval(13));
				// bytea comes back as byte[]. GetBytes from offset 1 copies two bytes, {2, 255},
				// and returns that count.
				Assert.Equal(new byte[] { 1, 2, 255 }, (byte[])r.GetValue(14));
				var buffer = new byte[2];
				Assert.Equal(2L, r.GetBytes(14, 1, buffer, 0, 2));
				Assert.Equal(new byte[] { 2, 255 }, buffer);
				Assert.True(r.IsDBNull(15));
				Assert.Equal(DBNull.Value, r.GetValue(15));
				// Field types are reported widened: the int2 column reports long, even though
				// GetInt16 reads it.
				Assert.Equal(typeof(long), r.GetFieldType(0));
				Assert.Equal(typeof(decimal), r.GetFieldType(5));
				Assert.Equal(typeof(DateTime), r.GetFieldType(11));
				Assert.Equal(typeof(TimeSpan), r.GetFieldType(13));
				Assert.Equal(typeof(byte[]), r.GetFieldType(14));
				Assert.Equal(13, r.GetOrdinal("n"));
				Assert.Equal("Timestamp", r.GetDataTypeName(11));
				// A typed getter on a null value throws instead of returning a default.
				Assert.Throws<InvalidCastException>(() => r.GetInt32(15));
				Assert.False(r.Read());
			}
		}

		[Fact]
		public void ReaderTypedGettersWithBinaryTransfer()
		{
			ReadsEveryType("");
		}

		[Fact]
		public void ReaderTypedGettersWithTextTransfer()
		{
			ReadsEveryType("BinaryTransfer=false");
		}

		[Fact]
		public void SchemaTableDescribesColumns()
		{
			using (MelnoliaConnection c = Open())
			{
				Table(c, "cmd_schema", "i int not null, v varchar(10), n numeric(8,2)");
				using (MelnoliaCommand command = new MelnoliaCommand("select i, v, n from cmd_schema", c))
				using (MelnoliaDataReader r = command.ExecuteReader())
				{
					// The schema table has one row per column, in select order. The int column
					// reports long, varchar carries its size 10, numeric its precision 8 and scale
					// 2, and each row names the base table.
					DataTable schema = r.GetSchemaTable();
					Assert.Equal(new[] { "i", "v", "n" }, new[] { schema.Rows[0]["ColumnName"], schema.Rows[1]["ColumnName"], schema.Rows[2]["ColumnName"] });
					Assert.Equal(typeof(long), schema.Rows[0]["DataType"]);
					Assert.Equal(typeof(string), schema.Rows[1]["DataType"]);
					Assert.Equal(10, schema.Rows[1]["ColumnSize"]);
					Assert.Equal(typeof(decimal), schema.Rows[2]["DataType"]);
					Assert.Equal((short)8, Convert.ToInt16(schema.Rows[2]["NumericPrecision"]));
					Assert.Equal((short)2, Convert.ToInt16(schema.Rows[2]["NumericScale"]));
					Assert.Equal("cmd_schema", schema.Rows[0]["BaseTableName"]);
					// The table is empty, so the reader has no row.
					Assert.False(r.Read());
				}
			}
		}

		[Fact]
		public void NextResultWalksCompoundStatement()
		{
			using (MelnoliaConnection c = Open())
			{
				Table(c, "cmd_multi", "i int");
				// Three statements give three results: a one-column row, a two-column row, then
				// the insert, whose result has no rows and reports 2 records affected.
				using (MelnoliaCommand command = new MelnoliaCommand("select 1 a; select 'two' b, 3 c; insert into cmd_multi values (4), (5)", c))
				using (MelnoliaDataReader r = command.ExecuteReader())
				{
					Assert.True(r.Read());
					Assert.Equal(1L, r.GetInt64(0));
					Assert.True(r.NextResult());
					Assert.Equal(2, r.FieldCount);
					Assert.True(r.Read());
					Assert.Equal("two", r.GetString(0));
					Assert.Equal(3, r.GetInt32(1));
					Assert.False(r.Read());
					Assert.True(r.NextResult());
					Assert.Equal(2, r.RecordsAffected);
					Assert.False(r.NextResult());
				}
				Assert.Equal(2L, Scalar(c, "select count(*) from cmd_multi"));
			}
		}

		[Fact]
		public void ParametersByEveryMarkerTypedUntypedAndNull()
		{
			using (MelnoliaConnection c = Open())
			{
				Table(c, "cmd_params", "i int, s varchar(20), d numeric(10,2), t timestamp, b bytea, f float");
				// Positional '?' markers bind in the order the parameters are added.
				using (MelnoliaCommand command = new MelnoliaCommand("insert into cmd_params values (?, ?, ?, ?, ?, ?)", c))
				{
					command.Parameters.Add(new MelnoliaParameter("p1", MelnoliaType.BigInt, 5));
					command.Parameters.Add(new MelnoliaParameter("p2", MelnoliaType.VarChar, "it's"));
					command.Parameters.Add(new MelnoliaParameter("p3", MelnoliaType.Numeric, 12.34m));
					command.Parameters.Add(new MelnoliaParameter("p4", MelnoliaType.DateTime, new DateTime(2024, 5, 6, 7, 8, 9, 123)));
					command.Parameters.Add(new MelnoliaParameter("p5", MelnoliaType.VarBinary, new byte[] { 1, 0, 3 }));
					command.Parameters.Add(new MelnoliaParameter("p6", MelnoliaType.Double, 1.25));
					Assert.Equal(1, command.ExecuteNonQuery());
				}
				// Named '@' markers bind by name: f is added first, yet it lands in the last
				// column. These parameters are given only a value and no type.
				using (MelnoliaCommand command = new MelnoliaCommand("insert into cmd_params values (@i, @s, @d, @t, @b, @f)", c))
				{
					command.Parameters.Add(new MelnoliaParameter("f", -0.5));
					command.Parameters.Add(new MelnoliaParameter("i", (object)6));
					command.Parameters.Add(new MelnoliaParameter("s", "w"));
					command.Parameters.Add(new MelnoliaParameter("d", 1.5m));
					command.Parameters.Add(new MelnoliaParameter("t", new DateTime(2020, 1, 1)));
					command.Parameters.Add(new MelnoliaParameter("b", new byte[] { 9 }));
					Assert.Equal(1, command.ExecuteNonQuery());
				}
				// ':' markers work as well, and DBNull.Value stores SQL null with or without a
				// type.
				using (MelnoliaCommand command = new MelnoliaCommand("insert into cmd_params (i, s, d) values (:i, :s, :d)", c))
				{
					command.Parameters.Add(new MelnoliaParameter("i", (object)7));
					command.Parameters.Add(new MelnoliaParameter("s", DBNull.Value));
					command.Parameters.Add(new MelnoliaParameter("d", MelnoliaType.Numeric, DBNull.Value));
					Assert.Equal(1, command.ExecuteNonQuery());
				}
				// Rows come back in i order 5, 6, 7, and the apostrophe in "it's" survives the
				// round trip.
				using (MelnoliaCommand command = new MelnoliaCommand("select i, s, d, t, b, f from cmd_params where i >= @min order by i", c))
				{
					command.Parameters.Add(new MelnoliaParameter("min", (object)5));
					using (MelnoliaDataReader r = command.ExecuteReader())
					{
						Assert.True(r.Read());
						Assert.Equal("it's", r.GetString(1));
						Assert.Equal(12.34m, r.GetDecimal(2));
						Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9, 123), r.GetDateTime(3));
						Assert.Equal(new byte[] { 1, 0, 3 }, (byte[])r.GetValue(4));
						Assert.Equal(1.25, r.GetDouble(5));
						Assert.True(r.Read());
						Assert.Equal(6, r.GetInt32(0));
						Assert.Equal(new byte[] { 9 }, (byte[])r.GetValue(4));
						Assert.Equal(-0.5, r.GetDouble(5));
						Assert.True(r.Read());
						Assert.True(r.IsDBNull(1));
						Assert.True(r.IsDBNull(2));
						Assert.False(r.Read());
					}
				}
				// A marker without a matching parameter fails with a DataException that names it.
				using (MelnoliaCommand command = new MelnoliaCommand("select @min, @missing", c))
				{
					command.Parameters.Add(new MelnoliaParameter("min", (object)5));
					Assert.Contains("parameter 'missing'", Assert.Throws<DataException>(() => command.ExecuteScalar()).Message);
				}
			}
		}

		[Fact]
		public void PreparedCommandRunsAgainWithNewValues()
		{
			using (MelnoliaConnection c = Open())
			{
				Table(c, "cmd_prep", "i int, s varchar(10)");
				using (MelnoliaCommand command = new MelnoliaCommand("insert into cmd_prep values (@i, @s)", c))
				{
					// The parameters are created without values, added once and prepared. Each
					// loop run only assigns new values and executes again, and k = 2 stores null.
					var i = new MelnoliaParameter("i", MelnoliaType.BigInt);
					var s = new MelnoliaParameter("s", MelnoliaType.VarChar);
					command.Parameters.Add(i);
					command.Parameters.Add(s);
					command.Prepare();
					for (int k = 1; k <= 3; k++)
					{
						i.Value = k;
						s.Value = k == 2 ? (object)DBNull.Value : "v" + k;
						Assert.Equal(1, command.ExecuteNonQuery());
					}
				}
				using (MelnoliaCommand query = new MelnoliaCommand("select s from cmd_prep where i = ?", c))
				{
					// Each run of the prepared query picks up the changed value. Row 2's null
					// comes back as DBNull.Value because a row exists.
					var i = new MelnoliaParameter("i", MelnoliaType.BigInt, 1);
					query.Parameters.Add(i);
					query.Prepare();
					Assert.Equal("v1", query.ExecuteScalar());
					i.Value = 3;
					Assert.Equal("v3", query.ExecuteScalar());
					i.Value = 2;
					Assert.Equal(DBNull.Value, query.ExecuteScalar());
				}
			}
		}

		[Fact]
		public void BatchOfParameterSetsReturnsOneCountEach()
		{
			using (MelnoliaConnection c = Open())
			{
				Table(c, "cmd_batch", "i int, s varchar(10)");
				using (MelnoliaCommand command = new MelnoliaCommand("update cmd_batch set s = ? where i <= ?", c))
				{
					NonQuery(c, "insert into cmd_batch values (1, null), (2, null), (3, null)");
					// The command's own values, '' and 0, would match no row with i <= 0; the
					// counts show that each set's values are used instead.
					command.Parameters.Add(new MelnoliaParameter("s", MelnoliaType.VarChar, ""));
					command.Parameters.Add(new MelnoliaParameter("i", MelnoliaType.BigInt, 0));
					// Set k binds "b"+k and k, so it updates the rows with i <= k and the counts
					// are 1, 2 and 3.
					var sets = new List<SParameterCollection>();
					for (int k = 1; k <= 3; k++)
					{
						var set = new MelnoliaParameterCollection();
						set.Add(new MelnoliaParameter("s", MelnoliaType.VarChar, "b" + k));
						set.Add(new MelnoliaParameter("i", MelnoliaType.BigInt, k));
						sets.Add(set);
					}
					Assert.Equal(new[] { 1, 2, 3 }, command.ExecuteNonQueryBatch(sets));
				}
				// The last set touched every row, so all rows hold "b3" and so does the minimum.
				Assert.Equal("b3", Scalar(c, "select min(s) from cmd_batch"));
			}
		}

		[Fact]
		public void TransactionsCommitRollbackAndIsolationLevels()
		{
			using (MelnoliaConnection c = Open())
			using (MelnoliaConnection other = Open())
			{
				Table(c, "cmd_tx", "i int");
				// The insert runs on c inside the transaction and stays invisible to the second
				// connection until Commit.
				MelnoliaTransaction tx = c.BeginTransaction();
				NonQuery(c, "insert into cmd_tx values (1)");
				Assert.Equal(0L, Scalar(other, "select count(*) from cmd_tx"));
				tx.Commit();
				Assert.Equal(1L, Scalar(other, "select count(*) from cmd_tx"));

				// Inside the transaction c sees its own second row. After Rollback only the
				// committed row is left, and the finished transaction cannot be committed.
				tx = c.BeginTransaction();
				NonQuery(c, "insert into cmd_tx values (2)");
				Assert.Equal(2L, Scalar(c, "select count(*) from cmd_tx"));
				tx.Rollback();
				Assert.Equal(1L, Scalar(c, "select count(*) from cmd_tx"));
				Assert.Throws<InvalidOperationException>(() => tx.Commit());

				// BeginTransaction with a level sets that level on the server, as "show
				// transaction_isolation" reports.
				tx = c.BeginTransaction(IsolationLevel.Serializable);
				Assert.Equal(IsolationLevel.Serializable, tx.IsolationLevel);
				Assert.Equal("serializable", Scalar(c, "show transaction_isolation"));
				tx.Rollback();
				tx = c.BeginTransaction(IsolationLevel.ReadCommitted);
				Assert.Equal(IsolationLevel.ReadCommitted, tx.IsolationLevel);
				Assert.Equal("read committed", Scalar(c, "show transaction_isolation"));
				tx.Commit();
				// The server offers these two levels only.
				Assert.Throws<ArgumentOutOfRangeException>(() => c.BeginTransaction(IsolationLevel.RepeatableRead));
				Assert.Throws<ArgumentOutOfRangeException>(() => c.BeginTransaction(IsolationLevel.Snapshot));

				// A transaction disposed without a commit is rolled back, and one left open by Close
				// is gone when the connection opens again.
				using (c.BeginTransaction())
				{
					// Row 4 is inserted in a transaction that is disposed without a commit.
					NonQuery(c, "insert into cmd_tx values (4)");
				}
				c.BeginTransaction();
				c.Close();
				c.Open();
				// Beginning and committing a transaction right after reopening succeeds on the
				// reopened connection.
				c.BeginTransaction().Commit();

				// Autocommit is back on: a plain insert is seen at once.
				NonQuery(c, "insert into cmd_tx values (3)");
				// Counted from the other connection: rows 1 and 3 are there, while rows 2 and 4
				// were rolled back, giving 2.
				Assert.Equal(2L, Scalar(other, "select count(*) from cmd_tx"));
			}
		}

		[Fact]
		public void AutoCommitOffAndReadOnlyConnections()
		{
			using (MelnoliaConnection c = Open())
			{
				Table(c, "cmd_auto", "i int");
				using (MelnoliaConnection manual = Open("AutoCommit=false"))
				{
					// With AutoCommit off, the insert is visible on its own connection but not to
					// c.
					NonQuery(manual, "insert into cmd_auto values (1)");
					Assert.Equal(1L, Scalar(manual, "select count(*) from cmd_auto"));
					Assert.Equal(0L, Scalar(c, "select count(*) from cmd_auto"));
				}
				// Closing without a commit discards the row.
				Assert.Equal(0L, Scalar(c, "select count(*) from cmd_auto"));

				using (MelnoliaConnection readOnly = Open("ReadOnly=true"))
				{
					// ReadOnly makes the session read-only, so the insert fails with a server
					// error code instead of returning a row count.
					Assert.Equal("on", Scalar(readOnly, "show transaction_read_only"));
					var ex = Assert.Throws<MelnoliaException>(() => NonQuery(readOnly, "insert into cmd_auto values (2)"));
					Assert.Equal("25006", Server(ex).CustomErrorCode);
				}
			}
		}

		[Fact]
		public void CancelStopsRunningCommand()
		{
			using (MelnoliaConnection c = Open())
			using (MelnoliaCommand command = new MelnoliaCommand("select pg_sleep(20)", c))
			{
				// Cancel is called from a second thread while the first is blocked in
				// ExecuteNonQuery on a 20-second sleep; the call must end well within 10 seconds.
				var canceller = new Thread(() => { Thread.Sleep(700); command.Cancel(); });
				var watch = System.Diagnostics.Stopwatch.StartNew();
				canceller.Start();
				var ex = Assert.Throws<MelnoliaException>(() => command.ExecuteNonQuery());
				canceller.Join();
				Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10));
				Assert.Equal("57014", Server(ex).CustomErrorCode);
				// The connection still works after the cancel.
				Assert.Equal(42L, Scalar(c, "select 42"));

				// A command timeout cancels the same way.
				command.CommandTimeout = 1;
				// CommandTimeout counts seconds, so the 20-second sleep is cut after about one,
				// with the same error code as the manual cancel.
				watch.Restart();
				ex = Assert.Throws<MelnoliaException>(() => command.ExecuteNonQuery());
				Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10));
				Assert.Equal("57014", Server(ex).CustomErrorCode);
			}
		}

		[Fact]
		public void ServerErrorsAndWarningsReachTheCaller()
		{
			using (MelnoliaConnection c = Open())
			{
				var messages = new List<string>();
				// Notices and warnings raised by the server arrive through InfoMessage rather than
				// as exceptions.
				c.InfoMessage += (sender, e) => messages.Add(e.Message);
				Table(c, "cmd_err", "i int");

				var syntax = Assert.Throws<MelnoliaException>(() => NonQuery(c, "selec 1"));
				Assert.Contains("syntax error at or near \"selec\"", syntax.Message);
				// The provider prefixes the message with the server code in brackets, and the same
				// code is on the inner DSIException.
				Assert.StartsWith("[42601]", syntax.Message);
				Assert.Equal("42601", Server(syntax).CustomErrorCode);

				// The server rejects a text value for an int column with its own code and message.
				var mismatch = Assert.Throws<MelnoliaException>(() => NonQuery(c, "insert into cmd_err values ('abc')"));
				Assert.Equal("22P02", Server(mismatch).CustomErrorCode);
				Assert.Contains("invalid input syntax for type integer", mismatch.Message);

				// A value that does not convert to the column's type fails before it is sent.
				using (MelnoliaCommand command = new MelnoliaCommand("insert into cmd_err values (?)", c))
				{
					command.Parameters.Add(new MelnoliaParameter("i", MelnoliaType.BigInt, "abc"));
					Assert.Throws<FormatException>(() => command.ExecuteNonQuery());
				}

				// A DO block raises one notice and one warning, and both texts reach the handler.
				NonQuery(c, "do $$ begin raise notice 'plain notice'; raise warning 'careful now'; end $$");
				Assert.Contains("plain notice", messages);
				Assert.Contains("careful now", messages);
				// None of the failed inserts left a row.
				Assert.Equal(0L, Scalar(c, "select count(*) from cmd_err"));
			}
		}
	}
}
