using System;
using System.Collections.Generic;
using Melnolia.Data.Internal.Util;

namespace Melnolia.Data.Internal.IO {
  /// <summary>
  /// Extensions to the RowDescription message
  /// Contains the two RPC-extended fields (types, copy_rewrite) that were added
  /// in order to remove an extra round-trip in the client before data transfer.
  /// Instead of adding one or more extra fields to the RowDescription message,
  /// a new message type was added.
  /// This same message type can precede a CommandDescription response
  /// when requested by describing a portal.
  /// </summary>
  internal abstract class DescriptionResponseMessage : ResponseMessage {

    private List<MelnoliaDBTypeDesc> m_types;

    internal DescriptionResponseMessage(VStream vStream) : base(vStream) { }

    protected internal void ReadTypePool() {
      int typeCount = m_vStream.ReceiveIntegerR(4);
      // The list is created only when the count is positive, so with no type pool m_types stays
      // null and a user-type lookup then fails.
      if (typeCount > 0) {
        m_types = new List<MelnoliaDBTypeDesc>(typeCount);
      }
      for (int i = 0; i < typeCount; i++) {
        this.m_types.Add(new MelnoliaDBTypeDesc(m_vStream));
      }
    }

    protected internal MelnoliaDBTypeDesc ReadNextTypeInfo() {

      // Only a flag byte of exactly 1 marks a user type; for a user type the next integer is an
      // index into the type pool, not an OID.
      int isUserType = (m_vStream.ReceiveChar() == 1) ? 1 : 0;

      int baseTypeOid = m_vStream.ReceiveIntegerR(4);

      MelnoliaDBTypeDesc type = null;
      if (isUserType == 1) {
        type = m_types[baseTypeOid];
      } else {
        type = new MelnoliaDBTypeDesc(baseTypeOid);
      }
      return type;
    }

  }

  /// <summary>
  /// A type is either a built-in type, named through TypeUtils from its OID, or a user type from
  /// the pool, which carries its own name.
  /// </summary>
  internal class MelnoliaDBTypeDesc {
    int m_BaseTypeOid;
    String m_TypeName = String.Empty;
    bool m_isUserType;

    internal MelnoliaDBTypeDesc(VStream vStream) {
      m_isUserType = true;
      m_BaseTypeOid = vStream.ReceiveIntegerR(4);
      m_TypeName = vStream.ReceiveString(); /* Used for user types */
    }

    internal MelnoliaDBTypeDesc(int baseTypeOid) {
      m_isUserType = false;
      m_BaseTypeOid = baseTypeOid;
    }

    internal int getBaseTypeOid() {
      return m_BaseTypeOid;
    }

    internal string getTypeName(int typemod) {
      if (m_isUserType) {
        return m_TypeName;
      } else {
        return TypeUtils.GetTypeName(m_BaseTypeOid, typemod);
      }
    }
  }
}
