/*
 * Runs one round trip through the Melnolia ADO.NET client. It recreates a table, inserts three
 * rows with a single command reused with fresh parameters for each row, then reads the rows back
 * ordered by id and prints them. Both the connection and the command are disposed by using blocks.
 */
using System;
using Melnolia.Data.MelnoliaClient;

namespace MelnoliaExample
{
    /// <summary>
    /// Opens a connection from the connection string on the command line, creates a table, inserts
    /// rows with parameters, reads them back and prints them.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Anything other than exactly one argument prints the usage line and exits with code
            // 2.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: MelnoliaExample.exe \"Host=127.0.0.1;Port=5433;Database=postgres;User=postgres;Password=melnolia\"");
                return 2;
            }

            using (var connection = new MelnoliaConnection(args[0]))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // One command text holds two statements. Dropping the table first means every
                    // run starts with an empty table.
                    command.CommandText = "DROP TABLE IF EXISTS example_items; CREATE TABLE example_items (id int, name varchar(40), price numeric(10,2), added timestamp)";
                    command.ExecuteNonQuery();

                    command.CommandText = "INSERT INTO example_items VALUES (@id, @name, @price, @added)";
                    string[] names = { "bolt", "nut", "washer" };
                    for (int i = 0; i < names.Length; i++)
                    {
                        // The command is reused for every row, so the previous row's parameters
                        // must be removed before new ones are added.
                        command.Parameters.Clear();
                        command.Parameters.Add(new MelnoliaParameter("id", i + 1));
                        command.Parameters.Add(new MelnoliaParameter("name", names[i]));
                        // The price is 0.25 times the row number, which gives 0.25, 0.50 and 0.75.
                        command.Parameters.Add(new MelnoliaParameter("price", 0.25m * (i + 1)));
                        // All three rows share the same day and hour, and the minute is the loop
                        // index: 0, 1 and 2.
                        command.Parameters.Add(new MelnoliaParameter("added", new DateTime(2026, 12, 13, 9, i, 0)));
                        // ExecuteNonQuery returns the number of affected rows, which is printed
                        // after each insert.
                        Console.WriteLine("inserted {0} row", command.ExecuteNonQuery());
                    }

                    // The select uses no parameters, so the last row's parameters are cleared
                    // before it runs.
                    command.Parameters.Clear();
                    command.CommandText = "SELECT id, name, price, added FROM example_items ORDER BY id";
                    using (MelnoliaDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Columns are read by position in the select's order, and the
                            // timestamp is printed to the minute.
                            Console.WriteLine("{0} | {1} | {2} | {3:yyyy-MM-dd HH:mm}", reader.GetInt64(0), reader.GetString(1), reader.GetDecimal(2), reader.GetDateTime(3));
                        }
                    }
                }
            }

            return 0;
        }
    }
}
