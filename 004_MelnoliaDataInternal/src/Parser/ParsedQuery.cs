using System;
using System.Collections.Generic;
using System.Text;

namespace Melnolia.Data.Internal.Parser
{
	/// <summary>
	/// A command text split into its statements, with its parameter markers found: "?", "@name"
	/// and ":name" outside quotes and comments. ToString gives the text the server is sent, where
	/// every marker is a "?".
	/// </summary>
	internal class ParsedQuery
	{
		private readonly string m_query;
		private readonly bool m_standardConformingStrings;
		private readonly List<ParsedStatement> m_statements = new List<ParsedStatement>();
		/// <summary>
		/// One entry per marker, in text order: the name without its prefix, or null for "?".
		/// </summary>
		private readonly List<string> m_parameterNames = new List<string>();
		private string m_rewrittenQuery;

		public ParsedQuery(string query, bool standardConformingStrings)
		{
			m_query = query ?? "";
			m_standardConformingStrings = standardConformingStrings;
		}

		public IList<ParsedStatement> Statements
		{
			get { return m_statements; }
		}

		/// <summary>
		/// Splits the text at top-level semicolons (statements with nothing but comments are
		/// dropped) and rewrites named markers to "?".
		/// </summary>
		/// <exception cref="ParsingException">A quote or comment is not closed.</exception>
		public void Parse()
		{
			m_statements.Clear();
			m_parameterNames.Clear();
			List<Token> tokens = new List<Token>();
			Tokenizer tokenizer = new Tokenizer(m_query, m_standardConformingStrings);
			while (tokenizer.hasNext())
			{
				tokens.Add(tokenizer.next());
			}

			StringBuilder rewritten = new StringBuilder(m_query.Length);
			List<Token> statement = new List<Token>();
			for (int i = 0; i < tokens.Count; i++)
			{
				Token token = tokens[i];
				if (token == Token.SEMICOLON)
				{
					AddStatement(statement);
					statement = new List<Token>();
					rewritten.Append(token.ToStringWithDelimiter());
					continue;
				}
				if (!token.IsComment)
				{
					statement.Add(token);
				}
				if (token == Token.PARAMETER_MARKER)
				{
					m_parameterNames.Add(null);
				}
				else if (IsNamedMarker(tokens, i))
				{
					Token name = tokens[i + 1];
					m_parameterNames.Add(name.ToUnquotedString());
					rewritten.Append("?").Append(name.Delim);
					statement.Add(name);
					i++;
					continue;
				}
				rewritten.Append(token.ToStringWithDelimiter());
			}
			AddStatement(statement);
			m_rewrittenQuery = rewritten.ToString();
		}

		public bool HasParameter()
		{
			return m_parameterNames.Count > 0;
		}

		/// <summary>
		/// The name of the parameter marker at the 1-based ordinal, without its '@' or ':'; null
		/// for a "?" marker or an ordinal past the last marker.
		/// </summary>
		public string GetParameterName(int ordinal)
		{
			if (ordinal < 1 || ordinal > m_parameterNames.Count)
			{
				return null;
			}
			return m_parameterNames[ordinal - 1];
		}

		/// <summary>
		/// The text to send: the command with its markers as "?"; the text as given before Parse.
		/// </summary>
		public override string ToString()
		{
			return m_rewrittenQuery ?? m_query;
		}

		private void AddStatement(List<Token> statement)
		{
			if (statement.Count > 0)
			{
				m_statements.Add(new ParsedStatement(statement));
			}
		}

		/// <summary>
		/// '@' or ':' directly followed by a name.
		/// </summary>
		private static bool IsNamedMarker(List<Token> tokens, int i)
		{
			Token token = tokens[i];
			if ((token != Token.PARAMETER_MARKER_AT && token != Token.PARAMETER_MARKER_COLON) || token.Delim != "" || i + 1 >= tokens.Count)
			{
				return false;
			}
			if (i > 0 && tokens[i - 1].Delim == "")
			{
				// Straight after a name, a number, ']' or ')' this is an operator or a slice
				// ("a[1:n]"), and after another ':' a cast.
				Token previous = tokens[i - 1];
				string last = previous.ToString();
				char c = last.Length > 0 ? last[last.Length - 1] : ' ';
				if (char.IsLetterOrDigit(c) || c == '_' || c == ']' || c == ')' || c == '"' || previous == Token.PARAMETER_MARKER_COLON)
				{
					return false;
				}
			}
			Token name = tokens[i + 1];
			string text = name.ToUnquotedString();
			return name.WrappingQuotes.type == Quote.STATEMENT && text.Length > 0 && (char.IsLetter(text[0]) || text[0] == '_');
		}
	}
}
