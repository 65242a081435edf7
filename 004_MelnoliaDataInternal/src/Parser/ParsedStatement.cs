using System;
using System.Collections.Generic;

namespace Melnolia.Data.Internal.Parser
{
	/// <summary>
	/// One statement of a parsed query: its tokens (comments left out) and, for a select, the
	/// aliases of its select list.
	/// </summary>
	internal class ParsedStatement
	{
		private readonly List<Token> m_tokens;
		private Dictionary<string, string> m_aliasToColumnMap;

		public ParsedStatement(List<Token> tokens)
		{
			m_tokens = tokens;
		}

		/// <summary>
		/// Maps the alias of a plain column in the select list ("SELECT t.id AS key_id") to that
		/// column's name ("id"), so a result column keeps its base column name beside its label.
		/// Unquoted names stand both as written and folded to lower case, the way the server
		/// names them.
		/// </summary>
		public Dictionary<string, string> AliasToColumnMap
		{
			get
			{
				if (m_aliasToColumnMap == null)
				{
					m_aliasToColumnMap = BuildAliasMap();
				}
				return m_aliasToColumnMap;
			}
		}

		/// <summary>
		/// Reads "column AS alias" items at the top level of the select list, up to the first
		/// top-level FROM. An item counts when all before AS is a name, or names joined by dots.
		/// </summary>
		private Dictionary<string, string> BuildAliasMap()
		{
			Dictionary<string, string> map = new Dictionary<string, string>();
			if (m_tokens.Count == 0 || m_tokens[0].ToString().ToLowerInvariant() != "select")
			{
				return map;
			}
			int depth = 0;
			int itemStart = 1;
			for (int i = 1; i < m_tokens.Count; i++)
			{
				Token token = m_tokens[i];
				if (token == Token.OPEN_PAREN)
				{
					depth++;
				}
				else if (token == Token.CLOSE_PAREN)
				{
					depth--;
				}
				else if (depth == 0 && token == Token.FROM)
				{
					break;
				}
				else if (depth == 0 && token == Token.COMMA)
				{
					itemStart = i + 1;
				}
				else if (depth == 0 && token == Token.AS && i + 1 < m_tokens.Count)
				{
					string column = GetColumnName(itemStart, i);
					Token alias = m_tokens[i + 1];
					if (column != null && IsIdentifierToken(alias))
					{
						AddAlias(map, alias.ToUnquotedString(), column);
						if (alias.WrappingQuotes.type == Quote.STATEMENT)
						{
							AddAlias(map, alias.ToUnquotedString().ToLowerInvariant(), column);
						}
					}
				}
			}
			return map;
		}

		/// <summary>
		/// The last name of a "name[.name...]" item in tokens [start, end), skipping a leading
		/// DISTINCT or ALL; null when the item is anything else.
		/// </summary>
		private string GetColumnName(int start, int end)
		{
			if (start < end && start == 1)
			{
				string first = m_tokens[start].ToString().ToLowerInvariant();
				if (first == "distinct" || first == "all")
				{
					start++;
				}
			}
			if (start >= end || (end - start) % 2 == 0)
			{
				return null;
			}
			for (int i = start; i < end; i++)
			{
				bool ok = (i - start) % 2 == 0 ? IsIdentifierToken(m_tokens[i]) : m_tokens[i] == Token.DOT;
				if (!ok)
				{
					return null;
				}
			}
			Token column = m_tokens[end - 1];
			return column.WrappingQuotes.type == Quote.STATEMENT ? column.ToUnquotedString().ToLowerInvariant() : column.ToUnquotedString();
		}

		private static void AddAlias(Dictionary<string, string> map, string alias, string column)
		{
			if (!map.ContainsKey(alias))
			{
				map.Add(alias, column);
			}
		}

		private static bool IsIdentifierToken(Token token)
		{
			return token.WrappingQuotes.type == Quote.QUOTED_IDENT ? token.ToUnquotedString() != "" : token.WrappingQuotes.type == Quote.STATEMENT && IsName(token.ToUnquotedString());
		}

		private static bool IsName(string text)
		{
			if (text.Length == 0 || !(char.IsLetter(text[0]) || text[0] == '_'))
			{
				return false;
			}
			foreach (char c in text)
			{
				if (!(char.IsLetterOrDigit(c) || c == '_' || c == '$'))
				{
					return false;
				}
			}
			return true;
		}
	}
}
