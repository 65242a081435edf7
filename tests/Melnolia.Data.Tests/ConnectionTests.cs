/*
 * Exercises MelnoliaConnection end to end against a running server: each test builds its
 * connection string through CommandTests.ConnectionString, sometimes with overrides appended,
 * opens it and checks state, errors, routing, pooling or notices. The failure paths (wrong
 * password, refused port, unanswered connect) expect MelnoliaException, and a refused connect and
 * a timed-out one both carry native error 100400. The timeout test makes its own local listener
 * with a full backlog, while the failover and redirect tests read MELNOLIA_HOST, MELNOLIA_PORT and
 * MELNOLIA_REDIRECT_PORT. The pooling test depends on the order of its sessions, since each one
 * compares backend process ids with the ones before it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Melnolia.Data.MelnoliaClient;
using Xunit;

namespace Melnolia.Data.Tests
{
	/// <summary>
	/// Opening and closing connections to the server stand-in (scripts/server-start), with the
	/// connection string of CommandTests. The load-balance test needs a second stand-in that
	/// redirects to the first (port MELNOLIA_REDIRECT_PORT, default 5434).
	/// </summary>
	public class ConnectionTests
	{
		[Fact]
		public void OpensRunsAQueryAndCloses()
		{
			using (MelnoliaConnection connection = new MelnoliaConnection(CommandTests.ConnectionString()))
			{
				connection.Open();
				Assert.Equal(ConnectionState.Open, connection.State);
				MelnoliaCommand command = connection.CreateCommand();
				// The single ? placeholder takes the one added parameter, and the scalar must come
				// back boxed as a long (42L), since an int 42 would not be equal.
				command.CommandText = "select 40 + ?";
				command.Parameters.Add(new MelnoliaParameter("p", 2));
				Assert.Equal(42L, command.ExecuteScalar());
				connection.Close();
				Assert.Equal(ConnectionState.Closed, connection.State);
			}
		}

		[Fact]
		public void ServerVersionNeedsAnOpenConnection()
		{
			using (MelnoliaConnection connection = new MelnoliaConnection(CommandTests.ConnectionString()))
			{
				// Before Open, ServerVersion throws instead of returning null or empty; after Open
				// it must be non-empty.
				Assert.Throws<MelnoliaException>(() => connection.ServerVersion);
				connection.Open();
				Assert.False(string.IsNullOrEmpty(connection.ServerVersion));
			}
		}

		[Fact]
		public void WrongPasswordFailsWithTheServersError()
		{
			// Password=wrong is appended as an override; the failed Open must pass on the server's
			// authentication text and leave State at Closed.
			MelnoliaConnection connection = new MelnoliaConnection(CommandTests.ConnectionString("Password=wrong"));
			MelnoliaException ex = Assert.Throws<MelnoliaException>(() => connection.Open());
			Assert.Contains("Invalid username or password", ex.Message);
			Assert.Equal(ConnectionState.Closed, connection.State);
		}

		[Fact]
		public void ClosedPortFailsWithANetworkError()
		{
			// Nothing is expected to listen on port 1, so the connect is refused; it gives the
			// same native error as the timeout test below.
			MelnoliaConnection connection = new MelnoliaConnection(CommandTests.ConnectionString("Port=1"));
			MelnoliaException ex = Assert.Throws<MelnoliaException>(() => connection.Open());
			Assert.Equal(100400, ex.NativeError);
		}

		/// <summary>
		/// Runs sql as a one-off command on an already open connection and disposes the command; a
		/// query that finds no row gives null, which the database test relies on.
		/// </summary>
		private static object Scalar(MelnoliaConnection connection, string sql)
		{
			using (MelnoliaCommand command = new MelnoliaCommand(sql, connection))
			{
				return command.ExecuteScalar();
			}
		}

		[Fact]
		public void ChangeDatabaseIsNotSupportedSoTheDatabaseKeyChoosesIt()
		{
			using (MelnoliaConnection connection = new MelnoliaConnection(CommandTests.ConnectionString()))
			{
				connection.Open();
				// The second database is created only when the catalog has no row for it, so
				// reruns against the same server don't fail on create database.
				if (Scalar(connection, "select datname from pg_database where datname = 'melnolia_second'") == null)
				{
					Scalar(connection, "create database melnolia_second");
				}
				Assert.Equal("postgres", connection.Database);
				// ChangeDatabase throws and must leave the session on its first database, as the
				// current_database() query confirms.
				Assert.Throws<NotSupportedException>(() => connection.ChangeDatabase("melnolia_second"));
				Assert.Equal("postgres", Scalar(connection, "select current_database()"));
			}
			// The Database key is the only way to reach the other database, so a new connection is
			// opened for it.
			using (MelnoliaConnection connection = new MelnoliaConnection(CommandTests.ConnectionString("Database=melnolia_second")))
			{
				connection.Open();
				Assert.Equal("melnolia_second", connection.Database);
				Assert.Equal("melnolia_second", Scalar(connection, "select current_database()"));
			}
		}

		[Fact]
		public void ConnectionTimeoutEndsAConnectNobodyAnswers()
		{
			// A listener with a full backlog leaves further connects unanswered.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			// Backlog of 1, and the listener never accepts, so queued connects soon fill it.
			listener.Start(1);
			List<Socket> queued = new List<Socket>();
			try
			{
				// Port 0 let the OS pick a free port, which is read back after Start.
				int port = ((IPEndPoint)listener.LocalEndpoint).Port;
				// Keeps connecting until one connect does not finish within 2000 ms; every socket,
				// the unanswered one too, stays in queued so finally can close it.
				while (true)
				{
					Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					queued.Add(socket);
					// A connect into a free slot answers at once; one left waiting this long found the backlog full.
					if (!socket.BeginConnect(IPAddress.Loopback, port, null, null).AsyncWaitHandle.WaitOne(2000))
					{
						break;
					}
				}
				// The asserted elapsed range of 900 to 5000 ms shows ConnectionTimeout=1 counts in
				// seconds.
				MelnoliaConnection connection = new MelnoliaConnection(CommandTests.ConnectionString("Port=" + port + ";ConnectionTimeout=1"));
				Assert.Equal(1, connection.ConnectionTimeout);
				Stopwatch watch = Stopwatch.StartNew();
				// Open runs on a task so that a connect that did get through fails the test instead of hanging it.
				System.Threading.Tasks.Task open = System.Threading.Tasks.Task.Run(() => connection.Open());
				// open.Exception is an AggregateException, so the MelnoliaException from Open is
				// its InnerException.
				Assert.True(((IAsyncResult)open).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(10)), "Open did not end");
				MelnoliaException ex = Assert.IsType<MelnoliaException>(open.Exception?.InnerException);
				// The 900 ms lower bound proves the timeout was actually waited out rather than
				// Open failing at once.
				Assert.InRange(watch.ElapsedMilliseconds, 900, 5000);
				Assert.Equal(100400, ex.NativeError);
			}
			finally
			{
				queued.ForEach(s => s.Close());
				listener.Stop();
			}
		}

		[Fact]
		public void BackupServerNodeTakesOverWhenTheServerIsDown()
		{
			string live = (Environment.GetEnvironmentVariable("MELNOLIA_HOST") ?? "127.0.0.1") + ":" + (Environment.GetEnvironmentVariable("MELNOLIA_PORT") ?? "5433");
			using (MelnoliaConnection connection = new MelnoliaConnection(CommandTests.ConnectionString("Port=1;BackupServerNode=127.0.0.1:2," + live)))
			{
				connection.Open();
				Assert.Equal(1L, Scalar(connection, "select 1::int8"));
			}
		}

		[Fact]
		public void ConnectionLoadBalanceFollowsTheServersRedirect()
		{
			string port = Environment.GetEnvironmentVariable("MELNOLIA_REDIRECT_PORT") ?? "5434";
			using (MelnoliaConnection connection = new MelnoliaConnection(CommandTests.ConnectionString("Host=127.0.0.1;Port=" + port + ";ConnectionLoadBalance=true")))
			{
				connection.Open();
				Assert.Equal("localhost", connection.DataSource);
				Assert.Equal(1L, Scalar(connection, "select 1::int8"));
			}
			// A server without a target answers 'N' and keeps the connection.
			using (MelnoliaConnection connection = new MelnoliaConnection(CommandTests.ConnectionString("Host=127.0.0.1;ConnectionLoadBalance=true")))
			{
				connection.Open();
				Assert.Equal("127.0.0.1", connection.DataSource);
			}
		}

		[Fact]
		public void PooledConnectionsComeBackUntilThePoolIsCleared()
		{
			// All sessions below use this exact string, so that they share one pool.
			string pooled = CommandTests.ConnectionString("Pooling=true;User=melnolia_pool_user");
			// Each session finds the pooled session reset: no temporary table left over.
			Func<object> session = () =>
			{
				using (MelnoliaConnection connection = new MelnoliaConnection(pooled))
				{
					connection.Open();
					Assert.Equal(0L, Scalar(connection, "select count(*) from pg_tables where tablename = 'pool_probe'"));
					Scalar(connection, "create temp table pool_probe (i int)");
					return Scalar(connection, "select pg_backend_pid()");
				}
			};
			// Two consecutive sessions giving the same pg_backend_pid shows that the closed
			// connection's server session was reused.
			object first = session();
			Assert.Equal(first, session());
			// The pooled session is not handed to a connection that gives another password.
			Assert.Throws<MelnoliaException>(() => new MelnoliaConnection(pooled + ";Password=wrong").Open());
			using (MelnoliaConnection connection = new MelnoliaConnection(pooled))
			{
				// ClearPool is called on a connection that is never opened; it only needs the same
				// connection string.
				connection.ClearPool();
			}
			// After clearing, a new server session is opened and then pooled in its turn, as the
			// next equal pid shows.
			object second = session();
			Assert.NotEqual(first, second);
			Assert.Equal(second, session());
			// ClearAllPools is static and empties the pools without any connection, so the next
			// session gets a new pid again.
			MelnoliaConnection.ClearAllPools();
			Assert.NotEqual(second, session());
		}

		[Fact]
		public void ServerNoticesRaiseInfoMessage()
		{
			using (MelnoliaConnection connection = new MelnoliaConnection(CommandTests.ConnectionString()))
			{
				List<MelnoliaInfoMessageEventArgs> notices = new List<MelnoliaInfoMessageEventArgs>();
				// The handler is attached before Open, and the list is checked right after Scalar
				// returns, so the notice must arrive during ExecuteScalar.
				connection.InfoMessage += (sender, e) => notices.Add(e);
				connection.Open();
				Scalar(connection, "do $$ begin raise notice 'hello %', 42; end $$");
				MelnoliaInfoMessageEventArgs notice = Assert.Single(notices);
				Assert.Contains("hello 42", notice.Message);
			}
		}
	}
}
