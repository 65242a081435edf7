namespace Melnolia.Data.Internal.Parser
{
	/// <summary>
	/// The kind of quoting around a token. Its text is the opening quote; Token adds the closing
	/// one. A dollar-quoted string is handed on as a plain literal, so it opens with a single quote
	/// too, and a Unicode string or identifier opens with the quote that followed its U&amp;
	/// prefix (the prefix is a token of its own).
	/// </summary>
	internal class Quote
	{
		/// <summary>Plain SQL text: no quotes.</summary>
		public const int STATEMENT = 0;
		/// <summary>"identifier"</summary>
		public const int QUOTED_IDENT = 1;
		/// <summary>'literal'</summary>
		public const int LITERAL = 2;
		/// <summary>E'string with \ escapes'</summary>
		public const int E_STRING = 3;
		/// <summary>$tag$string$tag$, handed on as 'string'</summary>
		public const int DOLLAR = 4;
		/// <summary>U&amp;'string' or U&amp;"identifier"</summary>
		public const int UNICODE = 5;

		public int type;

		/// <summary>
		/// The quote character of a UNICODE token, ' or ".
		/// </summary>
		public char quoteChar;

		public override string ToString()
		{
			switch (type)
			{
				case QUOTED_IDENT:
					return "\"";
				case LITERAL:
				case DOLLAR:
					return "'";
				case E_STRING:
					return "E'";
				case UNICODE:
					return quoteChar.ToString();
				default:
					return "";
			}
		}
	}
}
