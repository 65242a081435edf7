using System;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// Contains metadata about a column and its contents.
    /// </summary>
    [ComVisible( false )]
    public class DSIColumn : IColumn
    {

        /// <summary>
        /// Constructs a DSIColumn.
        /// </summary>
        /// <param name="typeMetadata">
        /// <see cref="TypeMetadata"/> for the column.
        /// </param>
        public DSIColumn( TypeMetadata typeMetadata )
        {
            // All string metadata defaults to empty rather than null, so consumers can read it
            // without a null check.
            TypeMetadata = typeMetadata;
            Catalog = "";
            IsAutoUnique = false;
            IsCaseSensitive = false;
            // Nullability and updatability start as Unknown rather than a guessed value.
            // Searchable and sortable start permissive.
            IsNullable = DataEngine.Nullability.Unknown;
            IsSearchable = DataEngine.Searchable.Searchable;
            IsSortable = true;
            IsUpdatable = DataEngine.Updatable.Unknown;
            Label = "";
            Name = "";
            Schema = "";
            // Zero display size until the caller sets it.
            Size = 0L;
            TableName = "";

            CollatingCoercibility = CollatingCoercibility.IMPLICIT;
            // Each column gets its own collating sequence instance, never a shared one.
            CollatingSequence = new DSICollatingSequence();
    }

    /// <summary>
    /// Constructs a DSIColumn.
    /// </summary>
    /// <param name="typeMetadata">
    /// <see cref="TypeMetadata"/> for the column.
    /// </param>
    /// <param name="name">Name of the column.</param>
    public DSIColumn( TypeMetadata typeMetadata, String name )
        {
            // The label starts equal to the name, which may be null here since it is not checked.
            Label = name;
            Name = name;
            TypeMetadata = typeMetadata;
            Catalog = "";
            IsAutoUnique = false;
            IsCaseSensitive = false;
            IsNullable = DataEngine.Nullability.Unknown;
            IsSearchable = DataEngine.Searchable.Searchable;
            IsSortable = true;
            IsUpdatable = DataEngine.Updatable.Unknown;
            Schema = "";
            Size = 0L;
            TableName = "";

            CollatingCoercibility = CollatingCoercibility.IMPLICIT;
            CollatingSequence = new DSICollatingSequence();
        }

        /// <summary>
        /// Constructs a DSIColumn.
        /// </summary>
        /// <param name="typeMetadata">
        /// <see cref="TypeMetadata"/> for the column.
        /// </param>
        /// <param name="name">Column name.</param>
        /// <param name="table">Table name.</param>
        public DSIColumn( TypeMetadata typeMetadata, String name, String table )
        {
            // Like the name-only constructor, but it also takes the table name; schema and catalog
            // stay empty.
            Label = name;
            Name = name;
            TableName = table;
            TypeMetadata = typeMetadata;
            Catalog = "";
            IsAutoUnique = false;
            IsCaseSensitive = false;
            IsNullable = DataEngine.Nullability.Unknown;
            IsSearchable = DataEngine.Searchable.Searchable;
            IsSortable = true;
            IsUpdatable = DataEngine.Updatable.Unknown;
            Schema = "";
            Size = 0L;

            CollatingCoercibility = CollatingCoercibility.IMPLICIT;
            CollatingSequence = new DSICollatingSequence();
        }

        /// <summary>
        /// Constructs a DSIColumn.
        /// </summary>
        /// <param name="typeMetadata">
        /// <see cref="TypeMetadata"/> for the column.
        /// </param>
        /// <param name="name">Column name.</param>
        /// <param name="table">Table name.</param>
        /// <param name="schema">Schema name.</param>
        /// <param name="catalog">Catalog name.</param>
        public DSIColumn( TypeMetadata typeMetadata, String name, String table, String schema, String catalog )
        {
            // Catalog, schema and table are stored as given, so null arguments leave null, unlike
            // the empty-string defaults of the other overloads.
            Catalog = catalog;
            Label = name;
            Name = name;
            Schema = schema;
            TableName = table;
            TypeMetadata = typeMetadata;
            IsAutoUnique = false;
            IsCaseSensitive = false;
            IsNullable = DataEngine.Nullability.Unknown;
            IsSearchable = DataEngine.Searchable.Searchable;
            IsSortable = true;
            IsUpdatable = DataEngine.Updatable.Unknown;
            Size = 0L;

            CollatingCoercibility = CollatingCoercibility.IMPLICIT;
            CollatingSequence = new DSICollatingSequence();
        }

        #region IColumn Members

        /// <summary>
        /// Gets and sets catalog name.
        /// </summary>
        /// <returns>
        /// The catalog name returned by GetCatalog.
        /// </returns>
        public String Catalog { get; set; }

        /// <summary>
        /// Gets and sets whether the column is auto-unique.
        /// </summary>
        /// <returns>
        /// The auto-unique value returned by IsAutoUnique.
        /// </returns>
        public bool IsAutoUnique { get; set; }

        /// <summary>
        /// Gets and sets whether the data for the associated column is case-sensitive.
        /// </summary>
        /// <returns>
        /// The case-sensitive value returned by IsCaseSensitive.
        /// </returns>
        public bool IsCaseSensitive { get; set; }

        /// <summary>
        /// Gets and sets whether the DBMS associated with the column permits the use of NULL values.
        /// </summary>
        /// <returns>
        /// The enum value of the setting determines whether the column permits
        /// NULL values, doex not permit NULL values, or whether this setting is unknown.
        /// </returns>
        public DataEngine.Nullability IsNullable { get; set; }

        /// <summary>
        /// Gets and sets whether the column can be used in a where clause.
        /// </summary>
        /// <returns>
        /// The searchability value returned by IsSearchable.
        /// </returns>
        public DataEngine.Searchable IsSearchable { get; set; }

        /// <summary>
        /// Gets and sets whether the column can be used in an order by clause.
        /// </summary>
        /// <returns>
        /// The sortability value returned by IsSortable.
        /// </returns>
        public bool IsSortable { get; set; }

        /// <summary>
        /// Gets and sets whether a column can be updated.
        /// </summary>
        /// <returns>
        /// The updatability value returned by IsUpdatable.
        /// </returns>
        public DataEngine.Updatable IsUpdatable { get; set; }

        /// <summary>
        /// Gets and sets the column’s label.
        /// </summary>
        /// <returns>
        /// The label value returned by GetLabel.
        /// </returns>
        public String Label { get; set; }

        /// <summary>
        /// Gets and sets the column’s name.
        /// </summary>
        /// <returns>
        /// The name returned by GetName.
        /// </returns>
        public String Name { get; set; }

        /// <summary>
        /// Gets and sets the schema (if any) associated with the column.
        /// </summary>
        /// <returns>
        /// The schema name returned by GetSchema.
        /// </returns>
        public String Schema { get; set; }

        /// <summary>
        /// Gets and sets the maximum number of characters required to display data from the column.
        /// </summary>
        /// <returns>
        /// The column display size returned by GetSize.
        /// </returns>
        public long Size { get; set; }
    
        /// <summary>
        /// Gets and sets the name of the table associated with the column.
        /// </summary>
        /// <returns>
        /// The table name returned by GetTableName.
        /// </returns>
        public String TableName { get; set; }

        /// <summary>
        /// Gets and sets the column’s type metadata.
        /// </summary>
        /// <returns>
        /// The type metadata returned by GetTypeMetadata.
        /// </returns>
        public TypeMetadata TypeMetadata { get; private set; }

        /// <summary>
        /// Gets and sets the column’s collating coercibility.
        /// </summary>
        /// <returns>
        /// The collating coercibility returned by the database.
        /// </returns>
        public CollatingCoercibility CollatingCoercibility { get; set; }

        /// <summary>
        /// Gets and sets the column’s collating sequence.
        /// </summary>
        /// <returns>
        /// The collating sequence returned by the database.
        /// </returns>
        public DSICollatingSequence CollatingSequence { get; set; }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Cleans up resources before destruction.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
