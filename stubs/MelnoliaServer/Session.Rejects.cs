// Stands in for the Melnolia database server: RETURNREJECTED of COPY ... FROM LOCAL. The copy data of
// a batch is held until its end (EndOfBatch or CopyDone); the rows PostgreSQL refuses (see
// Catalog.FindRejects) are left out, the others go on, and the refused rows' numbers go back to the
// provider in a WriteFile ('O') without a file name, before the end of the batch.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace MelnoliaServer
{
    internal sealed partial class Session
    {
        private static readonly Regex UncheckedCopyRe = new Regex(@"\b(HEADER|BINARY)\b", RegexOptions.IgnoreCase);
        private static readonly Regex CsvRe = new Regex(@"\bCSV\b", RegexOptions.IgnoreCase);

        /// <summary>The COPY whose rows are checked (null: its data passes as it is), the held data, the rows so far and those taken.</summary>
        private StatementInfo m_copyChecked;
        private readonly MemoryStream m_copyBatch = new MemoryStream();
        private long m_copyRows;
        private readonly List<byte[]> m_copyKept = new List<byte[]>();

        /// <summary>A COPY takes data: its rows are checked unless a header line or binary data makes rows unknown.</summary>
        private void StartCopyCheck(StatementInfo info)
        {
            m_copyChecked = info != null && !UncheckedCopyRe.IsMatch(info.Text) ? info : null;
            m_copyBatch.SetLength(0);
            m_copyRows = 0;
            m_copyKept.Clear();
        }

        /// <summary>CopyData: held while the rows of the COPY are checked, else passed on.</summary>
        private void CopyData(Message m)
        {
            lock (m_lock)
            {
                if (m_copyIn && m_copyChecked != null)
                {
                    m_copyBatch.Write(m.Body, 0, m.Body.Length);
                    return;
                }
            }
            SendToServer(m, null);
        }

        /// <summary>Sends the held rows PostgreSQL takes on to it, and the numbers of the others to the provider.</summary>
        private void EndCopyBatch()
        {
            string sql;
            byte[] data;
            long first;
            lock (m_lock)
            {
                if (m_copyChecked == null || m_copyBatch.Length == 0)
                    return;
                sql = m_copyChecked.Text;
                data = m_copyBatch.ToArray();
                m_copyBatch.SetLength(0);
                first = m_copyRows + 1;
            }
            List<byte[]> rows = SplitRows(data, CsvRe.IsMatch(sql));
            // PostgreSQL buffers COPY rows, so the checks see the rows of earlier batches by loading them again.
            List<int> rejects = m_catalog.FindRejects(sql, m_copyKept, rows) ?? new List<int>();
            lock (m_lock)
                m_copyRows += rows.Count;
            if (rejects.Count < rows.Count)
            {
                var kept = new MemoryStream();
                for (int i = 0; i < rows.Count; i++)
                    if (!rejects.Contains(i))
                    {
                        kept.Write(rows[i], 0, rows[i].Length);
                        m_copyKept.Add(rows[i]);
                    }
                SendToServer(new Message('d', kept.ToArray()), null);
            }
            if (rejects.Count > 0)
            {
                var b = new BodyBuilder().CString("");
                foreach (int i in rejects)
                    b.Int64(first + i);
                Emit(b.ToMessage('O'));
            }
        }

        /// <summary>Rows end at a line feed (in CSV, not within quotes); each keeps its line end.</summary>
        private static List<byte[]> SplitRows(byte[] data, bool csv)
        {
            var rows = new List<byte[]>();
            bool quoted = false;
            int start = 0;
            for (int i = 0; i < data.Length; i++)
            {
                if (csv && data[i] == '"')
                    quoted = !quoted;
                else if (data[i] == '\n' && !quoted)
                {
                    rows.Add(Slice(data, start, i + 1 - start, 0));
                    start = i + 1;
                }
            }
            if (start < data.Length)
            {
                byte[] last = Slice(data, start, data.Length - start, 1);
                last[last.Length - 1] = (byte)'\n';
                rows.Add(last);
            }
            return rows;
        }

        private static byte[] Slice(byte[] data, int start, int length, int extra)
        {
            byte[] row = new byte[length + extra];
            System.Array.Copy(data, start, row, 0, length);
            return row;
        }
    }
}
