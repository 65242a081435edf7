// Stands in for the Melnolia database server: PostgreSQL's replies reshaped into the provider's
// messages -- RowDescription and ParameterDescription in the provider's layout with its own type
// ids, a CommandDescription ('m') for every Parse, row counts as a one-column result row,
// server_version in the provider's form, and the stand-in's own statements' replies dropped.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MelnoliaServer
{
    internal enum Kind { Parse, DescribeStatement, DescribePortal, Bind, Execute, Close, Sync, Query, Synthetic }

    /// <summary>What the reply to one forwarded request is to become.</summary>
    internal sealed class Item
    {
        public readonly Kind Kind;
        /// <summary>
        /// The reply is not passed on: the stand-in's own requests. For the Describe the stand-in adds
        /// before an unprepared Execute only a NoData is dropped; the provider reads the RowDescription.
        /// </summary>
        public bool Hidden;
        /// <summary>Parse: CommandDescription tags sent before ParseComplete.</summary>
        public List<string> Tags;
        /// <summary>Describe: the described statement; EmitTag sends its CommandDescription after the description.</summary>
        public Prepared Entry;
        public bool EmitTag;
        /// <summary>Execute: the statement run, and whether rows came.</summary>
        public StatementInfo Info;
        public bool SawRows;
        /// <summary>Query: a RowDescription came for the current statement; SwallowReady drops the closing ReadyForQuery.</summary>
        public bool SawRowDescription;
        public bool SwallowReady;
        /// <summary>Query, binary sessions: the layout of the current statement's rows.</summary>
        public RowLayout Layout;
        /// <summary>Synthetic: messages the stand-in answers itself, sent when their turn comes.</summary>
        public readonly List<Message> Messages = new List<Message>();

        public Item(Kind kind)
        {
            Kind = kind;
        }
    }

    internal sealed partial class Session
    {
        private readonly object m_lock = new object();
        private readonly List<Item> m_items = new List<Item>();
        /// <summary>PostgreSQL skips every request up to the next Sync after an extended-protocol error.</summary>
        private bool m_discarding;
        private bool m_pgIdle = true;
        private bool m_beginPending;
        private bool m_reportAutocommit;
        /// <summary>PostgreSQL is in copy-in mode; m_copyExtended when an Execute (not a simple query) started it.</summary>
        private bool m_copyIn;
        private bool m_copyExtended;
        /// <summary>COPY FROM LOCAL files: the files the provider is asked for in turn.</summary>
        private List<string> m_copyFiles;
        private int m_copyFileIndex;

        /// <summary>Queues the expected reply of a request just sent.</summary>
        private void Enqueue(Item item)
        {
            lock (m_lock)
            {
                if (m_discarding && item.Kind != Kind.Sync && item.Kind != Kind.Synthetic)
                    return;
                if (item.Kind == Kind.Sync)
                    m_discarding = false;
                m_items.Add(item);
                DrainSynthetic();
            }
        }

        /// <summary>Sends the stand-in's own answers that have come to the head of the queue.</summary>
        private void DrainSynthetic()
        {
            bool wrote = false;
            while (m_items.Count > 0 && m_items[0].Kind == Kind.Synthetic)
            {
                foreach (Message m in m_items[0].Messages)
                    Emit(m);
                m_items.RemoveAt(0);
                wrote = true;
            }
            if (wrote)
                lock (m_clientOut)
                    m_clientOut.Flush();
        }

        private void Emit(Message m)
        {
            lock (m_clientOut)
                m_clientOut.Write(m);
        }

        private void ServerToClient()
        {
            while (true)
            {
                Message m = m_pgIn.Read();
                lock (m_lock)
                {
                    Handle(m);
                    if (!m_pgIn.HasMore)
                        lock (m_clientOut)
                            m_clientOut.Flush();
                }
            }
        }

        private void Pop()
        {
            m_items.RemoveAt(0);
            DrainSynthetic();
        }

        private void Handle(Message m)
        {
            if (m.Type == 'S')
            {
                Emit(TranslateStatus(m));
                return;
            }
            Item item = m_items.Count > 0 ? m_items[0] : null;
            if (m.Type == 'N' || m.Type == 'A')
            {
                if (item == null || !item.Hidden)
                    Emit(m);
                return;
            }
            if (item == null)
            {
                Emit(m);
                return;
            }
            if (m.Type == 'E' && item.Kind != Kind.Query)
            {
                Emit(m);
                ErrorPop(item);
                return;
            }
            switch (item.Kind)
            {
                case Kind.Parse:
                    if (!item.Hidden)
                    {
                        if (item.Tags != null)
                            foreach (string tag in item.Tags)
                                Emit(CommandDescription(tag));
                        Emit(m);
                    }
                    Pop();
                    break;
                case Kind.DescribeStatement:
                case Kind.DescribePortal:
                    Describe(item, m);
                    break;
                case Kind.Bind:
                case Kind.Close:
                    if (!item.Hidden)
                        Emit(m);
                    Pop();
                    break;
                case Kind.Execute:
                    ExecuteReply(item, m);
                    break;
                case Kind.Sync:
                    Ready(m, false);
                    Pop();
                    break;
                case Kind.Query:
                    QueryReply(item, m);
                    break;
                default:
                    Emit(m);
                    break;
            }
        }

        /// <summary>After an extended-protocol error, the requests up to the next Sync get no reply.</summary>
        private void ErrorPop(Item item)
        {
            if (item.Kind == Kind.Execute)
                CopyEnded();
            m_items.RemoveAt(0);
            while (m_items.Count > 0 && m_items[0].Kind != Kind.Sync)
                m_items.RemoveAt(0);
            if (m_items.Count == 0)
                m_discarding = true;
        }

        private void Describe(Item item, Message m)
        {
            StatementInfo info = item.Entry != null ? item.Entry.Single : null;
            switch (m.Type)
            {
                case 't':
                    if (!item.Hidden)
                        Emit(ParameterDescription(m));
                    return;
                case 'T':
                    RowLayout layout;
                    Emit(RowDescription(m, out layout));
                    if (info != null)
                    {
                        info.HasRows = true;
                        info.Layout = layout;
                    }
                    break;
                case 'n':
                    // The server describes a row count (INSERT, UPDATE, DELETE, COPY) as a one-column result.
                    if (info != null && SqlText.IsCountTag(info.Tag))
                        Emit(OutputRowDescription());
                    else if (!item.Hidden)
                        Emit(m);
                    break;
                default:
                    Emit(m);
                    break;
            }
            if (item.EmitTag)
                Emit(CommandDescription(info != null ? info.Tag : ""));
            Pop();
        }

        private void ExecuteReply(Item item, Message m)
        {
            switch (m.Type)
            {
                case 'D':
                    item.SawRows = true;
                    if (!item.Hidden)
                        Emit(BinaryRow(m, item.Info != null ? item.Info.Layout : null));
                    return;
                case 'G':
                    CopyIn(m, item.Info, true);
                    return;
                case 'C':
                    m_copyIn = false;
                    if (!item.Hidden)
                    {
                        string tag = new BodyReader(m.Body).CString();
                        if (!item.SawRows && SqlText.IsCountTag(tag) && (item.Info == null || !item.Info.HasRows))
                            Emit(CountRow(tag));
                        Emit(m);
                    }
                    Pop();
                    return;
                default:
                    // EmptyQueryResponse, PortalSuspended.
                    if (!item.Hidden)
                        Emit(m);
                    Pop();
                    return;
            }
        }

        /// <summary>
        /// CopyInResponse: PostgreSQL now takes copy data and ignores Sync messages, so the Syncs
        /// queued behind get no reply. For COPY FROM LOCAL files the provider is told the files to
        /// check (VerifyFiles, 'F') instead, with no rejections or exceptions file.
        /// </summary>
        private void CopyIn(Message m, StatementInfo info, bool extended)
        {
            m_copyIn = true;
            m_copyExtended = extended;
            StartCopyCheck(info);
            Item head = m_items[0];
            m_items.RemoveAll(i => i != head && i.Kind == Kind.Sync);
            if (info != null && info.Files != null)
            {
                m_copyFiles = info.Files;
                var b = new BodyBuilder().Int16(info.Files.Count);
                foreach (string file in info.Files)
                    b.CString(file);
                Emit(b.CString("").CString("").ToMessage('F'));
                return;
            }
            Emit(m);
        }

        private void QueryReply(Item item, Message m)
        {
            switch (m.Type)
            {
                case 'T':
                    item.SawRowDescription = true;
                    Emit(RowDescription(m, out item.Layout));
                    return;
                case 'D':
                    Emit(BinaryRow(m, item.Layout));
                    return;
                case 'G':
                    CopyIn(m, null, false);
                    return;
                case 'C':
                    m_copyIn = false;
                    string tag = new BodyReader(m.Body).CString();
                    if (!item.SawRowDescription && SqlText.IsCountTag(tag))
                    {
                        Emit(OutputRowDescription());
                        Emit(CountRow(tag));
                    }
                    item.SawRowDescription = false;
                    Emit(m);
                    return;
                case 'E':
                    m_copyIn = false;
                    item.SawRowDescription = false;
                    Emit(m);
                    return;
                case 'Z':
                    Ready(m, item.SwallowReady);
                    Pop();
                    return;
                default:
                    Emit(m);
                    return;
            }
        }

        /// <summary>ReadyForQuery: records PostgreSQL's transaction state, reports a changed autocommit mode first.</summary>
        private void Ready(Message m, bool swallow)
        {
            m_pgIdle = m.Body.Length > 0 && m.Body[0] == 'I';
            m_beginPending = false;
            if (swallow)
                return;
            if (m_reportAutocommit)
            {
                Emit(new BodyBuilder().CString("auto_commit").CString(m_autocommit ? "on" : "off").ToMessage('S'));
                m_reportAutocommit = false;
            }
            Emit(m);
        }

        #region Message shapes

        private static Message CommandDescription(string tag)
        {
            // Tag, then "has copy rewrite" (never: batches go as plain inserts) and the empty rewrite.
            return new BodyBuilder().CString(tag).Int16(0).CString("").ToMessage('m');
        }

        /// <summary>The one-column "OUTPUT" description of a row count (type 6, int8).</summary>
        private static Message OutputRowDescription()
        {
            var b = new BodyBuilder().Int16(1).Int32(0);
            Column(b, "OUTPUT", 0, new Catalog.Column { NotNull = true }, 0, 6, 8, -1, 0);
            return b.ToMessage('T');
        }

        /// <summary>The count of a CommandComplete tag ("INSERT 0 5", "UPDATE 3") as a text data row.</summary>
        private static Message CountRow(string tag)
        {
            byte[] count = Encoding.ASCII.GetBytes(tag.Substring(tag.LastIndexOf(' ') + 1));
            return new BodyBuilder().Int16(1).Int32(count.Length).Bytes(count).ToMessage('D');
        }

        /// <summary>
        /// One column in the provider's layout: name, table oid (0: no schema/table names follow) with
        /// the column's schema and table, attribute number, type (not from the pool) and id, length,
        /// nullable, identity, modifier, format.
        /// </summary>
        private static void Column(BodyBuilder b, string name, int table, Catalog.Column col, int attnum, int typeId, int length, int typmod, int format)
        {
            b.CString(name).Int64((uint)table);
            if (table != 0)
                b.CString(col.Schema).CString(col.Table);
            b.Int16(attnum).Byte(0).Int32(typeId).Int16(length)
                .Int16(col.NotNull ? 0 : 1).Int16(col.Identity ? 1 : 0).Int32(typmod).Int16(format);
        }

        /// <summary>
        /// PostgreSQL's RowDescription in the provider's layout: column count, an empty type pool, the
        /// columns, with schema, table, nullability and identity of table columns from the catalogue.
        /// layout: how its rows are rewritten in a binary session, null in a text session.
        /// </summary>
        private Message RowDescription(Message m, out RowLayout layout)
        {
            var r = new BodyReader(m.Body);
            int n = r.Int16();
            var cols = new List<int[]>(n);
            var names = new List<string>(n);
            for (int i = 0; i < n; i++)
            {
                names.Add(r.CString());
                // table oid, attnum, type oid, length, modifier, format
                cols.Add(new[] { r.Int32(), r.Int16(), r.Int32(), r.Int16(), r.Int32(), r.Int16() });
            }
            try
            {
                m_catalog.Load(cols.Select(c => new KeyValuePair<int, int>(c[0], c[1])));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Catalogue look-up failed: " + ex.Message);
            }
            var b = new BodyBuilder().Int16(n);
            if (n > 0)
                b.Int32(0);
            layout = new RowLayout { Oids = new int[n], Typmods = new int[n], Binary = new bool[n] };
            for (int i = 0; i < n; i++)
            {
                int[] c = cols[i];
                layout.Oids[i] = c[2];
                layout.Typmods[i] = c[4];
                layout.Binary[i] = SendsBinary(c[2], c[4]);
                int format = layout.Binary[i] ? 1 : c[5];
                Catalog.Column col;
                bool known = m_catalog.TryGet(c[0], c[1], out col);
                Column(b, names[i], known ? c[0] : 0, col, c[1], TypeId(c[2]), c[3], c[4], format);
            }
            if (!m_binary)
                layout = null;
            return b.ToMessage('T');
        }

        /// <summary>PostgreSQL's ParameterDescription in the provider's layout: count, empty type pool, per parameter type, modifier, not-null.</summary>
        private static Message ParameterDescription(Message m)
        {
            var r = new BodyReader(m.Body);
            int n = r.Int16();
            var b = new BodyBuilder().Int16(n);
            if (n > 0)
                b.Int32(0);
            for (int i = 0; i < n; i++)
                b.Byte(0).Int32(TypeId(r.Int32())).Int32(-1).Int16(0);
            return b.ToMessage('t');
        }

        /// <summary>The provider's type id for a PostgreSQL type OID; types it has no id for go as varchar text.</summary>
        private static int TypeId(int oid)
        {
            switch (oid)
            {
                case 16: return 5;                          // bool -> boolean
                case 20: case 21: case 23: case 26: return 6; // int8, int2, int4, oid -> integer (64-bit)
                case 700: case 701: return 7;               // float4, float8 -> float
                case 1042: return 8;                        // bpchar -> char
                case 1082: return 10;                       // date
                case 1083: return 11;                       // time
                case 1114: return 12;                       // timestamp
                case 1184: return 13;                       // timestamptz
                case 1186: return 14;                       // interval
                case 1266: return 15;                       // timetz
                case 1700: return 16;                       // numeric
                case 17: return 17;                         // bytea -> varbinary
                case 2950: return 20;                       // uuid
                default: return 9;                          // varchar, text, name and the rest -> varchar
            }
        }

        /// <summary>server_version in the provider's form "v15.10.0" (it drops the first character and reads three parts).</summary>
        private static Message TranslateStatus(Message m)
        {
            var r = new BodyReader(m.Body);
            string name = r.CString();
            string value = r.CString();
            if (name != "server_version")
                return m;
            int end = 0;
            while (end < value.Length && (char.IsDigit(value[end]) || value[end] == '.'))
                end++;
            var parts = new List<string>(value.Substring(0, end).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries));
            while (parts.Count < 3)
                parts.Add("0");
            return new BodyBuilder().CString(name).CString("v" + string.Join(".", parts)).ToMessage('S');
        }

        #endregion
    }
}
