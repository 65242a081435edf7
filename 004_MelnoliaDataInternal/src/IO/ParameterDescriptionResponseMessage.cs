/*
 * Reads the parameter description of a prepared statement into four parallel arrays, one slot per
 * parameter. These hold each parameter's base type OID, typmod, not-null flag and type name.
 */
using System;
using Melnolia.Data.Internal.Util;

namespace Melnolia.Data.Internal.IO
{
	class ParameterDescriptionResponseMessage : DescriptionResponseMessage
    {
        private int[] m_baseTypes;
        private int[] m_typmods;
        private Boolean[] m_notnulls;
        private String[] m_typeNames;

        public ParameterDescriptionResponseMessage(VStream vStream) : base(vStream) { }

        /// <summary>
        /// The count is a 2-byte integer; zero yields empty arrays and skips the type pool
        /// entirely.
        /// </summary>
        internal override void buildMessage(int remainingLength)
        {
            int n = m_vStream.ReceiveIntegerR(2);

            m_baseTypes = new int[n];
            m_typmods = new int[n];
            m_notnulls = new Boolean[n];
            m_typeNames = new String[n];
            if (n > 0)
            {
                // The shared type pool is read once before the per-parameter entries, which
                // ReadNextTypeInfo then resolves against.
                ReadTypePool();
            }

            // Each entry is read as type info, a 4-byte typmod and a 2-byte not-null flag, in that
            // order; the type name is derived from the typmod.
            for (int i = 0; i < n; i++)
            {
                MelnoliaDBTypeDesc dbtd = ReadNextTypeInfo();
                m_typmods[i] = m_vStream.ReceiveIntegerR(4);
                // Only the value 1 counts as not-null; every other value yields false.
                m_notnulls[i] = (m_vStream.ReceiveIntegerR(2) == 1 ? true : false);
                m_baseTypes[i] = dbtd.getBaseTypeOid();
                m_typeNames[i] = dbtd.getTypeName(m_typmods[i]);
            }
        }

        public override MessageType Type
        {
            get { return MessageType.ParameterDescription; }
        }

        public int[] getParameterTypes() { return m_baseTypes; }
        public int[] getParameterTypmods() { return m_typmods; }
        public Boolean[] getParameterNotNulls() { return m_notnulls; }
        public String[] getParameterTypeNames() { return m_typeNames; }
    }
}
