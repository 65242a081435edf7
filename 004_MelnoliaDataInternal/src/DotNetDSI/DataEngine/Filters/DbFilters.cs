/*
 * Defines two row filters for metadata queries, each bound to one column tag and deciding whether
 * a data value passes. A filter built with a null value lets everything through. ObjectFilter
 * compares by equality, except on the SCOPE column, where it passes values at or above its own.
 * IdentifierFilter strips one pair of quote delimiters, or else trailing spaces, from its value,
 * then matches case-insensitively.
 */
using System;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine.Filters
{
    internal class ObjectFilter : IFilter
    {
        private readonly Object m_Value;

        internal ObjectFilter(MetadataSourceColumnTag column, Object value)
        {
            Column = column;
            m_Value = value;
        }

        #region IFilter Members

        public MetadataSourceColumnTag Column { get; private set; }

        public Boolean Filter(Object data)
        {
            if (m_Value == null)
            {
                // no effect
                return true;
            }
            else
            {
                if (MetadataSourceColumnTag.SCOPE == Column)
                {
                    if (data == null)
                    {
                        return true;
                    }

                    // Both sides are unboxed as Int16, so each must be a boxed short; with a
                    // filter of 1, data 1 and 2 pass but 0 does not.
                    return (Int16)m_Value <= (Int16)data;
                }
                else
                {
                    return m_Value.Equals(data);
                }
            }
        }

        #endregion IFilter Members
    }

    internal class IdentifierFilter : IFilter
    {
        private readonly String m_Value;

        internal IdentifierFilter(MetadataSourceColumnTag column, Object value, String quoteChar)
        {
            Column = column;

            if (value != null)
            {
                m_Value = value.ToString();

                // remove delimiters if identifier used the form "\".*\""
                Boolean delimitered = false;
                Int32 startDelimiterIndex = m_Value.IndexOf(quoteChar);

                if (-1 != startDelimiterIndex)
                {
                    // The search begins after the opening quote, so for "Emp" the start is 0, the
                    // end is 4 and the kept text is Emp; anything outside the pair is dropped.
                    Int32 endDelimiterIndex = m_Value.IndexOf(quoteChar, startDelimiterIndex + 1);

                    if (-1 != endDelimiterIndex)
                    {
                        delimitered = true;
                        m_Value = m_Value.Substring(startDelimiterIndex + 1, endDelimiterIndex - startDelimiterIndex - 1);
                    }
                }

                // clip the trailing spaces because some of the drivers pad with blanks
                if (!delimitered)
                {
                    // Only unquoted values are trimmed, so 'Emp  ' becomes 'Emp' while quoted
                    // spaces stay.
                    m_Value = m_Value.TrimEnd(' ');
                }
            }
        }

        #region IFilter Members

        public MetadataSourceColumnTag Column { get; private set; }

        public Boolean Filter(Object data)
        {
            if (m_Value == null)
            {
                // no effect
                return true;
            }

            // Non-string data turns into null through the as cast and so never matches.
            return m_Value.Equals(data as String, StringComparison.OrdinalIgnoreCase);
        }

        #endregion IFilter Members
    }
}
