/*
 * Checks the SQL parser and tokenizer with no server involved. Most tests build a ParsedQuery,
 * call Parse, and then read its statement split, parameter markers, rewritten text and
 * per-statement alias map. The last two tests call the result-set tag check in ParseUtils and the
 * Tokenizer directly.
 */
using System.Collections.Generic;
using Melnolia.Data.Internal.Parser;
using Xunit;

namespace Melnolia.Data.Tests
{
	public class ParserTests
	{
		/// <summary>
		/// Parse must run before Statements or any parameter lookup is read. The flag decides
		/// whether a backslash escapes a quote inside a plain '...' literal (false) or is an
		/// ordinary character (true).
		/// </summary>
		private static ParsedQuery Parse(string sql, bool standardConformingStrings = true)
		{
			ParsedQuery query = new ParsedQuery(sql, standardConformingStrings);
			query.Parse();
			return query;
		}

		[Fact]
		public void SplitsCompoundSqlAndRewritesNamedMarkers()
		{
			ParsedQuery query = Parse("select @a, :b_1 from t where x = ?;\n insert into u values (1); ;");
			Assert.Equal(2, query.Statements.Count);
			Assert.True(query.HasParameter());
			// Names are looked up by 1-based marker position. A plain ? has no name, so position 3
			// gives null, and position 4, past the three markers, also gives null.
			Assert.Equal("a", query.GetParameterName(1));
			Assert.Equal("b_1", query.GetParameterName(2));
			Assert.Null(query.GetParameterName(3));
			Assert.Null(query.GetParameterName(4));
			// Named markers become ? in the text sent. The empty statement after the last
			// semicolon adds no statement but stays in the text.
			Assert.Equal("select ?, ? from t where x = ?;\n insert into u values (1); ;", query.ToString());
		}

		[Theory]
		[InlineData("select 'a;?' , \"c?;\" from t", "select 'a;?' , \"c?;\" from t")]
		[InlineData("select E'x\\';?' -- ?;\n", "select E'x\\';?' -- ?;\n")]
		[InlineData("select /* ? /* ; */ @x */ 1", "select /* ? /* ; */ @x */ 1")]
		[InlineData("select $f$it's ;?$f$, $$?$$", "select 'it''s ;?', '?'")]
		[InlineData("select U&'d\\0061t?;', x::int, y[1:2] from t -- end", "select U&'d\\0061t?;', x::int, y[1:2] from t -- end\n")]
		[InlineData("select @ 5, a:b", "select @ 5, a:b")]
		public void IgnoresMarkersAndSemicolonsInQuotesCommentsAndCasts(string sql, string sent)
		{
			// The dollar-quoted case comes back as a standard literal with its inner quote
			// doubled. A line comment that ends the input gains a newline. "@ 5" and "a:b" stay as
			// plain text.
			ParsedQuery query = Parse(sql);
			Assert.Single(query.Statements);
			Assert.False(query.HasParameter());
			Assert.Equal(sent, query.ToString());
		}

		[Fact]
		public void BackslashEscapesPlainLiteralsOnlyWithoutStandardStrings()
		{
			// With standard strings off, \' stays inside the literal, so the ? is quoted. With
			// them on, 'a\' closes at the backslash-quote, leaving ; ? outside, and the final '
			// pairs with the one after "select 2".
			Assert.False(Parse("select 'a\\'; ?'", false).HasParameter());
			ParsedQuery standard = Parse("select 'a\\'; ?'; select 2 '", true);
			Assert.True(standard.HasParameter());
			Assert.Equal(2, Parse("select 'a\\'; select 2", true).Statements.Count);
		}

		[Theory]
		[InlineData("select 'open")]
		[InlineData("select \"open")]
		[InlineData("select $q$ open $Q$")]
		[InlineData("select /* open /* */")]
		public void UnclosedQuoteOrCommentThrows(string sql)
		{
			Assert.Throws<ParsingException>(() => Parse(sql));
		}

		[Fact]
		public void AliasMapNamesTheBaseColumnOfTopLevelAliases()
		{
			// Only top-level select aliases enter the map; the subquery alias, the AS inside cast
			// and the FROM alias do not. An unquoted column is lowercased ("Id" to "id"), while a
			// quoted one keeps its case. Lookup succeeds under both "key" and "Key".
			Dictionary<string, string> map = Parse("SELECT DISTINCT t.Id AS Key, count(*) AS n, (select x as y) AS q, \"Name\" as \"N\", cast(a AS int) FROM t AS u").Statements[0].AliasToColumnMap;
			Assert.Equal(3, map.Count);
			Assert.Equal("id", map["key"]);
			Assert.Equal("id", map["Key"]);
			Assert.Equal("Name", map["N"]);
			// A statement with no select list yields an empty map.
			Assert.Empty(Parse("update t set a = 1").Statements[0].AliasToColumnMap);
		}

		[Theory]
		[InlineData("SELECT", true)]
		[InlineData("show", true)]
		[InlineData("INSERT", false)]
		[InlineData("COPY_LOCAL", false)]
		[InlineData("", false)]
		public void ReturnsResultSetReadsTheTag(string tag, bool expected)
		{
			// The tag match ignores case, as "show" returns true.
			Assert.Equal(expected, ParseUtils.ReturnsResultSet(tag));
		}

		[Fact]
		public void TokenizerKeepsDelimitersAndMatchesKeywords()
		{
			Tokenizer tokens = new Tokenizer("  COPY t  FROM\tstdin;", true);
			List<string> texts = new List<string>();
			// Keywords come back as shared Token instances, so the reference comparison holds.
			Assert.True(tokens.next() == Token.COPY);
			Assert.True(tokens.peek().ToString() == "t");
			while (tokens.hasNext())
			{
				// ToStringWithDelimiter keeps the whitespace after a token, which gives "t  " and
				// "FROM\t".
				texts.Add(tokens.next().ToStringWithDelimiter());
			}
			Assert.Equal(new[] { "t  ", "FROM\t", "stdin", ";" }, texts);
			// peek returns null once the input is used up.
			Assert.Null(tokens.peek());
		}
	}
}
