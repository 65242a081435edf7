using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.Linq;
using Melnolia.Data.Internal.DotNetDSI;

namespace Melnolia.Data.MelnoliaClient
{
    //
    /// <summary>
    /// Automatically generates single-table commands used to reconcile
    /// changes made to a System.Data.DataSet with the associated
    /// Melnolia data source. This class cannot be inherited.
    /// </summary>
    //
    [ToolboxItem(false)]
    public sealed class MelnoliaCommandBuilder
        : Internal.ADO.Net.SCommandBuilder
    {
        /// <summary>
        /// Gets or sets an 
        /// <see cref="MelnoliaDataAdapter"/> 
        /// object for which 
        /// SQL statements are automatically generated.
        /// </summary>
        /// <value> An 
        /// <see cref="MelnoliaDataAdapter"/> object.
        /// </value>
        //
        public MelnoliaDataAdapter DataAdapter
        {
            get { return base.DataAdapter as MelnoliaDataAdapter; }
            set { base.DataAdapter = value; }
        }


        /// <summary>
        /// Gets the automatically generated object required to perform
        /// deletions at the data source.
        /// </summary>
        /// <exampleExpand><![CDATA[
        /// <paramref name="command"/> = <paramref name="PGComBuilder"/>.GetDeleteCommand();
        /// ]]></exampleExpand>
        /// <returns>
        /// <see cref="MelnoliaCommand"/>
        /// object that performs the delete operation.
        /// </returns>
        /// <seealso cref="MelnoliaDataAdapter"/> 
        //
        public MelnoliaCommand GetDeleteCommand()
        {
            return (MelnoliaCommand)base.GetDeleteCommand();
        }

        /// <summary>
        /// Gets the automatically generated object required to perform
        /// deletions at the data source, optionally using columns for parameter names.
        /// </summary>
        /// <param name="useColumnsForParameterNames">
        /// If <b>true</b>, generate parameter names matching column names where possible.
        /// </param>
        /// <returns>
        /// <see cref="MelnoliaCommand"/>
        /// object that performs the delete operation.
        /// </returns>
        /// <seealso cref="MelnoliaDataAdapter"/> 
        //
        public MelnoliaCommand GetDeleteCommand(bool useColumnsForParameterNames)
        {
            return (MelnoliaCommand)base.GetDeleteCommand(useColumnsForParameterNames);
        }

        /// <summary>
        /// Gets the automatically generated object required to perform
        /// insertions at the data source.
        /// </summary>
        /// <exampleExpand><![CDATA[
        /// <paramref name="command"/> = <paramref name="PGComBuilder"/>.GetInsertCommand();
        /// ]]></exampleExpand>
        /// <returns>
        /// <see cref="MelnoliaCommand"/>
        /// object that performs the insert operation.
        /// </returns>
        /// <seealso cref="MelnoliaDataAdapter"/> 
        //
        public MelnoliaCommand GetInsertCommand()
        {
            return (MelnoliaCommand)base.GetInsertCommand();
        }

        /// <summary>
        /// Gets the automatically generated object required to perform
        /// insertions at the data source, optionally using columns for parameter names.
        /// </summary>
        /// <param name="useColumnsForParameterNames">
        /// If <b>true</b>, generate parameter names matching column names where possible.
        /// </param>
        /// <returns>
        /// <see cref="MelnoliaCommand"/>
        /// object that performs the insert operation.
        /// </returns>
        /// <seealso cref="MelnoliaDataAdapter"/> 
        //
        public MelnoliaCommand GetInsertCommand(bool useColumnsForParameterNames)
        {
            return (MelnoliaCommand)base.GetInsertCommand(useColumnsForParameterNames);
        }

        /// <summary>
        /// Gets the automatically generated object required to perform
        /// updates at the data source.
        /// </summary>
        /// <exampleExpand><![CDATA[
        /// <paramref name="command"/> = <paramref name="PGComBuilder"/>.GetUpdateCommand();
        /// ]]></exampleExpand>
        /// <returns>
        /// <see cref="MelnoliaCommand"/>
        /// object that performs the update operation.
        /// </returns>
        /// <seealso cref="MelnoliaDataAdapter"/> 
        //
        public MelnoliaCommand GetUpdateCommand()
        {
            return (MelnoliaCommand)base.GetUpdateCommand();
        }

        /// <summary>
        /// Gets the automatically generated object required to perform
        /// updates at the data source, optionally using columns for parameter names.
        /// </summary>
        /// <param name="useColumnsForParameterNames">
        /// If <b>true</b>, generate parameter names matching column names where possible.
        /// </param>
        /// <returns>
        /// <see cref="MelnoliaCommand"/>
        /// object that performs the update operation.
        /// </returns>
        /// <seealso cref="MelnoliaDataAdapter"/> 
        //
        public MelnoliaCommand GetUpdateCommand(bool useColumnsForParameterNames)
        {
            return (MelnoliaCommand)base.GetUpdateCommand(useColumnsForParameterNames);
        }

        //
        /// <summary>
        /// Returns a properly quoted version of the given string.
        /// </summary>
        /// <example>
        /// If you wanted to provide a double-quoted identifier as part of a SELECT statement, you might do something like the following:
        /// <code><![CDATA[
        /// MelnoliaConnection conn = new MelnoliaConnection(connectionString);
        /// MelnoliaCommandBuilder builder = new MelnoliaCommandBuilder(conn);
        /// string sql = "SELECT * FROM " + builder.QuoteIdentifier(userFormObject.TableName);
        /// MelnoliaDataAdapter adapter = new MelnoliaDataAdapter(sql, conn);
        /// adapter.Fill(resultSet);
        /// ]]></code>
        /// </example>
        /// <param name="unquotedIdentifier">
        /// The identifier to escape against SQL injection and to preserve case (if needed)
        /// </param>
        /// <returns>
        /// A double-quoted string including both opening and closing double quotes with every '"' that is not
        /// already preceded by a backslash escaped as '\"'; existing backslash sequences are kept as they are.
        /// </returns>
        /// <seealso cref="UnquoteIdentifier"/>
        //
        public override string QuoteIdentifier(string unquotedIdentifier)
        {
            // Null input is rejected before any quoting, so callers always get a quoted identifier
            // back or an exception.
            Utilities.NullCheck("unquotedIdentifier", unquotedIdentifier);

            // Make a properly escaped and quoted identifier

            StringBuilder builder = new StringBuilder(unquotedIdentifier.Length);
            // Escaping state: true means the previous character was a backslash, so the current
            // one is copied as is and is neither escaped nor able to start an escape.
            bool skipChar = false;
            foreach (Char c in unquotedIdentifier)
            {
                if (skipChar) // Last character was a backslash
                    skipChar = false;
                else
                {
                    // Example: a"b becomes "a\"b" once the quote characters are added. An empty
                    // input becomes just the two quote characters.
                    if (c == '"') // Replace double-quote with backslash + double quote
                        builder.Append('\\');
                    // A quote right after a backslash is left alone, so a\"b also becomes "a\"b".
                    // Existing escape sequences are never doubled, and quoting an already escaped
                    // name does not change it.
                    skipChar = (c == '\\'); // No need to 'escape' a backslash if we're just going to escape the next character
                }
                // Every input character is kept, including the skipped ones. Escaping only inserts
                // backslashes and never removes anything.
                builder.Append(c);
            }
            if (skipChar) // A trailing backslash must not escape the closing quote
                builder.Append('\\');
            // Prefix and suffix are both a double quote, which is the character the loop escapes.
            // If they changed, the escaping would no longer match them.
            return QuotePrefix + builder.ToString() + QuoteSuffix;
        }

        //
        /// <summary>
        /// Returns an appropriately un-quoted version of the identifier; `"somename"` becomes `somename`, `"somename` becomes `somename`, etc.  Also performs un-escaping.
        /// </summary>
        /// <example>
        /// If you wanted to get you a raw (unquoted) version of the table name:
        /// <code><![CDATA[
        /// MelnoliaConnection conn = new MelnoliaConnection(connectionString);
        /// MelnoliaCommandBuilder builder = new MelnoliaCommandBuilder(conn);
        /// string tablename = builder.UnquoteIdentifier(rs.GetSchemaTable().Rows[0]["BaseTableName"].ToString());
        /// ]]></code>
        /// </example>
        /// <param name="quotedIdentifier">An identifier which is properly escaped and also quoted using a double-quote (`"identifier"`)</param>
        /// <returns>The unquoted, unescaped version of the input</returns>
        /// <seealso cref="QuoteIdentifier"/>
        //
        public override string UnquoteIdentifier(string quotedIdentifier)
        {
            // Null is rejected here. Any other string, even one without surrounding quotes, is
            // accepted.
            Utilities.NullCheck("quotedIdentifier", quotedIdentifier);
            // Just the opposite of QuoteIdentifier

            StringBuilder builder = new StringBuilder(quotedIdentifier.Length);
            int pos = 0;
            // Each surrounding quote is stripped on its own, so "name, name" and "name" all give
            // name.
            if (quotedIdentifier.StartsWith(QuotePrefix)) // Strip off the leading quote if it exists
                pos = 1;
            int count = quotedIdentifier.Length;
            if (quotedIdentifier.EndsWith(QuoteSuffix)) // Strip off the trailing quote if it exists
                --count;
            bool skipChar = false;
            for (; pos < count; ++pos)
            {
                // A backslash is dropped, and the character after it is kept literally. Example:
                // "a\"b" gives a"b, and a doubled backslash gives one backslash. A backslash in
                // the last position is dropped and nothing follows it.
                skipChar = !skipChar && (quotedIdentifier[pos] == '\\');
                if (!skipChar)
                    builder.Append(quotedIdentifier[pos]);
            }
            return builder.ToString();
        }

        //
        /// <summary>
        /// Returns ".
        /// </summary>
        /// <seealso cref="QuoteSuffix"/>
        /// <seealso cref="QuoteIdentifier"/>
        /// <seealso cref="UnquoteIdentifier"/>
        //
        public override string QuotePrefix
        {
            get { return "\""; }
        }

        //
        /// <summary>
        /// Returns ".
        /// </summary>
        /// <seealso cref="QuotePrefix"/>
        /// <seealso cref="QuoteIdentifier"/>
        /// <seealso cref="UnquoteIdentifier"/>
        //
        public override string QuoteSuffix
        {
            get { return "\""; }
        }

        //
        /// <summary>
        /// Initializes a new MelnoliaCommandBuilder
        /// </summary>
        //
        public MelnoliaCommandBuilder()
            : base()
        {
        }
    }
}
