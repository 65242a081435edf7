// Stands in for the Melnolia database server: reads just enough of the SQL text the provider sends
// to translate it for PostgreSQL (statement split, command tag, '?' markers, the server's own
// session statements and COPY ... FROM LOCAL STDIN). PostgreSQL still parses and runs the SQL.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace MelnoliaServer
{
    /// <summary>One statement of a query, as sent on to PostgreSQL, with what the proxy needs to know of it.</summary>
    internal sealed class StatementInfo
    {
        /// <summary>Command tag sent in CommandDescription ('m'): the statement's leading keyword.</summary>
        public string Tag = "";
        /// <summary>The text handed on to PostgreSQL.</summary>
        public string Text = "";
        /// <summary>"on"/"off" for <c>set session autocommit to on/off</c>, else null.</summary>
        public string Autocommit;
        /// <summary>True for <c>select reset_session()</c>.</summary>
        public bool Reset;
        /// <summary>COPY ... FROM LOCAL 'file', ...: the local files, which the provider sends as copy data.</summary>
        public List<string> Files;
        /// <summary>Set once a Describe has been answered with a real RowDescription.</summary>
        public bool HasRows;
        /// <summary>Binary sessions: the layout of its RowDescription, by which its rows are rewritten.</summary>
        public RowLayout Layout;

        /// <summary>Transaction control and session statements do not open a transaction of their own.</summary>
        public bool NeedsTransaction
        {
            get
            {
                return Autocommit == null && !Reset && Tag != "" && Tag != "BEGIN" && Tag != "START" && Tag != "COMMIT"
                    && Tag != "END" && Tag != "ROLLBACK" && Tag != "ABORT";
            }
        }
    }

    internal static class SqlText
    {
        private static readonly Regex AutocommitRe = new Regex(@"^set\s+session\s+autocommit\s+to\s+(on|off)$", RegexOptions.IgnoreCase);
        private static readonly Regex ResetRe = new Regex(@"^select\s+reset_session\s*\(\s*\)$", RegexOptions.IgnoreCase);

        /// <summary>Words of COPY ... FROM LOCAL STDIN that PostgreSQL's COPY FROM STDIN does not have.</summary>
        private static readonly string[][] CopyOnlyWords =
        {
            new[] { "LOCAL" }, new[] { "RETURNREJECTED" }, new[] { "NO", "COMMIT" }, new[] { "DIRECT" },
            new[] { "ABORT", "ON", "ERROR" }
        };

        /// <summary>
        /// Returns the index just past a string, quoted identifier, comment or dollar-quoted run
        /// starting at i, or i when none starts there.
        /// </summary>
        private static int SkipQuoted(string s, int i)
        {
            char c = s[i];
            char next = i + 1 < s.Length ? s[i + 1] : '\0';
            if (c == '-' && next == '-')
            {
                int end = s.IndexOf('\n', i);
                return end < 0 ? s.Length : end + 1;
            }
            if (c == '/' && next == '*')
            {
                int depth = 0;
                int j = i;
                while (j < s.Length)
                {
                    if (s[j] == '/' && j + 1 < s.Length && s[j + 1] == '*') { depth++; j += 2; }
                    else if (s[j] == '*' && j + 1 < s.Length && s[j + 1] == '/') { depth--; j += 2; if (depth == 0) return j; }
                    else j++;
                }
                return s.Length;
            }
            if (c == '\'' || c == '"')
            {
                bool backslash = c == '\'' && i > 0 && (s[i - 1] == 'E' || s[i - 1] == 'e')
                    && (i < 2 || !IsWordChar(s[i - 2]));
                int j = i + 1;
                while (j < s.Length)
                {
                    if (backslash && s[j] == '\\') { j += 2; continue; }
                    if (s[j] == c)
                    {
                        if (j + 1 < s.Length && s[j + 1] == c) { j += 2; continue; }
                        return j + 1;
                    }
                    j++;
                }
                return s.Length;
            }
            if (c == '$' && (i == 0 || !IsWordChar(s[i - 1])))
            {
                int j = i + 1;
                while (j < s.Length && (char.IsLetter(s[j]) || s[j] == '_' || (j > i + 1 && char.IsDigit(s[j]))))
                    j++;
                if (j < s.Length && s[j] == '$')
                {
                    string tag = s.Substring(i, j - i + 1);
                    int end = s.IndexOf(tag, j + 1, StringComparison.Ordinal);
                    return end < 0 ? s.Length : end + tag.Length;
                }
            }
            return i;
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '$';
        }

        /// <summary>Splits a query at top-level semicolons; empty statements are dropped.</summary>
        public static List<string> Split(string sql)
        {
            var result = new List<string>();
            int start = 0;
            int i = 0;
            while (i <= sql.Length)
            {
                if (i == sql.Length || sql[i] == ';')
                {
                    string stmt = sql.Substring(start, i - start);
                    if (Words(stmt).Count > 0)
                        result.Add(stmt.Trim());
                    start = i + 1;
                    i++;
                    continue;
                }
                int j = SkipQuoted(sql, i);
                i = j > i ? j : i + 1;
            }
            return result;
        }

        /// <summary>A keyword or identifier outside quotes and comments, upper-cased, with its place and paren depth.</summary>
        private struct Word
        {
            public string Text;
            public int Start;
            public int End;
            public int Depth;
        }

        private static List<Word> Words(string s)
        {
            var words = new List<Word>();
            int depth = 0;
            int i = 0;
            while (i < s.Length)
            {
                int j = SkipQuoted(s, i);
                if (j > i) { i = j; continue; }
                char c = s[i];
                if (c == '(') depth++;
                else if (c == ')') depth--;
                if (char.IsLetter(c) || c == '_')
                {
                    j = i;
                    while (j < s.Length && IsWordChar(s[j]))
                        j++;
                    words.Add(new Word { Text = s.Substring(i, j - i).ToUpperInvariant(), Start = i, End = j, Depth = depth });
                    i = j;
                    continue;
                }
                i++;
            }
            return words;
        }

        /// <summary>The command tag of one statement: its leading keyword, with COPY ... LOCAL as COPY_LOCAL.</summary>
        private static string Tag(string stmt)
        {
            List<Word> words = Words(stmt);
            if (words.Count == 0)
                return "";
            string first = words[0].Text;
            switch (first)
            {
                case "WITH":
                    foreach (Word w in words)
                    {
                        if (w.Depth == 0 && (w.Text == "SELECT" || w.Text == "INSERT" || w.Text == "UPDATE" || w.Text == "DELETE" || w.Text == "MERGE"))
                            return w.Text;
                    }
                    return "SELECT";
                case "VALUES":
                case "TABLE":
                    return "SELECT";
                case "COPY":
                    return words.Exists(w => w.Depth == 0 && w.Text == "LOCAL") ? "COPY_LOCAL" : "COPY";
                default:
                    return first;
            }
        }

        /// <summary>
        /// True for the tag of a statement whose row count the provider reads as a result row: a
        /// statement's own tag (see Tag) or PostgreSQL's CommandComplete tag ("INSERT 0 5").
        /// </summary>
        public static bool IsCountTag(string tag)
        {
            string word = tag.Split(' ')[0];
            return word == "INSERT" || word == "UPDATE" || word == "DELETE" || word == "MERGE" || word == "COPY" || word == "COPY_LOCAL";
        }

        /// <summary>Translates one statement for PostgreSQL.</summary>
        public static StatementInfo Translate(string stmt)
        {
            var info = new StatementInfo { Tag = Tag(stmt) };
            string bare = stmt.Trim().TrimEnd(';').Trim();
            Match m = AutocommitRe.Match(bare);
            if (m.Success)
            {
                // The server's own session switch; the proxy keeps it and PostgreSQL records it as a
                // custom setting, so the statement still runs and answers like any SET.
                info.Autocommit = m.Groups[1].Value.ToLowerInvariant();
                info.Text = "SET standin.autocommit TO '" + info.Autocommit + "'";
                return info;
            }
            if (ResetRe.IsMatch(bare))
            {
                info.Reset = true;
                info.Text = "DISCARD ALL";
                return info;
            }
            string text = stmt;
            if (info.Tag == "COPY_LOCAL")
            {
                text = StripCopyWords(LocalFilesToStdin(stmt, info));
            }
            info.Text = NumberMarkers(text);
            return info;
        }

        /// <summary>
        /// FROM LOCAL 'a', 'b' becomes FROM STDIN: the file names are kept in info.Files, and the
        /// provider sends the files' contents as copy data when asked.
        /// </summary>
        private static string LocalFilesToStdin(string stmt, StatementInfo info)
        {
            Word local = Words(stmt).Find(w => w.Depth == 0 && w.Text == "LOCAL");
            int i = local.End;
            int end = -1;
            var files = new List<string>();
            while (true)
            {
                while (i < stmt.Length && char.IsWhiteSpace(stmt[i]))
                    i++;
                if (i >= stmt.Length || stmt[i] != '\'')
                    break;
                int j = SkipQuoted(stmt, i);
                files.Add(stmt.Substring(i + 1, j - i - 2).Replace("''", "'"));
                end = i = j;
                while (i < stmt.Length && char.IsWhiteSpace(stmt[i]))
                    i++;
                if (i >= stmt.Length || stmt[i] != ',')
                    break;
                i++;
            }
            if (files.Count == 0)
                return stmt;
            info.Files = files;
            return stmt.Substring(0, local.Start) + "STDIN" + stmt.Substring(end);
        }

        /// <summary>Drops the words PostgreSQL's COPY FROM STDIN does not know.</summary>
        private static string StripCopyWords(string stmt)
        {
            List<Word> words = Words(stmt);
            var sb = new StringBuilder(stmt);
            for (int i = words.Count - 1; i >= 0; i--)
            {
                foreach (string[] seq in CopyOnlyWords)
                {
                    if (words[i].Depth != 0 || i + seq.Length > words.Count)
                        continue;
                    bool match = true;
                    for (int k = 0; k < seq.Length && match; k++)
                        match = words[i + k].Text == seq[k];
                    if (match)
                    {
                        sb.Remove(words[i].Start, words[i + seq.Length - 1].End - words[i].Start);
                        break;
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>Numbers the server's '?' parameter markers as PostgreSQL's $1, $2, ...</summary>
        private static string NumberMarkers(string s)
        {
            var sb = new StringBuilder(s.Length + 8);
            int n = 0;
            int i = 0;
            while (i < s.Length)
            {
                int j = SkipQuoted(s, i);
                if (j > i)
                {
                    sb.Append(s, i, j - i);
                    i = j;
                    continue;
                }
                if (s[i] == '?')
                    sb.Append('$').Append(++n);
                else
                    sb.Append(s[i]);
                i++;
            }
            return sb.ToString();
        }
    }
}
