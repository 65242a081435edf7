/*
 * Mutable value type grouping a schema name, its restrictions and identifier-part count.
 */
using System.Collections.Generic;

namespace Melnolia.Data.Internal.ADO.Net
{
    public struct SchemaInfo
    {
        public string m_Name;
        public ICollection<RestrictionInfo> m_Restrictions;
        public int m_NumIdentifierParts;
    }
}
