// Stands in for the Gemini host's API: Solvalix.Gemini.Extensibility.SQLService (the host database's SQL service), on PostgreSQL.
namespace Solvalix.Gemini.Extensibility
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Dapper;
    using Npgsql;

    /// <summary>
    /// Runs the apps' SQL on the host's database. Parameters come as anonymous objects (@Name in the SQL).
    /// The host's database is SQL Server: a query's INSERT ... OUTPUT clause is run as PostgreSQL's RETURNING.
    /// </summary>
    public partial class SQLService
    {
        private static readonly SQLService m_Instance = new SQLService();

        private static readonly Regex m_Output = new Regex(@"^(\s*INSERT\s.*?)\sOUTPUT\s+(.*?)\s+((SELECT|VALUES)\s.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public static SQLService Instance
        {
            get { return m_Instance; }
        }

        /// <summary>
        /// The host database's connection string: the GEMINI_DB environment variable, else the "Gemini"
        /// connection string of the app.config, else the local PostgreSQL.
        /// </summary>
        public static string ConnectionString { get; } =
            Environment.GetEnvironmentVariable("GEMINI_DB") ?? ConfigurationManager.ConnectionStrings["Gemini"]?.ConnectionString ??
            "Host=127.0.0.1;Port=5432;Username=postgres;Database=gemini";

        /// <summary>
        /// Runs a statement (or several) that returns no rows.
        /// </summary>
        public void ExecuteQuery(string sql, object parameters = null)
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            {
                connection.Execute(sql, parameters);
            }
        }

        /// <summary>
        /// Runs a query and maps its rows (or its first column, for simple types) to T.
        /// </summary>
        public List<T> RunQuery<T>(string sql, object parameters = null)
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            {
                return connection.Query<T>(ToPostgreSql(sql), parameters).ToList();
            }
        }

        /// <summary>
        /// The SQL with SQL Server's "INSERT ... OUTPUT expression SELECT|VALUES ..." written as
        /// "INSERT ... SELECT|VALUES ... RETURNING expression", INSERTED. dropped from the expression.
        /// </summary>
        private static string ToPostgreSql(string sql)
        {
            var output = m_Output.Match(sql);

            return output.Success ? $"{output.Groups[1].Value} {output.Groups[3].Value} RETURNING {Regex.Replace(output.Groups[2].Value, @"\bINSERTED\.", string.Empty, RegexOptions.IgnoreCase)}" : sql;
        }

        /// <summary>
        /// The host's install step: creates the database when it is missing and the host's tables
        /// (sql/GeminiSchema.sql beside this assembly) when they are missing.
        /// </summary>
        public void InstallSchema()
        {
            // One install at a time: two callers in one process would race on CREATE.
            lock (m_Instance)
            {
                Install();
            }
        }

        private void Install()
        {
            var builder = new NpgsqlConnectionStringBuilder(ConnectionString);
            var database = builder.Database;
            builder.Database = "postgres";

            using (var connection = new NpgsqlConnection(builder.ConnectionString))
            {
                if (!connection.Query<string>("SELECT datname FROM pg_database WHERE datname = @database", new { database }).Any())
                {
                    connection.Execute($"CREATE DATABASE \"{database.Replace("\"", "\"\"")}\"");
                }
            }

            var folder = Path.GetDirectoryName(typeof(SQLService).Assembly.Location);

            ExecuteQuery(File.ReadAllText(Path.Combine(folder, "sql", "GeminiSchema.sql")));
        }
    }
}
