/*
 * Represents one piece of SQL text as three parts: its raw text, the kind of quoting that wrapped
 * it, and the delimiter that followed it. The static constructor builds a fixed set of
 * statement-level keyword and punctuation tokens so that parsed tokens can be compared against
 * them with ==. Equality compares the quoted form, ignoring case and the delimiter, so "INSERT"
 * equals INSERT and RETURN_REJECTED equals RETURNREJECTED. The quoted text, the bare text and the
 * text with its delimiter can each be read separately.
 */
using System;
using System.Linq;
using System.Text;

namespace Melnolia.Data.Internal.Parser
{
	internal class Token
	{
		/// <summary>
		/// The predefined tokens match by text alone, so their delimiter values change no
		/// comparison and show up only in ToStringWithDelimiter.
		/// </summary>
		public static readonly Token SEMICOLON;
		public static readonly Token PARAMETER_MARKER;
		public static readonly Token PARAMETER_MARKER_AT;
		public static readonly Token PARAMETER_MARKER_COLON;
		public static readonly Token INSERT;
		public static readonly Token INTO;
		public static readonly Token COPY;
		public static readonly Token DOT;
		public static readonly Token OPEN_PAREN;
		public static readonly Token CLOSE_PAREN;
		public static readonly Token VALUES;
		public static readonly Token COMMA;
		public static readonly Token FROM;
		public static readonly Token UPDATE;
		public static readonly Token JOIN;
		public static readonly Token RETURN_REJECTED;
		public static readonly Token REJECTED_FILE;
		public static readonly Token NATIVE;
		public static readonly Token GZIP;
		public static readonly Token BZIP;
		public static readonly Token LOCAL;
		public static readonly Token NO;
		public static readonly Token COMMIT;
		public static readonly Token RETURNREJECTED;
		public static readonly Token STDIN;
		public static readonly Token EXCEPTIONS;
		public static readonly Token REJECTED;
		public static readonly Token AS;

		private string m_tokenText;
		private string m_delim;
		private Quote m_wrappingQuotes;

		static Token()
		{
			// Every predefined token shares this one Quote object, so changing its type afterwards
			// would change all of them at once.
			Quote statementQuote = new Quote();
			statementQuote.type = Quote.STATEMENT;
			SEMICOLON = new Token(";", statementQuote, "");
			PARAMETER_MARKER = new Token("?", statementQuote, " ");
			PARAMETER_MARKER_AT = new Token("@", statementQuote, "");
			PARAMETER_MARKER_COLON = new Token(":", statementQuote, "");
			INSERT = new Token("insert", statementQuote, "");
			INTO = new Token("into", statementQuote, "");
			COPY = new Token("copy", statementQuote, "");
			DOT = new Token(".", statementQuote, "");
			OPEN_PAREN = new Token("(", statementQuote, "");
			CLOSE_PAREN = new Token(")", statementQuote, "");
			VALUES = new Token("values", statementQuote, "");
			COMMA = new Token(",", statementQuote, "");
			FROM = new Token("from", statementQuote, "");
			UPDATE = new Token("update", statementQuote, "");
			JOIN = new Token("join", statementQuote, "");
			RETURN_REJECTED = new Token("returnrejected", statementQuote, "");
			REJECTED_FILE = new Token("rejectedfile", statementQuote, "");
			NATIVE = new Token("native", statementQuote, "");
			GZIP = new Token("gzip", statementQuote, "");
			BZIP = new Token("bzip", statementQuote, "");
			LOCAL = new Token("local", statementQuote, " ");
			NO = new Token("no", statementQuote, "");
			COMMIT = new Token("commit", statementQuote, "");
			RETURNREJECTED = new Token("returnrejected", statementQuote, " ");
			STDIN = new Token("stdin", statementQuote, "");
			EXCEPTIONS = new Token("exceptions", statementQuote, "");
			REJECTED = new Token("rejected", statementQuote, "");
			AS = new Token("as", statementQuote, "");
		}

		/// <summary>
		/// Stores the arguments as given. IsIdentifier, IsComment and ToString read the quote, the
		/// text and the delimiter, so all three must be non-null.
		/// </summary>
		public Token(string token, Quote quote, string delim)
		{
			m_wrappingQuotes = quote;
			m_delim = delim;
			m_tokenText = token;
		}

		public bool IsIdentifier
		{
			get
			{
				// A quoted identifier needs only non-empty text; unquoted text may contain only
				// letters, digits and underscores.
				if (m_wrappingQuotes.type == Quote.QUOTED_IDENT)
				{
					return m_tokenText != "";
				}
				else if (m_wrappingQuotes.type == Quote.STATEMENT)
				{
					// All is true on an empty sequence, so empty unquoted text counts as an
					// identifier. "col_1" passes, and "a.b" fails on the dot.
					return m_tokenText.All(c => char.IsLetterOrDigit(c) || c == '_');
				}
				// Literal, E-string, Unicode, dollar and any other quote kinds are never
				// identifiers.
				return false;
			}
		}

		public bool IsComment
		{
			get
			{
				// Only unquoted text can be a comment, and it is recognized by its first two
				// characters, so the same characters inside a literal never count.
				return m_wrappingQuotes.type == Quote.STATEMENT && (m_tokenText.StartsWith("/*") || m_tokenText.StartsWith("--"));
			}
		}

		public Quote WrappingQuotes
		{
			get
			{
				return m_wrappingQuotes;
			}
		}

		public string Delim
		{
			get
			{
				return m_delim;
			}
		}

		public override string ToString()
		{
			return ToString(false);
		}

		private string ToString(bool includeDelimiter)
		{
			string qStr = m_wrappingQuotes.ToString();
			var res = new StringBuilder(m_tokenText.Length + 3 + m_delim.Length); // m_wrappingQuotes + buffer handling + m_wrappingQuotes + m_delim
			string endQuote;
			// The closing mark repeats the opening string for statement, quoted-identifier and
			// Unicode kinds. It is a single apostrophe for literal, E-string and dollar kinds, and
			// empty for any other kind.
			switch (m_wrappingQuotes.type)
			{
				case Quote.STATEMENT:
				case Quote.QUOTED_IDENT:
				case Quote.UNICODE:
					endQuote = qStr;
					break;
				case Quote.LITERAL:
				case Quote.E_STRING:
				case Quote.DOLLAR:
					endQuote = @"'";
					break;
				default:
					endQuote = "";
					break;
			}
			res.Append(qStr);
			res.Append(m_tokenText);
			res.Append(endQuote);
			if (includeDelimiter)
			{
				res.Append(m_delim);
			}
			return res.ToString();
		}

		public string ToUnquotedString()
		{
			return m_tokenText;
		}

		public string ToStringWithDelimiter()
		{
			return ToString(true);
		}


		public override bool Equals(object obj)
		{
			if (!(obj is Token))
			{
				return false;
			}

			Token t = (Token)obj;
			// The forms compared leave out the delimiter and are compared ignoring case, so tokens
			// that differ only in delimiter or letter case are equal. The same text under
			// different quote kinds can render differently and then be unequal.
			return this.ToString().Equals(t.ToString(), StringComparison.OrdinalIgnoreCase);
		}

		public static bool operator ==(Token t1, Token t2)
		{
			// Casting to object avoids recursing into this operator. Two nulls are equal, and a
			// single null is unequal because Equals rejects anything that is not a Token.
			if (((object)t1) == null)
			{
				return ((object)t2) == null;
			}
			return t1.Equals(t2);
		}

		public static bool operator !=(Token t1, Token t2)
		{
			return !(t1 == t2);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
