/*
 * Matches a string value against a comma-separated list given at construction, ignoring case; the
 * list is split once, on the first call to Filter, and reused afterwards.
 */
using System;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine.Filters
{
    /// <summary>
    /// String list filter.
    /// </summary>
    internal class StringListFilter : IFilter
    {
        private string[] m_Values;
        private readonly string m_originalValue;

        internal StringListFilter(MetadataSourceColumnTag column, object value)
        {
            Column = column;
            if (value != null) m_originalValue = (string) value;
        }

        #region IFilter Members

        /// <summary>
        /// The column associated with this filter.
        /// </summary>
        public MetadataSourceColumnTag Column { get; private set; }

        public bool Filter(object data)
        {
            // With no list value, every row passes.
            if (m_originalValue == null) return true;
            if (m_Values == null)
            {
                // Empty entries are dropped, so "'a',,b" yields 'a' and b; entries are not trimmed
                // of spaces.
                m_Values = m_originalValue.ToString().Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
                for (var i = 0; i < m_Values.Length; ++i)
                {
                    // The length check leaves a lone quote as it is, while "'a'" becomes a.
                    if (1 < m_Values[i].Length && m_Values[i].StartsWith("'") && m_Values[i].EndsWith("'"))
                        m_Values[i] = m_Values[i].Substring(1, m_Values[i].Length - 2);
                }
            }
            var comparator = (string) data;
            // The comparison is ordinal and ignores case, so "ABC" matches abc.
            foreach (var value in m_Values) if (value.Equals(comparator, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        #endregion
    }
}
