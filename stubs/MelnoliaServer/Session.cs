// Stands in for the Melnolia database server: one provider session. The handshake (startup,
// authentication, load balancing, cancel) is answered here, then every request message is
// translated and handed on to a PostgreSQL connection of the session's own. What each forwarded
// request will be answered with is queued as an Item, so Session.Replies can reshape PostgreSQL's
// replies in order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace MelnoliaServer
{
    /// <summary>A parsed statement (by name): its statements and whether the provider described it (prepared).</summary>
    internal sealed class Prepared
    {
        public List<StatementInfo> Infos;
        public bool Described;

        /// <summary>The one statement, or null for a compound or empty query.</summary>
        public StatementInfo Single { get { return Infos.Count == 1 ? Infos[0] : null; } }
    }

    internal sealed partial class Session
    {
        private const int CancelCode = (1234 << 16) | 5678;
        private const int SslCode = (1234 << 16) | 5679;
        private const int LoadBalanceCode = 1235 << 16;
        /// <summary>Name of the statement and portal the stand-in runs its own BEGIN/ROLLBACK through.</summary>
        private const string HiddenName = "standin_hidden";

        private readonly Settings m_settings;
        private readonly TcpClient m_client;
        private readonly MessageReader m_clientIn;
        private readonly MessageWriter m_clientOut;
        private TcpClient m_pg;
        private MessageReader m_pgIn;
        private MessageWriter m_pgOut;
        private Catalog m_catalog;

        private readonly Dictionary<string, Prepared> m_statements = new Dictionary<string, Prepared>();
        private readonly Dictionary<string, Prepared> m_portals = new Dictionary<string, Prepared>();
        /// <summary>A Parse waits here until the next message shows whether a Describe follows it.</summary>
        private Message m_heldParse;

        /// <summary>The session's autocommit mode: with it off, a BEGIN goes before the next statement.</summary>
        private bool m_autocommit = true;
        private bool m_startupAutocommit = true;

        public Session(TcpClient client, Settings settings)
        {
            m_settings = settings;
            m_client = client;
            m_client.NoDelay = true;
            m_clientIn = new MessageReader(client.GetStream());
            m_clientOut = new MessageWriter(client.GetStream());
        }

        public void Run()
        {
            try
            {
                if (Handshake())
                {
                    new Thread(ClientToServer) { IsBackground = true }.Start();
                    ServerToClient();
                }
            }
            catch (Exception ex) when (ex is IOException || ex is EndOfStreamException || ex is ObjectDisposedException || ex is SocketException)
            {
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Session failed: " + ex);
            }
            finally
            {
                Shutdown();
            }
        }

        private void Shutdown()
        {
            try { m_client.Close(); } catch (Exception) { }
            try { if (m_pg != null) m_pg.Close(); } catch (Exception) { }
            try { if (m_catalog != null) m_catalog.Dispose(); } catch (Exception) { }
        }

        #region Handshake

        /// <summary>Answers the packets that come before a session; true once the session is ready for queries.</summary>
        private bool Handshake()
        {
            while (true)
            {
                var r = new BodyReader(m_clientIn.ReadPacket());
                int code = r.Int32();
                if (code == CancelCode)
                {
                    ForwardCancel(r.Int32(), r.Int32());
                    return false;
                }
                if (code == SslCode)
                {
                    // No TLS here: the provider fails the connection on anything but 'S'.
                    m_clientOut.WriteRaw(new[] { (byte)'N' });
                    m_clientOut.Flush();
                    continue;
                }
                if (code == LoadBalanceCode)
                {
                    AnswerLoadBalance();
                    continue;
                }
                if ((code >> 16) == 3)
                    return Startup(r);
                throw new IOException("Unknown request code " + code);
            }
        }

        /// <summary>'Y' + port + host redirects the provider to the configured target; 'N' keeps it here.</summary>
        private void AnswerLoadBalance()
        {
            int colon = m_settings.Redirect.LastIndexOf(':');
            if (colon < 0)
            {
                m_clientOut.WriteRaw(new[] { (byte)'N' });
            }
            else
            {
                m_clientOut.Write(new BodyBuilder().Int32(int.Parse(m_settings.Redirect.Substring(colon + 1)))
                    .CString(m_settings.Redirect.Substring(0, colon)).ToMessage('Y'));
            }
            m_clientOut.Flush();
        }

        /// <summary>The provider's cancel key is PostgreSQL's own (BackendKeyData is passed through), so the request goes on as it is.</summary>
        private void ForwardCancel(int processId, int key)
        {
            using (var pg = new TcpClient(m_settings.PgHost, m_settings.PgPort))
            {
                var pgOut = new MessageWriter(pg.GetStream());
                pgOut.WritePacket(new BodyBuilder().Int32(CancelCode).Int32(processId).Int32(key).ToArray());
                pgOut.Flush();
            }
        }

        private static string Get(Dictionary<string, string> p, string name)
        {
            string v;
            return p.TryGetValue(name, out v) ? v : "";
        }

        /// <summary>Reads the provider's startup packet (version 3.5 and its own parameters), checks the password and opens PostgreSQL.</summary>
        private bool Startup(BodyReader r)
        {
            var p = new Dictionary<string, string>();
            while (!r.AtEnd)
            {
                string name = r.CString();
                if (name == "")
                    break;
                if (name == "protocol_version")
                {
                    // Sent as a raw big-endian int, not as text.
                    int v = r.Int32();
                    r.Byte();
                    p[name] = (v >> 16) + "." + (v & 0xffff);
                }
                else
                {
                    p[name] = r.CString();
                }
            }
            string user = Get(p, "user");
            m_autocommit = m_startupAutocommit = Get(p, "autocommit") != "off";
            m_binary = Get(p, "binary_data_protocol") == "1";
            if (!Authenticate(user))
                return false;

            try
            {
                m_pg = new TcpClient(m_settings.PgHost, m_settings.PgPort) { NoDelay = true };
            }
            catch (SocketException ex)
            {
                SendError("FATAL", "08001", "Could not connect to the database: " + ex.Message);
                return false;
            }
            m_pgIn = new MessageReader(m_pg.GetStream());
            m_pgOut = new MessageWriter(m_pg.GetStream());

            string database = m_settings.PgDatabase != "" ? m_settings.PgDatabase : Get(p, "database");
            string pgUser = m_settings.PgUser != "" ? m_settings.PgUser : user;
            m_catalog = new Catalog(m_settings, pgUser, database);
            var startup = new BodyBuilder().Int32(3 << 16)
                .CString("user").CString(pgUser)
                .CString("client_encoding").CString("UTF8")
                .CString("DateStyle").CString("ISO")
                .CString("bytea_output").CString("escape");
            if (database != "")
                startup.CString("database").CString(database);
            if (Get(p, "client_label") != "")
                startup.CString("application_name").CString(Get(p, "client_label"));
            if (Get(p, "isolation_level") != "")
                startup.CString("default_transaction_isolation").CString(Get(p, "isolation_level").Replace('_', ' '));
            if (Get(p, "read_only") != "")
                startup.CString("default_transaction_read_only").CString(Get(p, "read_only") == "true" ? "on" : "off");
            if (Get(p, "search_path") != "")
                startup.CString("search_path").CString(Get(p, "search_path"));
            m_pgOut.WritePacket(startup.Byte(0).ToArray());
            m_pgOut.Flush();

            while (true)
            {
                Message m = m_pgIn.Read();
                switch (m.Type)
                {
                    case 'R':
                        if (new BodyReader(m.Body).Int32() != 0)
                        {
                            SendError("FATAL", "28000", "PostgreSQL asks for a password; start it with trust authentication");
                            return false;
                        }
                        m_clientOut.Write(m);
                        break;
                    case 'S':
                        m_clientOut.Write(TranslateStatus(m));
                        break;
                    case 'E':
                        m_clientOut.Write(m);
                        m_clientOut.Flush();
                        return false;
                    case 'Z':
                        if (p.ContainsKey("protocol_version"))
                            m_clientOut.Write(new BodyBuilder().CString("protocol_version").CString(p["protocol_version"]).ToMessage('S'));
                        m_clientOut.Write(m);
                        m_clientOut.Flush();
                        m_pgIdle = m.Body[0] == 'I';
                        return true;
                    default:
                        // BackendKeyData and notices pass as they are.
                        m_clientOut.Write(m);
                        break;
                }
            }
        }

        /// <summary>Asks the provider for its password (MD5 or cleartext) when one is configured and checks it.</summary>
        private bool Authenticate(string user)
        {
            bool ok = m_settings.User == "" || m_settings.User == user;
            if (m_settings.Password != null)
            {
                bool cleartext = m_settings.Auth == "password";
                byte[] salt = new byte[4];
                if (cleartext)
                {
                    m_clientOut.Write(new BodyBuilder().Int32(3).ToMessage('R'));
                }
                else
                {
                    using (var rng = RandomNumberGenerator.Create())
                        rng.GetBytes(salt);
                    m_clientOut.Write(new BodyBuilder().Int32(5).Bytes(salt).ToMessage('R'));
                }
                m_clientOut.Flush();
                Message m = m_clientIn.Read();
                string given = m.Type == 'p' ? new BodyReader(m.Body).CString() : null;
                string expected = cleartext ? m_settings.Password
                    : "md5" + Md5Hex(Encoding.ASCII.GetBytes(Md5Hex(Encoding.UTF8.GetBytes(m_settings.Password + user))).Concat(salt).ToArray());
                ok &= given == expected;
            }
            if (!ok)
                SendError("FATAL", "28000", "Invalid username or password");
            return ok;
        }

        private static string Md5Hex(byte[] data)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(data).Select(x => x.ToString("x2")));
        }

        private void SendError(string severity, string sqlState, string text)
        {
            lock (m_clientOut)
            {
                m_clientOut.Write(new BodyBuilder().Byte('S').CString(severity).Byte('C').CString(sqlState)
                    .Byte('M').CString(text).Byte(0).ToMessage('E'));
                m_clientOut.Flush();
            }
        }

        #endregion

        #region Provider to PostgreSQL

        /// <summary>Sends a message on to PostgreSQL and queues what its reply is to become.</summary>
        private void SendToServer(Message m, Item expected)
        {
            lock (m_pgOut)
            {
                m_pgOut.Write(m);
                if (expected != null)
                    Enqueue(expected);
            }
        }

        private void ClientToServer()
        {
            try
            {
                while (true)
                {
                    Message m = m_clientIn.Read();
                    if (m_heldParse != null)
                    {
                        bool describeFollows = m.Type == 'D' && m.Body[0] == 'S'
                            && new BodyReader(m.Body, 1).CString() == new BodyReader(m_heldParse.Body).CString();
                        ResolveParse(describeFollows);
                        if (describeFollows)
                        {
                            Describe(m, true);
                            FlushServer();
                            continue;
                        }
                    }
                    switch (m.Type)
                    {
                        case 'P': m_heldParse = m; break;
                        case 'D': Describe(m, false); break;
                        case 'B': Bind(m); break;
                        case 'E': Execute(m); break;
                        case 'S': Sync(); break;
                        case 'C':
                            if (m.Body[0] == 'S')
                                m_statements.Remove(new BodyReader(m.Body, 1).CString());
                            SendToServer(m, new Item(Kind.Close));
                            break;
                        case 'Q': Query(m); break;
                        case 'd': CopyData(m); break;
                        case 'c': EndCopyBatch(); SendToServer(m, null); CopyEnded(); break;
                        case 'e': CopyError(m); break;
                        case 'j': EndOfBatch(); break;
                        case 'F': FilesVerified(); break;
                        case 'X':
                            SendToServer(m, null);
                            FlushServer();
                            return;
                        default:
                            // Flush, CopyData and the rest pass as they are.
                            SendToServer(m, null);
                            break;
                    }
                    FlushServer();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Shutdown();
            }
        }

        private void FlushServer()
        {
            if (m_heldParse == null && !m_clientIn.HasMore)
            {
                lock (m_pgOut)
                    m_pgOut.Flush();
            }
        }

        /// <summary>
        /// Parse: the SQL is split and translated. A single statement goes on as it is; a compound
        /// query is kept here (PostgreSQL cannot Parse one) and an empty statement stands in for it.
        /// Without a following Describe (the unprepared path) the provider wants a CommandDescription
        /// per statement before ParseComplete; with one, after the description.
        /// </summary>
        private void ResolveParse(bool describeFollows)
        {
            var r = new BodyReader(m_heldParse.Body);
            string name = r.CString();
            string sql = r.CString();
            m_heldParse = null;
            if (name != "" && m_statements.ContainsKey(name))
            {
                // The server lets a Parse replace a named statement; PostgreSQL wants it closed first.
                SendToServer(new BodyBuilder().Byte('S').CString(name).ToMessage('C'), new Item(Kind.Close) { Hidden = true });
            }
            var entry = new Prepared { Infos = SqlText.Split(sql).Select(SqlText.Translate).ToList(), Described = describeFollows };
            RollbackBeforeReset(entry.Infos);
            m_statements[name] = entry;
            StatementInfo single = entry.Single;
            // Parameter types are the provider's own ids: PostgreSQL infers them instead.
            Message parse = new BodyBuilder().CString(name).CString(single != null ? single.Text : "").Int16(0).ToMessage('P');
            var item = new Item(Kind.Parse);
            if (!describeFollows)
                item.Tags = entry.Infos.Count == 0 ? new List<string> { "" } : entry.Infos.Select(i => i.Tag).ToList();
            SendToServer(parse, item);
        }

        private void Describe(Message m, bool afterParse)
        {
            var r = new BodyReader(m.Body);
            bool portal = r.Byte() == 'P';
            string name = r.CString();
            Prepared entry;
            (portal ? m_portals : m_statements).TryGetValue(name, out entry);
            var item = new Item(portal ? Kind.DescribePortal : Kind.DescribeStatement) { Entry = entry, EmitTag = afterParse };
            SendToServer(m, item);
        }

        /// <summary>Bind: the provider's OID array after the parameter count is dropped, and results come as text.</summary>
        private void Bind(Message m)
        {
            var r = new BodyReader(m.Body);
            string portal = r.CString();
            string statement = r.CString();
            var b = new BodyBuilder().CString(portal).CString(statement);
            int formats = r.Int16();
            b.Int16(formats);
            for (int i = 0; i < formats; i++)
                b.Int16(r.Int16());
            int count = r.Int16();
            r.Position += 4 * count;
            b.Int16(count);
            for (int i = 0; i < count; i++)
            {
                int length = r.Int32();
                b.Int32(length);
                if (length > 0)
                    b.Bytes(r.Bytes(length));
            }
            // Results are asked of PostgreSQL as text: its binary layouts are not the server's (a
            // 4-byte int4 under the 8-byte integer id, for one). A binary session gets them
            // rewritten into the server's layouts (Session.Binary).
            b.Int16(0);
            Prepared entry;
            m_statements.TryGetValue(statement, out entry);
            m_portals[portal] = entry;
            SendToServer(b.ToMessage('B'), new Item(Kind.Bind));
        }

        private void Execute(Message m)
        {
            string portal = new BodyReader(m.Body).CString();
            Prepared entry;
            m_portals.TryGetValue(portal, out entry);
            if (entry != null && entry.Single == null)
            {
                // A compound query runs as a simple query, whose own ReadyForQuery is dropped: the
                // provider's Sync gets the one it waits for.
                SendQuery(entry.Infos, true);
                return;
            }
            StatementInfo info = entry != null ? entry.Single : null;
            if (info != null)
                BeforeStatements(entry.Infos);
            if (entry != null && !entry.Described)
            {
                // Unprepared: the provider reads a RowDescription first, as from a simple query.
                SendToServer(new BodyBuilder().Byte('P').CString(portal).ToMessage('D'), new Item(Kind.DescribePortal) { Entry = entry, Hidden = true });
            }
            SendToServer(m, new Item(Kind.Execute) { Info = info });
        }

        private void Query(Message m)
        {
            var infos = SqlText.Split(new BodyReader(m.Body).CString()).Select(SqlText.Translate).ToList();
            RollbackBeforeReset(infos);
            SendQuery(infos, false);
        }

        /// <summary>Sends the statements on as one simple query; swallowReady drops its ReadyForQuery.</summary>
        private void SendQuery(List<StatementInfo> infos, bool swallowReady)
        {
            BeforeStatements(infos);
            SendToServer(new BodyBuilder().CString(string.Join(";\n", infos.Select(i => i.Text))).ToMessage('Q'), new Item(Kind.Query) { SwallowReady = swallowReady });
        }

        private void Sync()
        {
            lock (m_pgOut)
            {
                lock (m_lock)
                {
                    // PostgreSQL ignores a Sync during copy-in, so it gets no reply.
                    m_pgOut.Write(new Message('S', new byte[0]));
                    if (!m_copyIn)
                        Enqueue(new Item(Kind.Sync));
                }
            }
        }

        private void CopyEnded()
        {
            lock (m_lock)
            {
                m_copyIn = false;
                m_copyFiles = null;
            }
        }

        /// <summary>The provider's CopyError ('e': file, line, routine, message) ends the copy as PostgreSQL's CopyFail.</summary>
        private void CopyError(Message m)
        {
            int end = m.Body.Length - 1;
            int start = Array.LastIndexOf(m.Body, (byte)0, end - 1) + 1;
            string text = Encoding.UTF8.GetString(m.Body, start, end - start);
            bool extended;
            lock (m_lock)
                extended = m_copyIn && m_copyExtended;
            SendToServer(new BodyBuilder().CString(text).ToMessage('f'), null);
            CopyEnded();
            // The provider reads on to ReadyForQuery; after an extended-protocol copy only a Sync
            // brings it (the one it sent with the Execute was ignored during copy-in).
            if (extended)
                SendToServer(new Message('S', new byte[0]), new Item(Kind.Sync));
        }

        /// <summary>
        /// EndOfBatch ('j') is answered with 'J', after the numbers of the batch's rejected rows
        /// (see EndCopyBatch). In a copy of local files, the next file is asked for.
        /// </summary>
        private void EndOfBatch()
        {
            EndCopyBatch();
            lock (m_lock)
            {
                if (!m_copyIn)
                {
                    Enqueue(new Item(Kind.Synthetic) { Messages = { new Message('J', new byte[0]) } });
                    return;
                }
                lock (m_clientOut)
                {
                    m_clientOut.Write(new Message('J', new byte[0]));
                    if (m_copyFiles != null && ++m_copyFileIndex < m_copyFiles.Count)
                        m_clientOut.Write(new BodyBuilder().CString(m_copyFiles[m_copyFileIndex]).ToMessage('H'));
                    m_clientOut.Flush();
                }
            }
        }

        /// <summary>The provider's VerifiedFiles ('F', names and sizes) is answered with a LoadFile ('H') for the first file.</summary>
        private void FilesVerified()
        {
            lock (m_lock)
            {
                if (m_copyIn && m_copyFiles != null)
                {
                    m_copyFileIndex = 0;
                    lock (m_clientOut)
                    {
                        m_clientOut.Write(new BodyBuilder().CString(m_copyFiles[0]).ToMessage('H'));
                        m_clientOut.Flush();
                    }
                    return;
                }
            }
            SendToServer(new BodyBuilder().CString("Unexpected VerifiedFiles message").ToMessage('f'), null);
            CopyEnded();
        }

        /// <summary>
        /// Session bookkeeping before statements run: with autocommit off a transaction is opened
        /// first (the server opens one implicitly); the autocommit switch is recorded; the pooled
        /// reset restores the startup autocommit mode.
        /// </summary>
        private void BeforeStatements(List<StatementInfo> infos)
        {
            bool begin;
            lock (m_lock)
            {
                begin = !m_autocommit && m_pgIdle && !m_beginPending && infos.Any(i => i.NeedsTransaction);
                if (begin)
                    m_beginPending = true;
                foreach (StatementInfo info in infos)
                {
                    if (info.Autocommit != null)
                        m_autocommit = info.Autocommit == "on";
                    if (info.Reset)
                        m_autocommit = m_startupAutocommit;
                    m_reportAutocommit |= info.Autocommit != null || info.Reset;
                }
            }
            if (begin)
                RunHidden("BEGIN");
        }

        /// <summary>
        /// The pooled reset (DISCARD ALL) cannot run in a transaction: an open one is rolled back
        /// first, as the query arrives (before a Bind, whose portal would not outlive the rollback).
        /// </summary>
        private void RollbackBeforeReset(List<StatementInfo> infos)
        {
            lock (m_lock)
            {
                if (!infos.Any(i => i.Reset) || (m_pgIdle && !m_beginPending))
                    return;
                m_pgIdle = true;
                m_beginPending = false;
            }
            RunHidden("ROLLBACK");
        }

        /// <summary>Runs a statement of the stand-in's own through PostgreSQL; its replies are not passed on.</summary>
        private void RunHidden(string sql)
        {
            SendToServer(new BodyBuilder().CString(HiddenName).CString(sql).Int16(0).ToMessage('P'), new Item(Kind.Parse) { Hidden = true });
            SendToServer(new BodyBuilder().CString(HiddenName).CString(HiddenName).Int16(0).Int16(0).Int16(0).ToMessage('B'), new Item(Kind.Bind) { Hidden = true });
            SendToServer(new BodyBuilder().CString(HiddenName).Int32(0).ToMessage('E'), new Item(Kind.Execute) { Hidden = true });
            SendToServer(new BodyBuilder().Byte('P').CString(HiddenName).ToMessage('C'), new Item(Kind.Close) { Hidden = true });
            SendToServer(new BodyBuilder().Byte('S').CString(HiddenName).ToMessage('C'), new Item(Kind.Close) { Hidden = true });
        }

        #endregion
    }
}
