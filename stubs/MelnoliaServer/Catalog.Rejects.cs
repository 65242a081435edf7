// Stands in for the Melnolia database server: which rows of a COPY batch the server rejects
// (RETURNREJECTED). PostgreSQL says so itself: the batch, and on failure each row, is loaded by the
// same COPY on the catalogue connection, in a transaction that is rolled back.
using System.Collections.Generic;

namespace MelnoliaServer
{
    internal sealed partial class Catalog
    {
        /// <summary>
        /// The 0-based indexes of the rows PostgreSQL refuses, after the rows the COPY took in earlier
        /// batches, or null when the COPY does not start on the catalogue connection (the rows then
        /// go on unchecked).
        /// </summary>
        public List<int> FindRejects(string copySql, List<byte[]> earlier, List<byte[]> rows)
        {
            lock (this)
            {
                if (m_pg == null)
                    Open();
                Run("BEGIN");
                try
                {
                    // A row held by the session's own open transaction would wait for it: a short wait counts as a refusal.
                    Run("SET LOCAL lock_timeout = 1000");
                    if (earlier.Count > 0)
                        CopyAt("standin_earlier", copySql, earlier);
                    bool? all = CopyAt("standin_batch", copySql, rows);
                    if (all == null)
                        return null;
                    var rejects = new List<int>();
                    for (int i = 0; all == false && i < rows.Count; i++)
                        if (CopyAt("standin_row", copySql, new List<byte[]> { rows[i] }) != true)
                            rejects.Add(i);
                    return rejects;
                }
                finally
                {
                    Run("ROLLBACK");
                }
            }
        }

        /// <summary>The COPY under a savepoint, kept when it loads; see Copy.</summary>
        private bool? CopyAt(string savepoint, string copySql, List<byte[]> rows)
        {
            Run("SAVEPOINT " + savepoint);
            bool? loaded = Copy(copySql, rows);
            Run((loaded == true ? "RELEASE SAVEPOINT " : "ROLLBACK TO SAVEPOINT ") + savepoint);
            return loaded;
        }

        /// <summary>Runs the COPY with the rows as its data: true when they load, false when refused, null when it did not start.</summary>
        private bool? Copy(string copySql, List<byte[]> rows)
        {
            m_out.Write(new BodyBuilder().CString(copySql).ToMessage('Q'));
            m_out.Flush();
            bool? loaded = null;
            while (true)
            {
                Message m = m_in.Read();
                if (m.Type == 'G')
                {
                    foreach (byte[] row in rows)
                        m_out.Write(new Message('d', row));
                    m_out.Write(new Message('c', new byte[0]));
                    m_out.Flush();
                    loaded = true;
                }
                else if (m.Type == 'E' && loaded == true)
                {
                    loaded = false;
                }
                else if (m.Type == 'Z')
                {
                    return loaded;
                }
            }
        }

        /// <summary>Runs a statement of the stand-in's own and reads to ReadyForQuery.</summary>
        private void Run(string sql)
        {
            m_out.Write(new BodyBuilder().CString(sql).ToMessage('Q'));
            m_out.Flush();
            while (m_in.Read().Type != 'Z')
            {
            }
        }
    }
}
