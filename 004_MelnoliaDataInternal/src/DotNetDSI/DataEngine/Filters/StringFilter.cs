namespace Melnolia.Data.Internal.DotNetDSI.DataEngine.Filters
{
    /// <summary><para>StringFilter provides a basic way to filter based upon a strings which can be compared with the <see cref="string.Equals"/>.</para>
    /// <para>This class is used by those classes that need to perform a very basic filters. In many cases, this means that the
    /// left-hand side of the comparison is a simple data retrieved from a value or property.</para></summary>
    internal class StringFilter : IFilter
    {
        /// <summary>Value used when comparing with data.</summary>
        private readonly string m_Value;

        /// <summary>Constructs a new instance of the <see cref="StringFilter"/>class.</summary>
        /// <param name="column">Metadata column associated with application data.</param>
        /// <param name="value">Value used when comparing with data from <paramref name="column"/>.</param>
        internal StringFilter(MetadataSourceColumnTag column, object value)
        {
            Column = column;
            if (value != null)
            {
                // Trailing blanks are dropped so that padded server values compare equal; a null
                // value leaves the filter open.
                m_Value = ((string)value).TrimEnd(' ');
            }
        }

        /// <summary>The metadata column associated with the return value of <see cref="DataManager.GetData"/>.</summary>
        public MetadataSourceColumnTag Column
        {
            get;
            private set;
        }

        /// <summary>Determines if the value matches the given filter.</summary>
        /// <param name="data">The value to compare against.</param>
        public bool Filter(object data)
        {
            if (null == m_Value)
            {
                // With no value set, every row passes.
                return true;
            }
            // Data that is not a string compares as null and never matches.
            return m_Value.Equals(data as string);
        }
    }
}
