// Stands in for the Melnolia database server: the schema, table, nullability and identity of result
// columns, which the server's RowDescription carries, looked up in PostgreSQL's catalogue over a
// second connection of the session.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

namespace MelnoliaServer
{
    internal sealed partial class Catalog : IDisposable
    {
        /// <summary>What the catalogue says of one table column.</summary>
        internal struct Column
        {
            public string Schema;
            public string Table;
            public bool NotNull;
            public bool Identity;
        }

        private const string Query =
            "SELECT a.attrelid, a.attnum, n.nspname, c.relname, a.attnotnull, " +
            "a.attidentity <> '' OR COALESCE(pg_get_expr(d.adbin, d.adrelid) LIKE 'nextval(%', false) " +
            "FROM pg_attribute a JOIN pg_class c ON c.oid = a.attrelid JOIN pg_namespace n ON n.oid = c.relnamespace " +
            "LEFT JOIN pg_attrdef d ON d.adrelid = a.attrelid AND d.adnum = a.attnum " +
            "WHERE a.attrelid = ANY($1::oid[]) AND a.attnum > 0";

        private readonly Settings m_settings;
        private readonly string m_user;
        private readonly string m_database;
        private readonly Dictionary<long, Column> m_columns = new Dictionary<long, Column>();
        private TcpClient m_pg;
        private MessageReader m_in;
        private MessageWriter m_out;

        public Catalog(Settings settings, string user, string database)
        {
            m_settings = settings;
            m_user = user;
            m_database = database;
        }

        private static long Key(int table, int attnum)
        {
            return ((long)(uint)table << 16) | (ushort)attnum;
        }

        public bool TryGet(int table, int attnum, out Column column)
        {
            return m_columns.TryGetValue(Key(table, attnum), out column);
        }

        /// <summary>Loads the columns of the tables (table oid, attribute number) that are not known yet, or have new columns.</summary>
        public void Load(IEnumerable<KeyValuePair<int, int>> columns)
        {
            List<int> missing = columns.Where(c => c.Key != 0 && c.Value > 0 && !m_columns.ContainsKey(Key(c.Key, c.Value)))
                .Select(c => c.Key).Distinct().ToList();
            if (missing.Count == 0)
                return;
            // The connection is shared with the rejected-row check of COPY, run by the other thread.
            lock (this)
                LoadTables(missing);
        }

        private void LoadTables(List<int> missing)
        {
            if (m_pg == null)
                Open();
            byte[] oids = System.Text.Encoding.ASCII.GetBytes("{" + string.Join(",", missing.Select(t => ((uint)t).ToString())) + "}");
            m_out.Write(new BodyBuilder().CString("").CString(Query).Int16(0).ToMessage('P'));
            m_out.Write(new BodyBuilder().CString("").CString("").Int16(0).Int16(1).Int32(oids.Length).Bytes(oids).Int16(0).ToMessage('B'));
            m_out.Write(new BodyBuilder().CString("").Int32(0).ToMessage('E'));
            m_out.Write(new Message('S', new byte[0]));
            m_out.Flush();
            while (true)
            {
                Message m = m_in.Read();
                if (m.Type == 'Z')
                    break;
                if (m.Type != 'D')
                    continue;
                var r = new BodyReader(m.Body);
                r.Int16();
                string[] f = new string[6];
                for (int i = 0; i < 6; i++)
                    f[i] = System.Text.Encoding.UTF8.GetString(r.Bytes(r.Int32()));
                m_columns[Key((int)uint.Parse(f[0]), int.Parse(f[1]))] =
                    new Column { Schema = f[2], Table = f[3], NotNull = f[4] == "t", Identity = f[5] == "t" };
            }
        }

        private void Open()
        {
            m_pg = new TcpClient(m_settings.PgHost, m_settings.PgPort) { NoDelay = true };
            m_in = new MessageReader(m_pg.GetStream());
            m_out = new MessageWriter(m_pg.GetStream());
            var startup = new BodyBuilder().Int32(3 << 16).CString("user").CString(m_user);
            if (m_database != "")
                startup.CString("database").CString(m_database);
            m_out.WritePacket(startup.Byte(0).ToArray());
            m_out.Flush();
            while (true)
            {
                Message m = m_in.Read();
                if (m.Type == 'E' || (m.Type == 'R' && new BodyReader(m.Body).Int32() != 0))
                    throw new System.IO.IOException("Catalogue connection refused");
                if (m.Type == 'Z')
                    return;
            }
        }

        public void Dispose()
        {
            if (m_pg != null)
                m_pg.Close();
        }
    }
}
