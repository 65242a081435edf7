using System.Data;
using System.Data.Common;
using Melnolia.Data.Internal.ADO.Net;

namespace Melnolia.Data.MelnoliaClient {
/// <summary>
/// Provides a automatically dispose-able class to wrap a <see cref="MelnoliaCommand"/>
/// around a particular table. The <see cref="DataAdapter"/> will generate a new <see cref="DataTable"/>
/// which shares a schema with the native table.  Use it to <see cref="DataAdapter.Fill(DataSet)"/>
/// a local <see cref="DataSet"/> from the server-hosted table or to update the table
/// using the local <see cref="DataSet"/>.
/// </summary>
public sealed class MelnoliaDataAdapter : SDataAdapter {

    /// <summary>
    /// Initializes a new instance of the <see cref="MelnoliaDataAdapter"/> class.
    /// </summary>
    public MelnoliaDataAdapter() {}

    /// <summary>
    /// Initializes a new instance of the <see cref="MelnoliaDataAdapter"/> class
    /// with the given select command.
    /// </summary>
    /// <param name="selectCommand"><see cref="MelnoliaCommand"/> issued to the server.</param>
    public MelnoliaDataAdapter(MelnoliaCommand selectCommand) : base(selectCommand) { }

    /// <summary>
    /// Gets or sets a <see cref="DataSet"/> command which is used to delete records
    /// from the <see cref="DataSet"/> for updated rows.
    /// </summary>
    public new MelnoliaCommand DeleteCommand {
        // The as cast returns null, not an exception, when the stored command is not a
        // MelnoliaCommand.
        get { return base.DeleteCommand as MelnoliaCommand; }
        set { base.DeleteCommand = value; }
    }

    /// <summary>
    /// Gets or sets a <see cref="DataSet"/> command which is used during <see cref="DataAdapter.Update(DataSet)"/>
    /// in order to insert records into the data source for new rows in the <see cref="DataSet"/>
    /// </summary>
    public new MelnoliaCommand InsertCommand {
        get { return base.InsertCommand as MelnoliaCommand; }
        set { base.InsertCommand = value; }
    }

    /// <summary>
    /// Gets or sets a <see cref="MelnoliaCommand"/> which is used during
    /// <see cref="DataAdapter.Fill(DataSet)"/> or <see cref="DataAdapter.FillSchema(DataSet, SchemaType)"/>
    /// to select records from the data source for placement into the
    /// <see cref="DataSet"/>.
    /// </summary>
    public new MelnoliaCommand SelectCommand {
        get { return base.SelectCommand as MelnoliaCommand; }
        set { base.SelectCommand = value; }
    }

    /// <summary>
    /// Gets or sets a <see cref="DataSet"/> command used during
    /// <see cref="DataAdapter.Update(DataSet)"/> to update records in the data source
    /// with modified rows in the <see cref="DataSet"/>
    /// </summary>
    public new MelnoliaCommand UpdateCommand {
        get { return base.UpdateCommand as MelnoliaCommand; }
        set { base.UpdateCommand = value; }
    }
}
}
