using System;
using System.Collections.Generic;
using System.Text;

namespace Melnolia.Data.Internal.Parser
{
	/// <summary>
	/// Splits SQL text into tokens: words, single punctuation characters, comments and quoted
	/// pieces (literals, E'' strings, "identifiers", $tag$ strings, U&amp; strings). The white space
	/// after a token is its delimiter, so joining every token's ToStringWithDelimiter gives the
	/// text back (less leading white space, and with dollar strings written as literals).
	/// </summary>
	internal class Tokenizer
	{
		private readonly string m_sql;
		private readonly bool m_standardConformingStrings;
		private int m_pos;
		private Token m_next;
		private bool m_unicodePrefix;

		/// <param name="sql">The SQL text.</param>
		/// <param name="standardConformingStrings">When false, a backslash escapes the next
		/// character in plain literals too, not only in E'' strings.</param>
		public Tokenizer(string sql, bool standardConformingStrings)
		{
			m_sql = sql ?? "";
			m_standardConformingStrings = standardConformingStrings;
			m_pos = 0;
			SkipWhiteSpace();
		}

		public bool hasNext()
		{
			return m_next != null || m_pos < m_sql.Length;
		}

		/// <exception cref="ParsingException">A quote or comment is not closed, or no token is
		/// left.</exception>
		public Token next()
		{
			Token token = peek();
			m_next = null;
			return token;
		}

		/// <summary>
		/// The next token without consuming it, or null at the end.
		/// </summary>
		public Token peek()
		{
			if (m_next == null && m_pos < m_sql.Length)
			{
				m_next = Read();
			}
			return m_next;
		}

		private Token Read()
		{
			char c = m_sql[m_pos];
			char c1 = m_pos + 1 < m_sql.Length ? m_sql[m_pos + 1] : '\0';
			char c2 = m_pos + 2 < m_sql.Length ? m_sql[m_pos + 2] : '\0';
			int begin = m_pos;

			if (m_unicodePrefix && (c == '\'' || c == '"'))
			{
				// The quoted part after a U& prefix; backslashes are Unicode escapes here.
				m_unicodePrefix = false;
				m_pos++;
				Quote unicode = new Quote();
				unicode.type = Quote.UNICODE;
				unicode.quoteChar = c;
				return MakeToken(ReadQuoted(c, false), unicode);
			}
			if (c == '\'')
			{
				m_pos++;
				return Quoted(Quote.LITERAL, ReadQuoted('\'', !m_standardConformingStrings));
			}
			if (c == '"')
			{
				m_pos++;
				return Quoted(Quote.QUOTED_IDENT, ReadQuoted('"', false));
			}
			if ((c == 'E' || c == 'e') && c1 == '\'')
			{
				m_pos += 2;
				return Quoted(Quote.E_STRING, ReadQuoted('\'', true));
			}
			if ((c == 'U' || c == 'u') && c1 == '&' && (c2 == '\'' || c2 == '"'))
			{
				// The prefix is a token of its own, directly followed by the quoted part.
				m_pos += 2;
				m_unicodePrefix = true;
				return new Token(m_sql.Substring(begin, 2), Statement(), "");
			}
			if (c == '-' && c1 == '-')
			{
				int end = m_sql.IndexOf('\n', m_pos);
				m_pos = end < 0 ? m_sql.Length : end;
				Token comment = MakeToken(m_sql.Substring(begin, m_pos - begin), Statement());
				// A line comment at the very end still gets a line break, so text appended after it
				// is not commented out.
				return comment.Delim.Contains("\n") ? comment : new Token(comment.ToUnquotedString(), Statement(), comment.Delim + "\n");
			}
			if (c == '/' && c1 == '*')
			{
				// Block comments nest.
				int depth = 0;
				do
				{
					if (m_pos + 1 >= m_sql.Length)
					{
						throw new ParsingException("Unterminated comment in: " + m_sql);
					}
					if (m_sql[m_pos] == '/' && m_sql[m_pos + 1] == '*')
					{
						depth++;
						m_pos += 2;
					}
					else if (m_sql[m_pos] == '*' && m_sql[m_pos + 1] == '/')
					{
						depth--;
						m_pos += 2;
					}
					else
					{
						m_pos++;
					}
				} while (depth > 0);
				return MakeToken(m_sql.Substring(begin, m_pos - begin), Statement());
			}
			if (c == '$')
			{
				string tag = ReadDollarTag();
				if (tag != null)
				{
					int end = m_sql.IndexOf(tag, m_pos, StringComparison.Ordinal);
					if (end < 0)
					{
						throw new ParsingException("Unterminated dollar-quoted string in: " + m_sql);
					}
					string body = m_sql.Substring(m_pos, end - m_pos);
					m_pos = end + tag.Length;
					// Written out as a plain literal: quotes doubled, and backslashes too where
					// plain literals read them as escapes.
					body = body.Replace("'", "''");
					if (!m_standardConformingStrings)
					{
						body = body.Replace("\\", "\\\\");
					}
					return Quoted(Quote.DOLLAR, body);
				}
			}
			if (IsWordChar(c))
			{
				while (m_pos < m_sql.Length && IsWordChar(m_sql[m_pos]))
				{
					m_pos++;
				}
				return MakeToken(m_sql.Substring(begin, m_pos - begin), Statement());
			}
			m_pos++;
			return MakeToken(c.ToString(), Statement());
		}

		/// <summary>
		/// At a '$': reads "$tag$" or "$$" and returns it, or returns null and leaves the position
		/// when this is no dollar quote (for example a $1 parameter).
		/// </summary>
		private string ReadDollarTag()
		{
			int end = m_pos + 1;
			while (end < m_sql.Length && m_sql[end] != '$')
			{
				char t = m_sql[end];
				bool ok = end == m_pos + 1 ? (char.IsLetter(t) || t == '_') : (char.IsLetterOrDigit(t) || t == '_');
				if (!ok)
				{
					return null;
				}
				end++;
			}
			if (end >= m_sql.Length)
			{
				return null;
			}
			string tag = m_sql.Substring(m_pos, end + 1 - m_pos);
			m_pos = end + 1;
			return tag;
		}

		/// <summary>
		/// Reads up to the closing quote, past the opening one. A doubled quote stays in the text;
		/// with backslashes on, a backslash and the character after it stay too.
		/// </summary>
		private string ReadQuoted(char quote, bool backslashes)
		{
			StringBuilder text = new StringBuilder();
			while (true)
			{
				if (m_pos >= m_sql.Length)
				{
					throw new ParsingException("Unterminated quoted string in: " + m_sql);
				}
				char c = m_sql[m_pos];
				if (backslashes && c == '\\' && m_pos + 1 < m_sql.Length)
				{
					text.Append(c).Append(m_sql[m_pos + 1]);
					m_pos += 2;
				}
				else if (c == quote)
				{
					if (m_pos + 1 < m_sql.Length && m_sql[m_pos + 1] == quote)
					{
						text.Append(c).Append(c);
						m_pos += 2;
					}
					else
					{
						m_pos++;
						return text.ToString();
					}
				}
				else
				{
					text.Append(c);
					m_pos++;
				}
			}
		}

		private Token Quoted(int quoteType, string text)
		{
			Quote quote = new Quote();
			quote.type = quoteType;
			return MakeToken(text, quote);
		}

		private Token MakeToken(string text, Quote quote)
		{
			int delimStart = m_pos;
			SkipWhiteSpace();
			return new Token(text, quote, m_sql.Substring(delimStart, m_pos - delimStart));
		}

		private void SkipWhiteSpace()
		{
			while (m_pos < m_sql.Length && char.IsWhiteSpace(m_sql[m_pos]))
			{
				m_pos++;
			}
		}

		private static Quote Statement()
		{
			Quote quote = new Quote();
			quote.type = Quote.STATEMENT;
			return quote;
		}

		private static bool IsWordChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_' || c == '$' || c > 127 && !char.IsWhiteSpace(c) && !char.IsPunctuation(c);
		}
	}
}
