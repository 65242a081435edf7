/*
 * Builds the description of one result column from server metadata. The base DSIColumn gets type
 * metadata derived from the OID, type modifier and type name. The constructor then fills in names,
 * nullability, identity and catalog, and decides whether the column can be written. The raw OID,
 * type modifier and format code are kept, and ToDebugString prints them with the rest.
 */
using System;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.Util;

namespace Melnolia.Data.Internal.DataEngine
{
  internal class ColumnDescription : Melnolia.Data.Internal.DotNetDSI.DataEngine.DSIColumn
  {
    private int m_baseTypeOid;
    private int m_typemod;
    private FormatCode m_formatCode;
    private SqlType m_sqlType;

    public ColumnDescription(string columnName, string schemaName, string tableName, string dbName, int typeOid, int nullable, int identity, int typeMod, int formatCode, string typeName)
      : base(TypeUtils.CreateTypeMetadata(typeOid, typeMod, typeName))
    {
      m_baseTypeOid = typeOid;
      m_sqlType = TypeMetadata.Type;
      m_typemod = typeMod;
      m_formatCode = (FormatCode)formatCode;
      TableName = tableName;
      Name = columnName;
      Label = columnName;
      Schema = schemaName;
      // Only a flag of exactly 1 counts as true, here and for identity; 0 or any other value gives
      // NoNulls or not auto-unique.
      IsNullable = (nullable == 1) ? Nullability.Nullable : Nullability.NoNulls;
      IsAutoUnique = (identity == 1) ? true : false;
      Catalog = dbName;
      // A column is read-only when its schema or table is empty, when it belongs to one of the
      // three listed schemas, or when it is an identity column.
      bool readOnly = "".Equals(schemaName)
        || "v_catalog".Equals(schemaName)
        || "v_monitor".Equals(schemaName)
        || "v_internal".Equals(schemaName)
        || "".Equals(tableName)
        || IsAutoUnique;
      IsUpdatable = readOnly ? Updatable.ReadOnly : Updatable.Write;
      // Size is computed only for these six OIDs; for any other type it is not set here.
      if (m_baseTypeOid == 8 || m_baseTypeOid == 9 || m_baseTypeOid == 117 || m_baseTypeOid == 17 || m_baseTypeOid == 116 || m_baseTypeOid == 115)
      {
        Size = TypeUtils.GetColumnSize(typeOid, typeMod);
      }
    }

    public SqlType Type { get { return m_sqlType; } }
    public int TypeOID { get { return m_baseTypeOid; } }
    public int TypeMod { get { return m_typemod; } }
    public FormatCode formatCode { get { return m_formatCode; } }

    public string ToDebugString()
    {
      string schema = Schema;
      if (String.Empty.Equals(schema))
      {
        schema = "<none>";
      }
      string table = TableName;
      if (String.Empty.Equals(table))
      {
        table = "<none>";
      }
      TypeMetadata typeMd = this.TypeMetadata;
      return "OID: " + m_baseTypeOid +
        " typemod: " + m_typemod + " format code: " + m_formatCode +
        " SQL type: " + m_sqlType +
        " schema: " + schema + " table: " + table + " name: " + Name +
        " nullable: " + IsNullable + " autounique: " + IsAutoUnique.ToString() +
        " precision: " + typeMd.Precision + " scale: " + typeMd.Scale;
    }

  }
}
