/*
 * Describes the columns of catalog metadata result sets: for each kind of metadata query it builds
 * a list of column descriptions carrying a type, a tag, nullability, a label and a size.
 * CreateMetadataColumns rejects a missing statement and then switches on the MetadataSourceID to
 * one private builder per query kind. Most builders read name-length limits from the statement's
 * connection through GetMaxLength, then append new DSIMetadataColumn objects one at a time and
 * return the list. The class keeps no state, so every call allocates a new list and new column
 * objects. The tables builder also receives the ID so it can set IsNull per variant, and the
 * type-info builder reads nothing from the connection.
 */
using System;
using System.Collections.Generic;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Internal.DotNetDSI.Properties;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
	/// <summary>
	/// Static holder with no fields: each method works only from its arguments and the connection
	/// properties it reads, so calls can be made in any order and repeated calls build equal but
	/// separate lists. A builder's only link back to the caller is the list it returns;
	/// TypeMetadataFactory, GetMaxLength and the connection supply its inputs.
	/// </summary>
	static class DSIMetadataColumnFactory
	{
		/// <summary>
		/// Returns the metadata for the result set of a specific metadata query.
		/// </summary>
		/// <param name="statement">Statement used to query the metadata.</param>
		/// <param name="metadataSourceID">Type of metadata query.</param>
		public static IList<DSIMetadataColumn> CreateMetadataColumns( IStatement statement, MetadataSourceID metadataSourceID )
		{
			// The statement is checked once here, before the switch. The TypeInfo branch still
			// goes through this check even though CreateTypeInfoMetadata never receives or reads
			// the statement.
			Utilities.NullCheck("statement", statement);

			// Each case hands back the builder's result directly, so nothing after the switch runs
			// for a known ID. The order of the column objects in the returned list is the order in
			// which the builder appends them.
			switch ( metadataSourceID )
			{
				// ColumnPrivileges and TablePrivileges use separate builders. The column-level
				// list has one more entry, COLUMN_NAME, placed after TABLE_NAME, so it has eight
				// entries against seven.
				case MetadataSourceID.ColumnPrivileges:
					return CreateColumnPrivilegesMetadata(statement);
				case MetadataSourceID.Columns:
					return CreateColumnsMetadata(statement);
				case MetadataSourceID.ForeignKeys:
					return CreateForeignKeysMetadata(statement);
				case MetadataSourceID.PrimaryKeys:
					return CreatePrimaryKeysMetadata(statement);
				case MetadataSourceID.ProcedureColumns:
					return CreateProcedureColumnsMetadata(statement);
				case MetadataSourceID.Procedures:
					return CreateProceduresMetadata(statement);
				case MetadataSourceID.SpecialColumns:
					return CreateSpecialColumnsMetadata(statement);
				case MetadataSourceID.Statistics:
					return CreateStatisticsMetadata(statement);
				case MetadataSourceID.TablePrivileges:
					return CreateTablePrivilegesMetadata(statement);
				// Five IDs share one builder. Only this builder takes the ID, because the same
				// five columns come back for all of them and only their IsNull flags differ
				// between the variants. Adding a new table-lookup variant means adding a case here
				// and also updating the IsNull expressions in CreateTablesMetadata.
				case MetadataSourceID.Tables:
				case MetadataSourceID.CatalogOnly:
				case MetadataSourceID.SchemaOnly:
				case MetadataSourceID.TableTypeOnly:
				case MetadataSourceID.CatalogSchemaOnly:
					return CreateTablesMetadata(statement, metadataSourceID);
				// This is the only builder called without the statement, so its sizes never depend
				// on connection properties and every call returns the same shape.
				case MetadataSourceID.TypeInfo:
					return CreateTypeInfoMetadata();
				// Any MetadataSourceID without a case above ends here, so a new enum member fails
				// at runtime until it gets its own branch. The message text comes from the
				// INVALID_METADATA_ID resource.
				default:
					throw ExceptionBuilder.CreateException(Resources.INVALID_METADATA_ID);
			}
		}
		
		/// <summary>
		/// Returns the metadata for the ODBC 3.8 SQLColumnPrivileges result set.
		/// </summary>
		/// <param name="statement">Statement used to query the metadata.</param>
		static IList<DSIMetadataColumn> CreateColumnPrivilegesMetadata( IStatement statement )
		{
			// Every builder takes the connection from the statement in the same way. Its only use
			// is to read the name-length limits below, each of which becomes the Size of one or
			// more text columns.
			IConnection connection = statement.Connection;

			// GetMaxLength never returns zero: a connection that reports 0 for a limit yields 1024
			// here. For example, a catalog limit of 0 gives TABLE_CAT a Size of 1024, and a limit
			// of 128 gives 128.
			ushort max_catalog_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_CATALOG_NAME_LEN);
			ushort max_schema_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_SCHEMA_NAME_LEN);
			ushort max_table_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_TABLE_NAME_LEN);
			ushort max_column_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_COLUMN_NAME_LEN);
			// One user-name limit serves two columns. GRANTOR and GRANTEE below both take their
			// Size from it.
			ushort max_user_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_USER_NAME_LEN);

			// A new list is allocated on every call. The column objects inside it are created in
			// this method, so changing one list leaves other calls' lists unaffected.
			IList<DSIMetadataColumn> metadataColumns = new List<DSIMetadataColumn>();

			// Every entry follows the same steps: build the type metadata, pair it with a
			// MetadataSourceColumnTag, set nullability, search and update flags, set Label, copy
			// it to Name, set Size for text types, then append. The tag and the label are set
			// separately, so the tag identifies the column while the label is the visible name.
			DSIMetadataColumn metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.CATALOG_NAME);
			// Nullable here and NoNulls on other columns are fixed per column by this builder.
			// They do not depend on the connection.
			metaCol.IsNullable = Nullability.Nullable;
			// In every column this file builds, searchability is PredicateNone and updatability is
			// ReadOnly, whatever the query kind.
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TABLE_CAT";
			// Name is copied from Label only after Label has been assigned. If these two lines
			// were swapped, Name would get whatever Label held on a new object instead of
			// "TABLE_CAT".
			metaCol.Name = metaCol.Label;
            // Text columns get their Size from a connection limit or a fixed literal. The SmallInt
            // and Integer columns in this file never set Size, so their sizes come from whatever
            // TypeMetadataFactory and DSIMetadataColumn provide.
            metaCol.Size = max_catalog_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.SCHEMA_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TABLE_SCHEM";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_schema_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.TABLE_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TABLE_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_table_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.COLUMN_NAME);
			// COLUMN_NAME is declared NoNulls, while the catalog, schema and table columns above
			// it are declared Nullable.
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "COLUMN_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_column_name_length;
            metadataColumns.Add( metaCol );

			// GRANTOR is Nullable while GRANTEE, just below, is NoNulls. Both are sized from the
			// same user-name limit.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.GRANTOR);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "GRANTOR";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_user_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.GRANTEE);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "GRANTEE";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_user_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.PRIVILEGE);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "PRIVILEGE";
            metaCol.Name = metaCol.Label;
            // PRIVILEGE has a fixed Size of 32 that no connection property affects. The same
            // literal is used for PRIVILEGE in CreateTablePrivilegesMetadata, so changing one
            // without the other makes the two privilege result sets differ.
            metaCol.Size = 32;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.ISGRANTABLE);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "IS_GRANTABLE";
			metaCol.Name = metaCol.Label;
			// IS_GRANTABLE has a fixed Size of 3 and is declared Nullable here. The matching
			// column in CreateTablePrivilegesMetadata is NoNulls, so each builder's declaration
			// has to be edited on its own.
			metaCol.Size = 3; 
            metadataColumns.Add( metaCol );

			// Returns eight entries in order: TABLE_CAT, TABLE_SCHEM, TABLE_NAME, COLUMN_NAME,
			// GRANTOR, GRANTEE, PRIVILEGE, IS_GRANTABLE.
			return metadataColumns;
		}
		
		/// <summary>
		/// Returns the metadata for the ODBC 3.8 SQLColumns result set.
		/// </summary>
		/// <param name="statement">Statement used to query the metadata.</param>
		static IList<DSIMetadataColumn> CreateColumnsMetadata( IStatement statement )
		{
			// This builder reads four limits (catalog, schema, table and column name). All
			// remaining text columns in this method use fixed sizes.
			IConnection connection = statement.Connection;

			ushort max_catalog_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_CATALOG_NAME_LEN);
			ushort max_schema_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_SCHEMA_NAME_LEN);
			ushort max_table_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_TABLE_NAME_LEN);
			ushort max_column_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_COLUMN_NAME_LEN);

			IList<DSIMetadataColumn> metadataColumns = new List<DSIMetadataColumn>();

			DSIMetadataColumn metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.CATALOG_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TABLE_CAT";
			metaCol.Name = metaCol.Label;
            metaCol.Size = max_catalog_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.SCHEMA_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TABLE_SCHEM";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_schema_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.TABLE_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TABLE_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_table_name_length;
            metadataColumns.Add( metaCol );

			// COLUMN_NAME is NoNulls and takes its Size from the connection's column-name limit.
			// If that limit is reported as 0, the Size becomes 1024.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.COLUMN_NAME);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "COLUMN_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_column_name_length;
            metadataColumns.Add( metaCol );

			// DATA_TYPE is the first numeric column in this list. Like every SmallInt or Integer
			// column in the file except USER_DATA_TYPE, it passes true as the second argument to
			// CreateTypeMetadata.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.DATA_TYPE);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "DATA_TYPE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			// TYPE_NAME is NoNulls with a fixed Size of 128. The same size is used for TYPE_NAME
			// in the procedure-column, special-column and type-info builders.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.DATA_TYPE_NAME);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TYPE_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = 128;
            metadataColumns.Add( metaCol );

			// COLUMN_SIZE and BUFFER_LENGTH are Integer columns, while DECIMAL_DIGITS and
			// NUM_PREC_RADIX below are SmallInt. Changing one type here does not change the
			// matching columns in CreateProcedureColumnsMetadata or CreateSpecialColumnsMetadata.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.Integer, true), MetadataSourceColumnTag.COLUMN_SIZE);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "COLUMN_SIZE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.Integer, true), MetadataSourceColumnTag.BUFFER_LENGTH);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "BUFFER_LENGTH";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.DECIMAL_DIGITS);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "DECIMAL_DIGITS";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.NUM_PREC_RADIX);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "NUM_PREC_RADIX";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			// NULLABLE, the numeric nullability column, is declared NoNulls. IS_NULLABLE further
			// down is the text form and is declared Nullable.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.NULLABLE);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "NULLABLE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.REMARKS);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "REMARKS";
            metaCol.Name = metaCol.Label;
            // REMARKS is fixed at 254. Every builder that includes a REMARKS column uses that same
            // literal.
            metaCol.Size = 254;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.COLUMN_DEF);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "COLUMN_DEF";
            metaCol.Name = metaCol.Label;
            // COLUMN_DEF gets a fixed Size of 4000, the largest size set anywhere in this file. It
            // is larger than the 1024 that GetMaxLength falls back to.
            metaCol.Size = 4000;
            metadataColumns.Add( metaCol );

			// SQL_DATA_TYPE is declared NoNulls, while its neighbour SQL_DATETIME_SUB is Nullable.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.SQL_DATA_TYPE);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "SQL_DATA_TYPE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.SQL_DATETIME_SUB);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "SQL_DATETIME_SUB";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.Integer, true), MetadataSourceColumnTag.CHAR_OCTET_LENGTH);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "CHAR_OCTET_LENGTH";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			// ORDINAL_POSITION is an Integer column and NoNulls here. In CreateStatisticsMetadata
			// the same tag is built as SmallInt and Nullable, so the two declarations are
			// independent.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.Integer, true), MetadataSourceColumnTag.ORDINAL_POSITION);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "ORDINAL_POSITION";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.IS_NULLABLE);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "IS_NULLABLE";
            metaCol.Name = metaCol.Label;
            // IS_NULLABLE is a text column with a fixed Size of 254, the same literal that REMARKS
            // uses.
            metaCol.Size = 254;
            metadataColumns.Add( metaCol );

			// USER_DATA_TYPE is the last of the 19 columns. It is one of only two columns in the
			// file that pass false as CreateTypeMetadata's second argument; the other is
			// USER_DATA_TYPE in CreateTypeInfoMetadata.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, false), MetadataSourceColumnTag.USER_DATA_TYPE);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "USER_DATA_TYPE";
			metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			// Returns 19 entries: the 18 from TABLE_CAT through IS_NULLABLE, followed by
			// USER_DATA_TYPE.
			return metadataColumns;
		}
		
		/// <summary>
		/// Returns the metadata for the ODBC 3.8 SQLForeignKeys result set.
		/// </summary>
		/// <param name="statement">Statement used to query the metadata.</param>
		static IList<DSIMetadataColumn> CreateForeignKeysMetadata( IStatement statement )
		{
			// The foreign-key builder reads the same four limits as CreateColumnsMetadata. It uses
			// each of them twice, once for the primary-key side and once for the foreign-key side.
			IConnection connection = statement.Connection;

			ushort max_catalog_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_CATALOG_NAME_LEN);
			ushort max_schema_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_SCHEMA_NAME_LEN);
			ushort max_table_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_TABLE_NAME_LEN);
			ushort max_column_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_COLUMN_NAME_LEN);

			IList<DSIMetadataColumn> metadataColumns = new List<DSIMetadataColumn>();

			// The primary-key side uses the PRIMARY_KEY_* tags with PKTABLE_* labels. The
			// foreign-key side below mirrors it with FOREIGN_KEY_* tags, the same nullability
			// pattern and the same size limits.
			DSIMetadataColumn metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.PRIMARY_KEY_CATALOG_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "PKTABLE_CAT";
			metaCol.Name = metaCol.Label;
            metaCol.Size = max_catalog_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.PRIMARY_KEY_SCHEMA_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "PKTABLE_SCHEM";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_schema_name_length;
            metadataColumns.Add( metaCol );

			// On both sides, the table and column names are NoNulls while the catalog and schema
			// are Nullable.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.PRIMARY_KEY_TABLE_NAME);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "PKTABLE_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_table_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.PRIMARY_KEY_COLUMN_NAME);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "PKCOLUMN_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_column_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.FOREIGN_KEY_CATALOG_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "FKTABLE_CAT";
			metaCol.Name = metaCol.Label;
            metaCol.Size = max_catalog_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.FOREIGN_KEY_SCHEMA_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "FKTABLE_SCHEM";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_schema_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.FOREIGN_KEY_TABLE_NAME);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "FKTABLE_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_table_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.FOREIGN_KEY_COLUMN_NAME);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "FKCOLUMN_NAME";
            metaCol.Name = metaCol.Label;
			metaCol.Size = max_column_name_length;
			metadataColumns.Add( metaCol );

			// KEY_SEQ is a NoNulls SmallInt. UPDATE_RULE and DELETE_RULE after it are Nullable
			// SmallInts, and DEFERRABILITY at the end is another Nullable SmallInt.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.KEY_SEQ);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "KEY_SEQ";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.FOREIGN_KEY_UPDATE_RULE);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "UPDATE_RULE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.FOREIGN_KEY_DELETE_RULE);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "DELETE_RULE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			// FK_NAME takes its Size from the column-name limit; this builder reads no separate
			// limit for key names. PK_NAME below does the same, so a column-name limit of 0 makes
			// both sizes 1024.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.FOREIGN_KEY_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "FK_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_column_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.PRIMARY_KEY_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "PK_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_column_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.DEFERRABILITY);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "DEFERRABILITY";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			// Returns 14 entries: four primary-key name columns, four foreign-key name columns,
			// KEY_SEQ, UPDATE_RULE, DELETE_RULE, FK_NAME, PK_NAME and DEFERRABILITY.
			return metadataColumns;
		}
		
		/// <summary>
		/// Returns the metadata for the ODBC 3.8 SQLPrimaryKeys result set.
		/// </summary>
		/// <param name="statement">Statement used to query the metadata.</param>
		static IList<DSIMetadataColumn> CreatePrimaryKeysMetadata( IStatement statement )
		{
			// The primary-key builder reads the same four limits as the foreign-key builder and
			// builds six columns from them.
			IConnection connection = statement.Connection;

			ushort max_catalog_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_CATALOG_NAME_LEN);
			ushort max_schema_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_SCHEMA_NAME_LEN);
			ushort max_table_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_TABLE_NAME_LEN);
			ushort max_column_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_COLUMN_NAME_LEN);

			IList<DSIMetadataColumn> metadataColumns = new List<DSIMetadataColumn>();

			// The tags are the PRIMARY_KEY_* ones shared with CreateForeignKeysMetadata, but the
			// labels are TABLE_CAT, TABLE_SCHEM, TABLE_NAME and COLUMN_NAME. Anything that looks
			// columns up by tag sees the key-specific tags, not CATALOG_NAME and the like.
			DSIMetadataColumn metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.PRIMARY_KEY_CATALOG_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TABLE_CAT";
			metaCol.Name = metaCol.Label;
            metaCol.Size = max_catalog_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.PRIMARY_KEY_SCHEMA_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TABLE_SCHEM";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_schema_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.PRIMARY_KEY_TABLE_NAME);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TABLE_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_table_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.PRIMARY_KEY_COLUMN_NAME);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "COLUMN_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_column_name_length;
            metadataColumns.Add( metaCol );

			// KEY_SEQ is built exactly as in the foreign-key list: a NoNulls SmallInt carrying the
			// KEY_SEQ tag.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.KEY_SEQ);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "KEY_SEQ";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			// PK_NAME is Nullable and sized from the column-name limit, as in
			// CreateForeignKeysMetadata.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.PRIMARY_KEY_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "PK_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_column_name_length;
            metadataColumns.Add( metaCol );

			// Returns six entries, ending with KEY_SEQ and PK_NAME.
			return metadataColumns;
		}
		
		/// <summary>
		/// Returns the metadata for the ODBC 3.8 SQLProcedureColumns result set.
		/// </summary>
		/// <param name="statement">Statement used to query the metadata.</param>
		static IList<DSIMetadataColumn> CreateProcedureColumnsMetadata( IStatement statement )
		{
			IConnection connection = statement.Connection;

			ushort max_catalog_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_CATALOG_NAME_LEN);
			ushort max_schema_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_SCHEMA_NAME_LEN);
			// Here the third limit is the procedure-name limit instead of the table-name limit. It
			// sizes PROCEDURE_NAME.
			ushort max_procedure_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_PROCEDURE_NAME_LEN);
			ushort max_column_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_COLUMN_NAME_LEN);

			IList<DSIMetadataColumn> metadataColumns = new List<DSIMetadataColumn>();

			// The catalog and schema columns reuse the CATALOG_NAME and SCHEMA_NAME tags from the
			// table builders but carry PROCEDURE_CAT and PROCEDURE_SCHEM labels. The tag stays the
			// same and only the label changes.
			DSIMetadataColumn metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.CATALOG_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "PROCEDURE_CAT";
			metaCol.Name = metaCol.Label;
            metaCol.Size = max_catalog_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.SCHEMA_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "PROCEDURE_SCHEM";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_schema_name_length;
            metadataColumns.Add( metaCol );

			// PROCEDURE_NAME is declared Nullable here and NoNulls in CreateProceduresMetadata.
			// The two builders keep separate declarations for the same tag.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.PROCEDURE_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "PROCEDURE_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_procedure_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.COLUMN_NAME);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "COLUMN_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_column_name_length;
            metadataColumns.Add( metaCol );

			// COLUMN_TYPE uses the PROCEDURE_COLUMN_TYPE tag and is a NoNulls SmallInt. It is the
			// one column this list adds between COLUMN_NAME and DATA_TYPE compared with the
			// SQLColumns list.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.PROCEDURE_COLUMN_TYPE);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "COLUMN_TYPE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			// From DATA_TYPE onward, the types, nullability and fixed sizes match
			// CreateColumnsMetadata column for column, up to IS_NULLABLE.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.DATA_TYPE);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "DATA_TYPE";
			metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.DATA_TYPE_NAME);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TYPE_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = 128;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.Integer, true), MetadataSourceColumnTag.COLUMN_SIZE);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "COLUMN_SIZE";
            metaCol.Name = metaCol.Label;
			metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.Integer, true), MetadataSourceColumnTag.BUFFER_LENGTH);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "BUFFER_LENGTH";
            metaCol.Name = metaCol.Label;
			metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.DECIMAL_DIGITS);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "DECIMAL_DIGITS";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.NUM_PREC_RADIX);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "NUM_PREC_RADIX";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.NULLABLE);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "NULLABLE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.REMARKS);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "REMARKS";
            metaCol.Name = metaCol.Label;
            metaCol.Size = 254;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.COLUMN_DEF);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "COLUMN_DEF";
			metaCol.Name = metaCol.Label;
            metaCol.Size = 4000;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.SQL_DATA_TYPE);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "SQL_DATA_TYPE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.SQL_DATETIME_SUB);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "SQL_DATETIME_SUB";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.Integer, true), MetadataSourceColumnTag.CHAR_OCTET_LENGTH);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "CHAR_OCTET_LENGTH";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.Integer, true), MetadataSourceColumnTag.ORDINAL_POSITION);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "ORDINAL_POSITION";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.IS_NULLABLE);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "IS_NULLABLE";
            metaCol.Name = metaCol.Label;
            metaCol.Size = 254;
			metadataColumns.Add( metaCol );

			// Returns 19 entries. Compared with CreateColumnsMetadata, this list adds COLUMN_TYPE
			// and has no USER_DATA_TYPE, so both lists have the same count but different columns
			// from the fifth position on.
			return metadataColumns;
		}

		/// <summary>
		/// Returns the metadata for the ODBC 3.8 SQLProcedures result set.
		/// </summary>
		/// <param name="statement">Statement used to query the metadata.</param>
		static IList<DSIMetadataColumn> CreateProceduresMetadata( IStatement statement )
		{
			// The procedures builder reads three limits: catalog, schema and procedure name. It
			// needs no column-name limit because the list has no column-name entry.
			IConnection connection = statement.Connection;

			ushort max_catalog_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_CATALOG_NAME_LEN);
			ushort max_schema_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_SCHEMA_NAME_LEN);
			ushort max_procedure_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_PROCEDURE_NAME_LEN);

			IList<DSIMetadataColumn> metadataColumns = new List<DSIMetadataColumn>();

			DSIMetadataColumn metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.CATALOG_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "PROCEDURE_CAT";
			metaCol.Name = metaCol.Label;
            metaCol.Size = max_catalog_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.SCHEMA_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "PROCEDURE_SCHEM";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_schema_name_length;
            metadataColumns.Add( metaCol );

			// PROCEDURE_NAME is the only NoNulls column in this list.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.PROCEDURE_NAME);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "PROCEDURE_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_procedure_name_length;
            metadataColumns.Add( metaCol );

			// NUM_INPUT_PARAMS, NUM_OUTPUT_PARAMS and NUM_RESULT_SETS are Nullable Integers with
			// no Size set.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.Integer, true), MetadataSourceColumnTag.NUM_INPUT_PARAMS);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "NUM_INPUT_PARAMS";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.Integer, true), MetadataSourceColumnTag.NUM_OUTPUT_PARAMS);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "NUM_OUTPUT_PARAMS";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.Integer, true), MetadataSourceColumnTag.NUM_RESULT_SETS);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "NUM_RESULT_SETS";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.REMARKS);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "REMARKS";
            metaCol.Name = metaCol.Label;
            metaCol.Size = 254;
            metadataColumns.Add( metaCol );

			// PROCEDURE_TYPE is a Nullable SmallInt and the last of the eight entries.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.PROCEDURE_TYPE);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "PROCEDURE_TYPE";
			metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			// Returns eight entries in this order: three name columns, three counts, REMARKS, then
			// PROCEDURE_TYPE.
			return metadataColumns;
		}

		/// <summary>
		/// Returns the metadata for the ODBC 3.8 SQLSpecialColumns result set.
		/// </summary>
		/// <param name="statement">Statement used to query the metadata.</param>
		static IList<DSIMetadataColumn> CreateSpecialColumnsMetadata( IStatement statement )
		{
			// The special-columns builder reads only the column-name limit, because COLUMN_NAME is
			// the only text column sized from the connection. TYPE_NAME keeps its fixed 128.
			IConnection connection = statement.Connection;

			ushort max_column_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_COLUMN_NAME_LEN);

			IList<DSIMetadataColumn> metadataColumns = new List<DSIMetadataColumn>();

			// SCOPE comes first, ahead of COLUMN_NAME, and is a Nullable SmallInt. This list has
			// no catalog, schema or table column.
			DSIMetadataColumn metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.SCOPE);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "SCOPE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.COLUMN_NAME);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "COLUMN_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_column_name_length;
            metadataColumns.Add( metaCol );

			// DATA_TYPE, TYPE_NAME, COLUMN_SIZE, BUFFER_LENGTH and DECIMAL_DIGITS repeat the types
			// and nullability used in CreateColumnsMetadata.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.DATA_TYPE);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "DATA_TYPE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.DATA_TYPE_NAME);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TYPE_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = 128;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.Integer, true), MetadataSourceColumnTag.COLUMN_SIZE);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "COLUMN_SIZE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.Integer, true), MetadataSourceColumnTag.BUFFER_LENGTH);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "BUFFER_LENGTH";
			metaCol.Name = metaCol.Label;
			metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.DECIMAL_DIGITS);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "DECIMAL_DIGITS";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			// The PSEUDO tag is labelled PSEUDO_COLUMN, so its label and tag name differ. It is a
			// Nullable SmallInt.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.PSEUDO);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "PSEUDO_COLUMN";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			// Returns eight entries, from SCOPE to PSEUDO_COLUMN.
			return metadataColumns;
		}

		/// <summary>
		/// Returns the metadata for the ODBC 3.8 SQLStatistics result set.
		/// </summary>
		/// <param name="statement">Statement used to query the metadata.</param>
		static IList<DSIMetadataColumn> CreateStatisticsMetadata( IStatement statement )
		{
			// The statistics builder reads five limits, the most of any builder here. It adds the
			// identifier limit, which only INDEX_QUALIFIER uses.
			IConnection connection = statement.Connection;

			ushort max_catalog_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_CATALOG_NAME_LEN);
			ushort max_schema_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_SCHEMA_NAME_LEN);
			ushort max_table_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_TABLE_NAME_LEN);
			ushort max_column_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_COLUMN_NAME_LEN);
			ushort max_identifier_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_IDENTIFIER_LEN);

			IList<DSIMetadataColumn> metadataColumns = new List<DSIMetadataColumn>();

			// TABLE_CAT and TABLE_SCHEM are Nullable, and TABLE_NAME below is NoNulls, the same
			// pattern the table-privileges list uses.
			DSIMetadataColumn metaCol = new DSIMetadataColumn( TypeMetadataFactory.CreateTypeMetadata( SqlType.WVarChar ), MetadataSourceColumnTag.CATALOG_NAME );
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TABLE_CAT";
			metaCol.Name = metaCol.Label;
            metaCol.Size = max_catalog_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn( TypeMetadataFactory.CreateTypeMetadata( SqlType.WVarChar ), MetadataSourceColumnTag.SCHEMA_NAME );
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TABLE_SCHEM";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_schema_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn( TypeMetadataFactory.CreateTypeMetadata( SqlType.WVarChar ), MetadataSourceColumnTag.TABLE_NAME );
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TABLE_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_table_name_length;
            metadataColumns.Add( metaCol );

			// NON_UNIQUE carries the NON_UNIQUE_INDEX tag and is a Nullable SmallInt.
			metaCol = new DSIMetadataColumn( TypeMetadataFactory.CreateTypeMetadata( SqlType.SmallInt, true ), MetadataSourceColumnTag.NON_UNIQUE_INDEX );
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "NON_UNIQUE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			// INDEX_QUALIFIER is the only column in the file sized from the identifier limit. A
			// connection reporting 0 for that limit gives it a Size of 1024.
			metaCol = new DSIMetadataColumn( TypeMetadataFactory.CreateTypeMetadata( SqlType.WVarChar ), MetadataSourceColumnTag.INDEX_QUALIFIER );
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "INDEX_QUALIFIER";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_identifier_name_length;
            metadataColumns.Add( metaCol );

			// INDEX_NAME is sized from the column-name limit, as are COLUMN_NAME and
			// FILTER_CONDITION further down. All three change together when that limit changes.
			metaCol = new DSIMetadataColumn( TypeMetadataFactory.CreateTypeMetadata( SqlType.WVarChar ), MetadataSourceColumnTag.INDEX_NAME );
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "INDEX_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_column_name_length;
            metadataColumns.Add( metaCol );

			// The INDEX_TYPE tag is labelled TYPE and is the only NoNulls column in this list.
			metaCol = new DSIMetadataColumn( TypeMetadataFactory.CreateTypeMetadata( SqlType.SmallInt, true ), MetadataSourceColumnTag.INDEX_TYPE );
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TYPE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			// ORDINAL_POSITION here is a Nullable SmallInt, while CreateColumnsMetadata and
			// CreateProcedureColumnsMetadata build it as a NoNulls Integer.
			metaCol = new DSIMetadataColumn( TypeMetadataFactory.CreateTypeMetadata( SqlType.SmallInt, true ), MetadataSourceColumnTag.ORDINAL_POSITION );
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "ORDINAL_POSITION";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			// COLUMN_NAME is Nullable in this list, while every other builder that has a plain
			// COLUMN_NAME entry declares it NoNulls.
			metaCol = new DSIMetadataColumn( TypeMetadataFactory.CreateTypeMetadata( SqlType.WVarChar ), MetadataSourceColumnTag.COLUMN_NAME );
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "COLUMN_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_column_name_length;
            metadataColumns.Add( metaCol );

			// ASC_OR_DESC is the only WChar column in the file; every other text column is
			// WVarChar. Its Size is fixed at 1.
			metaCol = new DSIMetadataColumn( TypeMetadataFactory.CreateTypeMetadata( SqlType.WChar ), MetadataSourceColumnTag.INDEX_SORT_SEQUENCE );
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "ASC_OR_DESC";
			metaCol.Name = metaCol.Label;
			metaCol.Size = 1; 
            metadataColumns.Add( metaCol );

			// CARDINALITY and PAGES are Nullable Integers carrying the INDEX_CARDINALITY and
			// INDEX_PAGES tags.
			metaCol = new DSIMetadataColumn( TypeMetadataFactory.CreateTypeMetadata( SqlType.Integer, true ), MetadataSourceColumnTag.INDEX_CARDINALITY );
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "CARDINALITY";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn( TypeMetadataFactory.CreateTypeMetadata( SqlType.Integer, true ), MetadataSourceColumnTag.INDEX_PAGES );
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "PAGES";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			// FILTER_CONDITION is the last column and is sized from the column-name limit, not
			// from a fixed literal.
			metaCol = new DSIMetadataColumn( TypeMetadataFactory.CreateTypeMetadata( SqlType.WVarChar ), MetadataSourceColumnTag.INDEX_FILTER_CONDITION );
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "FILTER_CONDITION";
			metaCol.Name = metaCol.Label;
			metaCol.Size = max_column_name_length;
			metadataColumns.Add( metaCol );

			// Returns 13 entries, from TABLE_CAT to FILTER_CONDITION.
			return metadataColumns;
		}

		/// <summary>
		/// Returns the metadata for the ODBC 3.8 SQLTablePrivileges result set.
		/// </summary>
		/// <param name="statement">Statement used to query the metadata.</param>
		static IList<DSIMetadataColumn> CreateTablePrivilegesMetadata( IStatement statement )
		{
			// Reads the same limits as CreateColumnPrivilegesMetadata except the column-name
			// limit, because this list has no COLUMN_NAME entry.
			IConnection connection = statement.Connection;

			ushort max_catalog_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_CATALOG_NAME_LEN);
			ushort max_schema_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_SCHEMA_NAME_LEN);
			ushort max_table_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_TABLE_NAME_LEN);
			ushort max_user_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_USER_NAME_LEN);

			IList<DSIMetadataColumn> metadataColumns = new List<DSIMetadataColumn>();

			DSIMetadataColumn metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.CATALOG_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TABLE_CAT";
			metaCol.Name = metaCol.Label;
            metaCol.Size = max_catalog_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.SCHEMA_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TABLE_SCHEM";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_schema_name_length;
            metadataColumns.Add( metaCol );

			// TABLE_NAME is NoNulls here, while the column-privileges list declares its TABLE_NAME
			// as Nullable.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.TABLE_NAME);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TABLE_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_table_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.GRANTOR);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "GRANTOR";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_user_name_length;
            metadataColumns.Add( metaCol );

			// GRANTEE is NoNulls and GRANTOR above it is Nullable. Both take their Size from the
			// user-name limit.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.GRANTEE);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "GRANTEE";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_user_name_length;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.PRIVILEGE);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "PRIVILEGE";
            metaCol.Name = metaCol.Label;
            metaCol.Size = 32;
            metadataColumns.Add( metaCol );

			// IS_GRANTABLE has a fixed Size of 3 and is NoNulls in this list.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.ISGRANTABLE);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "IS_GRANTABLE";
			metaCol.Name = metaCol.Label;
			metaCol.Size = 3; 
            metadataColumns.Add( metaCol );

			// Returns seven entries: three table-name columns, GRANTOR, GRANTEE, PRIVILEGE and
			// IS_GRANTABLE.
			return metadataColumns;
		}
		
		/// <summary>
		/// Returns the metadata for the ODBC 3.8 SQLTables result set.
		/// </summary>
		/// <param name="statement">Statement used to query the metadata.</param>
		static IList<DSIMetadataColumn> CreateTablesMetadata( IStatement statement, MetadataSourceID metadataSourceID )
		{
			// Only the five table-lookup IDs listed in the switch reach this builder. Every IsNull
			// expression below is written in terms of those five values.
			IConnection connection = statement.Connection;

			// Only three limits are read. TABLE_TYPE and REMARKS use fixed sizes, 32 and 254.
			ushort max_catalog_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_CATALOG_NAME_LEN);
			ushort max_schema_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_SCHEMA_NAME_LEN);
			ushort max_table_name_length = GetMaxLength(connection, ConnectionPropertyKey.DSI_CONN_MAX_TABLE_NAME_LEN);

			IList<DSIMetadataColumn> metadataColumns = new List<DSIMetadataColumn>();

			// All five columns are declared Nullable whatever the ID; only the IsNull flag changes
			// between variants.
			DSIMetadataColumn metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.CATALOG_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TABLE_CAT";
			metaCol.Name = metaCol.Label;
            metaCol.Size = max_catalog_name_length;
            // TABLE_CAT is flagged IsNull unless the ID is Tables, CatalogOnly or CatalogSchemaOnly.
            // SchemaOnly and TableTypeOnly flag it.
            metaCol.IsNull = 
				metadataSourceID != MetadataSourceID.Tables &&
				metadataSourceID != MetadataSourceID.CatalogOnly &&
				metadataSourceID != MetadataSourceID.CatalogSchemaOnly;
            // For example, CatalogOnly makes the expression above false, because one of the
            // inequalities fails, so TABLE_CAT is left unflagged.
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.SCHEMA_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TABLE_SCHEM";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_schema_name_length;
            // TABLE_SCHEM follows the same pattern as TABLE_CAT, with SchemaOnly in place of
            // CatalogOnly. Only Tables, SchemaOnly and CatalogSchemaOnly leave it unflagged;
            // CatalogOnly and TableTypeOnly set IsNull.
            metaCol.IsNull =
				metadataSourceID != MetadataSourceID.Tables &&
				metadataSourceID != MetadataSourceID.SchemaOnly &&
				metadataSourceID != MetadataSourceID.CatalogSchemaOnly;
            // For example, CatalogSchemaOnly leaves both TABLE_CAT and TABLE_SCHEM unflagged,
            // while TableTypeOnly flags both of them.
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.TABLE_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TABLE_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = max_table_name_length;
			// TABLE_NAME is left unflagged only for the full Tables lookup. Every "Only" variant
			// routed here flags it IsNull.
			metaCol.IsNull = metadataSourceID != MetadataSourceID.Tables;
            // For example, with SchemaOnly the expression above is true, so TABLE_NAME is flagged
            // along with every column except TABLE_SCHEM.
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.TABLE_TYPE);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TABLE_TYPE";
            metaCol.Name = metaCol.Label;
            // TABLE_TYPE has a fixed Size of 32, independent of the connection, matching the
            // PRIVILEGE literal in the privilege builders.
            metaCol.Size = 32;
			// TABLE_TYPE stays unflagged for Tables and TableTypeOnly only.
			metaCol.IsNull =
				metadataSourceID != MetadataSourceID.Tables &&
				metadataSourceID != MetadataSourceID.TableTypeOnly;
			metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.REMARKS);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "REMARKS";
            metaCol.Name = metaCol.Label;
            metaCol.Size = 254;
			// REMARKS follows the same rule as TABLE_NAME: it is unflagged only for Tables, so
			// none of the four Only variants leaves it unflagged.
			metaCol.IsNull = metadataSourceID != MetadataSourceID.Tables;
            metadataColumns.Add( metaCol );

			// Resulting flags per ID: Tables flags none; CatalogOnly flags all but TABLE_CAT;
			// SchemaOnly flags all but TABLE_SCHEM; TableTypeOnly flags all but TABLE_TYPE;
			// CatalogSchemaOnly flags TABLE_NAME, TABLE_TYPE and REMARKS. The list always has five
			// entries.
			return metadataColumns;
		}	
		
		/// <summary>
		/// Returns the metadata for the ODBC 3.8 SQLGetTypeInfo result set.
		/// </summary>
		static IList<DSIMetadataColumn> CreateTypeInfoMetadata()
		{
			// No connection is involved, so all text sizes here are fixed literals. The list comes
			// out the same on every call.
			IList<DSIMetadataColumn> metadataColumns = new List<DSIMetadataColumn>();
			
			// TYPE_NAME is first here, and its Size of 128 matches the TYPE_NAME columns in the
			// other builders.
			DSIMetadataColumn metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.DATA_TYPE_NAME);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "TYPE_NAME";
			metaCol.Name = metaCol.Label;
			metaCol.Size = 128; 
            metadataColumns.Add( metaCol );

			// DATA_TYPE is Nullable in this list, while the columns, procedure-column and
			// special-column lists declare DATA_TYPE as NoNulls.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.DATA_TYPE);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "DATA_TYPE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );
			
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.Integer, true), MetadataSourceColumnTag.COLUMN_SIZE);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "COLUMN_SIZE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );
			
			// LITERAL_PREFIX, LITERAL_SUFFIX and CREATE_PARAMS all use a fixed Size of 32.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.LITERAL_PREFIX);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "LITERAL_PREFIX";
            metaCol.Name = metaCol.Label;
            metaCol.Size = 32;
            metadataColumns.Add( metaCol );
			
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.LITERAL_SUFFIX);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "LITERAL_SUFFIX";
            metaCol.Name = metaCol.Label;
            metaCol.Size = 32;
            metadataColumns.Add( metaCol );
			
			// The CREATE_PARAM tag is labelled CREATE_PARAMS, so the label and the tag name differ
			// by one letter.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.CREATE_PARAM);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "CREATE_PARAMS";
            metaCol.Name = metaCol.Label;
            metaCol.Size = 32;
            metadataColumns.Add( metaCol );
			
			// NULLABLE, CASE_SENSITIVE and SEARCHABLE are NoNulls SmallInts. UNSIGNED_ATTRIBUTE
			// after them is Nullable.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.NULLABLE);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "NULLABLE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );
			
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.CASE_SENSITIVE);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "CASE_SENSITIVE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );
			
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.SEARCHABLE);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "SEARCHABLE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.UNSIGNED_ATTRIBUTE);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "UNSIGNED_ATTRIBUTE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );
			
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.FIXED_PREC_SCALE);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "FIXED_PREC_SCALE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );
			
			// The AUTO_UNIQUE tag is labelled AUTO_UNIQUE_VALUE and is a Nullable SmallInt.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.AUTO_UNIQUE);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "AUTO_UNIQUE_VALUE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );
	
			// LOCAL_TYPE_NAME is Nullable with the same fixed 128 as TYPE_NAME.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.WVarChar), MetadataSourceColumnTag.LOCAL_TYPE_NAME);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "LOCAL_TYPE_NAME";
            metaCol.Name = metaCol.Label;
            metaCol.Size = 128;
            metadataColumns.Add( metaCol );
			
			// MINIMUM_SCALE and MAXIMUM_SCALE are both Nullable SmallInts with no Size.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.MINIMUM_SCALE);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "MINIMUM_SCALE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );
			
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.MAXIMUM_SCALE);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "MAXIMUM_SCALE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.SQL_DATA_TYPE);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "SQL_DATA_TYPE";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );
			
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.SQL_DATETIME_SUB);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "SQL_DATETIME_SUB";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );
			
			// NUM_PREC_RADIX is an Integer here but a SmallInt in the columns and procedure-column
			// lists. Each builder declares its own type for it.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.Integer, true), MetadataSourceColumnTag.NUM_PREC_RADIX);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "NUM_PREC_RADIX";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			// INTERVAL_PRECISION is a Nullable SmallInt and appears only in this list.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, true), MetadataSourceColumnTag.INTERVAL_PRECISION);
			metaCol.IsNullable = Nullability.Nullable;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "INTERVAL_PRECISION";
            metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );

			// USER_DATA_TYPE passes false to CreateTypeMetadata, like its counterpart in
			// CreateColumnsMetadata, but here it is declared NoNulls instead of Nullable.
			metaCol = new DSIMetadataColumn(TypeMetadataFactory.CreateTypeMetadata(SqlType.SmallInt, false), MetadataSourceColumnTag.USER_DATA_TYPE);
			metaCol.IsNullable = Nullability.NoNulls;
			metaCol.IsSearchable = Searchable.PredicateNone;
			metaCol.IsUpdatable = Updatable.ReadOnly;
			metaCol.Label = "USER_DATA_TYPE";
			metaCol.Name = metaCol.Label;
            metadataColumns.Add( metaCol );
			
			// Returns 20 entries, from TYPE_NAME to USER_DATA_TYPE, the longest list in this file.
			return metadataColumns;
		}

        /// <summary>
        /// Turns a connection property into a Size for a text column. Every builder that reads a
        /// limit calls this, so the 1024 fallback applies to all name columns at once.
        /// </summary>
        static ushort GetMaxLength( IConnection in_connection, ConnectionPropertyKey in_key )
        {
            // The property value is cast straight to ushort, so any value returned is in 0 to
            // 65535 and a nonzero value such as 128 passes through unchanged.
            ushort length = (ushort) in_connection.GetProperty( in_key );
            // Zero is the only value replaced; for example, a reported 0 becomes 1024. Because of
            // this, no column built in this file gets a Size of 0 from a connection limit.
            if ( length == 0 )
            {
                //
                // There is no maximum length, per se, so use the same as the
                // maximum length column name from SQLColumns
                //
                length = 1024;
            }
            // The result is at least 1: either the nonzero property value or 1024.
            return ( length );
        }
	}
}
