using System.Text.RegularExpressions;
using Melnolia.Data.Internal.DotNetDSI.DataEngine.Filters;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine.Filters
{
    /// <summary>
    /// Filter that is capable of filtering string values using regular expressions.
    /// </summary>
    internal class StringPatternFilter : IFilter
    {
        /// <summary>
        /// Built lazily on the first Filter call that has data, so filters that never match
        /// anything do not pay for regex compilation.
        /// </summary>
        Regex m_ValueAsRegex = null;
        string m_ValueAsRegexStr = null;

        /// <summary>
        /// Creates a StringPatternFilter to filter columns using regular expressions.
        /// </summary>
        /// <param name="column">the column within the metadata source table to filter.</param>
        /// <param name="value">the filter pattern to compare to values in the metadata source table.</param>
        /// <param name="escapeChar">the string used to represent the escape character.</param>
        internal StringPatternFilter(MetadataSourceColumnTag column, object value, string escapeChar)
        {
            Column = column;
            HasPatternFilter = false; //updated when the filter pattern is converted.
            // A null pattern leaves the regex string null, and Filter then lets every value
            // through.
            if (null != value)
            {
                m_ValueAsRegexStr = ConvertToRegexString((string)value, escapeChar);
            }
        }

        /// <summary>
        /// The column for this filter.
        /// </summary>
        public MetadataSourceColumnTag Column { get; private set; }

        /// <summary>
        /// The flag that gets set if this filter contains a filter pattern(i.e. contains a wildcard or '_'.)
        /// </summary>
        public bool HasPatternFilter { get; private set; }

        /// <summary>
        /// Filters the given data using a regex filter pattern.
        /// </summary>
        /// <param name="data">The given data to filter.</param>
        /// <returns>returns TRUE if the column value passes through this filter and FALSE if the column value does not pass through the filter</returns>
        public bool Filter(object data)
        {
            //should pass through if no regex is provided.
            if (null == m_ValueAsRegexStr)
            {
                // A filter without a pattern passes every row, including rows whose value is null.
                return true;
            }
            //if a filter pattern is given but there is not data then it doesn't match.
            if (null == data)
            {
                // A pattern never matches a null value, even when the pattern is "%".
                return false;
            }
            if (null == m_ValueAsRegex)
            {
                // RegexOptions.Compiled costs more at construction but speeds up the repeated
                // matches made across rows.
                m_ValueAsRegex = new Regex(m_ValueAsRegexStr, RegexOptions.Compiled);
            }
            // The value is cast to string, so this filter must only be placed on string-valued
            // columns.
            return m_ValueAsRegex.IsMatch((string)data);
        }

        /// <summary>
        /// Converts and SQL filter pattern into a regex pattern. Returns the converted string.
        /// </summary>
        /// <param name="value">the SQL style filter pattern to convert.</param>
        /// <returns> the filter pattern converted to a regex filter pattern. </returns>
        private string ConvertToRegexString(string value, string escapeChar)
        {
            string regexStr = Regex.Escape(value);
            string escapedValue = regexStr;
            //replace all undercores with regex "."
            regexStr = regexStr.Replace('_', '.');
            //replace all % with regex "(.)*"
            regexStr = regexStr.Replace("%", "(.)*");

            //if the string has not changed there was no filter pattern.
            HasPatternFilter = !regexStr.Equals(escapedValue);
            string escapedEscapeChar = Regex.Escape(escapeChar ?? string.Empty);

            //Restore escaped "."
            regexStr = regexStr.Replace(escapedEscapeChar + ".", "_");

            //Restore escaped "(.)*"
            regexStr = regexStr.Replace(escapedEscapeChar + "(.)*", "%");

            //Add carat and ending operator.
            regexStr = "^" + regexStr + "$";

            // The result is anchored at both ends, so the whole value must match; for example,
            // "A_C%" becomes ^A.C(.)*$ and matches "ABCDEF" but not "XABC".
            return regexStr;
        }
    }
}
