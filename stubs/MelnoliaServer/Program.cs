// Stands in for the Melnolia database server: listens for the provider, and hands each session on
// to PostgreSQL over a connection of its own (see Session).
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MelnoliaServer
{
    /// <summary>Settings, from the command line: --name value.</summary>
    internal sealed class Settings
    {
        /// <summary>Address and port the stand-in listens on.</summary>
        public string ListenHost = "127.0.0.1";
        public int ListenPort = 5433;
        /// <summary>PostgreSQL the SQL is handed on to.</summary>
        public string PgHost = "127.0.0.1";
        public int PgPort = 5432;
        /// <summary>PostgreSQL role every session uses; empty keeps the user the provider logs in with.</summary>
        public string PgUser = "";
        /// <summary>PostgreSQL database; empty keeps the database the provider asks for.</summary>
        public string PgDatabase = "";
        /// <summary>The one user the stand-in accepts; empty accepts any user name.</summary>
        public string User = "";
        /// <summary>The password the stand-in checks; null asks for none.</summary>
        public string Password;
        /// <summary>"md5" (the default) or "password" (cleartext): how the password is asked for.</summary>
        public string Auth = "md5";
        /// <summary>Load-balance target "host:port" answered to the provider's load-balance request; empty answers 'N'.</summary>
        public string Redirect = "";

        public static Settings Parse(string[] args)
        {
            var s = new Settings();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string v = args[i + 1];
                switch (args[i])
                {
                    case "--listen-host": s.ListenHost = v; break;
                    case "--listen-port": s.ListenPort = int.Parse(v); break;
                    case "--pg-host": s.PgHost = v; break;
                    case "--pg-port": s.PgPort = int.Parse(v); break;
                    case "--pg-user": s.PgUser = v; break;
                    case "--pg-database": s.PgDatabase = v; break;
                    case "--user": s.User = v; break;
                    case "--password": s.Password = v; break;
                    case "--auth": s.Auth = v; break;
                    case "--redirect": s.Redirect = v; break;
                    default: throw new ArgumentException("Unknown setting " + args[i]);
                }
            }
            return s;
        }
    }

    internal static class Program
    {
        private static int Main(string[] args)
        {
            Settings settings;
            try
            {
                settings = Settings.Parse(args);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                Console.Error.WriteLine("Usage: MelnoliaServer.exe [--listen-host h] [--listen-port p] [--pg-host h] [--pg-port p] [--pg-user u] [--pg-database d] [--user u] [--password pw] [--auth md5|password] [--redirect host:port]");
                return 2;
            }
            var listener = new TcpListener(IPAddress.Parse(settings.ListenHost), settings.ListenPort);
            listener.Start();
            Console.WriteLine("Server stand-in on {0}:{1}, handing on to PostgreSQL on {2}:{3}",
                settings.ListenHost, settings.ListenPort, settings.PgHost, settings.PgPort);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                var session = new Session(client, settings);
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }
    }
}
